/*
 * Lets the user edit a keyword template and insert status-field placeholders at the cursor. The
 * edited text becomes available through Stichwort only when Ok is clicked; Cancel leaves it unset.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace LanviRia.Wnd {
  public partial class DlgSelectStichwort : XtraForm {
    public DlgSelectStichwort(string aStichwort) {
      InitializeComponent();
      this.EStichwort.Text = aStichwort;
    }

    private void DlgSelectStichwort_Load(object sender, EventArgs e) {

    }

    private void Bok_Click(object sender, EventArgs e) {
      Stichwort = this.EStichwort.Text;
      DialogResult = System.Windows.Forms.DialogResult.OK;
      this.Close();
    }

    private void BAddField_Click(object sender, EventArgs e) {
      // With nothing selected the text is empty and nothing is inserted; otherwise e.g. JobID at
      // cursor 4 in "Abc." gives "Abc.<JobID>".
      string SelectedItem = Convert.ToString(this.LBFields.SelectedItem);
      if (!string.IsNullOrEmpty(SelectedItem)) {
        int CursorPosition = EStichwort.SelectionStart;
        this.EStichwort.Text = this.EStichwort.Text.Insert(CursorPosition, "<" + SelectedItem + ">");
      }
    }

    private void LBFields_SelectedIndexChanged(object sender, EventArgs e) {

    }

    private void BCancel_Click(object sender, EventArgs e) {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Close();
    }
  }
}
