/*
 * Opens the plugin's dialogs as a user would and checks what they show and what they change on the
 * service, the settings or the host database. Jobs are put in place through the fixture's Send
 * helper. Dialogs are driven with the UI helpers: finding controls by name, answering the
 * credentials dialog and catching pages meant for the browser. Message boxes are answered
 * automatically and their last text is kept, so a test can check what the user would have seen.
 * Dispose turns the automatic answer off again after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.GridControls;
using Cobra.Common.GridControls.Interfaces;
using DevExpress.XtraEditors;
using LanviRia.Classes;
using LanviRia.Wnd;
using Xunit;

namespace LanviRia.Tests
{
    // the mailing reports (DlgMailings) and what they open, driven as a user would
    [Collection("Plugin")]
    public class DialogTests : IDisposable
    {
        private readonly ServiceFixture mService;

        public DialogTests(ServiceFixture aService)
        {
            mService = aService;
            mService.UseSettings(false);
            // Every box is answered with OK unless a test sets another answer, and LastText starts
            // empty so only this test's messages count.
            XtraMessageBox.AutoAnswer = DialogResult.OK;
            XtraMessageBox.LastText = null;
        }

        public void Dispose()
        {
            XtraMessageBox.AutoAnswer = null;
        }

        private static ListViewItem Select(DlgMailings aDialog, string aJobID)
        {
            // Single throws unless exactly one row shows the job ID, so an unlisted or repeated
            // job fails the test here.
            ListViewItem myItem = UI.Find<ListView>(aDialog, "lvJobs").Items.Cast<ListViewItem>().Single(anItem => anItem.Text == aJobID);
            myItem.Selected = true;
            return myItem;
        }

        [Fact]
        public void MailingsAskForMissingCredentialsThenListTheJobsAndCancelEndsQuietly()
        {
            string myJobID = mService.Send("Frühjahrsangebot", "Finished", "anna@firma.example");
            Properties.Settings.Default.UserName = "";
            Properties.Settings.Default.Password = "";
            // With both stored credentials empty, the dialog asks for them first; the helper
            // answers that prompt.
            UI.AnswerCredentials();
            DlgMailings myDialog = new DlgMailings();
            myDialog.Show();
            ListViewItem myItem = Select(myDialog, myJobID);
            // Columns 1 to 3 hold subject, recipient count and status, with "Finished" shown as
            // "Versendet".
            Assert.Equal(new[] { "Frühjahrsangebot", "1", "Versendet" }, new[] { myItem.SubItems[1].Text, myItem.SubItems[2].Text, myItem.SubItems[3].Text });
            // The entered user name is saved to the settings.
            Assert.Equal(ServiceFixture.UserName, Properties.Settings.Default.UserName);
            myDialog.Close();

            Properties.Settings.Default.Password = "";
            // With the password missing again and the prompt cancelled, the dialog closes at once
            // without any message box.
            UI.WhenShown<DlgSettings>(aSettings => UI.Find<Button>(aSettings, "BCancel").PerformClick());
            myDialog = new DlgMailings();
            myDialog.Show();
            Assert.False(myDialog.Visible);
            Assert.Null(XtraMessageBox.LastText);
        }

        [Fact]
        public void MailingsShowARefusedLoginOnceAndClose()
        {
            Properties.Settings.Default.Password = "falsch";
            try
            {
                DlgMailings myDialog = new DlgMailings();
                myDialog.ShowDialog();
                Assert.False(myDialog.Visible);
                // A refused login is shown as the server's text and the dialog closes.
                Assert.Equal("Login failed", XtraMessageBox.LastText);
            }
            finally
            {
                // Restores the stored password that this test changed.
                mService.UseSettings(false);
            }//try
        }

        [Fact]
        public void KeywordTemplatesKeepTheirDefaultsWhenTheCredentialsAreSaved()
        {
            // this test process's stored settings go, so the templates are at their defaults and never assigned
            string myData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Each folder under LocalApplicationData is searched for stores named after this test
            // assembly.
            foreach (string myStore in Directory.GetDirectories(myData).SelectMany(aFolder => Directory.GetDirectories(aFolder, "LanviRia.Tests*")))
            {
                Directory.Delete(myStore, true);
            }//foreach
            Properties.Settings.Default.Reload();
            try
            {
                UI.AnswerCredentials();
                // The settings dialog is confirmed with the credentials the helper enters, which
                // saves the settings.
                new DlgSettings().ShowDialog();
                // Reloading reads back what was actually written to disk.
                Properties.Settings.Default.Reload();

                // Mono drops the trailing space of a stored value
                Assert.Equal("News & Mail Service.Newsletter.Abmeldung.<jobid>", Properties.Settings.Default.NewsletterStichwortAbmeldung.TrimEnd());
                Assert.Equal("News & Mail Service.Newsletter.Beschwerde.<jobid>", Properties.Settings.Default.NewsletterStichwortBeschwerde.TrimEnd());
            }
            finally
            {
                mService.UseSettings(false);
            }//try
        }

        [Fact]
        public void ReportAndLogPagesShowTheJobsData()
        {
            // Pages meant for the browser are caught instead; OpenedPage reads them back by the
            // order in which they were opened.
            string myPages = UI.CatchBrowser();
            string myJobID = mService.Send("Bericht", "Finished", "anna@firma.example", "bert@nirgends.invalid");
            DlgMailings myDialog = new DlgMailings();
            myDialog.Show();
            Select(myDialog, myJobID);
            UI.Find<Button>(myDialog, "bViewDeliveryReport").PerformClick();
            string myReport = UI.OpenedPage(myPages, 0);
            // The log page is opened directly, without the dialog.
            new AlnedexBrowser().ShowLogForJob(myJobID);
            string myLog = UI.OpenedPage(myPages, 1);
            myDialog.Close();

            Assert.Contains("Bericht", myReport);
            Assert.Contains("bert@nirgends.invalid", myLog);
            // The log names the undeliverable recipient together with its result text.
            Assert.Contains("Host unknown", myLog);
        }

        [Fact]
        public void StornierenCancelsADeliveringMailingAndTheListShowsIt()
        {
            string myJobID = mService.Send("Storno", "Delivering", Enumerable.Range(1, 30).Select(i => "empf" + i + "@firma.example").ToArray());
            // Yes confirms the cancel question.
            XtraMessageBox.AutoAnswer = DialogResult.Yes;
            DlgMailings myDialog = new DlgMailings();
            myDialog.Show();
            Select(myDialog, myJobID);
            UI.Find<Button>(myDialog, "BStopMailing").PerformClick();

            // The row is read again after the click, since the refreshed list shows the cancelled
            // job as "Abgebrochen".
            Assert.Equal("Abgebrochen", Select(myDialog, myJobID).SubItems[3].Text);
            myDialog.Close();
        }

        [Fact]
        public void FortsetzenResumesAPausedMailing()
        {
            string myJobID = mService.Send("Pause", "Delivering", Enumerable.Range(1, 30).Select(i => "empf" + i + "@firma.example").ToArray());
            AlnedexClient myClient = new AlnedexHelper().GetAlnedexClient();
            Assert.True(myClient.PauseMailing(myJobID));
            DlgMailings myDialog = new DlgMailings();
            myDialog.Show();
            // A paused job is listed as "Pausiert".
            Assert.Equal("Pausiert", Select(myDialog, myJobID).SubItems[3].Text);
            UI.Find<Button>(myDialog, "BResumeMailing").PerformClick();
            myDialog.Close();

            Assert.Equal("Delivering", myClient.RetrieveJobInformation(myJobID).Status);
            // The resumed job must still accept a cancel.
            Assert.True(myClient.CancelMailing(myJobID));
        }

        [Fact]
        public void RechercheFillsTheQueryTableWithTheAddressIDsOfTheChosenResult()
        {
            HostDatabase.CreateFresh();
            int myAnna = HostDatabase.AddAddress("anna@firma.example");
            int myBert = HostDatabase.AddAddress("bert@firma.example");
            int myCarl = HostDatabase.AddAddress("carl@firma.example");
            int myDora = HostDatabase.AddAddress("dora@firma.example");
            // Each recipient carries the host database address ID after its e-mail, so results can
            // be mapped back to addresses.
            string myJobID = mService.Send("Recherche", "Finished", "anna@firma.example;" + myAnna, "bert@firma.example;" + myBert, "carl@firma.example;" + myCarl);
            foreach (string myEmail in new[] { "anna@firma.example", "carl@firma.example" })
            {
                string myMail = mService.Get("/debug/message?job=" + myJobID + "&email=" + myEmail);
                // Anna and Carl only open the mail.
                mService.Get(Regex.Match(myMail, "http://[^\"]*/tu/t\\.aspx[^\"]*").Value);
            }//foreach
            // Bert only clicks the tracked link.
            mService.Get(Regex.Match(mService.Get("/debug/message?job=" + myJobID + "&email=bert@firma.example"), "http://[^\"]*/tu/tr\\.aspx[^\"]*").Value);

            DlgErgebnisRecherche myDialog = new DlgErgebnisRecherche(myJobID);
            myDialog.Show();
            UI.Find<RadioButton>(myDialog, "RBOpens").Checked = true;
            UI.Find<Button>(myDialog, "Bok").PerformClick();
            // The opens give Anna's and Carl's IDs, and the grid is switched to show only the
            // query result.
            Assert.Equal(new[] { myAnna.ToString(), myCarl.ToString() }, HostDatabase.QueriedIDs());
            Assert.True(((GridController)CobraMain.Container.ResolveType<IGridController>()).QueryOnly);

            myDialog = new DlgErgebnisRecherche(myJobID);
            myDialog.Show();
            ComboBox myLinks = UI.Find<ComboBox>(myDialog, "LLinks");
            // The link list holds each clicked target once.
            Assert.Equal(new[] { "http://www.firma.example/angebot" }, myLinks.Items.Cast<string>());
            myLinks.SelectedIndex = 0;
            UI.Find<Button>(myDialog, "Bok").PerformClick();
            // Choosing the link gives only Bert, the one who clicked it.
            Assert.Equal(new[] { Convert.ToString(myBert) }, HostDatabase.QueriedIDs());

            // a job without clicks: Ok searches the opens, not the placeholder link
            string myViewedJobID = mService.Send("Nur gelesen", "Finished", "dora@firma.example;" + myDora);
            mService.Get(Regex.Match(mService.Get("/debug/message?job=" + myViewedJobID + "&email=dora@firma.example"), "http://[^\"]*/tu/t\\.aspx[^\"]*").Value);
            myDialog = new DlgErgebnisRecherche(myViewedJobID);
            myDialog.Show();
            UI.Find<Button>(myDialog, "Bok").PerformClick();
            Assert.Equal(new[] { Convert.ToString(myDora) }, HostDatabase.QueriedIDs());
        }
    }
}
