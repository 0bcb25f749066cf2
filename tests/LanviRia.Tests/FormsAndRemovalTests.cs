/*
 * Drives the plug-in's dialogs the way a user would and checks the effect on the running mailing
 * service and on a fresh host database. It covers the forms list, creating and editing a form, the
 * removal import and the keyword editor. Forms are made directly at the service with a login token
 * and then read back through the list dialog. Pages the plug-in opens in a browser are caught with
 * UI.CatchBrowser and read with UI.OpenedPage. Clicks inside modal dialogs are queued beforehand
 * with UI.WhenShown, because the call that shows them returns only once they close.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using LanviRia.Classes;
using LanviRia.Wnd;
using Xunit;

namespace LanviRia.Tests
{
    /// <summary>
    /// Being in the "Plugin" collection keeps these tests from running in parallel with the other
    /// classes in it, which matters because they all change the same settings and host database.
    /// </summary>
    [Collection("Plugin")]
    public class FormsAndRemovalTests
    {
        private readonly ServiceFixture mService;

        /// <summary>
        /// xUnit hands in the one ServiceFixture created for the whole collection.
        /// </summary>
        public FormsAndRemovalTests(ServiceFixture aService)
        {
            mService = aService;
        }

        // the rows of a freshly opened forms list: ID, heading, entries, new entries
        private static string[][] ListedForms(out DlgForms aDialog)
        {
            // Show is used rather than ShowDialog so the method returns at once. The rows are read
            // right afterwards, so the list must already be filled while the dialog is being
            // shown. The caller gets the open dialog back and must close it.
            aDialog = new DlgForms();
            aDialog.Show();
            // Each row holds the texts of all subitems, the first being the item's own text, so
            // aRow[0] is the form ID.
            return UI.Find<ListView>(aDialog, "lvForms").Items.Cast<ListViewItem>()
                .Select(aItem => aItem.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(aSub => aSub.Text).ToArray()).ToArray();
        }

        // a form made at the service's own page; returns its ID
        private string CreateFormAtService(string aHeading)
        {
            // The token comes from the client built from the current settings, so UseSettings must
            // have pointed them at the service.
            string myToken = new AlnedexHelper().GetAlnedexClient().CreateLoginToken();
            // Only the heading is escaped; the field list is sent as written.
            string myPage = mService.Get("/app/formcreate.aspx?token=" + myToken + "&heading=" + Uri.EscapeDataString(aHeading) + "&fields=Email|E-Mail;");
            // The new ID is read from the page title; if the title is missing, Groups[1].Value is
            // an empty string rather than an exception.
            return System.Text.RegularExpressions.Regex.Match(myPage, @"<title>Formular (\d+)</title>").Groups[1].Value;
        }

        [Fact]
        public void FormsListShowsTheServicesFormWithItsEntries()
        {
            // The GUID keeps the heading unique, since forms made by earlier tests stay on the
            // service for the whole run.
            string myHeading = "Wer liest mit? " + Guid.NewGuid().ToString("N");
            string myID = CreateFormAtService(myHeading);
            // Submitting the form once with an Email value gives it one entry, which the list must
            // show as "1" in its third column.
            mService.Get("/form.aspx?id=" + myID + "&Email=leser@example.com");

            DlgForms myDialog;
            // Single fails the test if the ID is missing from the list or listed more than once.
            string[] myRow = ListedForms(out myDialog).Single(aRow => aRow[0] == myID);
            Assert.Equal(myHeading, myRow[1]);
            Assert.Equal("1", myRow[2]);
            // The edit and import buttons are checked only after a row is selected.
            UI.Find<ListView>(myDialog, "lvForms").Items.Cast<ListViewItem>().Single(aItem => aItem.Text == myID).Selected = true;
            Assert.True(UI.Find<Button>(myDialog, "bEditForm").Enabled);
            Assert.True(UI.Find<Button>(myDialog, "bImportData").Enabled);
            myDialog.Close();

            // a refused login is shown once and closes the list
            Properties.Settings.Default.Password = "falsch";
            // OK answers the error box raised by the failed login, so ShowDialog does not wait for
            // a user.
            XtraMessageBox.AutoAnswer = DialogResult.OK;
            try
            {
                myDialog = new DlgForms();
                // ShowDialog returns only once the dialog has closed itself after the refused
                // login.
                myDialog.ShowDialog();
                Assert.False(myDialog.Visible);
                Assert.Equal("Login failed", XtraMessageBox.LastText);
            }
            finally
            {
                XtraMessageBox.AutoAnswer = null;
                // Puts the right credentials back and turns SSL off for the tests that follow.
                mService.UseSettings(false);
            }//try
        }

        [Fact]
        public void CreatedFormIsListedWhenTheListOpensAgain()
        {
            // The creator works on a new database; the test expects "Nachname" among its available
            // fields, and First fails otherwise.
            HostDatabase.CreateFresh();
            string myHeading = "Neu " + Guid.NewGuid().ToString("N");
            // The browser is caught before anything opens a page, so the new form's page lands in
            // myPages as number 0.
            string myPages = UI.CatchBrowser();
            DlgForms myDialog;
            // Both handlers are set up before ShowForms: the forms handler clicks bCreateForm,
            // which brings up the creator, and the creator handler then types the heading, adds
            // the Nachname field and confirms with OK.
            UI.WhenShown<DlgFormCreator>(aCreator =>
            {
                UI.Find<TextBox>(aCreator, "eHeading").Text = myHeading;
                ListBox myAvailable = UI.Find<ListBox>(aCreator, "lbAvailableFields");
                myAvailable.SelectedItem = myAvailable.Items.Cast<object>().First(aItem => aItem.ToString() == "Nachname");
                UI.Find<Button>(aCreator, "bAddField").PerformClick();
                UI.Find<Button>(aCreator, "btnOK").PerformClick();
            });
            UI.WhenShown<DlgForms>(aForms => UI.Find<Button>(aForms, "bCreateForm").PerformClick());
            Start.ShowForms();

            // The first page opened must be the new form, showing its heading.
            Assert.Contains("<h2>" + myHeading + "</h2>", UI.OpenedPage(myPages, 0));
            // A newly opened list, read again from the service, must hold the new heading.
            Assert.Contains(ListedForms(out myDialog), aRow => aRow[1] == myHeading);
            myDialog.Close();
        }

        [Fact]
        public void EditOpensTheSelectedFormsPage()
        {
            string myHeading = "Bearbeiten " + Guid.NewGuid().ToString("N");
            string myID = CreateFormAtService(myHeading);
            // Caught before the edit click, so the form's page is number 0.
            string myPages = UI.CatchBrowser();
            DlgForms myDialog;
            ListedForms(out myDialog);
            // Selecting the row first tells bEditForm which form to open.
            UI.Find<ListView>(myDialog, "lvForms").Items.Cast<ListViewItem>().Single(aItem => aItem.Text == myID).Selected = true;
            UI.Find<Button>(myDialog, "bEditForm").PerformClick();
            myDialog.Close();

            string myPage = UI.OpenedPage(myPages, 0);
            // The opened page must be this form's own page, known by its title and heading.
            Assert.Contains("<title>Formular " + myID + "</title>", myPage);
            Assert.Contains("<h2>" + myHeading + "</h2>", myPage);
        }

        // runs the removal import; aAnswer answers every question it asks
        private static void RunRemovalImport(bool aMarkRemoval, DialogResult anAnswer)
        {
            // The same answer goes to every message box the import shows, including its questions.
            XtraMessageBox.AutoAnswer = anAnswer;
            // Cleared so that LastText afterwards can only come from this run.
            XtraMessageBox.LastText = null;
            try
            {
                DlgRemovalImport myDialog = new DlgRemovalImport();
                myDialog.Show();
                // The two keywords spell the placeholder differently; the tests below expect both
                // replaced by the job ID, so its match ignores case.
                UI.Find<TextBox>(myDialog, "EAbmeldungKeyword").Text = "NL.Abmeldung.<JobID>";
                UI.Find<TextBox>(myDialog, "EBeschwerdeKeyword").Text = "NL.Beschwerde.<jobid>";
                // When checked, the test below expects the Newsletter flag of removed and
                // complaining records to become "Nein".
                UI.Find<CheckBox>(myDialog, "cbMarkRemoval").Checked = aMarkRemoval;
                UI.Find<Button>(myDialog, "BImport").PerformClick();
                myDialog.Dispose();
            }
            finally
            {
                XtraMessageBox.AutoAnswer = null;
            }
        }

        [Fact]
        public void RemovalImportTagsRemovalsAndComplaintsAndClearsTheNewsletterFlag()
        {
            HostDatabase.CreateFresh();
            // GUID-based addresses cannot match records made by other tests.
            string myRemoved = "weg-" + Guid.NewGuid().ToString("N") + "@example.com";
            string myComplaining = "aerger-" + Guid.NewGuid().ToString("N") + "@example.com";
            int myRemovedID = HostDatabase.AddAddress(myRemoved);
            // This record holds the complaining address in EMail2, with another one in EMail1, so
            // the import is expected to find records by their second address too.
            int myComplainingID = HostDatabase.AddAddress("firma@example.com", myComplaining);
            // A third record with neither event, which must stay untouched.
            int myOtherID = HostDatabase.AddAddress("bleibt@example.com");
            // Each address is sent with its record ID, and no job status is waited for.
            string myJobID = mService.Send("Abmeldung", null, myRemoved + ";" + myRemovedID, myComplaining + ";" + myComplainingID);
            // These two calls record a removal and a complaint for the job, as clicks from the
            // mail would.
            mService.Get("/removal.aspx?ID=" + myJobID + "&LEA=" + myRemoved);
            mService.Get("/complaint.aspx?ID=" + myJobID + "&LEA=" + myComplaining);
            // no saved credentials: the import asks for them and goes on with those typed
            Properties.Settings.Default.UserName = "";
            Properties.Settings.Default.Password = "";
            // Queued before the import so the credentials dialog is filled in when it is shown.
            UI.AnswerCredentials();

            // Marks removals and answers Yes to every question.
            RunRemovalImport(true, DialogResult.Yes);

            Assert.EndsWith(" Abmeldungen bearbeitet.", XtraMessageBox.LastText);
            Assert.Equal(new[] { "NL.Abmeldung." + myJobID }, HostDatabase.KeywordsOf(myRemovedID));
            Assert.Equal(new[] { "NL.Beschwerde." + myJobID }, HostDatabase.KeywordsOf(myComplainingID));
            Assert.Empty(HostDatabase.KeywordsOf(myOtherID));
            // IDs ascend in insert order, so the expected list reads removed, complaining, other:
            // the first two lose the flag and the third keeps "Ja".
            Assert.Equal(new[] { "Nein", "Nein", "Ja" }, HostDatabase.Column("SELECT Newsletter FROM ADDRESSES WHERE ID IN (@p0, @p1, @p2) ORDER BY ID",
                myRemovedID, myComplainingID, myOtherID));
        }

        [Fact]
        public void RemovalImportPassesQuietlyOverAKeywordTheRecordHasAlready()
        {
            HostDatabase.CreateFresh();
            string myRemoved = "wieder-" + Guid.NewGuid().ToString("N") + "@example.com";
            int myRemovedID = HostDatabase.AddAddress(myRemoved);
            string myJobID = mService.Send("Abmeldung", null, myRemoved + ";" + myRemovedID);
            mService.Get("/removal.aspx?ID=" + myJobID + "&LEA=" + myRemoved);
            // The record already carries the removal keyword before the import runs.
            new Receiver("EMail1 LIKE '" + myRemoved + "'").SetKeyword("NL.Abmeldung." + myJobID);

            // a question would be answered No and end the import before its closing message
            RunRemovalImport(false, DialogResult.No);

            // The import still reaches its closing message, so no question was asked.
            Assert.EndsWith(" Abmeldungen bearbeitet.", XtraMessageBox.LastText);
            // Still exactly one keyword: it is not added a second time.
            Assert.Equal(new[] { "NL.Abmeldung." + myJobID }, HostDatabase.KeywordsOf(myRemovedID));
        }

        [Fact]
        public void KeywordEditorInsertsThePlaceholderAtTheCursorAndHandsTheTextBack()
        {
            DlgErgebnisImport myDialog = new DlgErgebnisImport("1", 1);
            myDialog.Show();
            // With the cursor later set to index 4, right after "NMS.", the placeholder lands
            // between the two dots.
            UI.Find<TextBox>(myDialog, "ESuccessKeyword").Text = "NMS..ok";
            // Queued before the click; the editor starts with the text of ESuccessKeyword.
            UI.WhenShown<DlgSelectStichwort>(anEditor =>
            {
                TextBox myText = UI.Find<TextBox>(anEditor, "EStichwort");
                // Inserting "<JobID>" at index 4 of "NMS..ok" gives "NMS.<JobID>.ok".
                myText.SelectionStart = 4;
                UI.Find<ListBox>(anEditor, "LBFields").SelectedItem = "JobID";
                UI.Find<Button>(anEditor, "BAddField").PerformClick();
                UI.Find<Button>(anEditor, "Bok").PerformClick();
            });
            // Opens the editor modally; the handler above works it, and OK hands the text back
            // into ESuccessKeyword.
            UI.Find<Button>(myDialog, "BBuildSuccessKeyword").PerformClick();

            Assert.Equal("NMS.<JobID>.ok", UI.Find<TextBox>(myDialog, "ESuccessKeyword").Text);
            myDialog.Close();
        }
    }
}
