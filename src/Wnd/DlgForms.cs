/*
 * Fills a list of sign-up forms from the newsletter server when the dialog loads, and lets the
 * user create a new form or open a selected one for editing. Loading asks AlnedexHelper for an
 * AlnedexClient and reports connection problems before closing. Otherwise it turns each
 * FormInformation into a row of ID, heading, entry count and new-entry count. Selection changes
 * enable editing for a single row and enable the import button only when that row's entry count is
 * not "0". Editing hands the selected form ID to AlnedexBrowser, and a successful creation closes
 * this dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRia.Classes;
using LanviRia.Properties;
using DevExpress.XtraEditors;

namespace LanviRia.Wnd
{
    public class DlgForms : DevExpress.XtraEditors.XtraForm
    {
        #region Designer
        /// <summary>
        /// Column order matters: the handlers read the form ID from the item text and the entry
        /// count from SubItems[2], so reordering the columns changes what they read.
        /// </summary>
        private System.Windows.Forms.ListView lvForms;
        private ColumnHeader FormID;
        private ColumnHeader FormName;
        private ColumnHeader SignUps;
        private ColumnHeader NewSignUps;
        private Button bCreateForm;
        private Button bEditForm;
        private Button bImportData;

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.lvForms = new System.Windows.Forms.ListView();
            this.FormID = new System.Windows.Forms.ColumnHeader();
            this.FormName = new System.Windows.Forms.ColumnHeader();
            this.SignUps = new System.Windows.Forms.ColumnHeader();
            this.NewSignUps = new System.Windows.Forms.ColumnHeader();
            this.bCreateForm = new System.Windows.Forms.Button();
            this.bEditForm = new System.Windows.Forms.Button();
            this.bImportData = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvForms
            // 
            this.lvForms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FormID,
            this.FormName,
            this.SignUps,
            this.NewSignUps});
            this.lvForms.FullRowSelect = true;
            this.lvForms.GridLines = true;
            this.lvForms.Location = new System.Drawing.Point(12, 12);
            this.lvForms.Name = "lvForms";
            this.lvForms.Size = new System.Drawing.Size(671, 269);
            this.lvForms.TabIndex = 1;
            this.lvForms.UseCompatibleStateImageBehavior = false;
            this.lvForms.View = System.Windows.Forms.View.Details;
            this.lvForms.SelectedIndexChanged += new System.EventHandler(this.lvForms_SelectedIndexChanged);
            // 
            // FormID
            // 
            this.FormID.Text = "Formular ID";
            this.FormID.Width = 120;
            // 
            // FormName
            // 
            this.FormName.Text = "Überschrift";
            this.FormName.Width = 168;
            // 
            // SignUps
            // 
            this.SignUps.Text = "Einträge";
            this.SignUps.Width = 100;
            // 
            // NewSignUps
            // 
            this.NewSignUps.Text = "Neue Einträge";
            this.NewSignUps.Width = 100;
            // 
            // bCreateForm
            // 
            this.bCreateForm.Location = new System.Drawing.Point(12, 287);
            this.bCreateForm.Name = "bCreateForm";
            this.bCreateForm.Size = new System.Drawing.Size(137, 33);
            this.bCreateForm.TabIndex = 2;
            this.bCreateForm.Text = "Neues Formular...";
            this.bCreateForm.UseVisualStyleBackColor = true;
            this.bCreateForm.Click += new System.EventHandler(this.bCreateForm_Click);
            // 
            // bEditForm
            // 
            this.bEditForm.Enabled = false;
            this.bEditForm.Location = new System.Drawing.Point(155, 287);
            this.bEditForm.Name = "bEditForm";
            this.bEditForm.Size = new System.Drawing.Size(137, 33);
            this.bEditForm.TabIndex = 3;
            this.bEditForm.Text = "Formular bearbeiten...";
            this.bEditForm.UseVisualStyleBackColor = true;
            this.bEditForm.Click += new System.EventHandler(this.bEditForm_Click);
            // 
            // bImportData
            // 
            this.bImportData.Enabled = false;
            this.bImportData.Location = new System.Drawing.Point(546, 287);
            this.bImportData.Name = "bImportData";
            this.bImportData.Size = new System.Drawing.Size(137, 33);
            this.bImportData.TabIndex = 4;
            this.bImportData.Text = "Einträge importieren...";
            this.bImportData.UseVisualStyleBackColor = true;
            // 
            // DlgForms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(694, 331);
            this.Controls.Add(this.bImportData);
            this.Controls.Add(this.bEditForm);
            this.Controls.Add(this.bCreateForm);
            this.Controls.Add(this.lvForms);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgForms";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "News & Mail Service Formulare";
            this.Load += new System.EventHandler(this.DlgForms_Load);
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructor / Destructor
        public DlgForms()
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

        private void DlgForms_Load(object sender, EventArgs e)
        {
            LoadSignUpFormList();
        }

        private void LoadSignUpFormList()
        {
            lvForms.Items.Clear();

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
                    // The saved LastFormImport setting is passed to the server, and a null result
                    // counts as a failure whose details come from the client.
                    List<FormInformation> forms = alnedex.RetrieveForms(Settings.Default.LastFormImport);

                    if (forms == null)
                    {
                        XtraMessageBox.Show(alnedex.GetErrorDetails());
                        this.DialogResult = DialogResult.None;
                        this.Close();
                        return;
                    }
                    foreach (Classes.FormInformation f in forms)
                    {
                        // The item text holds the form ID, followed by the trimmed heading, entry
                        // count and new-entry count as sub-items 1 to 3.
                        ListViewItem item = new ListViewItem(f.ID);
                        item.SubItems.Add(f.Heading.Trim());
                        item.SubItems.Add(f.ResponseCount);
                        item.SubItems.Add(f.NewSignUpCount);
                        lvForms.Items.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    string s = ex.ToString();
                    DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul LoadSignUpFormList: " + s);
                }
            }
        }
 
        private void bCreateForm_Click(object sender, EventArgs e)
        {
            DlgFormCreator dlg = new DlgFormCreator();
            DialogResult result = dlg.ShowDialog();
            dlg.Dispose();
            // On OK this dialog closes instead of reloading, so a newly created form appears only
            // the next time the list is opened.
            if (result == DialogResult.OK)
            {
                this.Close();
            }
        }

        private void lvForms_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Both buttons are reset first, so deselecting or selecting several rows leaves
                // them disabled.
                bEditForm.Enabled = false;
                bImportData.Enabled = false;

                if (lvForms.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvForms.SelectedItems[0];
                    string signups = item.SubItems[2].Text;

                    bEditForm.Enabled = true;

                    // Import depends on the literal column text: "0" keeps it disabled, while "12"
                    // or any other text enables it.
                    if (signups != "0")
                    {
                        bImportData.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul lvJobs_SelectedIndexChanged: " + ex.ToString());
            }
        }

        private void bEditForm_Click(object sender, EventArgs e)
        {
            try
            {
                // This relies on the edit button being enabled only for a single selection; with
                // nothing selected the index throws and the message below is shown.
                ListViewItem item = lvForms.SelectedItems[0];
                string id = item.Text;

                Classes.AlnedexBrowser alnedex = new AlnedexBrowser();
                alnedex.EditForm(id);
            }
            catch (Exception ex)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Fehler in Modul bEditForm_Click: " + ex.ToString());
            }
        }
        #endregion
    }
}
