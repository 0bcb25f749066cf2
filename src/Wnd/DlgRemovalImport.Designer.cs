namespace LanviRia.Wnd {
    partial class DlgRemovalImport {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.BImport = new System.Windows.Forms.Button();
            this.BCancel = new System.Windows.Forms.Button();
            this.PImportSettings = new System.Windows.Forms.Panel();
            this.cbMarkRemoval = new System.Windows.Forms.CheckBox();
            this.BBuildBeschwerdeKeyword = new System.Windows.Forms.Button();
            this.BBuildAbmeldungsKeyword = new System.Windows.Forms.Button();
            this.EBeschwerdeKeyword = new System.Windows.Forms.TextBox();
            this.EAbmeldungKeyword = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.PImportProgress = new System.Windows.Forms.Panel();
            this.LImportProgress = new System.Windows.Forms.Label();
            this.PBImportProgress = new System.Windows.Forms.ProgressBar();
            this.label4 = new System.Windows.Forms.Label();
            this.BClose = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            this.PImportSettings.SuspendLayout();
            this.PImportProgress.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // BImport
            // 
            this.BImport.Location = new System.Drawing.Point(115, 358);
            this.BImport.Name = "BImport";
            this.BImport.Size = new System.Drawing.Size(111, 33);
            this.BImport.TabIndex = 0;
            this.BImport.Text = "Importieren";
            this.BImport.UseVisualStyleBackColor = true;
            this.BImport.Click += new System.EventHandler(this.BImport_Click);
            // 
            // BCancel
            // 
            this.BCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BCancel.Location = new System.Drawing.Point(232, 358);
            this.BCancel.Name = "BCancel";
            this.BCancel.Size = new System.Drawing.Size(111, 33);
            this.BCancel.TabIndex = 1;
            this.BCancel.Text = "Abbrechen";
            this.BCancel.UseVisualStyleBackColor = true;
            this.BCancel.Click += new System.EventHandler(this.BCancel_Click);
            // 
            // PImportSettings
            // 
            this.PImportSettings.Controls.Add(this.cbMarkRemoval);
            this.PImportSettings.Controls.Add(this.BBuildBeschwerdeKeyword);
            this.PImportSettings.Controls.Add(this.BBuildAbmeldungsKeyword);
            this.PImportSettings.Controls.Add(this.EBeschwerdeKeyword);
            this.PImportSettings.Controls.Add(this.EAbmeldungKeyword);
            this.PImportSettings.Controls.Add(this.label3);
            this.PImportSettings.Controls.Add(this.label2);
            this.PImportSettings.Controls.Add(this.label1);
            this.PImportSettings.Location = new System.Drawing.Point(9, 53);
            this.PImportSettings.Name = "PImportSettings";
            this.PImportSettings.Size = new System.Drawing.Size(454, 281);
            this.PImportSettings.TabIndex = 9;
            // 
            // cbMarkRemoval
            // 
            this.cbMarkRemoval.AutoSize = true;
            this.cbMarkRemoval.Location = new System.Drawing.Point(115, 225);
            this.cbMarkRemoval.Name = "cbMarkRemoval";
            this.cbMarkRemoval.Size = new System.Drawing.Size(248, 17);
            this.cbMarkRemoval.TabIndex = 21;
            this.cbMarkRemoval.Text = "Adresse zusätzlich als \"Abgemeldet\" markieren";
            this.cbMarkRemoval.UseVisualStyleBackColor = true;
            this.cbMarkRemoval.Visible = false;
            // 
            // BBuildBeschwerdeKeyword
            // 
            this.BBuildBeschwerdeKeyword.Location = new System.Drawing.Point(391, 179);
            this.BBuildBeschwerdeKeyword.Name = "BBuildBeschwerdeKeyword";
            this.BBuildBeschwerdeKeyword.Size = new System.Drawing.Size(27, 23);
            this.BBuildBeschwerdeKeyword.TabIndex = 17;
            this.BBuildBeschwerdeKeyword.Text = "...";
            this.BBuildBeschwerdeKeyword.UseVisualStyleBackColor = true;
            this.BBuildBeschwerdeKeyword.Visible = false;
            this.BBuildBeschwerdeKeyword.Click += new System.EventHandler(this.BBuildBeschwerdeKeyword_Click);
            // 
            // BBuildAbmeldungsKeyword
            // 
            this.BBuildAbmeldungsKeyword.Location = new System.Drawing.Point(392, 103);
            this.BBuildAbmeldungsKeyword.Name = "BBuildAbmeldungsKeyword";
            this.BBuildAbmeldungsKeyword.Size = new System.Drawing.Size(27, 23);
            this.BBuildAbmeldungsKeyword.TabIndex = 16;
            this.BBuildAbmeldungsKeyword.Text = "...";
            this.BBuildAbmeldungsKeyword.UseVisualStyleBackColor = true;
            this.BBuildAbmeldungsKeyword.Visible = false;
            this.BBuildAbmeldungsKeyword.Click += new System.EventHandler(this.BBuildAbmeldungsKeyword_Click);
            // 
            // EBeschwerdeKeyword
            // 
            this.EBeschwerdeKeyword.Location = new System.Drawing.Point(72, 181);
            this.EBeschwerdeKeyword.Name = "EBeschwerdeKeyword";
            this.EBeschwerdeKeyword.Size = new System.Drawing.Size(313, 21);
            this.EBeschwerdeKeyword.TabIndex = 13;
            this.EBeschwerdeKeyword.Text = "News & Mail Service.Newsletter.Beschwerde.<jobid> ";
            // 
            // EAbmeldungKeyword
            // 
            this.EAbmeldungKeyword.Location = new System.Drawing.Point(72, 104);
            this.EAbmeldungKeyword.Name = "EAbmeldungKeyword";
            this.EAbmeldungKeyword.Size = new System.Drawing.Size(313, 21);
            this.EAbmeldungKeyword.TabIndex = 12;
            this.EAbmeldungKeyword.Text = "News & Mail Service.Newsletter.Abmeldung.<jobid> ";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(40, 162);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(216, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Stichwort für Abmeldung durch Beschwerde";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(40, 77);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(166, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Stichwort für normale Abmeldung";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(31, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(334, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Diese Funktion fügt jeder abgemeldeten Adresse ein Stichwort hinzu";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // PImportProgress
            // 
            this.PImportProgress.Controls.Add(this.LImportProgress);
            this.PImportProgress.Controls.Add(this.PBImportProgress);
            this.PImportProgress.Controls.Add(this.label4);
            this.PImportProgress.Location = new System.Drawing.Point(12, 53);
            this.PImportProgress.Name = "PImportProgress";
            this.PImportProgress.Size = new System.Drawing.Size(454, 283);
            this.PImportProgress.TabIndex = 10;
            // 
            // LImportProgress
            // 
            this.LImportProgress.Location = new System.Drawing.Point(190, 135);
            this.LImportProgress.Name = "LImportProgress";
            this.LImportProgress.Size = new System.Drawing.Size(75, 13);
            this.LImportProgress.TabIndex = 12;
            this.LImportProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PBImportProgress
            // 
            this.PBImportProgress.Location = new System.Drawing.Point(72, 172);
            this.PBImportProgress.Name = "PBImportProgress";
            this.PBImportProgress.Size = new System.Drawing.Size(311, 23);
            this.PBImportProgress.TabIndex = 11;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(177, 102);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(101, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Importiere Ergebnis";
            // 
            // BClose
            // 
            this.BClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BClose.Location = new System.Drawing.Point(232, 357);
            this.BClose.Name = "BClose";
            this.BClose.Size = new System.Drawing.Size(111, 33);
            this.BClose.TabIndex = 11;
            this.BClose.Text = "Schließen";
            this.BClose.UseVisualStyleBackColor = true;
            this.BClose.Visible = false;
            this.BClose.Click += new System.EventHandler(this.BClose_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::LanviRia.Properties.Resources.Unsubscribe;
            this.pictureBox1.Location = new System.Drawing.Point(13, 22);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(38, 28);
            this.pictureBox1.TabIndex = 24;
            this.pictureBox1.TabStop = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Tahoma", 16F);
            this.label7.Location = new System.Drawing.Point(52, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(262, 27);
            this.label7.TabIndex = 23;
            this.label7.Text = "Abmeldungen importieren";
            // 
            // DlgRemovalImport
            // 
            this.AcceptButton = this.BImport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BCancel;
            this.ClientSize = new System.Drawing.Size(481, 404);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.PImportSettings);
            this.Controls.Add(this.BClose);
            this.Controls.Add(this.BCancel);
            this.Controls.Add(this.BImport);
            this.Controls.Add(this.PImportProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgRemovalImport";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Abmeldungen importieren";
            this.Load += new System.EventHandler(this.DlgRemovalImport_Load);
            this.PImportSettings.ResumeLayout(false);
            this.PImportSettings.PerformLayout();
            this.PImportProgress.ResumeLayout(false);
            this.PImportProgress.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button BImport;
        private System.Windows.Forms.Button BCancel;
        private System.Windows.Forms.Panel PImportSettings;
        private System.Windows.Forms.Panel PImportProgress;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox EBeschwerdeKeyword;
        private System.Windows.Forms.TextBox EAbmeldungKeyword;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label LImportProgress;
        private System.Windows.Forms.ProgressBar PBImportProgress;
        private System.Windows.Forms.Button BClose;
        private System.Windows.Forms.Button BBuildAbmeldungsKeyword;
        private System.Windows.Forms.Button BBuildBeschwerdeKeyword;
        private bool HasCanceled = false;
        private System.Windows.Forms.CheckBox cbMarkRemoval;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label7;
        private int RecipientCount = 0;

    }
}
