/*
 * An empty dialog shell. It sets its caption and a component container that Dispose releases, and
 * has no controls, events or data handling.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Cobra.Common;
using Cobra.Common.Database.Schema;
using LanviRia.Classes;

namespace LanviRia.Wnd {
    public class DlgFormAddressImport : XtraForm {

        private System.ComponentModel.IContainer components = null;

        public DlgFormAddressImport ( ) {
            InitializeComponent ( );
        }

        protected override void Dispose ( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose ( );
            }
            base.Dispose ( disposing );
        }

        /// <summary>
        /// Only the container and caption are set up here, so the dialog opens blank.
        /// </summary>
        private void InitializeComponent ( ) {
            this.components = new System.ComponentModel.Container ( );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "DlgFormAddressImport";
        }
    }
}
