/*
 * Shows recent mailings from the newsletter server with their status and offers actions for the
 * selected one: the delivery report, cancelling, resuming, importing results and researching them.
 * Loading gets an AlnedexClient through AlnedexHelper, fetches the jobs, turns each English server
 * status into the German text shown in the grid and adds one row per job. The selection handler
 * then decides which buttons are visible or enabled by matching that German text, so the two
 * status switches must stay in step. Each action re-reads the job ID from the selected row and
 * calls AlnedexBrowser, AlnedexClient or a further dialog. Only a successful cancel reloads the list.
 */
using DevExpress.XtraEditors;
using Cobra.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRia.Classes;
using LanviRia.Properties;

namespace LanviRia.Wnd
{
    public class DlgMailings : DevExpress.XtraEditors.XtraForm
    {
        #region Designer
        /// <summary>
        /// Columns are ID, subject, recipients, status and date. The handlers read the recipient
        /// count from SubItems[2] and the displayed status from SubItems[3].
        /// </summary>
        private System.Windows.Forms.ListView lvJobs;
        private Button bViewDeliveryReport;
        /// <summary>
        /// Starts hidden in the designer, so enabling it on selection does not make it visible.
        /// </summary>
        private Button BLog;
        private Button BStopMailing;
        private Button BSync;
        private Label label1;

        private System.ComponentModel.IContainer components = null;
        private ColumnHeader JobID;
        private ColumnHeader RecipientCount;
        private ColumnHeader Status;
        private ColumnHeader SubmitDate;
        /// <summary>
        /// Sits at the same position as BStopMailing; the selection handler keeps at most one of
        /// the two visible.
        /// </summary>
        private Button BResumeMailing;
        private Button BRecherche;
        private ColumnHeader Subject;
        private PictureBox pictureBox1;
        private Label label7;

        private void InitializeComponent()
        {
            this.lvJobs = new System.Windows.Forms.ListView();
            this.JobID = new System.Windows.Forms.ColumnHeader();
            this.Subject = new System.Windows.Forms.ColumnHeader();
            this.RecipientCount = new System.Windows.Forms.ColumnHeader();
            this.Status = new System.Windows.Forms.ColumnHeader();
            this.SubmitDate = new System.Windows.Forms.ColumnHeader();
            this.bViewDeliveryReport = new System.Windows.Forms.Button();
            this.BLog = new System.Windows.Forms.Button();
            this.BStopMailing = new System.Windows.Forms.Button();
            this.BSync = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.BResumeMailing = new System.Windows.Forms.Button();
            this.BRecherche = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lvJobs
            // 
            this.lvJobs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.JobID,
            this.Subject,
            this.RecipientCount,
            this.Status,
            this.SubmitDate});
            this.lvJobs.FullRowSelect = true;
            this.lvJobs.GridLines = true;
            this.lvJobs.Location = new System.Drawing.Point(12, 83);
            this.lvJobs.Name = "lvJobs";
            this.lvJobs.Size = new System.Drawing.Size(609, 269);
            this.lvJobs.TabIndex = 0;
            this.lvJobs.UseCompatibleStateImageBehavior = false;
            this.lvJobs.View = System.Windows.Forms.View.Details;
            this.lvJobs.SelectedIndexChanged += new System.EventHandler(this.lvJobs_SelectedIndexChanged);
            // 
            // JobID
            // 
            this.JobID.Text = "Job ID";
            this.JobID.Width = 120;
            // 
            // Subject
            // 
            this.Subject.Text = "Betreff";
            this.Subject.Width = 168;
            // 
            // RecipientCount
            // 
            this.RecipientCount.Text = "Empfänger";
            this.RecipientCount.Width = 100;
            // 
            // Status
            // 
            this.Status.Text = "Status";
            this.Status.Width = 100;
            // 
            // SubmitDate
            // 
            this.SubmitDate.Text = "Datum";
            this.SubmitDate.Width = 100;
            // 
            // bViewDeliveryReport
            // 
            this.bViewDeliveryReport.Enabled = false;
            this.bViewDeliveryReport.Location = new System.Drawing.Point(12, 358);
            this.bViewDeliveryReport.Name = "bViewDeliveryReport";
            this.bViewDeliveryReport.Size = new System.Drawing.Size(107, 33);
            this.bViewDeliveryReport.TabIndex = 1;
            this.bViewDeliveryReport.Text = "Bericht...";
            this.bViewDeliveryReport.UseVisualStyleBackColor = true;
            this.bViewDeliveryReport.Click += new System.EventHandler(this.bViewDeliveryReport_Click);
            // 
            // BLog
            // 
            this.BLog.Enabled = false;
            this.BLog.Location = new System.Drawing.Point(127, 358);
            this.BLog.Name = "BLog";
            this.BLog.Size = new System.Drawing.Size(107, 33);
            this.BLog.TabIndex = 2;
            this.BLog.Text = "Versandprotokoll...";
            this.BLog.UseVisualStyleBackColor = true;
            this.BLog.Visible = false;
            this.BLog.Click += new System.EventHandler(this.BLog_Click);
            // 
            // BStopMailing
            // 
            this.BStopMailing.Enabled = false;
            this.BStopMailing.Location = new System.Drawing.Point(240, 358);
            this.BStopMailing.Name = "BStopMailing";
            this.BStopMailing.Size = new System.Drawing.Size(107, 33);
            this.BStopMailing.TabIndex = 3;
            this.BStopMailing.Text = "Stornieren";
            this.BStopMailing.UseVisualStyleBackColor = true;
            this.BStopMailing.Visible = false;
            this.BStopMailing.Click += new System.EventHandler(this.BStopMailing_Click);
            // 
            // BSync
            // 
            this.BSync.Enabled = false;
            this.BSync.Location = new System.Drawing.Point(399, 358);
            this.BSync.Name = "BSync";
            this.BSync.Size = new System.Drawing.Size(107, 33);
            this.BSync.TabIndex = 4;
            this.BSync.Text = "Ergebnisimport...";
            this.BSync.UseVisualStyleBackColor = true;
            this.BSync.Click += new System.EventHandler(this.BSync_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(334, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Für folgende Newsletter liegen Versandberichte und Ergebnisse vor:";
            // 
            // BResumeMailing
            // 
            this.BResumeMailing.Enabled = false;
            this.BResumeMailing.Location = new System.Drawing.Point(240, 358);
            this.BResumeMailing.Name = "BResumeMailing";
            this.BResumeMailing.Size = new System.Drawing.Size(107, 33);
            this.BResumeMailing.TabIndex = 6;
            this.BResumeMailing.Text = "Fortsetzen";
            this.BResumeMailing.UseVisualStyleBackColor = true;
            this.BResumeMailing.Visible = false;
            this.BResumeMailing.Click += new System.EventHandler(this.BResumeMailing_Click);
            // 
            // BRecherche
            // 
            this.BRecherche.Enabled = false;
            this.BRecherche.Location = new System.Drawing.Point(512, 358);
            this.BRecherche.Name = "BRecherche";
            this.BRecherche.Size = new System.Drawing.Size(107, 33);
            this.BRecherche.TabIndex = 7;
            this.BRecherche.Text = "Recherche...";
            this.BRecherche.UseVisualStyleBackColor = true;
            this.BRecherche.Click += new System.EventHandler(this.BRecherche_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.Reports;
            this.pictureBox1.Location = new System.Drawing.Point(13, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(38, 28);
            this.pictureBox1.TabIndex = 26;
            this.pictureBox1.TabStop = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Tahoma", 16F);
            this.label7.Location = new System.Drawing.Point(52, 18);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(169, 27);
            this.label7.TabIndex = 25;
            this.label7.Text = "Versandberichte";
            // 
            // DlgMailings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 400);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.BRecherche);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.BSync);
            this.Controls.Add(this.BLog);
            this.Controls.Add(this.bViewDeliveryReport);
            this.Controls.Add(this.lvJobs);
            this.Controls.Add(this.BResumeMailing);
            this.Controls.Add(this.BStopMailing);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgMailings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Versandberichte";
            this.Load += new System.EventHandler(this.DlgMailings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructor / Destructor
        public DlgMailings()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methodes

        private void DlgMailings_Load(object sender, EventArgs e)
        {
            LoadMailingsList();
        }

        private void LoadMailingsList()
        {
            lvJobs.Items.Clear();

            Classes.AlnedexHelper helper = new Classes.AlnedexHelper();
            Classes.AlnedexClient alnedex = helper.GetAlnedexClient();
            // A null client means no connection. An empty LastError gets the generic message,
            // "cancel" shows nothing, and any other text is shown as is; in every case the dialog
            // then closes.
            if (alnedex == null)
            {
                if (helper.LastError == "")
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("Keine Verbindung zum 'News & Mail Service' Server möglich. Bitte probieren Sie es später noch einmal oder kontaktieren Sie den Support.");
                }
                else
                {
                    if (helper.LastError != "cancel")
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(helper.LastError);
                    }
                }
                this.Close();
            }
            else
            {
                try
                {
                    // The client is called with 50. A null list counts as a failure: the client's
                    // error details are shown and the form closes before any rows are added.
                    List<JobInformation> joblist = alnedex.RetrieveJobs(50);

                    if (joblist == null)
                    {
                        XtraMessageBox.Show(alnedex.GetErrorDetails());
                        this.DialogResult = DialogResult.None;
                        this.Close();
                        return;
                    }

                    foreach (Classes.JobInformation job in joblist)
                    {
                        ListViewItem item = new ListViewItem(job.JobID);
                        string status = job.Status;
                        // Maps server status to display text, and unlisted values are shown
                        // unchanged. For example, "Waiting" becomes "Wartestatus", which the
                        // selection handler does not list, so that row gets the default button
                        // set.
                        switch (status)
                        {
                            case "Finished":
                                status = "Versendet";
                                break;
                            case "Delivering":
                                status = "Im Versand";
                                break;
                            case "Waiting":
                                status = "Wartestatus";
                                break;
                            case "Paused":
                                status = "Pausiert";
                                break;
                            case "Scheduled":
                                status = "Eingetragen";
                                break;
                            case "Canceled":
                                status = "Abgebrochen";
                                break;
                            case "Ready to go":
                                status = "Terminiert";
                                break;
                        }
                        // The row layout must match the indexes used by the handlers: subject at
                        // 1, recipients at 2, status at 3 and date at 4.
                        item.SubItems.Add(job.Subject.Trim());
                        item.SubItems.Add(job.RecipientCount);
                        item.SubItems.Add(status);
                        item.SubItems.Add(job.SubmitDate);
                        lvJobs.Items.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    string s = ex.ToString();
                    DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul LoadMailingsList: " + s);
                }
            }
        }

        private void bViewDeliveryReport_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the report for the selected job ID through AlnedexBrowser; nothing happens
                // unless exactly one row is selected.
                if (lvJobs.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvJobs.SelectedItems[0];
                    string jobid = item.Text;

                    Classes.AlnedexBrowser alnedex = new AlnedexBrowser();
                    alnedex.ShowReportForJob(jobid);
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler beim Anzeigen des Versandberichts: " + ex.ToString());
            }
        }

        private void BLog_Click(object sender, EventArgs e)
        {
            if (lvJobs.SelectedItems.Count == 1)
            {
                ListViewItem item = lvJobs.SelectedItems[0];
                string jobid = item.Text;

                Classes.AlnedexBrowser alnedex = new AlnedexBrowser();
                alnedex.ShowLogForJob(jobid);
            }
        }

        private void lvJobs_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // With zero or several rows selected nothing changes, so the buttons keep the
                // state left by the last single selection.
                if (lvJobs.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvJobs.SelectedItems[0];
                    // Matches the German display text written by LoadMailingsList, not the raw
                    // server status.
                    string status = item.SubItems[3].Text;

                    BSync.Enabled = false;

                    // "Versendet" enables result import and research. "Im Versand" and
                    // "Terminiert" show cancel, and "Pausiert" shows resume. Research is enabled
                    // for all but "Terminiert" and unlisted statuses, and import stays disabled
                    // for everything except "Versendet" because it was switched off just above.
                    switch (status)
                    {
                        case "Versendet":
                            BStopMailing.Visible = false;
                            BResumeMailing.Visible = false;
                            BSync.Enabled = true;
                            BRecherche.Enabled = true;
                            break;
                        case "Im Versand":
                            BStopMailing.Visible = true;
                            BStopMailing.Enabled = true;
                            BResumeMailing.Visible = false;
                            BRecherche.Enabled = true;
                            break;
                        case "Pausiert":
                            BStopMailing.Visible = false;
                            BResumeMailing.Visible = true;
                            BResumeMailing.Enabled = true;
                            BRecherche.Enabled = true;
                            break;
                        case "Terminiert":
                            BStopMailing.Visible = true;
                            BStopMailing.Enabled = true;
                            BResumeMailing.Visible = false;
                            BRecherche.Enabled = false;
                            break;
                        default:
                            BStopMailing.Visible = false;
                            BResumeMailing.Visible = false;
                            BRecherche.Enabled = false;
                            break;
                    }

                    // The report and log buttons are enabled for every status once a single row is
                    // chosen.
                    bViewDeliveryReport.Enabled = true;
                    BLog.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul lvJobs_SelectedIndexChanged: " + ex.ToString());
            }
        }

        private void BResumeMailing_Click(object sender, EventArgs e)
        {
            try
            {
                if (lvJobs.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvJobs.SelectedItems[0];
                    string jobid = item.Text;

                    // A fresh client is fetched for each action. On failure, an empty LastError
                    // gets the generic message and any other text is shown, and then the handler
                    // stops.
                    Classes.AlnedexHelper helper = new Classes.AlnedexHelper();
                    Classes.AlnedexClient alnedex = helper.GetAlnedexClient();
                    if (alnedex == null)
                    {
                        if (helper.LastError == "")
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show("Keine Verbindung zum 'News & Mail Service' Server möglich. Bitte probieren Sie es später noch einmal oder kontaktieren Sie den Support.");
                        }
                        else
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(helper.LastError);
                        }
                        return;
                    }
                    // The list is not reloaded after resuming, so the row keeps showing "Pausiert"
                    // until the dialog is opened again.
                    alnedex.ResumeMailing(jobid);
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul BResumeMailing_Click: " + ex.ToString());
            }
        }

        private void BStopMailing_Click(object sender, EventArgs e)
        {
            try
            {
                if (lvJobs.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvJobs.SelectedItems[0];
                    string jobid = item.Text;

                    // Answering No returns before the server is contacted; only Yes continues.
                    DialogResult result = XtraMessageBox.Show("Möchten Sie den Auftrag '" + jobid + "' wirklich stornieren?\n\nAchtung: Ein abgebrochenes Mailing kann nicht neu gestarted werden.", "News & Mail Service", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No) return;

                    Classes.AlnedexHelper helper = new Classes.AlnedexHelper();
                    Classes.AlnedexClient alnedex = helper.GetAlnedexClient();
                    if (alnedex == null)
                    {
                        if (helper.LastError == "")
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show("Keine Verbindung zum 'News & Mail Service' Server möglich. Bitte probieren Sie es später noch einmal oder kontaktieren Sie den Support.");
                        }
                        else
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(helper.LastError);
                        }
                        return;
                    }
                    // CancelMailing reports success as a bool. On success the list is reloaded
                    // from the server, so the row picks up its new status.
                    if (alnedex.CancelMailing(jobid))
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("Der Auftrag mit der Nummer'" + jobid + "' wurde erfolgreich storniert.");
                        LoadMailingsList();
                    }
                    else
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show("Bei der Stornierung des Auftrags mit der Nummer'" + jobid + "' trat ein Fehler auf!");
                    }
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul BStopMailing_Click: " + ex.ToString());
            }
        }

        private void BSync_Click(object sender, EventArgs e)
        {
            try
            {
                if (lvJobs.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvJobs.SelectedItems[0];
                    string jobid = item.Text;
                    // The recipient count is parsed from the grid text, so "1250" becomes 1250.
                    // Text that is not a whole number makes Convert.ToInt32 throw, and the catch
                    // below reports it.
                    string receipients = item.SubItems[2].Text;

                    DlgErgebnisImport dlg = new DlgErgebnisImport(jobid, Convert.ToInt32(receipients));
                    // The import dialog is shown with CobraMain.MainWindow as its owner.
                    dlg.ShowDialog(CobraMain.MainWindow);
                    dlg.Dispose();
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul BSync_Click: " + ex.ToString());
            }
        }

        private void BRecherche_Click(object sender, EventArgs e)
        {
            try
            {
                if (lvJobs.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvJobs.SelectedItems[0];
                    string jobid = item.Text;

                    DlgErgebnisRecherche dlg = new DlgErgebnisRecherche(jobid);
                    DialogResult result = dlg.ShowDialog();
                    dlg.Dispose();
                    // An OK result from the research dialog closes this dialog as well.
                    if (result == DialogResult.OK)
                    {
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul  BRecherche_Click: " + ex.ToString());
            }
        }
        #endregion
    }
}
