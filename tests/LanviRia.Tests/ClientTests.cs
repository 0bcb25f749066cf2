/*
 * Runs each public AlnedexClient call against the shared ServiceFixture service and checks the
 * results the client parses from its replies. A test sends a mailing and polls the job status with
 * WaitFor until it reaches the expected state. It then reads delivery, tracking and statistics
 * data back through the client, and reads the merged copy each recipient got through the fixture's
 * "/debug/message" page. Several tests switch the fixture to TLS settings for a part of the test
 * and switch back in a finally block. That way a failed assertion cannot leave the next test on
 * TLS.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LanviRia.Classes;
using Xunit;

namespace LanviRia.Tests
{
    // the public AlnedexClient calls against the mailing service stand-in, reached through the locator
    [Collection("Plugin")]
    public class ClientTests
    {
        /// <summary>
        /// Shared by every class in the "Plugin" collection, so xUnit runs those classes one at a
        /// time against the same service and the same settings.
        /// </summary>
        private readonly ServiceFixture mService;

        public ClientTests(ServiceFixture aService)
        {
            mService = aService;
            // xUnit builds a new instance for each test, so every test starts from the plain
            // (non-TLS) settings, even when an earlier test failed before its own finally block
            // ran.
            mService.UseSettings(false);
        }

        private static AlnedexClient Client()
        {
            // A fresh client is built on each call, so it uses whatever settings UseSettings last
            // put in force; the TLS tests rely on this when they call Client() again after
            // switching.
            AlnedexClient myClient = new AlnedexHelper().GetAlnedexClient();
            Assert.NotNull(myClient);
            return myClient;
        }

        private static MessageDefinition Message(string aSubject)
        {
            MessageDefinition myMessage = new MessageDefinition();
            myMessage.FromAddress = "info@firma.example";
            myMessage.SubjectLine = aSubject;
            myMessage.PlainText = "Hallo [Vorname]";
            myMessage.HtmlText = "<html><body><p>Hallo [Vorname]</p><a href=\"http://www.firma.example/angebot\">Angebot</a></body></html>";
            return myMessage;
        }

        // "email;ID;Vorname" rows
        private static DataTable Recipients(params string[] aRows)
        {
            DataTable myTable = new DataTable();
            myTable.Columns.Add("email");
            myTable.Columns.Add("ID");
            myTable.Columns.Add("Vorname");
            foreach (string myRow in aRows)
            {
                // Split gives one value per column in the order email, ID, Vorname; a row with
                // more than three fields makes Rows.Add throw, and a row with fewer leaves the
                // remaining columns empty.
                myTable.Rows.Add(myRow.Split(';'));
            }//foreach
            return myTable;
        }

        private static JobInformation WaitFor(AlnedexClient aClient, string aJobID, string aStatus)
        {
            JobInformation myInfo = aClient.RetrieveJobInformation(aJobID);
            // The first read plus at most 40 more, 250 ms apart, gives a job about 10 seconds to
            // reach the status before the assertion below fails with the last status seen.
            for (int i = 0; i < 40 && myInfo.Status != aStatus; i++)
            {
                Thread.Sleep(250);
                myInfo = aClient.RetrieveJobInformation(aJobID);
            }//for
            Assert.Equal(aStatus, myInfo.Status);
            return myInfo;
        }

        private string Link(string aMail, string aPattern)
        {
            // Returns the first quoted http link in the message that contains aPattern, stopping
            // at the closing quote; aPattern is used as a regular expression, and an empty string
            // comes back when nothing matches.
            return Regex.Match(aMail, "http://[^\"]*" + aPattern + "[^\"]*").Value;
        }

        [Fact]
        public void SendMailingDeliversMergedCopiesAndJobFiguresFollowTheRules()
        {
            // Unlike the MIME test, this folder path ends in a backslash.
            string myImages = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "\\bilder\\";
            Directory.CreateDirectory(myImages);
            File.WriteAllBytes(Path.Combine(myImages, "logo.gif"), new byte[] { 71, 73, 70, 56, 57, 97 });
            MessageDefinition myMessage = Message("Angebot für [Vorname]");
            // The image is referenced by a relative path that must be rewritten to a cid:
            // reference naming the same file.
            myMessage.HtmlText = myMessage.HtmlText.Replace("</p>", "<img src=\"bilder/logo.gif\"></p>");
            myMessage.HTMLImageLocationFolder = myImages;
            AlnedexClient myClient = Client();

            // Three kinds of recipient in one job: a deliverable address, an address whose host
            // does not resolve, and a malformed address with two @ signs.
            string myJob = myClient.SendMailing(myMessage, Recipients("anna@firma.example;11;Anna", "bob@nowhere.invalid;12;Bob", "carl@@firma.example;13;Carl"));

            JobInformation myInfo = WaitFor(myClient, myJob, "Finished");
            Assert.Equal("3", myInfo.RecipientCount);
            Assert.Equal("info@firma.example", myInfo.From);
            JobStatistics myStats = myClient.RetrieveJobStatistics(myJob);
            // Each recipient falls into exactly one bucket, so Success, HostUnknown and OtherError
            // add up to the total of 3.
            Assert.Equal(new[] { "3", "1", "1", "1" }, new[] { myStats.TotalRecipients, myStats.Success, myStats.HostUnknown, myStats.OtherError });
            // The delivery codes line up with the buckets above: 0 for delivered, 2 for host
            // unknown, 7 for the malformed address.
            Assert.Equal(new[] { "anna@firma.example 0", "bob@nowhere.invalid 2", "carl@@firma.example 7" },
                myClient.RetrieveDeliveryLog(myJob).Select(l => l.EmailAddress + " " + l.DeliveryResult));
            Assert.Equal("250 Successfully sent", myClient.RetrieveTestMessageResult(myJob).ResultExplanation);
            // The fixture returns the copy exactly as it was merged for one recipient, so
            // placeholders, subject and embedded image can be checked on that copy.
            string myCopy = mService.Get("/debug/message?job=" + myJob + "&email=anna@firma.example");
            Assert.Contains("Hallo Anna", myCopy);
            Assert.Contains("Subject: Angebot für Anna", myCopy);
            Assert.Contains("src=\"cid:logo.gif\"", myCopy);
            // The image part must follow its Content-ID header after one blank line, with the
            // file's bytes in base64.
            Assert.Contains("Content-ID: <logo.gif>" + Environment.NewLine + Environment.NewLine + "R0lGODlh", myCopy);
            // The copy carries a removal link with the job ID and the recipient's address; the
            // spam test turns this link off with InsertRemovalLink.
            Assert.Contains("/removal.aspx?ID=" + myJob + "&LEA=anna@firma.example", myCopy);
            // An unknown job gives no status and no success figure; the concatenation is empty
            // only when both are empty or null.
            Assert.Equal("", myClient.RetrieveJobInformation("99999").Status + myClient.RetrieveJobStatistics("99999").Success);
        }

        [Fact]
        public void MimeCodeEmbedsTheFoldersImagesInShortLinesAndEncodesTextOnRequest()
        {
            // the image folder is named without a trailing backslash and also holds a file that is no image
            string myImages = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "\\bilder";
            Directory.CreateDirectory(myImages);
            // 600 bytes become 800 base64 characters, which must be wrapped over several lines.
            File.WriteAllBytes(Path.Combine(myImages, "foto.jpg"), new byte[600]);
            File.WriteAllBytes(Path.Combine(myImages, "Thumbs.db"), new byte[50]);
            MessageDefinition myMessage = Message("Grüße aus Köln");
            myMessage.HtmlText = "<html><body><img src=\"bilder/foto.jpg\"></body></html>";
            myMessage.PlainText = "Schöne Grüße";
            myMessage.HTMLImageLocationFolder = myImages;
            myMessage.EncodeBase64 = true;

            // Needs no client or service; the MIME text is built locally from the message
            // definition and the folder.
            string myMime = myMessage.GetMimeCode();

            Assert.Contains("src=\"cid:foto.jpg\"", myMime);
            // No run of 77 base64 characters may appear, so every encoded line is at most 76
            // characters long.
            Assert.DoesNotMatch("[A-Za-z0-9+/=]{77}", myMime);
            // Every part boundary line must be followed directly by a Content-Type header.
            Assert.DoesNotMatch("------=_MSG_PART_1\r?\n(?!Content-Type)", myMime);
            // The non-ASCII subject must appear as UTF-8 bytes in base64, in the exact form built
            // here.
            Assert.Contains("Subject: =?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Grüße aus Köln")) + "=?=", myMime);
            // With EncodeBase64 set, the plain text body follows its transfer-encoding line and a
            // blank line as base64 of its UTF-8 bytes.
            Assert.Contains("base64" + Environment.NewLine + Environment.NewLine + Convert.ToBase64String(Encoding.UTF8.GetBytes("Schöne Grüße")), myMime);
        }

        [Fact]
        public void TrackingRemovalsAndComplaintsAreRecordedAndRemovedAddressesAreNotMailedAgain()
        {
            AlnedexClient myClient = Client();
            // This overload takes the recipients as semicolon-separated text with a matching
            // header line and a recipient count; every row ends in a semicolon and CRLF.
            string myJob = myClient.SendMailing(Message("Neuigkeiten"), "dora@firma.example;21;Dora;\r\nemil@firma.example;22;Emil;\r\nfrida@firma.example;23;Frida;\r\n", "Email;ID;Vorname;", 3);
            WaitFor(myClient, myJob, "Finished");
            string myDora = mService.Get("/debug/message?job=" + myJob + "&email=dora@firma.example");
            string myEmil = mService.Get("/debug/message?job=" + myJob + "&email=emil@firma.example");
            int myStatus;
            string myLocation;

            // Fetching the tracking pixel records a view and answers 200.
            mService.Get(Link(myDora, "/tu/t.aspx"), out myStatus, out myLocation);
            Assert.Equal(200, myStatus);
            // A tracked click answers with a 302 redirect to the original link target.
            mService.Get(Link(myDora, "T=http://www.firma.example/angebot"), out myStatus, out myLocation);
            Assert.Equal(302, myStatus);
            Assert.Equal("http://www.firma.example/angebot", myLocation);
            // The unsubscribe link also redirects; the page it leads to confirms the removal.
            mService.Get(Link(myEmil, "T=http://www.unsubscribe"), out myStatus, out myLocation);
            Assert.Contains("abgemeldet", mService.Get(myLocation));
            // A complaint is reported straight through the complaint page, without any link in the
            // mail.
            mService.Get("/complaint.aspx?ID=" + myJob + "&LEA=frida@firma.example");

            List<TrackingLogItem> myEvents = myClient.RetrieveTrackingLog(myJob);
            // The unsubscribe counts as a click in the tracking log, while the complaint does not
            // appear there at all.
            Assert.Equal(new[] { "dora@firma.example View", "dora@firma.example Click", "emil@firma.example Click" }, myEvents.Select(e => e.EmailAddress + " " + e.Type));
            // The reply starts with Dora's ID 21 and then the job ID, so the only view is reported
            // with the contact ID taken from the recipient list.
            Assert.StartsWith("21;" + myJob + ";", myClient.RetrieveSpecialQuery(myJob, "CobraViewsResult", ""));
            Assert.Equal(new[] { "emil@firma.example Removal " + myJob, "frida@firma.example Complaint " + myJob },
                myClient.RetrieveDoNotEmailListForJob(myJob).Select(d => d.EmailAddress + " " + d.Type + " " + d.JobID));

            string myMime = new MessageDefinition { FromAddress = "info@firma.example", SubjectLine = "Zweiter Versuch", PlainText = "Hallo" }.GetMimeCode();
            // The second mailing goes to Emil after he unsubscribed, this time sent as ready-made
            // MIME text.
            string myJob2 = myClient.SendMIMEMailing(myMime, "info@firma.example", "emil@firma.example;\r\n", "Email;", "1");
            WaitFor(myClient, myJob2, "Finished");
            // The removed address gets delivery code 6 instead of a delivery.
            Assert.Equal("6", myClient.RetrieveDeliveryLog(myJob2).Single().DeliveryResult);
        }

        [Fact]
        public void SpamCheckRatesTheMessageByRules()
        {
            AlnedexClient myClient = Client();
            MessageDefinition mySpam = Message("GRATIS GEWINN!!!");
            // Turning off the removal link adds the NO_REMOVAL_LINK rule to the score.
            mySpam.InsertRemovalLink = false;

            // An ordinary subject with the removal link in place scores zero.
            Assert.StartsWith("Score: 0.0", myClient.PerformSpamCheck(Message("Unser Herbstprogramm")).Description);
            string myReport = myClient.PerformSpamCheck(mySpam).Description;
            Assert.StartsWith("Score: 6.0 (spam)", myReport);
            Assert.Contains("SUBJECT_ALL_CAPS", myReport);
            Assert.Contains("NO_REMOVAL_LINK", myReport);
        }

        [Fact]
        public void AccountStatCountsDeliveredMailsAlsoOverTls()
        {
            AlnedexClient myClient = Client();
            AccountStatus myBefore = myClient.RetrieveAccountStat();
            // One deliverable and one unresolvable recipient are sent.
            string myJob = myClient.SendMailing(Message("Konto"), Recipients("gert@firma.example;31;Gert", "hans@nowhere.invalid;32;Hans"));
            WaitFor(myClient, myJob, "Finished");

            AccountStatus myAfter = myClient.RetrieveAccountStat();
            Assert.Equal(ServiceFixture.Credits, myAfter.TotalEmailCredits);
            // Only one credit is used for the two recipients, so only the delivered mail is
            // counted; for example, 40 used before gives 41 after.
            Assert.Equal(myBefore.EmailCreditsUsed + 1, myAfter.EmailCreditsUsed);
            // Credits left are always total minus used in the reply.
            Assert.Equal(myAfter.TotalEmailCredits - myAfter.EmailCreditsUsed, myAfter.EmailCreditsLeft);
            mService.UseSettings(true);
            try
            {
                AlnedexClient myTlsClient = Client();
                Assert.Equal(mService.TlsPort, myTlsClient.SSLPort);
                // The TLS connection reads the same account and must see the same used count.
                Assert.Equal(myAfter.EmailCreditsUsed, myTlsClient.RetrieveAccountStat().EmailCreditsUsed);
                Assert.False(myTlsClient.HasError());
            }
            finally
            {
                mService.UseSettings(false);
            }//try
            // Changing the password on the existing client makes the next call fail with the
            // server's login error instead of throwing.
            myClient.Password = "falsch";
            myClient.RetrieveAccountStat();
            Assert.True(myClient.HasError());
            Assert.Equal("Login failed", myClient.GetErrorDetails());
        }

        [Fact]
        public void FallbackLocatorGivesTheTlsPortAndACutReplyEndsInAnError()
        {
            mService.UseSettings(true);
            try
            {
                // The locator is pointed at a port where the test expects no answer, so the client
                // has to take its settings from the fallback.
                Properties.Settings.Default.LocatorUrl = "https://localhost:1/svinfo/alnedex4cobra/";
                AlnedexClient myTlsClient = Client();
                Assert.Equal(mService.TlsPort, myTlsClient.SSLPort);
                Assert.Equal(mService.CertName, myTlsClient.AutothenticationCertificateName);
                Assert.Equal(ServiceFixture.Credits, myTlsClient.RetrieveAccountStat().TotalEmailCredits);
            }
            finally
            {
                mService.UseSettings(false);
            }//try

            // a server that sends the start of a reply and closes the connection
            TcpListener myListener = new TcpListener(IPAddress.Loopback, 0);
            myListener.Start();
            Task.Run(() =>
            {
                using (TcpClient myPeer = myListener.AcceptTcpClient())
                {
                    NetworkStream myStream = myPeer.GetStream();
                    string myRequest = "";
                    // Reads until the request's end marker arrives, since one Read may return only
                    // part of the request.
                    while (!myRequest.Contains("<FinishedXMLStream>"))
                    {
                        byte[] myBuffer = new byte[4096];
                        myRequest += Encoding.UTF8.GetString(myBuffer, 0, myStream.Read(myBuffer, 0, myBuffer.Length));
                    }//while
                    // Only the start of a reply is sent, after which disposing the peer closes the
                    // connection.
                    byte[] myStart = Encoding.UTF8.GetBytes("<RDXML> 10?");
                    myStream.Write(myStart, 0, myStart.Length);
                }//using
            });
            AlnedexClient myClient = new AlnedexClient { ServerIP = "127.0.0.1", ServerPort = ((IPEndPoint)myListener.LocalEndpoint).Port,
                UserName = ServiceFixture.UserName, Password = ServiceFixture.Password, Timeout = 1000 };
            // The 20-second wait makes the test fail rather than hang if the client never returns.
            Assert.True(Task.Run(() => myClient.RetrieveAccountStat()).Wait(20000));
            Assert.True(myClient.HasError());
            myListener.Stop();
        }

        [Fact]
        public void CommandAndReplyFieldsKeepTheirPlaces()
        {
            // Fields are separated by '°'; JobID and RecipientCount must sit at positions 10 and
            // 11, with padding removed by Trim.
            string[] myFields = new RDXMLCommand { JobID = "7", RecipientCount = "3" }.ToXMLString().Split('°');
            // Every value holds a '?', which also appears in the reply framing, so the round trip
            // must keep it inside the field.
            RDXMLResponse mySent = new RDXMLResponse { ResponseString = "Wirklich?", MessageToUser = "Was nun?", UserName = "wer?", JobID = "7", Pwd = "a?b" };
            RDXMLResponse myRead = new RDXMLResponse();
            myRead.CreateFromCrudeString(mySent.ToCrudeString());

            Assert.Equal(new[] { "7", "3" }, new[] { myFields[10].Trim(), myFields[11].Trim() });
            Assert.Equal(new[] { "Wirklich?", "Was nun?", "wer?", "7", "a?b" }, new[] { myRead.ResponseString, myRead.MessageToUser, myRead.UserName, myRead.JobID, myRead.Pwd });
        }

        [Fact]
        public void LongRepliesKeepTheirUmlautsOverTcpAndTls()
        {
            // no valid address: its delivery log row gives it back whole, in a reply read in several parts
            string myAddress = new string('ä', 17000) + "@firma.example";
            AlnedexClient myClient = Client();
            string myJob = myClient.SendMailing(Message("Umlaute"), Recipients(myAddress + ";51;Ö"));
            WaitFor(myClient, myJob, "Finished");

            // A byte split inside a two-byte character would spoil the comparison, so it shows
            // that the parts were joined before decoding.
            Assert.Equal(myAddress, myClient.RetrieveDeliveryLog(myJob).Single().EmailAddress);
            mService.UseSettings(true);
            try
            {
                // The same check over TLS, where the reply arrives through a different stream.
                Assert.Equal(myAddress, Client().RetrieveDeliveryLog(myJob).Single().EmailAddress);
            }
            finally
            {
                mService.UseSettings(false);
            }//try
        }

        [Fact]
        public void PausedMailingStopsAndRetryDeliversTheRest()
        {
            AlnedexClient myClient = Client();
            string myJob = myClient.SendMailing(Message("Pause"), Recipients("p1@firma.example;41;A", "p2@firma.example;42;B", "p3@firma.example;43;C", "p4@firma.example;44;D", "p5@firma.example;45;E", "p6@firma.example;46;F"));

            // The pause is sent right after the send, before all six recipients can be delivered.
            Assert.True(myClient.PauseMailing(myJob));
            int myDelivered = myClient.RetrieveDeliveryLog(myJob).Count;
            // After a second the count must be unchanged, which shows that delivery really stopped
            // rather than just slowed down.
            Thread.Sleep(1000);
            Assert.Equal("Paused", myClient.RetrieveJobInformation(myJob).Status);
            // At most five delivered means at least one recipient was still left when the pause
            // took effect.
            Assert.InRange(myDelivered, 0, 5);
            Assert.Equal(myDelivered, myClient.RetrieveDeliveryLog(myJob).Count);
            Assert.True(myClient.RetryMailing(myJob));
            WaitFor(myClient, myJob, "Finished");
            // The retry delivers the rest, and no recipient appears twice in the log.
            Assert.Equal(6, myClient.RetrieveDeliveryLog(myJob).Count);
            // A finished job cannot be paused, and an unknown job cannot be retried; both calls
            // report false.
            Assert.False(myClient.PauseMailing(myJob));
            Assert.False(myClient.RetryMailing("99999"));
        }

        [Fact]
        public void FormSignUpsBecomeSubmissionsAndContacts()
        {
            AlnedexClient myClient = Client();
            // The login token opens the web pages without a password.
            string myToken = myClient.CreateLoginToken();
            Assert.Contains("Kundenclub", mService.Get("/app/formcreate.aspx?token=" + myToken + "&heading=Kundenclub&fields=Email|E-Mail;Vorname|Vorname;"));
            // The newest form is last in the list.
            FormInformation myForm = myClient.RetrieveForms("").Last();
            Assert.Equal("Kundenclub", myForm.Heading);

            Assert.Contains("Vielen Dank", mService.Get("/form.aspx?id=" + myForm.ID + "&Email=ida@firma.example&Vorname=Ida"));
            Assert.Equal("1", myClient.RetrieveForms("").Single(f => f.ID == myForm.ID).ResponseCount);
            // With a date after every sign-up, no sign-up counts as new.
            Assert.Equal("0", myClient.RetrieveForms("2999-01-01").Single(f => f.ID == myForm.ID).NewSignUpCount);
            // The first argument is left empty here, so the sign-ups are read without it.
            FormSubmission mySubmission = myClient.RetrieveFormSignUps("", myForm.ID).Single();
            Assert.Equal("ida@firma.example", mySubmission.Email);
            // The sign-up refers to a contact that holds the submitted fields.
            Dictionary<string, string> myContact = myClient.RetrieveContact(mySubmission.Contact_ID, "Email;Vorname");
            Assert.Equal("Ida", myContact["Vorname"]);
            Assert.Null(myClient.RetrieveContact("99999", "Email"));
        }

        [Fact]
        public void TrialAccountsAreCreatedOnlyOnceAndOnlyByAnAdmin()
        {
            AlnedexClient myClient = Client();
            string myUser = myClient.CreateTrial("Jana Test", "jana@firma.example", "pw1");

            // The new account's user name is the e-mail address.
            Assert.Equal("jana@firma.example", myUser);
            // A second trial for the same address is refused.
            Assert.Equal("failed", Client().CreateTrial("Jana Test", "jana@firma.example", "pw1"));
            AlnedexClient myTrial = Client();
            myTrial.UserName = myUser;
            myTrial.Password = "pw1";
            // A trial account starts with 100 credits.
            Assert.Equal(100, myTrial.RetrieveAccountStat().TotalEmailCredits);
            // The admin overload needs admin credentials; a trial account is turned away, and the
            // server says why.
            Assert.Equal("failed", myTrial.CreateTrial("Kai", "kai@firma.example", "pw2", "127.0.0.1", myUser, "pw1"));
            Assert.Equal("no admin account", myTrial.GetLastServerResponse());
            Assert.Equal("kai@firma.example", myClient.CreateTrial("Kai", "kai@firma.example", "pw2", "127.0.0.1", ServiceFixture.UserName, ServiceFixture.Password));
        }

        [Fact]
        public void ImportContactsCountsRowsAndKeepsOneCategoryPerName()
        {
            AlnedexClient myClient = Client();
            ContactImportResult myFirst = myClient.ImportContacts("Email;Vorname;", "lea@firma.example;Lea;\r\nmia@firma.example;Mia;\r\n", "Messe 2024");
            ContactImportResult mySecond = myClient.ImportContacts("Email;Vorname;", "nina@firma.example;Nina;\r\n", "Messe 2024");

            Assert.Equal(2, myFirst.RecordCount);
            Assert.Equal(1, mySecond.RecordCount);
            Assert.True(myFirst.ImportFileCategoryID > 0);
            Assert.Equal(myFirst.ImportFileCategoryID, mySecond.ImportFileCategoryID);
            // 33000 rows are sent in one import call, and all of them must be counted.
            string myMany = string.Concat(Enumerable.Range(1, 33000).Select(i => "k" + i + "@firma.example;\r\n"));
            Assert.Equal(33000, myClient.ImportContacts("Email;", myMany, "Messe 2025").RecordCount);
            Assert.False(myClient.HasError());
        }

        [Fact]
        public void LoginTokenOpensTheWebPagesAndDomainKeyIsARealRsaKey()
        {
            AlnedexClient myClient = Client();
            string myToken = myClient.CreateLoginToken();
            int myStatus;
            string myLocation;

            mService.Get("/app/formedit.aspx?token=" + myToken + "&form=99999", out myStatus, out myLocation);
            // A valid token gets as far as the form lookup, so an unknown form gives 404, while a
            // bad token is stopped first with 403.
            Assert.Equal(404, myStatus);
            mService.Get("/app/formedit.aspx?token=falsch&form=99999", out myStatus, out myLocation);
            Assert.Equal(403, myStatus);
            string myKey = myClient.CreateDomainkey("firma.example");
            Assert.StartsWith("alnedex._domainkey.firma.example TXT v=DKIM1; k=rsa; p=", myKey);
            // The part after "p=" is the public key as base64 DER.
            byte[] myDer = Convert.FromBase64String(myKey.Substring(myKey.IndexOf("p=") + 2));
            // The hex dump without dashes must contain this byte sequence, which the test name
            // takes as the mark of an RSA key.
            Assert.Contains("2A864886F70D010101", BitConverter.ToString(myDer).Replace("-", ""));
            // A domain name with a space gives no record.
            Assert.Null(myClient.CreateDomainkey("kein domain"));
        }
    }
}
