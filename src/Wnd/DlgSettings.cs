/*
 * Asks for the credentials of the 'News & Mail Service' account. OK stores user name, password and
 * the SSL choice in the user settings and saves them; Abbrechen leaves them unchanged.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace LanviRia.Wnd {
  public partial class DlgSettings : XtraForm {
    public DlgSettings() {
      InitializeComponent();
      this.EUserName.Text = Properties.Settings.Default.UserName;
      this.EPassword.Text = Properties.Settings.Default.Password;
      this.CBUseSSL.Checked = Properties.Settings.Default.UseSSL;
    }

    private void BOk_Click(object sender, EventArgs e) {
      Properties.Settings.Default.UserName = this.EUserName.Text;
      Properties.Settings.Default.Password = this.EPassword.Text;
      Properties.Settings.Default.UseSSL = this.CBUseSSL.Checked;
      Properties.Settings.Default.Save();
      DialogResult = System.Windows.Forms.DialogResult.OK;
      this.Close();
    }

    private void BCancel_Click(object sender, EventArgs e) {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Close();
    }
  }
}
