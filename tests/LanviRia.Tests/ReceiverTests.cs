using LanviRia.Classes;
using LanviRia.Properties;
using Xunit;

namespace LanviRia.Tests
{
    [Collection("Plugin")]
    public class ReceiverTests
    {
        [Fact]
        public void EmailQueryBindsRecordAndSetKeywordTagsIt()
        {
            HostDatabase.CreateFresh();
            HostDatabase.AddAddress("other@example.com", null, "Otto", "Anders");
            int myID = HostDatabase.AddAddress("max@example.com", "max.privat@example.org", "Max", "Muster", "Muster GmbH");
            Settings.Default.Priority1EmailField = "EMail2";
            try
            {
                Receiver myReceiver = new Receiver("EMail1 LIKE 'max@example.com' OR EMail2 LIKE 'max@example.com'");

                Assert.Equal(myID, myReceiver.CurrentAddressID);
                Assert.Equal("Max", myReceiver.FirstName);
                Assert.Equal("Muster", myReceiver.LastName);
                Assert.Equal("Muster GmbH", myReceiver.CompanyName);
                Assert.Equal("max@example.com", myReceiver.EmailAddress);
                Assert.Equal("max.privat@example.org", myReceiver.NewsletterRecipientAddress);

                Assert.Equal("", myReceiver.SetKeyword("Newsletter.Abmeldung.7"));
                Assert.Equal(new[] { "Newsletter.Abmeldung.7" }, HostDatabase.KeywordsOf(myID));
            }
            finally
            {
                Settings.Default.Priority1EmailField = "";
            }
        }
    }
}
