namespace LanviRia.Classes
{
    using System;
    using System.Diagnostics;
    using DevExpress.XtraEditors;

    // opens the service's web pages for an action, logged in by a fresh login token, in the system browser
    class AlnedexBrowser
    {
        public void ShowReportForJob(string aJobID)
        {
            OpenPage("/app/report.aspx", "&job=" + Uri.EscapeDataString(aJobID));
        }

        public void ShowLogForJob(string aJobID)
        {
            OpenPage("/app/log.aspx", "&job=" + Uri.EscapeDataString(aJobID));
        }

        public void CreateForm(string aHeading, string aFields)
        {
            OpenPage("/app/formcreate.aspx", "&heading=" + Uri.EscapeDataString(aHeading) + "&fields=" + Uri.EscapeDataString(aFields));
        }

        public void EditForm(string aFormID)
        {
            OpenPage("/app/formedit.aspx", "&form=" + Uri.EscapeDataString(aFormID));
        }

        private void OpenPage(string aPage, string aParameters)
        {
            AlnedexHelper myHelper = new AlnedexHelper();
            AlnedexClient myClient = myHelper.GetAlnedexClient();
            if (myClient == null)
            {
                if (myHelper.LastError == "")
                {
                    XtraMessageBox.Show("Keine Verbindung zum 'News & Mail Service' Server möglich. Bitte probieren Sie es später noch einmal oder kontaktieren Sie den Support.");
                }
                else if (myHelper.LastError != "cancel")
                {
                    XtraMessageBox.Show(myHelper.LastError);
                }//if
                return;
            }//if (myClient == null)

            string myToken = myClient.CreateLoginToken();
            if (string.IsNullOrEmpty(myToken))
            {
                XtraMessageBox.Show("Die Anmeldung am 'News & Mail Service' ist fehlgeschlagen: " + myClient.GetErrorDetails());
                return;
            }//if (string.IsNullOrEmpty(myToken))

            string myUrl = myHelper.GetAlnedexDomain() + aPage + "?token=" + Uri.EscapeDataString(myToken) + aParameters;
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono's shell execute does not hand a URL on; xdg-open is the system browser there
                Process.Start("xdg-open", "\"" + myUrl + "\"");
            }
            else
            {
                Process.Start(myUrl);
            }//if
        }//private void OpenPage(string aPage, string aParameters)
    }
}
