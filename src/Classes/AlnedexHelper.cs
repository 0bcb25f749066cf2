/*
 * Builds configured clients for the remote mail service from saved user settings and from a server
 * address fetched over HTTP from a locator URL, with a fallback URL. Each address, port and
 * certificate getter downloads the locator text again. The plain file gives "host" or "host:port",
 * and the secure file gives "host:port:certificate". GetAlnedexClient first makes sure a user name
 * and password exist, then combines these pieces, while GetPublicAlnedexClient does the same
 * without credentials. Lookup failures travel as text containing "Fehler", which both builders
 * copy into LastError.
 */
namespace LanviRia.Classes
{
    using System;
    using System.Windows.Forms;
    using System.Security.Cryptography.X509Certificates;
    using System.Net;
    using DevExpress.XtraEditors;

    class AlnedexHelper
    {
        /// <summary>
        /// Set only by the two client builders, on the instance they are called on: "cancel" when
        /// the settings dialog is dismissed, or a server lookup message. An exception inside a
        /// builder returns null and leaves it unchanged.
        /// </summary>
        public string LastError = "";
        private const bool TestMode = false;
        private const bool DefaultUserData = false;

        public String GetUserName()
        {
            return Properties.Settings.Default.UserName;
        }

        public String GetPassword()
        {
            return Properties.Settings.Default.Password;
        }

        public String GetServerAddress()
        {
            String myServerAddress = this.GetAlnedexServerAddress(false);

            String[] myServerArray = myServerAddress.Split(':');

            if (myServerArray.Length == 2)
            {
                return myServerArray[0];
            }
            else
            {
                return myServerAddress;
            }
        }


        public bool GetUseSSL()
        {
            return Properties.Settings.Default.UseSSL;
        }

        /// <summary>
        /// Takes the port after the colon of the plain locator text. Text with no colon, more than
        /// one colon, or a non-numeric port falls back to 1023, so an unreachable locator still
        /// yields a port and the failure shows up only through GetServerAddress.
        /// </summary>
        public int GetServerPort()
        {
            try
            {
                String myServerAddress = this.GetAlnedexServerAddress(false);

                String[] myServerArray = myServerAddress.Split(':');

                if (myServerArray.Length == 2)
                {
                    return Convert.ToInt32(myServerArray[1]);
                }
                return 1023;
            }
            catch
            {
                return 1023;
            }
        }

        /// <summary>
        /// The secure locator text must split into exactly three colon-separated parts:
        /// "host:8443:name" gives 8443, and anything else, including a bad number, gives 443.
        /// </summary>
        public int GetSecureServerPort()
        {
            try
            {
                String myServerAddress = this.GetAlnedexServerAddress(true);

                String[] myServerArray = myServerAddress.Split(':');

                if (myServerArray.Length == 3)
                {
                    return Convert.ToInt32(myServerArray[1]);
                }
                return 443;
            }
            catch
            {
                return 443;
            }
        }

        /// <summary>
        /// Downloads the secure locator text again rather than sharing the result with
        /// GetSecureServerPort.
        /// </summary>
        public string GetSecureCertificateName()
        {
            try
            {
                String myServerAddress = this.GetAlnedexServerAddress(true);

                String[] myServerArray = myServerAddress.Split(':');

                if (myServerArray.Length == 3)
                {
                    return myServerArray[2];
                }
                return "sender.example";
            }
            catch
            {
                return "sender.example";
            }
        }


        public string GetAlnedexDomain()
        {
            return Properties.Settings.Default.AlnedexDomain;
        }


        /// <summary>
        /// Returns null when the user cancels, when the address lookup failed, or on any exception.
        /// With SSL on, the address still comes from the plain locator file, while the port and
        /// certificate come from the secure one.
        /// </summary>
        public AlnedexClient GetAlnedexClient()
        {
            try
            {
                AlnedexHelper myEmlundHelper = new AlnedexHelper();

                string myUserName = myEmlundHelper.GetUserName();
                string myPassword = myEmlundHelper.GetPassword();
                bool myUseSSL = myEmlundHelper.GetUseSSL();
                AlnedexClient myAlnedexClient;

                // The non-short-circuit | evaluates both checks. The loop shows the dialog and
                // re-reads the settings until both values are non-empty or the dialog is
                // cancelled.
                while ((string.IsNullOrEmpty(myUserName) == true) | (string.IsNullOrEmpty(myPassword) == true))
                {

                    Wnd.DlgSettings myDlg = new Wnd.DlgSettings();

                    DialogResult myModal = myDlg.ShowDialog();

                    if (myModal == DialogResult.Cancel)
                    {
                        LastError = "cancel";
                        return null;
                    }

                    myUserName = myEmlundHelper.GetUserName();
                    myPassword = myEmlundHelper.GetPassword();
                    myUseSSL = myEmlundHelper.GetUseSSL();
                }


                myAlnedexClient = new AlnedexClient();

                String myIP = myEmlundHelper.GetServerAddress();
                int myPort;

                // Only one port is chosen, and it is assigned to both ServerPort and SSLPort
                // below.
                if (myUseSSL == true)
                {
                    myPort = myEmlundHelper.GetSecureServerPort();
                }
                else
                {
                    myPort = myEmlundHelper.GetServerPort();
                }



                // A zero port can only come from a locator that literally sends 0, because
                // otherwise the port getters fall back to 1023 or 443.
                if ((myIP == "error") || (myPort == 0))
                {
                    LastError = "Server kann nicht lokalisiert werden";
                    return null;
                }

                // Lookup failures arrive as text containing "Fehler" with no colon, so
                // GetServerAddress passes them through unchanged and the message becomes
                // LastError.
                if (myIP.IndexOf("Fehler") > -1)
                {
                    LastError = myIP;
                    return null;
                }

                myAlnedexClient.ServerIP = myIP;
                myAlnedexClient.ServerPort = myPort;
                myAlnedexClient.SSLPort = myPort;
                myAlnedexClient.AutothenticationCertificateName = myEmlundHelper.GetSecureCertificateName();
                myAlnedexClient.Timeout = 30000;
                myAlnedexClient.UserName = myUserName;
                myAlnedexClient.Password = myPassword;
                myAlnedexClient.UseSSL = myUseSSL;
                myAlnedexClient.ApplicationName = "sender.example";

                return myAlnedexClient;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Needs no stored credentials, always turns SSL on, and fetches the plain and secure ports
        /// separately; only the plain port is checked for zero.
        /// </summary>
        public AlnedexClient GetPublicAlnedexClient()
        {
            try
            {
                AlnedexHelper myEmlundHelper = new AlnedexHelper();

                AlnedexClient myAlnedexClient = new AlnedexClient();

                String myIP = myEmlundHelper.GetServerAddress();
                int myPort;

                myPort = myEmlundHelper.GetServerPort();

                int mySSLPort;
                mySSLPort = myEmlundHelper.GetSecureServerPort();



                if ((myIP == "error") || (myPort == 0))
                {
                    LastError = "Server kann nicht lokalisiert werden";
                    return null;
                }

                if (myIP.IndexOf("Fehler") > -1)
                {
                    LastError = myIP;
                    return null;
                }

                myAlnedexClient.ServerIP = myIP;
                myAlnedexClient.ServerPort = myPort;
                myAlnedexClient.SSLPort = mySSLPort;
                myAlnedexClient.AutothenticationCertificateName = myEmlundHelper.GetSecureCertificateName();
                myAlnedexClient.Timeout = 30000;
                myAlnedexClient.UseSSL = true;
                myAlnedexClient.ApplicationName = "sender.example";

                return myAlnedexClient;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Returns the raw text of the locator file, choosing the secure file name when asked. A
        /// response starting with "&lt;!DOCTYPE" counts as a page rather than address text and
        /// triggers a try at LocatorFallbackUrl. If that try also fails or returns such a page, a
        /// fixed "Fehler" message is returned instead of throwing. An exception from the fallback
        /// download inside the first try lands in the outer catch, which tries the fallback once
        /// more.
        /// </summary>
        private String GetAlnedexServerAddress(bool aLookForSecureAddress)
        {
            WebClient myClient = new WebClient();
            String myResponse = "";
            string myFileName = "rds.htm";
            if (aLookForSecureAddress)
            {
                myFileName = "rds_ssl.htm";
            }
            try
            {
                myResponse = myClient.DownloadString(Properties.Settings.Default.LocatorUrl + myFileName);
                if (myResponse.StartsWith("<!DOCTYPE"))
                {
                    myResponse = "Fehler - Server nicht auffindbar - falsches Datenformat";
                    myResponse = myClient.DownloadString(Properties.Settings.Default.LocatorFallbackUrl + myFileName);
                    if (myResponse.StartsWith("<!DOCTYPE"))
                    {
                        myResponse = "Fehler - Server nicht auffindbar - falsches Datenformat";
                    }
                }
            }
            catch
            {
                myResponse = "Fehler - Server nicht auffindbar - keine Verbindung zum Lokalisierungsserver";
                try
                {
                    myResponse = myClient.DownloadString(Properties.Settings.Default.LocatorFallbackUrl + myFileName);
                    if (myResponse.StartsWith("<!DOCTYPE"))
                    {
                        myResponse = "Fehler - Server nicht auffindbar - falsches Datenformat";
                    }
                }
                catch
                {
                    myResponse = "Fehler - Server nicht auffindbar - falsches Datenformat";
                }
            }
            return myResponse;
        }
    }
}
