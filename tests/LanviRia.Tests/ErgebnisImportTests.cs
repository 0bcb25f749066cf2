/*
 * Imports a finished job's delivery results into the host database as keywords, one for each
 * recipient with a known address. The keyword templates' placeholders are filled from each
 * recipient's result. Successful and failed deliveries use different templates. Recipients without
 * an address in the database get no keyword.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using LanviRia.Wnd;
using Xunit;

namespace LanviRia.Tests
{
    [Collection("Plugin")]
    public class ErgebnisImportTests
    {
        private readonly ServiceFixture mService;

        public ErgebnisImportTests(ServiceFixture aService)
        {
            mService = aService;
        }

        [Fact]
        public void ImportTagsEachRecipientWithTheKeywordOfItsResult()
        {
            HostDatabase.CreateFresh();
            int myDelivered = HostDatabase.AddAddress("anna@example.com");
            int myFailed = HostDatabase.AddAddress("bernd@nirgends.invalid");
            int myOther = HostDatabase.AddAddress("carl@example.com");
            // The third recipient's ID 99 matches no address.
            string myJobID = mService.Send("Test", "Finished", "anna@example.com;" + myDelivered, "bernd@nirgends.invalid;" + myFailed, "niemand@example.com;99");

            XtraMessageBox.AutoAnswer = DialogResult.Yes;
            try
            {
                DlgErgebnisImport myDialog = new DlgErgebnisImport(myJobID, 2);
                myDialog.Show();
                // Placeholders are filled from each result: a delivered recipient gives code 0.
                myDialog.Controls.Find("ESuccessKeyword", true)[0].Text = "NMS.<JobID>.ok.<Versandstatus numerisch>";
                myDialog.Controls.Find("EFailureKeyword", true)[0].Text = "NMS.<JobID>.<Versandstatus numerisch> <Versandstatus beschreibung>|<SMTP Rückgabecode>|<SMTP Ergebnisbeschreibung>";
                ((Button)myDialog.Controls.Find("BImport", true)[0]).PerformClick();

                // All three results are processed, but only two get a keyword.
                Assert.Equal("3 Versandergebnisse bearbeitet.", XtraMessageBox.LastText);
                Assert.Equal(new[] { "NMS." + myJobID + ".ok.0" }, HostDatabase.KeywordsOf(myDelivered));
                // The failed delivery fills code 2, its description, SMTP code 550 and the SMTP
                // text.
                Assert.Equal(new[] { "NMS." + myJobID + ".2 Host unknown|550|Host unknown" }, HostDatabase.KeywordsOf(myFailed));
                Assert.Empty(HostDatabase.KeywordsOf(myOther));
                Assert.Equal(2L, HostDatabase.Scalar("SELECT COUNT(*) FROM ADDRESS_KEYWORDS"));
            }
            finally
            {
                XtraMessageBox.AutoAnswer = null;
            }
        }
    }
}
