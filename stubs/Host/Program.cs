/*
 * Stand-in for the host CRM program: opens the stand-in address database (path from the first
 * argument, else host.db beside the exe, made from schema and sample data when missing), registers
 * the host services, and shows the main window with the addresses (their keywords and newsletter
 * flag) and the contacts. Its menu calls the plug-in's start class.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.GridControls;
using Cobra.Common.GridControls.Interfaces;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string myFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host.db");
            CobraMain.OpenDatabase(Path.GetFullPath(myFile));
            // points the plug-in at the mailing service stand-in named in App.config
            LanviRia.Properties.Settings.Default.LocatorUrl = ConfigurationManager.AppSettings["LocatorUrl"];
            LanviRia.Properties.Settings.Default.LocatorFallbackUrl = ConfigurationManager.AppSettings["LocatorFallbackUrl"];
            LanviRia.Properties.Settings.Default.AlnedexDomain = ConfigurationManager.AppSettings["AlnedexDomain"];
            Application.EnableVisualStyles();
            HostWindow myWindow = new HostWindow();
            CobraMain.MainWindow = myWindow;
            Application.Run(myWindow);
        }
    }

    public class HostWindow : Form
    {
        private readonly DataGridView myAddresses = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private readonly DataGridView myContacts = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private readonly GridController myGrids = (GridController)CobraMain.Container.ResolveType<IGridController>();

        public HostWindow()
        {
            Text = "Adressen";
            Size = new Size(1000, 650);
            SplitContainer mySplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, SplitterDistance = 380 };
            mySplit.Panel1.Controls.Add(myAddresses);
            mySplit.Panel2.Controls.Add(myContacts);
            MenuStrip myMenu = new MenuStrip();
            ToolStripMenuItem myPlugin = new ToolStripMenuItem("News && Mail Service");
            myPlugin.DropDownItems.Add("Mailing-Berichte...", null, (s, e) => LanviRia.Start.ShowMailings());
            myPlugin.DropDownItems.Add("Anmeldeformulare...", null, (s, e) => LanviRia.Start.ShowForms());
            myPlugin.DropDownItems.Add("Abmeldungen importieren...", null, (s, e) => LanviRia.Start.ShowRemovalImport());
            myPlugin.DropDownItems.Add("Einstellungen...", null, (s, e) => LanviRia.Start.ShowSettings());
            ToolStripMenuItem myView = new ToolStripMenuItem("Ansicht");
            myView.DropDownItems.Add("Alle Adressen", null, (s, e) => myGrids.ToggleQuery(false));
            myView.DropDownItems.Add("Recherche", null, (s, e) => myGrids.ToggleQuery(true));
            myMenu.Items.Add(myView);
            myMenu.Items.Add(myPlugin);
            Controls.Add(mySplit);
            Controls.Add(myMenu);
            MainMenuStrip = myMenu;
            myGrids.Reloaded += aTable => LoadGrids();
            LoadGrids();
        }

        // the address grid shows only the queried addresses while the query is on
        private void LoadGrids()
        {
            myAddresses.DataSource = Read("SELECT A.*, (SELECT group_concat(K.TEXT, '; ') FROM ADDRESS_KEYWORDS AK JOIN KEYWORDS K ON K.ID = AK.KEYWORDID"
                + " WHERE AK.ADDRESSID = A.ID) AS Stichworte FROM ADDRESSES A"
                + (myGrids.QueryOnly ? " WHERE A.ID IN (SELECT QUERIED_ID FROM QUERYTABLE)" : "") + " ORDER BY A.ID");
            myContacts.DataSource = Read("SELECT * FROM CONTACTS ORDER BY ID");
            Text = myGrids.QueryOnly ? "Adressen (Recherche)" : "Adressen";
        }

        private static DataTable Read(string aSql)
        {
            DataTable myTable = new DataTable();
            using (DbCommand myCommand = CobraMain.Connection.CreateCommand())
            {
                myCommand.CommandText = aSql;
                using (DbDataReader myReader = myCommand.ExecuteReader())
                {
                    myTable.Load(myReader);
                }
            }
            return myTable;
        }
    }
}
