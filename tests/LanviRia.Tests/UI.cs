using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace LanviRia.Tests
{
    // test helper: acts on dialogs the way a user would, and catches the pages the plug-in opens
    public static class UI
    {
        // runs aAction on the first visible form of type T as soon as it is shown (also when modal)
        public static void WhenShown<T>(Action<T> aAction) where T : Form
        {
            System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer { Interval = 50 };
            myTimer.Tick += (aSender, anArgs) =>
            {
                foreach (Form myForm in Application.OpenForms)
                {
                    if (myForm is T && myForm.Visible)
                    {
                        myTimer.Stop();
                        myTimer.Dispose();
                        aAction((T)myForm);
                        return;
                    }//if
                }//foreach
            };
            myTimer.Start();
        }

        // answers the credentials dialog (DlgSettings) with the service's user and password and OK
        public static void AnswerCredentials()
        {
            WhenShown<Wnd.DlgSettings>(aSettings =>
            {
                Find<TextBox>(aSettings, "EUserName").Text = ServiceFixture.UserName;
                Find<TextBox>(aSettings, "EPassword").Text = ServiceFixture.Password;
                Find<Button>(aSettings, "BOk").PerformClick();
            });
        }

        // the checkout's root folder, the one holding LanviRia.slnx
        public static string RepoRoot()
        {
            string myRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(myRoot, "LanviRia.slnx")))
            {
                myRoot = Path.GetDirectoryName(myRoot.TrimEnd(Path.DirectorySeparatorChar));
            }//while
            return myRoot;
        }

        public static T Find<T>(Control aForm, string aName) where T : Control
        {
            return (T)aForm.Controls.Find(aName, true)[0];
        }

        // puts the system browser stand-in (stubs/browser/xdg-open) first on PATH; returns the folder it keeps the pages in
        public static string CatchBrowser()
        {
            string myPages = Path.Combine(Path.GetTempPath(), "pages-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_OPEN_DIR", myPages);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(RepoRoot(), "stubs", "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
            return myPages;
        }

        // the text of the aNumber-th page opened in the browser stand-in (0 = first), waiting for it
        public static string OpenedPage(string aPages, int aNumber)
        {
            string myUrls = Path.Combine(aPages, "urls.txt");
            for (int i = 0; i < 100 && (!File.Exists(myUrls) || File.ReadAllLines(myUrls).Length <= aNumber); i++)
            {
                Thread.Sleep(100);
            }//for
            return File.ReadAllText(Path.Combine(aPages, "opened-" + aNumber + ".html"));
        }
    }
}
