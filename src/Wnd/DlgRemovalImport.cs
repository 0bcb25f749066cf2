/*
 * Imports unsubscriptions and complaints from the mailing server into the address database. On
 * load, the settings panel shows both keyword templates from user settings. Clicking Import saves
 * them, downloads one semicolon-separated text, and for each row picks a template by event type
 * and fills in the job ID. It then passes the result to UpdateCobraRecord, which finds records by
 * every email field and tags them. HasCanceled is shared between the loop and the cancel button:
 * Application.DoEvents inside the loop lets BCancel_Click or a No answer set it, and the loop then
 * returns to the settings view.
 */
using Cobra.Common;
using Cobra.Common.Database.Schema;
using LanviRia.Classes;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace LanviRia.Wnd {
  public partial class DlgRemovalImport : XtraForm {

    // ---------------------------------- Constructor ---------------------

    /// <summary>
    /// Constructor, also initializes the UI elements
    /// </summary>

    public DlgRemovalImport() {
      InitializeComponent();
    }

    // ---------------------------------- Private Methods ---------------------

    /// <summary>
    /// Builds a query for all email fields of a given
    /// email address
    /// </summary>
    /// <param name="anEmailAddress">email address to query for</param>
    /// <returns>Query string</returns>

    private string BuildEmailQuery(string anEmailAddress) {

      string Condition = "";
      // Single quotes are doubled to keep the SQL literal intact, and a null address is treated as
      // empty.
      string EscapedAddress = (anEmailAddress ?? "").Replace("'", "''");

      foreach (FieldInfo myFieldInfo in TableInfo.Addresses.FieldCollection) {
        if ((myFieldInfo.Membership & MemberOfField.EMail) == MemberOfField.EMail) {
          Condition += myFieldInfo.LogicalName + " = '" + EscapedAddress + "' OR ";
        }
      }

      // Drops the four characters of the last " OR "; with no email fields the condition stays an
      // empty string.
      if (Condition.EndsWith(" OR ")) {
        Condition = Condition.Substring(0, Condition.Length - 4);
      }

      return Condition;
    }

    /// <summary>
    /// Handles a click on the 'Import' button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BImport_Click(object sender, EventArgs e) {

      try {

        // ---------------------------------- Save user settings ---------------------

        LanviRia.Properties.Settings.Default.NewsletterStichwortAbmeldung = EAbmeldungKeyword.Text;
        LanviRia.Properties.Settings.Default.NewsletterStichwortBeschwerde = EBeschwerdeKeyword.Text;
        // Settings are saved before the download, so edited templates persist even if the import
        // later fails or is cancelled.
        Properties.Settings.Default.Save();

        // ---------------------------------- Set up UI for processing ---------------------

        PImportProgress.Visible = true;
        // A disabled Import button marks a running import; BCancel_Click checks exactly this to
        // tell a cancel during import from closing the dialog.
        BImport.Enabled = false;
        HasCanceled = false;
        PBImportProgress.Value = 0;
        // The maximum is set again from the real row count once the file has been downloaded.
        PBImportProgress.Maximum = RecipientCount;
        // Repaints the progress panel before the blocking download starts.
        Application.DoEvents();

        LImportProgress.Visible = true;
        LImportProgress.Text = "Daten vom Server laden...         ";

        // ---------------------------------- Retrieve serverside result file ---------------------

        string myRemovalFile = DownloadAllRemovals();
        // DownloadAllRemovals has already shown the server error; on this return the dialog stays
        // on the progress view with Import disabled. A cancelled credentials dialog has put it back
        // on the settings view and ends the import without a message.
        if (string.IsNullOrEmpty(myRemovalFile)) {
          if (!HasCanceled) {
            XtraMessageBox.Show("Versandprotokoll kann nicht geladen werden.");
          }
          return;
        }

        // ---------------------------------- Work through result file and process every row ---------------------

        string[] myResultRows = myRemovalFile.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        var ResultRowCount = myResultRows.Length;

        PBImportProgress.Maximum = ResultRowCount;
        foreach (var myResultRow in myResultRows) {

          PImportProgress.Show();  // No idea why I need this..
          PBImportProgress.Show(); // ..or these ones here, but that's the only way I could get the text..
          LImportProgress.Visible = true;  // ..label to show up consistently. That sucks... :/

          // Value counts every row reached, skipped ones included, and equals Maximum on the last
          // row; e.g. row 3 of 10 shows "3 von 10".
          PBImportProgress.Value++;
          LImportProgress.Text = PBImportProgress.Value + " von " + ResultRowCount + "     ";
          Application.DoEvents();
          string[] myResultArray = myResultRow.Split(new char[] { ';' });
          // Short rows are reported and skipped; the settings view is shown for the message but the
          // loop goes on with Import still disabled and a pending cancel kept, and the next
          // iteration shows the progress panel again.
          if (myResultArray.Length < 3) {
            PImportProgress.Visible = false;
            PImportSettings.Visible = true;
            XtraMessageBox.Show("Der Eintrag '" + myResultRow + "' hat kein gültiges Format und wird deswegen nicht importiert.");
            continue;
          }
          string EmailAddress = myResultArray[0];
          if (PBImportProgress.Value > 1000) {
            // For Some very strange reason, the progress display goes back to left
            // if a number larger than 1000 is  displayed
            LImportProgress.Width = 400;
            LImportProgress.Left = 27;
          }
          try {
            string myEvent = myResultArray[1];
            string myJobID = myResultArray[2];
            string myKeyword = "";
            // Only the exact, case-sensitive event text Removal selects the unsubscribe template;
            // every other event gets the complaint template.
            if (myEvent == "Removal") {
              myKeyword = EAbmeldungKeyword.Text;
            } else {
              myKeyword = EBeschwerdeKeyword.Text;
            }
            myKeyword = myKeyword.Replace("<JobID>", myJobID);

            // ---------------------------------- Update Cobra database ---------------------

            var ErrorDetails = UpdateCobraRecord(EmailAddress, myKeyword, myJobID);
            // Any non-empty result, whatever its cause, is shown as address not found; answering
            // No sets HasCanceled, which ends the loop below.
            if (ErrorDetails.Length > 0) {
              var Message = "Die folgende Adresse wurde im System nicht gefunden und konnte nicht zugeordnet werden: " + EmailAddress + ". Import fortsetzen?";
              DialogResult myResult = XtraMessageBox.Show(Message, "New & Mail Service", MessageBoxButtons.YesNo);
              if (myResult == DialogResult.No) {
                HasCanceled = true;
              }
            }

          } catch (Exception) {
            // A failure in one row is reported and the loop continues with the next row.
            XtraMessageBox.Show("Fehler: Der Eintrag '" + myResultRow + "' hat kein gültiges Format und wird deswegen nicht importiert.");
          }
          // Lets a click on Abbrechen run BCancel_Click, which sets HasCanceled before it is
          // checked here.
          Application.DoEvents();
          if (HasCanceled) {
            ShowSettings();
            return;
          }
        }
        // The count includes rows that were skipped or not found.
        XtraMessageBox.Show(ResultRowCount + " Abmeldungen bearbeitet.");
        BClose.Visible = true;
        BCancel.Visible = false;  // Only allow to 'finish'
        Close();
      } catch (Exception ex) {
        XtraMessageBox.Show("Fehler beim Import der Abmeldungen in Modul BImport_Click: " + ex.ToString());
        BClose.Visible = true;
      }
    }

    /// <summary>
    /// Returns the dialog to its pre-import state and clears HasCanceled, so code that wants the
    /// loop to stop must set the flag after calling this.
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
    /// Updates the Cobra address record
    /// </summary>
    /// <param name="anEmailAddress">Email address whose Cobra record will be updated</param>
    /// <param name="aStatusKeyword">String to be written into the keyword field</param>
    /// <param name="aJobID">Job ID of the Cobra jon</param>
    /// <returns>Error string or empty string if success</returns>

    internal string UpdateCobraRecord(string anEmailAddress, string aStatusKeyword, string aJobID) {


      // Must create additional statement as single string as otherwise
      // all cond. variables would need to be uniquely named, e.g. anEmailAddress etc.


      // ---------------------------------- Query for Cobra records ---------------------

      try {
        // The Receiver is built from the OR condition, so every record holding the address in any
        // email field is targeted.
        var Condition = BuildEmailQuery(anEmailAddress);
        var Receiver = new Receiver(Condition);

        // ---------------------------------- Update status ---------------------

        var newKeyword = aStatusKeyword.Replace("<jobid>", aJobID);
        // Because <jobid> is substituted here and <JobID> in the caller, templates with either
        // spelling end up with the job ID.
        var SetErrorDetails = Receiver.SetKeyword(newKeyword);
        if (SetErrorDetails.Length > 0) {
          // This early return also skips the unsubscribe step below for a record that already has
          // the keyword.
          if (SetErrorDetails.Contains("duplicate key")) return ""; // this is not really an error because we *want* g_r single occurençes of NMS keywords per record
          return SetErrorDetails;
        }
        // The checkbox is hidden by the designer and unchecked by default, so the unsubscribe flag
        // is set only once it is shown and checked.
        if (cbMarkRemoval.Checked) {
          Receiver.UnsubscribeFromNewsletter(); // Sets the necessary checkbox in the Cobra Xpert UI
        }

      } catch (Exception ex) {
        // Null-reference failures, matched by message text, count as address not found and return
        // empty, so the import continues without asking; any other exception text goes back to the
        // caller, which asks whether to continue.
        if (ex.Message.Contains("Object reference not set to an instance of an object.")) {
          return ""; // Address not  found - that's ok
        }
        if (ex.Message.Contains("System.NullReferenceException")) {
          return ""; // Address not found - that's ok
        }
        return "Fehler in DlgErgebnisImport.UpdateCobraRecord(" + anEmailAddress + "," + aStatusKeyword + "):" + ex.ToString() + ". Fortfahren?";
      }
      return "";
    }

    /// <summary>
    /// Handles form loading
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void DlgRemovalImport_Load(object sender, EventArgs e) {

      // ---------------------------------- Preset GUI elements  ---------------------

      PImportSettings.Visible = true;
      PImportProgress.Visible = false;
      // Pairs with the save in BImport_Click, so the last used templates reappear the next time
      // the dialog opens.
      EAbmeldungKeyword.Text = LanviRia.Properties.Settings.Default.NewsletterStichwortAbmeldung;
      EBeschwerdeKeyword.Text = LanviRia.Properties.Settings.Default.NewsletterStichwortBeschwerde;
    }

    /// <summary>
    /// Cancel import process
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BCancel_Click(object sender, EventArgs e) {
      // Clearing DialogResult keeps the Cancel result preset in the designer from closing the
      // modal form. HasCanceled is set after ShowSettings, which would otherwise clear it. Outside
      // an import the preset result simply closes the dialog.
      if (!BImport.Enabled) {
        // Import is in process, so cancelling there..
        DialogResult = System.Windows.Forms.DialogResult.None;
        ShowSettings();
        HasCanceled = true;
      }
    }

    // ---------------------------------- Private helper methods ---------------------

    /// <summary>
    /// Retrieves the success file from the mailing server
    /// </summary>
    /// <returns>Success file from the mailing server as CSV file</returns>

    private string DownloadAllRemovals() {

      // ---------------------------------- Set up Credentials ---------------------

      AlnedexHelper myHelper = new AlnedexHelper();
      // The client comes from one helper instance and the credentials from a second; they are read
      // once the client exists, so those just entered in its credentials dialog are set on it.
      AlnedexHelper Helper = new AlnedexHelper();
      AlnedexClient ec = Helper.GetAlnedexClient();
      if (ec == null) {
        // A cancelled credentials dialog ends the import quietly.
        if (Helper.LastError == "cancel") {
          ShowSettings();
          HasCanceled = true;
        }
        return "";
      }
      string UserName = myHelper.GetUserName();
      string Password = myHelper.GetPassword();

      ec.UserName = UserName;
      ec.Password = Password;

      // ---------------------------------- Retrieve result file from the server ---------------------

      string myRetrievedResult = ec.RetrieveSpecialQuery("", "CompleteDoNotEmail", "");
      // On error the details are shown here and the empty string tells BImport_Click to stop.
      if (ec.HasError()) {
        XtraMessageBox.Show("Fehler: Abmeldedaten können nicht geladen werden - " + ec.GetErrorDetails());
        return "";
      }

      return myRetrievedResult;

    }

    /// <summary>
    /// Handles the 'Close' button: May only be pressed after everything has finished
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BClose_Click(object sender, EventArgs e) {
      // OK tells the caller that the import has finished.
      DialogResult = System.Windows.Forms.DialogResult.OK;
      // because now everything has finished
      this.Close();
    }

    /// <summary>
    /// Handles the '...' button for the unsubscribe keyword
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BBuildAbmeldungsKeyword_Click(object sender, EventArgs e) {

      // ---------------------------------- Let user define a keyword combining different status fields ---------------------
      try {
        // The helper starts with the current template, which is replaced only when the helper
        // returns OK.
        DlgSelectStichwort myDialog = new DlgSelectStichwort(EAbmeldungKeyword.Text);
        DialogResult Result = myDialog.ShowDialog();
        if (Result == System.Windows.Forms.DialogResult.OK) {
          EAbmeldungKeyword.Text = myDialog.Stichwort;
        }
      } catch (Exception ex) {
        XtraMessageBox.Show("Fehler in Modul BBuildAbmeldeKeyword_Click: " + ex.ToString());
      }


    }

    /// <summary>
    /// Handles the '...' button for the complaint keyword
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    private void BBuildBeschwerdeKeyword_Click(object sender, EventArgs e) {

      // ---------------------------------- Let user define a keyword combining different status fields ---------------------
      try {

        // Same flow as the unsubscribe template, applied to the complaint template.
        DlgSelectStichwort myDialog = new DlgSelectStichwort(EBeschwerdeKeyword.Text);
        DialogResult Result = myDialog.ShowDialog();
        if (Result == System.Windows.Forms.DialogResult.OK) {
          EBeschwerdeKeyword.Text = myDialog.Stichwort;
        }


      } catch (Exception ex) {
        XtraMessageBox.Show("Fehler in Modul BBuildBeschwerdeKeyword_Click: " + ex.ToString());
      }

    }

    private void label1_Click(object sender, EventArgs e) {

    }

  }
}
