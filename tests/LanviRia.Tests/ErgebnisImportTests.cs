using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using LanviRia.Classes;
using LanviRia.Wnd;
using Xunit;

namespace LanviRia.Tests
{
    [Collection("Plugin")]
    public class ErgebnisImportTests
    {
        [Fact]
        public void ImportTagsEachRecipientWithTheKeywordOfItsResult()
        {
            HostDatabase.CreateFresh();
            int myDelivered = HostDatabase.AddAddress("anna@example.com");
            int myFailed = HostDatabase.AddAddress("bernd@nirgends.invalid");
            int myOther = HostDatabase.AddAddress("carl@example.com");
            AlnedexClient myClient = new AlnedexHelper().GetAlnedexClient();
            DataTable myList = new DataTable();
            myList.Columns.Add("email");
            myList.Columns.Add("ID");
            myList.Rows.Add("anna@example.com", myDelivered);
            myList.Rows.Add("bernd@nirgends.invalid", myFailed);
            myList.Rows.Add("niemand@example.com", 99);
            MessageDefinition myMessage = new MessageDefinition { FromAddress = "info@example.com", SubjectLine = "Test", PlainText = "Hallo" };
            string myJobID = myClient.SendMailing(myMessage, myList);
            for (int i = 0; i < 150 && myClient.RetrieveJobInformation(myJobID).Status != "Finished"; i++)
            {
                Thread.Sleep(200);
            }//for
            Assert.Equal("Finished", myClient.RetrieveJobInformation(myJobID).Status);

            XtraMessageBox.AutoAnswer = DialogResult.Yes;
            try
            {
                DlgErgebnisImport myDialog = new DlgErgebnisImport(myJobID, 2);
                myDialog.Show();
                myDialog.Controls.Find("ESuccessKeyword", true)[0].Text = "NMS.<JobID>.ok.<Versandstatus numerisch>";
                myDialog.Controls.Find("EFailureKeyword", true)[0].Text = "NMS.<JobID>.<Versandstatus numerisch> <Versandstatus beschreibung>|<SMTP Rückgabecode>|<SMTP Ergebnisbeschreibung>";
                ((Button)myDialog.Controls.Find("BImport", true)[0]).PerformClick();

                Assert.Equal("3 Versandergebnisse bearbeitet.", XtraMessageBox.LastText);
                Assert.Equal(new[] { "NMS." + myJobID + ".ok.0" }, HostDatabase.KeywordsOf(myDelivered));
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
