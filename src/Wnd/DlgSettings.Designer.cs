namespace LanviRia.Wnd {
    partial class DlgSettings {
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
            this.label1 = new System.Windows.Forms.Label();
            this.EUserName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.EPassword = new System.Windows.Forms.TextBox();
            this.CBUseSSL = new System.Windows.Forms.CheckBox();
            this.BOk = new System.Windows.Forms.Button();
            this.BCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Benutzername";
            // 
            // EUserName
            // 
            this.EUserName.Location = new System.Drawing.Point(130, 20);
            this.EUserName.Name = "EUserName";
            this.EUserName.Size = new System.Drawing.Size(220, 21);
            this.EUserName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Passwort";
            // 
            // EPassword
            // 
            this.EPassword.Location = new System.Drawing.Point(130, 50);
            this.EPassword.Name = "EPassword";
            this.EPassword.PasswordChar = '*';
            this.EPassword.Size = new System.Drawing.Size(220, 21);
            this.EPassword.TabIndex = 3;
            // 
            // CBUseSSL
            // 
            this.CBUseSSL.Location = new System.Drawing.Point(130, 80);
            this.CBUseSSL.Name = "CBUseSSL";
            this.CBUseSSL.Size = new System.Drawing.Size(220, 17);
            this.CBUseSSL.TabIndex = 4;
            this.CBUseSSL.Text = "SSL verwenden";
            this.CBUseSSL.UseVisualStyleBackColor = true;
            // 
            // BOk
            // 
            this.BOk.Location = new System.Drawing.Point(158, 115);
            this.BOk.Name = "BOk";
            this.BOk.Size = new System.Drawing.Size(93, 28);
            this.BOk.TabIndex = 5;
            this.BOk.Text = "OK";
            this.BOk.UseVisualStyleBackColor = true;
            this.BOk.Click += new System.EventHandler(this.BOk_Click);
            // 
            // BCancel
            // 
            this.BCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BCancel.Location = new System.Drawing.Point(257, 115);
            this.BCancel.Name = "BCancel";
            this.BCancel.Size = new System.Drawing.Size(93, 28);
            this.BCancel.TabIndex = 6;
            this.BCancel.Text = "Abbrechen";
            this.BCancel.UseVisualStyleBackColor = true;
            this.BCancel.Click += new System.EventHandler(this.BCancel_Click);
            // 
            // DlgSettings
            // 
            this.AcceptButton = this.BOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BCancel;
            this.ClientSize = new System.Drawing.Size(374, 158);
            this.Controls.Add(this.BCancel);
            this.Controls.Add(this.BOk);
            this.Controls.Add(this.CBUseSSL);
            this.Controls.Add(this.EPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.EUserName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zugangsdaten News & Mail Service";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox EUserName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox EPassword;
        private System.Windows.Forms.CheckBox CBUseSSL;
        private System.Windows.Forms.Button BOk;
        private System.Windows.Forms.Button BCancel;
    }
}
