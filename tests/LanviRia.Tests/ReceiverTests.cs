/*
 * Builds a Receiver from a filter on the address table and checks the fields it binds and which
 * mail column Priority1EmailField makes the newsletter recipient. It also checks that SetKeyword
 * tags the record, then walks a Receiver built from a list of IDs.
 */
using System.Collections.Generic;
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
            // A second record makes the filter pick one.
            int myOther = HostDatabase.AddAddress("other@example.com", null, "Otto", "Anders");
            int myID = HostDatabase.AddAddress("max@example.com", "max.privat@example.org", "Max", "Muster", "Muster GmbH");
            // With priority on EMail2, NewsletterRecipientAddress is expected from EMail2 while
            // EmailAddress stays EMail1.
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

                // An empty string back means the keyword was set.
                Assert.Equal("", myReceiver.SetKeyword("Newsletter.Abmeldung.7"));
                Assert.Equal(new[] { "Newsletter.Abmeldung.7" }, HostDatabase.KeywordsOf(myID));

                // an ID listed twice is visited twice, then the cursor ends
                Receiver myCursor = new Receiver(new List<int> { myID, myOther, myID });
                List<int> myVisited = new List<int> { myCursor.CurrentAddressID };
                // The cap of ten steps ends the loop even if IsEOF never turns true.
                for (int i = 0; i < 10 && !myCursor.IsEOF; i++)
                {
                    myCursor.MoveNext();
                    if (!myCursor.IsEOF)
                    {
                        myVisited.Add(myCursor.CurrentAddressID);
                    }//if
                }//for
                Assert.Equal(new[] { myID, myOther, myID }, myVisited);
            }
            finally
            {
                // Reset because every test shares the settings.
                Settings.Default.Priority1EmailField = "";
            }
        }
    }
}
