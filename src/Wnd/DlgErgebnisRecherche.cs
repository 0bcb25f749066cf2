/*
 * Runs a results search for one sent mailing. The link list is fetched from the mail service on
 * Load, and the chosen search is downloaded as a text log after confirmation. The address IDs
 * parsed from that log replace the contents of the unit of work's query table, and the grid is
 * then switched to show them. The JobID passed to the constructor drives both downloads. Every
 * failure is reported in a message box and leaves the dialog open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRia.Classes;
using DevExpress.XtraEditors;
using Cobra.Common.GridControls.Interfaces;
using Cobra.Common;
using Cobra.Common.Database.Schema;


namespace LanviRia.Wnd
{
    public class DlgErgebnisRecherche : DevExpress.XtraEditors.XtraForm
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button BCancel;
        private System.Windows.Forms.Button Bok;
        private System.Windows.Forms.RadioButton RBOpens;
        private System.Windows.Forms.RadioButton RBClicksOnLink;
        private System.Windows.Forms.ComboBox LLinks;
        private System.Windows.Forms.RadioButton RBClicksOnAnyLink;
        private System.Windows.Forms.Label LJobID;
        private System.Windows.Forms.RadioButton RBRemovals;
        /// <summary>
        /// Only released in Dispose; InitializeComponent never assigns it, so it stays null here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set once in the constructor and read by the Load handler and PerformRecherche; it is
        /// never changed afterwards.
        /// </summary>
        public string JobID { get; private set; }

        /// <summary>
        /// The link list is not fetched here but in the Load handler, so constructing the dialog
        /// does no network work.
        /// </summary>
        public DlgErgebnisRecherche(string aJobID)
        {
            InitializeComponent();
            this.JobID = aJobID;
            LJobID.Text = JobID;
        }

        /// <summary>
        /// Fills the link combo box and enables or disables the click options according to what
        /// DownloadLinks returns.
        /// </summary>
        private void LoadLinklist(string aJobID)
        {
            LLinks.Items.Clear();
            string tmpLinks = DownloadLinks(aJobID);
            // On empty data, both click options are disabled and a single placeholder entry is
            // selected, so the combo box still shows something.
            if (string.IsNullOrEmpty(tmpLinks))
            {   // Das EmailJob hat noch keine Self-Tracking-Information aufgezeichnet
                this.RBClicksOnLink.Enabled = false;
                this.RBClicksOnAnyLink.Enabled = false;
                LLinks.Items.Add("Keine Daten vorhanden");
                LLinks.SelectedIndex = 0;
                this.LLinks.Enabled = false;
                return;
            }
            // DownloadLinks reports failures as text beginning with "Fehler" instead of throwing,
            // so that prefix is how errors are told apart from data.
            if (tmpLinks.StartsWith("Fehler"))
            {
                this.LLinks.Enabled = false;
                XtraMessageBox.Show(tmpLinks);
                return;
            }
           
            // Splitting on both CR and LF with RemoveEmptyEntries drops the empty pieces between
            // them, so "a\r\nb\r\n" yields two links.
            var links = tmpLinks.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // This can still be zero when the text held nothing but line breaks.
            if (links.Length < 1)
            {   
                this.LLinks.Enabled = false;
            }
            else
            {
                this.LLinks.Enabled = true;
            }
            foreach (var link in links)
            {
                // Removes the job markers from each line. The JobID-specific forms go first so the
                // whole query part is removed; any leftover bare "?job=" or "?j=" marker is removed
                // after that.
                string theLinkUrl = link;
                theLinkUrl = theLinkUrl.Replace("?j="+aJobID, "");
                theLinkUrl = theLinkUrl.Replace("?job=" + aJobID, "");
                theLinkUrl = theLinkUrl.Replace("?job=", "");
                theLinkUrl = theLinkUrl.Replace("?j=", "");
                LLinks.Items.Add(theLinkUrl);
            }
        }

        /// <summary>
        /// Credentials come from fresh AlnedexHelper instances. Service errors are turned into a
        /// returned "Fehler: …" string, which LoadLinklist checks for.
        /// </summary>
        private string DownloadLinks(string aJobID)
        {
            LLinks.Items.Clear();
            AlnedexHelper alnedexHelper = new AlnedexHelper();

            string userName = alnedexHelper.GetUserName();
            string passwort = alnedexHelper.GetPassword();

            AlnedexClient theAlnedexClient = alnedexHelper.GetAlnedexClient();
            if (theAlnedexClient == null)
            {
                return "Fehler: Links können nicht geladen werden - " + alnedexHelper.LastError;
            }
            theAlnedexClient.UserName = userName;
            theAlnedexClient.Password = passwort;
            string clickedLinks = theAlnedexClient.RetrieveSpecialQuery(aJobID, "GetClickedLinks", "");
            if (theAlnedexClient.HasError())
            {
                return "Fehler: Links können nicht geladen werden - " + theAlnedexClient.GetErrorDetails();
            }
            return clickedLinks;
        }


        private void DlgErgebnisRecherche_Load(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            LoadLinklist(JobID);
            Cursor = Cursors.Default;
        }

        private void Bok_Click(object sender, EventArgs e)
        {
            // Confirms before anything happens, because the search below empties the query table;
            // Cancel leaves the current query untouched.
            var dlgResult = XtraMessageBox.Show("Achtung: Die bestehende Recherche wird aufgehoben.", "Recherche", MessageBoxButtons.OKCancel);
            if (dlgResult == DialogResult.Cancel) return;
           
            // Each radio button maps to a query type string that is passed as-is to
            // RetrieveSpecialQuery. Only the single-link search sends a link argument.
            if (RBOpens.Checked)
                PerformRecherche("CobraViewsResult", "");
            else if (this.RBClicksOnAnyLink.Checked)
                PerformRecherche("CobraClicksOnAnyLink", "");
            else if (this.RBClicksOnLink.Checked)
            {
                // Convert.ToString turns a null SelectedItem into an empty string, so having no
                // selection is caught by the check below.
                string link = Convert.ToString(LLinks.SelectedItem);
                if (string.IsNullOrEmpty(link))
                {
                    XtraMessageBox.Show("Bitte wählen Sie einen Link.");
                    return;
                }
                PerformRecherche("CobraClicksOnLink", link);
            }
            else if (this.RBRemovals.Checked)
                PerformRecherche("CobraRemovals", "");
        }

        private void PerformRecherche(string aType, string aLink)
        {
            string logFile = "";
            // Lets pending UI messages run before the blocking download starts.
            Application.DoEvents();
            List<int> addressIDs;
            try
            {
                logFile = DownloadLogFile(this.JobID, aType, aLink);
                // An empty result also arrives when DownloadLogFile has already shown a service
                // error, because it returns "" in that case.
                if (string.IsNullOrEmpty(logFile))
                {
                    XtraMessageBox.Show("Es wurden keine Einträge gefunden. Dies kann vorkommen, wenn noch keine Daten vorliegen oder wenn die " +
                        "Click/View Verfolgung ausgeschaltet bzw. auf 'anynom' gestellt wurde.");
                    return;
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler beim Download:" + ex.ToString());
                return;
            }


            addressIDs = new List<int>();
            try
            {
                // Each line is split on ';' and needs at least three fields. A shorter line, or a
                // non-numeric first or second field, throws inside the inner try; that entry is
                // reported and skipped, and the loop goes on.
                var entries = logFile.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string entry in entries)
                {
                    var splitted = entry.Split(new char[] { ';' });
                    try
                    {
                        int addrID = Convert.ToInt32(splitted[0]);
                        int jobID = Convert.ToInt32(splitted[1]);
                        string timestamp = splitted[2];
                        // The address ID of the first field is collected; the second and third
                        // fields are read but not used.
                        addressIDs.Add(addrID);
                    }
                    catch (Exception)
                    {
                        XtraMessageBox.Show("Fehler beim Parsen von folgendem Eintrag: '"+entry+"'. Der Datensatz wird bei der Recherche nicht berücksichtigt.");
                    }
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler beim Parsen:" + ex.ToString());
                return;
            }
            if (addressIDs.Count < 1)
            {
                XtraMessageBox.Show("Es wurden keine Einträge gefunden.");
            }
            else
            {
                 try
                {
                    // Deletes every row of the query table first, then inserts one row per
                    // collected ID in log order, so duplicate IDs are inserted more than once.
                    string tableName = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.QueryTableName;
                    string sql = String.Format("Delete FROM {0}", tableName);
                    CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.ExecuteNonQuery(sql);

                    addressIDs.ForEach(address =>
                    {
                        sql = "INSERT INTO " + tableName + " ([QUERIED_ID]) VALUES (" + address + ")";
                        CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.ExecuteNonQuery(sql);
                    });

                    // Gridview anzeigen
                    IGridController theGridController = CobraMain.Container.ResolveType<IGridController>();
                    // Runs only after all inserts have succeeded. Any exception before this point
                    // leaves the dialog open with an error message.
                    theGridController.ToggleQuery(true);

                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("Fehler: " + Convert.ToString(ex));
                    return;
                }
                // The dialog closes with OK only on this success path; the empty and error paths
                // return early and leave it open.
                this.DialogResult = DialogResult.OK;
                Close();


            }
        }

        /// <summary>
        /// Shows the service error itself and returns "" so PerformRecherche handles the failure
        /// like an empty result.
        /// </summary>
        private string DownloadLogFile(string aJobID, string aType, string aLink)
        {
            AlnedexHelper alnedexHelper = new AlnedexHelper();

            string userName = alnedexHelper.GetUserName();
            string passwort = alnedexHelper.GetPassword();

            AlnedexClient theAlnedexClient = alnedexHelper.GetAlnedexClient();
            if (theAlnedexClient == null)
            {
                XtraMessageBox.Show("Fehler: Daten können nicht geladen werden - " + alnedexHelper.LastError);
                return "";
            }
            theAlnedexClient.UserName = userName;
            theAlnedexClient.Password = passwort;
            string log = theAlnedexClient.RetrieveSpecialQuery(aJobID, aType, aLink);
            if (theAlnedexClient.HasError())
            {
                XtraMessageBox.Show("Fehler: Daten können nicht geladen werden - " + theAlnedexClient.GetErrorDetails());
                return "";
            }

            return log;
        }

        private void LLinks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking a link also selects the matching radio button, so the choice in the combo
            // box takes effect on Ok. The placeholder shown without link data selects nothing,
            // since the option is disabled then.
            if (RBClicksOnLink.Enabled)
            {
                RBClicksOnLink.Checked = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.BCancel = new System.Windows.Forms.Button();
            this.Bok = new System.Windows.Forms.Button();
            this.RBOpens = new System.Windows.Forms.RadioButton();
            this.RBClicksOnLink = new System.Windows.Forms.RadioButton();
            this.LLinks = new System.Windows.Forms.ComboBox();
            this.RBClicksOnAnyLink = new System.Windows.Forms.RadioButton();
            this.LJobID = new System.Windows.Forms.Label();
            this.RBRemovals = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Recherche für Job ";
            // 
            // BCancel
            // 
            this.BCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BCancel.Location = new System.Drawing.Point(291, 199);
            this.BCancel.Name = "BCancel";
            this.BCancel.Size = new System.Drawing.Size(90, 30);
            this.BCancel.TabIndex = 5;
            this.BCancel.Text = "Abbrechen";
            this.BCancel.UseVisualStyleBackColor = true;
            // 
            // Bok
            // 
            this.Bok.Location = new System.Drawing.Point(193, 199);
            this.Bok.Name = "Bok";
            this.Bok.Size = new System.Drawing.Size(92, 30);
            this.Bok.TabIndex = 4;
            this.Bok.Text = "Ok";
            this.Bok.UseVisualStyleBackColor = true;
            this.Bok.Click += new System.EventHandler(this.Bok_Click);
            // 
            // RBOpens
            // 
            this.RBOpens.AutoSize = true;
            this.RBOpens.Checked = true;
            this.RBOpens.Location = new System.Drawing.Point(16, 46);
            this.RBOpens.Name = "RBOpens";
            this.RBOpens.Size = new System.Drawing.Size(286, 17);
            this.RBOpens.TabIndex = 6;
            this.RBOpens.TabStop = true;
            this.RBOpens.Text = "Adressen recherchieren, die die E-Mail geöffnet haben";
            this.RBOpens.UseVisualStyleBackColor = true;
            // 
            // RBClicksOnLink
            // 
            this.RBClicksOnLink.AutoSize = true;
            this.RBClicksOnLink.Location = new System.Drawing.Point(16, 94);
            this.RBClicksOnLink.Name = "RBClicksOnLink";
            this.RBClicksOnLink.Size = new System.Drawing.Size(326, 17);
            this.RBClicksOnLink.TabIndex = 7;
            this.RBClicksOnLink.Text = "Adressen recherchieren, die auf folgenden Link geklickt haben:";
            this.RBClicksOnLink.UseVisualStyleBackColor = true;
            // 
            // LLinks
            // 
            this.LLinks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LLinks.FormattingEnabled = true;
            this.LLinks.Location = new System.Drawing.Point(31, 129);
            this.LLinks.Name = "LLinks";
            this.LLinks.Size = new System.Drawing.Size(518, 21);
            this.LLinks.TabIndex = 8;
            this.LLinks.SelectedIndexChanged += new System.EventHandler(this.LLinks_SelectedIndexChanged);
            // 
            // RBClicksOnAnyLink
            // 
            this.RBClicksOnAnyLink.AutoSize = true;
            this.RBClicksOnAnyLink.Location = new System.Drawing.Point(15, 70);
            this.RBClicksOnAnyLink.Name = "RBClicksOnAnyLink";
            this.RBClicksOnAnyLink.Size = new System.Drawing.Size(300, 17);
            this.RBClicksOnAnyLink.TabIndex = 9;
            this.RBClicksOnAnyLink.Text = "Adressen recherchieren, die auf einen Link geklickt haben";
            this.RBClicksOnAnyLink.UseVisualStyleBackColor = true;
            // 
            // LJobID
            // 
            this.LJobID.AutoSize = true;
            this.LJobID.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.LJobID.Location = new System.Drawing.Point(106, 13);
            this.LJobID.Name = "LJobID";
            this.LJobID.Size = new System.Drawing.Size(58, 13);
            this.LJobID.TabIndex = 10;
            this.LJobID.Text = "<JobID>";
            // 
            // RBRemovals
            // 
            this.RBRemovals.AutoSize = true;
            this.RBRemovals.Location = new System.Drawing.Point(16, 166);
            this.RBRemovals.Name = "RBRemovals";
            this.RBRemovals.Size = new System.Drawing.Size(273, 17);
            this.RBRemovals.TabIndex = 11;
            this.RBRemovals.Text = "Adressen recherchieren, die sich abgemeldet haben";
            this.RBRemovals.UseVisualStyleBackColor = true;
            // 
            // DlgErgebnisRecherche
            // 
            this.AcceptButton = this.Bok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BCancel;
            this.ClientSize = new System.Drawing.Size(574, 241);
            this.ControlBox = false;
            this.Controls.Add(this.RBRemovals);
            this.Controls.Add(this.LJobID);
            this.Controls.Add(this.RBClicksOnAnyLink);
            this.Controls.Add(this.LLinks);
            this.Controls.Add(this.RBClicksOnLink);
            this.Controls.Add(this.RBOpens);
            this.Controls.Add(this.BCancel);
            this.Controls.Add(this.Bok);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DlgErgebnisRecherche";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ergebnisrecherche";
            this.Load += new System.EventHandler(this.DlgErgebnisRecherche_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
