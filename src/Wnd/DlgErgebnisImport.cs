/*
 * Imports the delivery results of one mailing job into the address database. Clicking Import
 * downloads the job's delivery log and, for each row, picks the success or the failure keyword
 * template by the delivery result, fills in the placeholders of DlgSelectStichwort and tags the
 * records with that email address through DlgRemovalImport.UpdateCobraRecord. Cancel and close
 * work as in DlgRemovalImport.
 */
using LanviRia.Classes;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace LanviRia.Wnd {
  public partial class DlgErgebnisImport : XtraForm {

    // ---------------------------------- Constructor ---------------------

    /// <summary>
    /// Constructor, also initializes the UI elements
    /// </summary>
    /// <param name="aJobID">Job whose delivery results are imported</param>
    /// <param name="aRecipientCount">Recipient count of the job, the first progress maximum</param>

    public DlgErgebnisImport(string aJobID, int aRecipientCount) {
      InitializeComponent();
      JobID = aJobID;
      RecipientCount = aRecipientCount;
    }

    // ---------------------------------- Private Methods ---------------------

    /// <summary>
    /// Handles a click on the 'Import' button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BImport_Click(object sender, EventArgs e) {

      try {

        // ---------------------------------- Set up UI for processing ---------------------

        PImportProgress.Visible = true;
        BImport.Enabled = false;
        HasCanceled = false;
        PBImportProgress.Value = 0;
        PBImportProgress.Maximum = RecipientCount;
        Application.DoEvents();

        LImportProgress.Visible = true;
        LImportProgress.Text = "Daten vom Server laden...         ";

        // ---------------------------------- Retrieve serverside delivery log ---------------------

        List<DeliveryLogItem> myDeliveryLog = DownloadDeliveryLog();
        if (myDeliveryLog == null) {
          if (!HasCanceled) {
            XtraMessageBox.Show("Versandprotokoll kann nicht geladen werden.");
          }
          return;
        }

        // ---------------------------------- Work through delivery log and process every row ---------------------

        var ResultRowCount = myDeliveryLog.Count;

        PBImportProgress.Maximum = ResultRowCount;
        using (DlgRemovalImport myUpdater = new DlgRemovalImport()) {
          foreach (DeliveryLogItem myItem in myDeliveryLog) {

            PImportProgress.Show();
            PBImportProgress.Show();
            LImportProgress.Visible = true;

            PBImportProgress.Value++;
            LImportProgress.Text = PBImportProgress.Value + " von " + ResultRowCount + "     ";
            Application.DoEvents();
            if (PBImportProgress.Value > 1000) {
              LImportProgress.Width = 400;
              LImportProgress.Left = 27;
            }
            try {
              DeliveryResult myResult = (DeliveryResult)Convert.ToInt32(myItem.DeliveryResult);
              // The explanation reads e.g. "550 5.1.1 user unknown": the first token is the SMTP
              // code, the rest its text.
              string[] mySmtp = (myItem.ResultExplanation ?? "").Trim().Split(new char[] { ' ' }, 2);
              string myKeyword = (myResult == DeliveryResult.STATUS_SUCCESS) ? ESuccessKeyword.Text : EFailureKeyword.Text;
              myKeyword = myKeyword.Replace("<JobID>", JobID)
                .Replace("<Versandstatus numerisch>", ((int)myResult).ToString())
                .Replace("<Versandstatus beschreibung>", GetStatusDescription(myResult))
                .Replace("<SMTP Rückgabecode>", mySmtp[0])
                .Replace("<SMTP Ergebnisbeschreibung>", mySmtp.Length > 1 ? mySmtp[1].Trim() : "");

              // ---------------------------------- Update Cobra database ---------------------

              var ErrorDetails = myUpdater.UpdateCobraRecord(myItem.EmailAddress, myKeyword, JobID);
              if (ErrorDetails.Length > 0) {
                var Message = "Die folgende Adresse wurde im System nicht gefunden und konnte nicht zugeordnet werden: " + myItem.EmailAddress + ". Import fortsetzen?";
                DialogResult myAnswer = XtraMessageBox.Show(Message, "New & Mail Service", MessageBoxButtons.YesNo);
                if (myAnswer == DialogResult.No) {
                  HasCanceled = true;
                }
              }

            } catch (Exception) {
              XtraMessageBox.Show("Fehler: Der Eintrag '" + myItem.EmailAddress + ";" + myItem.DeliveryResult + ";" + myItem.ResultExplanation + "' hat kein gültiges Format und wird deswegen nicht importiert.");
            }
            Application.DoEvents();
            if (HasCanceled) {
              ShowSettings();
              return;
            }
          }//foreach
        }//using
        XtraMessageBox.Show(ResultRowCount + " Versandergebnisse bearbeitet.");
        BClose.Visible = true;
        BCancel.Visible = false;  // Only allow to 'finish'
        Close();
      } catch (Exception ex) {
        XtraMessageBox.Show("Fehler beim Import der Versandergebnisse in Modul BImport_Click: " + ex.ToString());
        BClose.Visible = true;
      }
    }

    /// <summary>
    /// Returns the dialog to its pre-import state and clears HasCanceled
    /// </summary>
    private void ShowSettings() {
      PImportProgress.Visible = false;
      PImportSettings.Visible = true;
      BImport.Enabled = true;
      HasCanceled = false;
      BClose.Visible = false;
      BCancel.Visible = true;
    }

    /// <summary>
    /// Handles form loading
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void DlgErgebnisImport_Load(object sender, EventArgs e) {

      // ---------------------------------- Preset GUI elements  ---------------------

      PImportSettings.Visible = true;
      PImportProgress.Visible = false;
    }

    /// <summary>
    /// Cancel import process
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BCancel_Click(object sender, EventArgs e) {
      if (!BImport.Enabled) {
        // Import is in process, so cancelling there..
        DialogResult = System.Windows.Forms.DialogResult.None;
        ShowSettings();
        HasCanceled = true;
      }
    }

    // ---------------------------------- Private helper methods ---------------------

    /// <summary>
    /// Returns the ServerCommands description of a delivery status, empty where there is none
    /// </summary>
    /// <param name="aResult">Delivery status</param>
    /// <returns>Description text</returns>

    private static string GetStatusDescription(DeliveryResult aResult) {
      switch (aResult) {
        case DeliveryResult.STATUS_SUCCESS: return ServerCommands.RD_STATUS_SUCCESS_DESCR;
        case DeliveryResult.STATUS_MAILBOXFULL: return ServerCommands.RD_STATUS_MAILBOXFULL_DESCR;
        case DeliveryResult.STATUS_HOSTUNKNOWN: return ServerCommands.RD_STATUS_HOSTUNKNOWN_DESCR;
        case DeliveryResult.STATUS_USERUNKNOWN: return ServerCommands.RD_STATUS_USERUNKNOWN_DESCR;
        case DeliveryResult.STATUS_RELAYDENIED: return ServerCommands.RD_STATUS_RELAYDENIED_DESCR;
        case DeliveryResult.STATUS_ERRORUNKNOWN: return ServerCommands.RD_STATUS_ERRORUNKNOWN_DESCR;
        case DeliveryResult.STATUS_DO_NOT_EMAIL: return ServerCommands.RD_STATUS_DO_NOT_EMAIL_DESCR;
        case DeliveryResult.STATUS_INVALID_ADDRESS: return ServerCommands.RD_STATUS_INVALID_ADDRESS_DESCR;
        case DeliveryResult.STATUS_TIMEOUT: return ServerCommands.RD_STATUS_TIMEOUT_DESCR;
        default: return "";
      }//switch
    }

    /// <summary>
    /// Retrieves the delivery log of the job from the mailing server
    /// </summary>
    /// <returns>Delivery log rows, or null on error or when the credentials dialog was cancelled</returns>

    private List<DeliveryLogItem> DownloadDeliveryLog() {

      // ---------------------------------- Set up Credentials ---------------------

      AlnedexHelper myHelper = new AlnedexHelper();
      AlnedexClient ec = myHelper.GetAlnedexClient();
      if (ec == null) {
        // A cancelled credentials dialog ends the import quietly.
        if (myHelper.LastError == "cancel") {
          ShowSettings();
          HasCanceled = true;
        }
        return null;
      }
      ec.UserName = myHelper.GetUserName();
      ec.Password = myHelper.GetPassword();

      // ---------------------------------- Retrieve delivery log from the server ---------------------

      List<DeliveryLogItem> myDeliveryLog = ec.RetrieveDeliveryLog(JobID);
      if (myDeliveryLog == null || ec.HasError()) {
        XtraMessageBox.Show("Fehler: Versandprotokoll kann nicht geladen werden - " + ec.GetErrorDetails());
        return null;
      }

      return myDeliveryLog;

    }

    /// <summary>
    /// Handles the 'Close' button: May only be pressed after everything has finished
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BClose_Click(object sender, EventArgs e) {
      DialogResult = System.Windows.Forms.DialogResult.OK;
      // because now everything has finished
      this.Close();
    }

    /// <summary>
    /// Handles the '...' button for the success keywords
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BBuildSuccessKeyword_Click(object sender, EventArgs e) {
      EditKeyword(ESuccessKeyword);
    }

    /// <summary>
    /// Handles the '...' button for the failure keywords
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BBuildFailureKeyword_Click(object sender, EventArgs e) {
      EditKeyword(EFailureKeyword);
    }

    /// <summary>
    /// Lets the user define a keyword combining different status fields in DlgSelectStichwort
    /// </summary>
    /// <param name="aKeywordBox">Box holding the keyword template</param>

    private void EditKeyword(TextBox aKeywordBox) {
      try {
        DlgSelectStichwort myDialog = new DlgSelectStichwort(aKeywordBox.Text);
        DialogResult Result = myDialog.ShowDialog();
        if (Result == System.Windows.Forms.DialogResult.OK) {
          aKeywordBox.Text = myDialog.Stichwort;
        }
      } catch (Exception ex) {
        XtraMessageBox.Show("Fehler in Modul EditKeyword: " + ex.ToString());
      }
    }

  }
}
