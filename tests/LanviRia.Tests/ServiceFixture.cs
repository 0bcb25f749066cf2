/*
 * Starts the mailing service script with python3 once for the collection, on four free loopback
 * ports, with its own work folder and a single account, and waits for its first output line to
 * report it ready. Its certificate is then added to the user's trusted roots through cert-sync,
 * since the locator URL is reached over HTTPS. After that, the settings are pointed at the
 * service. Tests fetch pages with Get and start mailings with Send; Dispose kills the process and
 * removes the certificate again.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using LanviRia.Classes;

namespace LanviRia.Tests
{
    // starts the mailing service stand-in (stubs/mailservice/mailservice.py) once for all tests and points the settings at it
    public class ServiceFixture : IDisposable
    {
        public const string UserName = "demo";
        public const string Password = "geheim";
        public const int Credits = 1000;
        /// <summary>
        /// Each port is requested from the system separately, one per service endpoint.
        /// </summary>
        public readonly int HttpPort = FreePort(), HttpsPort = FreePort(), TcpPort = FreePort(), TlsPort = FreePort();
        public readonly string WorkDir = Path.Combine(Path.GetTempPath(), "mailservice-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Eight hex characters of a GUID give the certificate a fresh name for each run.
        /// </summary>
        public readonly string CertPath, CertName = "mailservice-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".test";
        private readonly Process mService;

        public ServiceFixture()
        {
            CertPath = Path.Combine(WorkDir, "cert.pem");
            // The format numbers are out of order: {9} is the HTTPS port. The account is given as
            // user:password:1:credits.
            ProcessStartInfo myStart = new ProcessStartInfo("python3", string.Format(
                "\"{0}\" --http {1} --https {9} --tcp {2} --tls {3} --work \"{4}\" --account {5}:{6}:1:{7} --pace 0.4 --cert-name {8}",
                Path.Combine(UI.RepoRoot(), "stubs", "mailservice", "mailservice.py"), HttpPort, TcpPort, TlsPort, WorkDir, UserName, Password, Credits, CertName, HttpsPort));
            myStart.UseShellExecute = false;
            myStart.RedirectStandardOutput = true;
            mService = Process.Start(myStart);
            // Blocks until the process writes its first line, and yields null if it exits without
            // one.
            string myLine = mService.StandardOutput.ReadLine();
            if (myLine == null || !myLine.StartsWith("mailservice ready"))
            {
                throw new InvalidOperationException("mailing service stand-in did not start: " + myLine);
            }//if
            // Imports the certificate at CertPath into the user's store and waits for that before
            // the settings are used.
            Process.Start("cert-sync", "--quiet --user \"" + CertPath + "\"").WaitForExit();
            UseSettings(false);
        }

        // the plug-in's settings pointed at the stand-in; aUseSSL chooses TLS
        public void UseSettings(bool aUseSSL)
        {
            Properties.Settings mySettings = Properties.Settings.Default;
            // The locator is reached over HTTPS, with the fallback set to the same address; the
            // other service calls go over plain HTTP.
            mySettings.LocatorUrl = "https://localhost:" + HttpsPort + "/svinfo/alnedex4cobra/";
            mySettings.LocatorFallbackUrl = mySettings.LocatorUrl;
            mySettings.AlnedexDomain = "http://127.0.0.1:" + HttpPort;
            // Tests that change the credentials call this again to put these back.
            mySettings.UserName = UserName;
            mySettings.Password = Password;
            mySettings.UseSSL = aUseSSL;
        }

        // GET of a path or of a link out of a mail (its host is replaced by the stand-in's), without following redirects
        public string Get(string aPathOrUrl, out int aStatus, out string aLocation)
        {
            string myUrl = Regex.Replace(aPathOrUrl.Replace("&amp;", "&"), "^(https?://[^/]+)?", "http://127.0.0.1:" + HttpPort);
            HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(myUrl);
            // With redirects off, a test can check the status and Location itself.
            myRequest.AllowAutoRedirect = false;
            HttpWebResponse myResponse;
            try
            {
                myResponse = (HttpWebResponse)myRequest.GetResponse();
            }
            catch (WebException ex)
            {
                // Error statuses throw, but their response is read all the same, so 4xx and 5xx
                // bodies are returned too.
                myResponse = (HttpWebResponse)ex.Response;
            }//try
            using (myResponse)
            using (StreamReader myReader = new StreamReader(myResponse.GetResponseStream()))
            {
                aStatus = (int)myResponse.StatusCode;
                aLocation = myResponse.Headers["Location"];
                return myReader.ReadToEnd();
            }//using
        }

        public string Get(string aPathOrUrl)
        {
            int myStatus;
            string myLocation;
            return Get(aPathOrUrl, out myStatus, out myLocation);
        }

        // sends a mailing to the given addresses ("email" or "email;ID", ID = position + 1 unless given) and waits for aStatus (null: no wait)
        public string Send(string aSubject, string aStatus, params string[] anEmails)
        {
            AlnedexClient myClient = new AlnedexHelper().GetAlnedexClient();
            DataTable myList = new DataTable();
            myList.Columns.Add("email");
            myList.Columns.Add("ID");
            for (int i = 0; i < anEmails.Length; i++)
            {
                // ";" plus the position is always appended before splitting, so "a;17" keeps ID
                // 17, while a second entry "b" becomes "b;2" and gets ID 2.
                string[] myParts = (anEmails[i] + ";" + (i + 1)).Split(';');
                myList.Rows.Add(myParts[0], myParts[1]);
            }//for
            MessageDefinition myMessage = new MessageDefinition { FromAddress = "info@firma.example", SubjectLine = aSubject, PlainText = "Hallo",
                HtmlText = "<html><body><a href=\"http://www.firma.example/angebot\">Angebot</a></body></html>" };
            string myJobID = myClient.SendMailing(myMessage, myList);
            // Polls about every 100 ms for up to 100 tries; with aStatus null the loop ends at
            // once.
            for (int i = 0; aStatus != null && i < 100 && myClient.RetrieveJobInformation(myJobID).Status != aStatus; i++)
            {
                Thread.Sleep(100);
            }//for
            if (aStatus != null)
            {
                // If the wait ran out, the test fails here.
                Xunit.Assert.Equal(aStatus, myClient.RetrieveJobInformation(myJobID).Status);
            }//if
            return myJobID;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped right away so the
            // service can bind it.
            TcpListener myListener = new TcpListener(IPAddress.Loopback, 0);
            myListener.Start();
            int myPort = ((IPEndPoint)myListener.LocalEndpoint).Port;
            myListener.Stop();
            return myPort;
        }

        public void Dispose()
        {
            // Any failure during cleanup is swallowed, so disposal never fails the test run.
            try
            {
                // The process is killed, then given up to five seconds to exit.
                mService.Kill();
                mService.WaitForExit(5000);
                // each run has its own certificate name, since Mono trusts only one certificate per subject; drop it again
                X509Store myStore = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                myStore.Open(OpenFlags.ReadWrite);
                // Removes the certificate loaded from CertPath.
                myStore.Remove(new X509Certificate2(CertPath));
                myStore.Close();
            }
            catch (Exception)
            {
            }//try
        }
    }
}
