namespace LanviRia.Wnd {
  partial class DlgSelectStichwort {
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

    System.Windows.Forms.ListBox LBFields;
    System.Windows.Forms.TextBox EStichwort;
    System.Windows.Forms.Button Bok;
    System.Windows.Forms.Button BCancel;
    System.Windows.Forms.Button BAddField;
    System.Windows.Forms.Label label5;
    System.Windows.Forms.Label label1;
    System.Windows.Forms.Label label2;

    public string Stichwort { get; private set; }


    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.LBFields = new System.Windows.Forms.ListBox();
      this.EStichwort = new System.Windows.Forms.TextBox();
      this.Bok = new System.Windows.Forms.Button();
      this.BCancel = new System.Windows.Forms.Button();
      this.BAddField = new System.Windows.Forms.Button();
      this.label5 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // LBFields
      // 
      this.LBFields.FormattingEnabled = true;
      this.LBFields.Items.AddRange(new object[] {
            "JobID",
            "Versandstatus numerisch",
            "Versandstatus beschreibung",
            "SMTP Rückgabecode",
            "SMTP Ergebnisbeschreibung"});
      this.LBFields.Location = new System.Drawing.Point(12, 77);
      this.LBFields.Name = "LBFields";
      this.LBFields.Size = new System.Drawing.Size(171, 160);
      this.LBFields.TabIndex = 0;
      this.LBFields.SelectedIndexChanged += new System.EventHandler(this.LBFields_SelectedIndexChanged);
      // 
      // EStichwort
      // 
      this.EStichwort.Location = new System.Drawing.Point(227, 77);
      this.EStichwort.Multiline = true;
      this.EStichwort.Name = "EStichwort";
      this.EStichwort.Size = new System.Drawing.Size(172, 160);
      this.EStichwort.TabIndex = 1;
      // 
      // Bok
      // 
      this.Bok.Location = new System.Drawing.Point(111, 253);
      this.Bok.Name = "Bok";
      this.Bok.Size = new System.Drawing.Size(92, 30);
      this.Bok.TabIndex = 2;
      this.Bok.Text = "Ok";
      this.Bok.UseVisualStyleBackColor = true;
      this.Bok.Click += new System.EventHandler(this.Bok_Click);
      // 
      // BCancel
      // 
      this.BCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.BCancel.Location = new System.Drawing.Point(209, 253);
      this.BCancel.Name = "BCancel";
      this.BCancel.Size = new System.Drawing.Size(90, 30);
      this.BCancel.TabIndex = 3;
      this.BCancel.Text = "Abbrechen";
      this.BCancel.UseVisualStyleBackColor = true;
      this.BCancel.Click += new System.EventHandler(this.BCancel_Click);
      // 
      // BAddField
      // 
      this.BAddField.Location = new System.Drawing.Point(189, 77);
      this.BAddField.Name = "BAddField";
      this.BAddField.Size = new System.Drawing.Size(32, 32);
      this.BAddField.TabIndex = 4;
      this.BAddField.Text = ">";
      this.BAddField.UseVisualStyleBackColor = true;
      this.BAddField.Click += new System.EventHandler(this.BAddField_Click);
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.label5.Location = new System.Drawing.Point(9, 18);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(102, 13);
      this.label5.TabIndex = 20;
      this.label5.Text = "Stichworteintrag";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(9, 58);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(123, 13);
      this.label1.TabIndex = 21;
      this.label1.Text = "Verfügbare Statusfelder";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(224, 58);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(86, 13);
      this.label2.TabIndex = 22;
      this.label2.Text = "Stichworteintrag";
      // 
      // DlgSelectStichwort
      // 
      this.AcceptButton = this.Bok;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.BCancel;
      this.ClientSize = new System.Drawing.Size(411, 295);
      this.ControlBox = false;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.BAddField);
      this.Controls.Add(this.BCancel);
      this.Controls.Add(this.Bok);
      this.Controls.Add(this.EStichwort);
      this.Controls.Add(this.LBFields);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "DlgSelectStichwort";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Stichworteintrag definieren";
      this.Load += new System.EventHandler(this.DlgSelectStichwort_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

  }
}
