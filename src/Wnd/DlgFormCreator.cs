/*
 * Builds a signup form from address fields. On Load, every field of the Addresses table goes into
 * exactly one of two sorted list boxes, depending on whether its logical name is in the saved
 * SelectedFields setting. Buttons and double-clicks move the selected item between the lists. On
 * OK, the heading and the chosen fields are encoded into a single string and passed to
 * AlnedexBrowser.CreateForm, and the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRia.Classes;
using DevExpress.XtraEditors;
using Cobra.Common;
using Cobra.Common.Database.Schema;

namespace LanviRia.Wnd
{
    public class DlgFormCreator : DevExpress.XtraEditors.XtraForm
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox eHeading;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button bRemoveField;
        private System.Windows.Forms.Button bAddField;
        private System.Windows.Forms.ListBox lbUsedFields;
        private System.Windows.Forms.ListBox lbAvailableFields;
        private System.ComponentModel.IContainer components = null;

        public DlgFormCreator()
        {
            InitializeComponent();
        }
        
        private void DlgFormCreator_Load(object sender, EventArgs e)
        {
            LoadPersonalizationFields();
        }

        /// <summary>
        /// Lade die verfügbaren Personalisierungsfelder aus der Addresses-Tabelle in die Auswahllisten. 
        /// </summary>
        private void LoadPersonalizationFields() {
            // A field counts as used when its logical name is one of the ';'-separated entries of
            // SelectedFields. For example, "Email;Name;" puts Email and Name into the used list.
            string selectedFields = LanviRia.Properties.Settings.Default.SelectedFields;

            // Display names become the visible text and logical names become the values, which
            // CreateForm later sends together.
            foreach (FieldInfo field in TableInfo.Addresses.FieldCollection) 
            {
                MyListBoxItem theField = new MyListBoxItem();
                theField.Text = field.DisplayName;
                theField.Value = field.LogicalName;
                if ((";" + selectedFields).Contains(";" + theField.Value + ";"))
                {
                    lbUsedFields.Items.Add(theField);
                    continue;
                }
                lbAvailableFields.Items.Add(theField);
            }
        }
        /// <summary>
        /// btnCancel is also the CancelButton, so Escape goes through this handler too.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void bRemoveField_Click(object sender, EventArgs e)
        {
            RemovePersonalizationField();
        }
        /// <summary>
        /// With nothing selected the cast yields null and nothing moves. The item is added to the
        /// other list before it is removed from this one, so it is never in neither list.
        /// </summary>
        private void RemovePersonalizationField()
        {
            try
            {
                MyListBoxItem theSelectedItem = (MyListBoxItem)lbUsedFields.SelectedItem;
                if (theSelectedItem != null)
                {
                    lbAvailableFields.Items.Add(theSelectedItem);
                    lbUsedFields.Items.Remove(theSelectedItem);
                }

            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler in Modul RemovePersonalizationField: " + ex.ToString());
            }
        }
        private void bAddField_Click(object sender, EventArgs e)
        {
            AddPersonalizationField();
        }
        /// <summary>
        /// Mirror of RemovePersonalizationField, moving the selection from available to used; the
        /// same null rule and order apply.
        /// </summary>
        private void AddPersonalizationField()
        {
            try
            {
                MyListBoxItem theSelectedItem = (MyListBoxItem)lbAvailableFields.SelectedItem;
                if (theSelectedItem != null)
                {
                    lbUsedFields.Items.Add(theSelectedItem);
                    lbAvailableFields.Items.Remove(theSelectedItem);
                }

            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("Fehler in Modul AddPersonalizationField: " + ex.ToString());
            }
        }

        private void lbUsedFields_DoubleClick(object sender, EventArgs e)
        {
            RemovePersonalizationField();
        }

        private void lbAvailableFields_DoubleClick(object sender, EventArgs e)
        {
            AddPersonalizationField();
        }

        /// <summary>
        /// Since CreateForm always returns true, OK always closes the dialog after the form has
        /// been created.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (CreateForm())
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }
        /// <summary>
        /// Erstellt das Formular
        /// </summary>
        private bool CreateForm()
        {
            // Each used field is encoded as "Value|Text;" in list order. Two fields Email/E-Mail
            // and Name/Name give "Email|E-Mail;Name|Name;". An empty heading or an empty list is
            // passed on unchanged.
            string heading = eHeading.Text;
            string fields = "";
            foreach (MyListBoxItem theField in lbUsedFields.Items)
            {
                fields += theField.Value + "|" + theField.Text + ";";
            }

            AlnedexBrowser theAlnedexBrowser = new AlnedexBrowser();
            theAlnedexBrowser.CreateForm(heading, fields);
            return true;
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
            this.label5 = new System.Windows.Forms.Label();
            this.eHeading = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.bRemoveField = new System.Windows.Forms.Button();
            this.bAddField = new System.Windows.Forms.Button();
            this.lbUsedFields = new System.Windows.Forms.ListBox();
            this.lbAvailableFields = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Überschrift";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(12, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(70, 13);
            this.label5.TabIndex = 20;
            this.label5.Text = "Überschrift";
            // 
            // eHeading
            // 
            this.eHeading.Location = new System.Drawing.Point(89, 64);
            this.eHeading.Name = "eHeading";
            this.eHeading.Size = new System.Drawing.Size(347, 21);
            this.eHeading.TabIndex = 21;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(12, 121);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 22;
            this.label2.Text = "Feldauswahl";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(23, 147);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(381, 13);
            this.label3.TabIndex = 23;
            this.label3.Text = "Wählen Sie die Felder, die in Ihrem Anmeldeformular abgefragt werden sollen:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(23, 35);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(269, 13);
            this.label4.TabIndex = 24;
            this.label4.Text = "Geben Sie eine Überschrift für Ihr Anmeldeformular ein";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOK.Location = new System.Drawing.Point(114, 379);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(106, 23);
            this.btnOK.TabIndex = 26;
            this.btnOK.Text = "Erstellen";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(231, 379);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(106, 23);
            this.btnCancel.TabIndex = 25;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label6.Location = new System.Drawing.Point(273, 182);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(85, 13);
            this.label6.TabIndex = 32;
            this.label6.Text = "Gewählte Felder";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label7.Location = new System.Drawing.Point(26, 182);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(94, 13);
            this.label7.TabIndex = 31;
            this.label7.Text = "Verfügbare Felder";
            // 
            // bRemoveField
            // 
            this.bRemoveField.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.bRemoveField.Location = new System.Drawing.Point(183, 311);
            this.bRemoveField.Name = "bRemoveField";
            this.bRemoveField.Size = new System.Drawing.Size(84, 23);
            this.bRemoveField.TabIndex = 29;
            this.bRemoveField.Text = "< Entfernen";
            this.bRemoveField.UseVisualStyleBackColor = true;
            this.bRemoveField.Click += new System.EventHandler(this.bRemoveField_Click);
            // 
            // bAddField
            // 
            this.bAddField.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.bAddField.Location = new System.Drawing.Point(183, 201);
            this.bAddField.Name = "bAddField";
            this.bAddField.Size = new System.Drawing.Size(84, 23);
            this.bAddField.TabIndex = 28;
            this.bAddField.Text = "Hinzufügen >";
            this.bAddField.UseVisualStyleBackColor = true;
            this.bAddField.Click += new System.EventHandler(this.bAddField_Click);
            // 
            // lbUsedFields
            // 
            this.lbUsedFields.FormattingEnabled = true;
            this.lbUsedFields.Location = new System.Drawing.Point(273, 200);
            this.lbUsedFields.Name = "lbUsedFields";
            this.lbUsedFields.Size = new System.Drawing.Size(151, 134);
            this.lbUsedFields.Sorted = true;
            this.lbUsedFields.TabIndex = 30;
            this.lbUsedFields.DoubleClick += new System.EventHandler(this.lbUsedFields_DoubleClick);
            // 
            // lbAvailableFields
            // 
            this.lbAvailableFields.FormattingEnabled = true;
            this.lbAvailableFields.Location = new System.Drawing.Point(26, 201);
            this.lbAvailableFields.Name = "lbAvailableFields";
            this.lbAvailableFields.Size = new System.Drawing.Size(151, 134);
            this.lbAvailableFields.Sorted = true;
            this.lbAvailableFields.TabIndex = 27;
            this.lbAvailableFields.DoubleClick += new System.EventHandler(this.lbAvailableFields_DoubleClick);
            // 
            // DlgFormCreator
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(453, 414);
            this.ControlBox = false;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.bRemoveField);
            this.Controls.Add(this.bAddField);
            this.Controls.Add(this.lbUsedFields);
            this.Controls.Add(this.lbAvailableFields);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.eHeading);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DlgFormCreator";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "News & Mail Service - Anmeldeformular erstellen";
            this.Load += new System.EventHandler(this.DlgFormCreator_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
