/*
 * Walks a fixed list of address record IDs like a cursor. At each position it loads the address
 * view and copies its mail, name, company, salutation, newsletter flag and chosen fields into
 * read-only properties. Every constructor, move and SetSelectedFields call goes through Bind,
 * which refreshes all of that state from CurrentAddressID, so the properties always describe the
 * record bound last. The recipient address comes from three configurable fields tried in priority
 * order, with the first filled e-mail field as fallback. SetContact, SetKeyword and
 * UnsubscribeFromNewsletter write back to the record at the current position through the shared
 * default unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cobra.Common.Database;
using Cobra.Common.Database.BusinessObjects.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common;
using Cobra.Common.GridControls;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Schema;
using Cobra.Common.UserManagement;
using Cobra.Common.GridControls.Interfaces;
using DevExpress.Xpo;

namespace LanviRia.Classes
{
    public class Receiver
    {
        /// <summary>
        /// Maps logical field name to value for the fields listed in SelectedFields. It is rebuilt
        /// by every BindSelectedFields call, so it only ever holds the current record's values.
        /// </summary>
        private Dictionary<string, string> mRecordFieldValues;

        /// <summary>
        /// IDs in cursor order. CurrentPosition is the index of CurrentAddressID in it, so an ID
        /// listed twice is visited twice.
        /// </summary>
        private List<Int32> AddressList { get; set; }
        private int CurrentPosition { get; set; }
        public Int32 CurrentAddressID { get; private set; }
        private AddressView CurrentAddressObject { get; set; }
        /// <summary>
        /// Only the move methods set this flag and IsBOF. Both are still false right after
        /// construction, even for a list with one ID.
        /// </summary>
        public Boolean IsEOF { get; private set; }
        public Boolean IsBOF { get; private set; }
        /// <summary>
        /// Holds at most one entry, the first non-empty e-mail field of the record, because Bind
        /// stops at the first hit.
        /// </summary>
        public List<String> CurrentMailAddresses { get; private set; }
        public String FirstName { get; private set; }
        public String LastName { get; private set; }
        public String EmailAddress { get; private set; }
        public String CompanyName { get; private set; }
        public String Briefanrede { get; private set; }
        /// <summary>
        /// True only when the field shown as Newsletter holds exactly "Nein" (case-sensitive).
        /// UnsubscribeFromNewsletter writes that value but does not refresh this flag until the
        /// next Bind.
        /// </summary>
        public Boolean HasUnsubscribed { get; private set; }
        public String NewsletterRecipientAddress { get; private set; }
        /// <summary>
        /// Logical field names that BindNewsletterRecipientAddress tries in the order 1, 2, 3. A
        /// change here takes effect only at the next Bind.
        /// </summary>
        public String Priority1EmailField { get; set; }
        public String Priority2EmailField { get; set; }
        public String Priority3EmailField { get; set; }

        /// <summary>
        /// Semicolon-separated logical field names. SelectedFieldValues and
        /// SelectedFieldDisplayNames list the fields that were found, in the same order, each entry
        /// followed by a semicolon.
        /// </summary>
        public String SelectedFields { get; private set; }
        public String SelectedFieldValues { get; private set; }
        public String SelectedFieldDisplayNames { get; private set; }

        /// <summary>
        /// The list must hold at least one ID, because the first one is read by index before
        /// binding. SelectedFields is still empty at this point, so the first Bind reads no chosen
        /// fields until SetSelectedFields binds again.
        /// </summary>
        public Receiver(List<Int32> addresses)
		{
            CurrentMailAddresses = new List<string>();
            AddressList = addresses;
            CurrentAddressID = AddressList[0];
            Priority1EmailField = Properties.Settings.Default.Priority1EmailField;
            Priority2EmailField = Properties.Settings.Default.Priority2EmailField;
            Priority3EmailField = Properties.Settings.Default.Priority3EmailField;
            Bind();
        }
		
		/// <summary>
		/// AddressList is never set on this path, so MoveNext and MovePrevious need the list
		/// constructor. When the query finds no address, nothing is bound and the properties keep
		/// their defaults.
		/// </summary>
		public Receiver(String aQueryString)
		{
            CurrentMailAddresses = new List<string>();
            Priority1EmailField = Properties.Settings.Default.Priority1EmailField;
            Priority2EmailField = Properties.Settings.Default.Priority2EmailField;
            Priority3EmailField = Properties.Settings.Default.Priority3EmailField;
            BindByQuery(aQueryString);
		}

        /// <summary>
        /// Rebinds the current record at once, so the new field list applies without moving.
        /// </summary>
        public void SetSelectedFields(String aSelectedFields)
        {
            SelectedFields = aSelectedFields;
            Bind();
        }

        /// <summary>
        /// Example with IDs 10, 20, 30: on 20, index 1 becomes 2 and 30 is bound. On 30, index 3
        /// passes the end, so IsEOF is set and the cursor and its values stay on 30. With duplicate
        /// IDs each occurrence is visited in turn.
        /// </summary>
        public void MoveNext()
        {
            IsBOF = false;
            int i = CurrentPosition;
            // An empty list marks both ends, so loops that check either flag stop.
            if (AddressList.Count == 0)
            {
                IsBOF = true;
                IsEOF = true;
                i = 0;
            }
            else
            {
                i++;
                IsEOF = i > AddressList.Count - 1;
                if (!IsEOF)
                {
                    CurrentAddressID = AddressList[i];
                    CurrentPosition = i;
                    Bind();
                }
            }
        }

        /// <summary>
        /// Mirror of MoveNext: from the first ID the index becomes -1, IsBOF is set and nothing is
        /// rebound.
        /// </summary>
        public void MovePrevious()
        {
            IsEOF = false;
            int i = CurrentPosition;
            if (AddressList.Count == 0)
            {
                IsBOF = true;
                IsEOF = true;
                i = 0;
            }
            else
            {
                i--;
                IsBOF = i < 0;
                if (!IsBOF)
                {
                    CurrentAddressID = AddressList[i];
                    CurrentPosition = i;
                    Bind();
                }
            }
        }

        /// <summary>
        /// Adds a contact entry of kind EA under the current address, with the given text as notes
        /// and the current user's short name as creator.
        /// </summary>
        public void SetContact(String text)
        {
            IUserManagement usermanagement = CobraMain.Container.ResolveType<IUserManagement>();
            using (NestedUnitOfWork nested = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.BeginNestedUnitOfWork())
            {
                Contact contact = new Contact(nested);
                contact.SetMemberValue("SUPERID", CurrentAddressID);
                contact.SetMemberValue("ART", "EA");
                contact.SetMemberValue("NOTES0", text);
                contact.SetMemberValue("CREATEDBY", usermanagement.CurrentUser.Shortname);
                // The nested unit only hands its changes to the default unit. The second commit is
                // the one that writes them, so both commits are needed, in this order.
                nested.CommitChanges();
                CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.CommitChanges();
            }

            // Reloads the contacts grid so the new entry shows without a manual refresh.
            IGridController gridController = CobraMain.Container.ResolveType<IGridController>();
            gridController.ReloadTableDataSources(TableInfo.Contacts.LogicalName, false);

        }

        /// <summary>
        /// Returns an empty string on success and an error text otherwise, so callers test for
        /// empty rather than catching exceptions.
        /// </summary>
        public String SetKeyword(String text)
        {
            try
            {
                IKeywordManager keywordManager = CobraMain.Container.ResolveType<IKeywordManager>();
                // Finds the keyword by its text and creates it only if it does not exist yet.
                Keyword keyword = keywordManager.FindKeyword(text, KeywordCreation.OnlyCreateAsNeeded, true);
                Type manager = keywordManager.GetType();
                Object[] bindParms = { CurrentAddressID };
                try
                {
                    // Bind is looked up by name on the manager's runtime type and given
                    // CurrentAddressID. Any exception from it is swallowed, and adding the keyword
                    // goes ahead.
                    manager.InvokeMember("Bind", System.Reflection.BindingFlags.InvokeMethod, null, keywordManager, bindParms);
                }
                catch (Exception)
                {
                }
                keywordManager.AutoCommit = true;
                keywordManager.AddKeyword(keyword.ID, AddressScope.Local);

                return "";
            }
            catch (Exception exc)
            {
                // An exception whose text names CannotLoadObjectsException counts as success and
                // yields the empty string.
                if (exc.ToString().Contains("CannotLoadObjectsException"))
                {
                    return "";
                }
                return "Error in Receiver.SetKeyword to record '" + Convert.ToString(CurrentAddressID) + "':" + exc.ToString();
            }
        }

        /// <summary>
        /// The order follows the field collection, and that order decides which e-mail field Bind
        /// takes first.
        /// </summary>
        private List<FieldInfo> GetMailFields()
        {
            return TableInfo.Addresses.FieldCollection.Cast<FieldInfo>().Where(f => ((f.Membership & MemberOfField.EMail) == MemberOfField.EMail)).ToList<FieldInfo>();
        }

        /// <summary>
        /// Matches case-insensitively and returns null when no field has that display name; Bind
        /// uses the null to skip absent fields.
        /// </summary>
        private FieldInfo FindFieldByDisplayName(String displayName)
        {
            return TableInfo.Addresses.FieldCollection.Cast<FieldInfo>().Where(f => string.Compare(f.DisplayName, displayName, true) == 0).FirstOrDefault();
        }

        private FieldInfo FindFieldByLogicalName(String logicalName)
        {
            return TableInfo.Addresses.FieldCollection.Cast<FieldInfo>().Where(f => string.Compare(f.LogicalName, logicalName, true) == 0).FirstOrDefault();
        }

        /// <summary>
        /// Marks a particular contact as unsubscribed from newsletter
        /// </summary>
        public void UnsubscribeFromNewsletter()
        {
            // Any exception is swallowed, and nothing happens when no record is bound.
            try
            {
                if(CurrentAddressObject != null)
                {
                    // Writes "Nein", the same value Bind reads back as unsubscribed.
                    CurrentAddressObject.SetMemberValue("Newsletter", "Nein");
                    CurrentAddressObject.Save();
                }
            }
            catch(Exception exc)
            {
            }
        }

        /// <summary>
        /// Parses the text as an XPO criteria expression and binds the first matching address.
        /// </summary>
        private void BindByQuery(String aQueryString)
        {
            UnitOfWork uof = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            DevExpress.Data.Filtering.CriteriaOperator op = DevExpress.Data.Filtering.CriteriaOperator.Parse(aQueryString);
            Address address = uof.FindObject<Address>(op);
            if(address == null)
            {
                return;
            }
            CurrentAddressID = address.ID;
            Bind();
        }

		private void Bind()
		{
            // The ID must exist as an address view, because every read below calls GetValue on
            // this object.
            CurrentAddressObject = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.GetObjectByKey<Cobra.Common.Database.Data.AddressView>(CurrentAddressID);
            // The e-mail values are reset first, so a record without mail never keeps the previous
            // record's address. Name, company, salutation and the unsubscribe flag are overwritten
            // only when their field exists.
            CurrentMailAddresses.Clear();
            NewsletterRecipientAddress = "";
            EmailAddress = "";
            foreach (FieldInfo field in GetMailFields())
            {
                String sField = CurrentAddressObject.GetValue(field) as String;
                if(!String.IsNullOrEmpty(sField))
                {
                    CurrentMailAddresses.Add(sField);
                    this.EmailAddress = sField;
                    break;
                }
            }

            // Display names match case-insensitively, so "company" also finds a field shown as
            // "Company".
            FieldInfo fi = FindFieldByDisplayName("company");
            if (fi != null)
            {
                String sCompany = CurrentAddressObject.GetValue(fi) as String;
                this.CompanyName = sCompany;
            }

            fi = FindFieldByDisplayName("vOrname");
            if(fi != null)
            {
                String sVName = CurrentAddressObject.GetValue(fi) as String;
                this.FirstName = sVName;
            }

            fi = FindFieldByDisplayName("nachname");
            if (fi != null)
            {
                String sLName = CurrentAddressObject.GetValue(fi) as String;
                this.LastName = sLName;
            }

            fi = FindFieldByDisplayName("Newsletter");
            if (fi != null)
            {
                String sNews = CurrentAddressObject.GetValue(fi) as String;
                this.HasUnsubscribed = (String.Equals(sNews, "Nein"));
            }

            fi = FindFieldByDisplayName("Briefanrede");
            if (fi != null)
            {
                String sBriefanrede = CurrentAddressObject.GetValue(fi) as String;
                this.Briefanrede = sBriefanrede;
            }

            // Selected fields are bound before the recipient address. The address needs
            // EmailAddress, set above, as its fallback.
            BindSelectedFields();
            NewsletterRecipientAddress = BindNewsletterRecipientAddress();
		}

        private void BindSelectedFields()
        {
            // A fresh dictionary on each call, so values from the previous record never reach
            // GetFieldValue.
            mRecordFieldValues = new Dictionary<string,string>();
            this.SelectedFieldValues = "";
            this.SelectedFieldDisplayNames = "";
            if(String.IsNullOrEmpty(this.SelectedFields))
            {
                return;
            }
            // Example "A;;B": the empty middle entry is skipped and, if both fields exist, the
            // values read "a;b;" with a trailing semicolon. Names that match no field are dropped
            // without notice, a null value adds only the semicolon, and a name listed twice is
            // read twice.
            String[] curFields = SelectedFields.Split(new char[] { ';' });
            foreach (String curFieldName in curFields)
            {
                if (String.IsNullOrEmpty(curFieldName))
                {
                    continue;
                }
                FieldInfo fi = FindFieldByLogicalName(curFieldName);
                if (fi != null)
                {
                    String sField = CurrentAddressObject.GetValue(fi) as String;
                    mRecordFieldValues[curFieldName] = sField;
                    this.SelectedFieldValues += sField + ";";
                    this.SelectedFieldDisplayNames += fi.DisplayName + ";";
                }
            }            
        }

        /// <summary>
        /// The key lookup is case-sensitive and uses the name exactly as written in SelectedFields.
        /// A name that was not selected gives an empty string; a selected field that holds no value
        /// can give null.
        /// </summary>
        public String GetFieldValue(String aFieldName)
        {
            if (mRecordFieldValues.ContainsKey(aFieldName))
            {
                return mRecordFieldValues[aFieldName];
            }
            return "";
        }

        /// <summary>
        /// The first non-empty value among the three priority fields wins. If all three are empty,
        /// or the third is only whitespace, the first filled e-mail field from Bind is used.
        /// </summary>
        private String BindNewsletterRecipientAddress()
        {
            String returnMe = "";
            if (!String.IsNullOrEmpty(this.Priority1EmailField))
            {
                FieldInfo fi = FindFieldByLogicalName(this.Priority1EmailField);
                if (fi != null)
                {
                    returnMe = CurrentAddressObject.GetValue(fi) as String;
                }
            }

            // The value is returned as stored, so a priority 1 or 2 value skips the trim below,
            // and a value of only spaces counts as found.
            if (!String.IsNullOrEmpty(returnMe))
            {
                return returnMe;
            }

            if (!String.IsNullOrEmpty(this.Priority2EmailField))
            {
                FieldInfo fi = FindFieldByLogicalName(this.Priority2EmailField);
                if (fi != null)
                {
                    returnMe = CurrentAddressObject.GetValue(fi) as String;
                }
            }

            if (!String.IsNullOrEmpty(returnMe))
            {
                return returnMe;
            }

            if (!String.IsNullOrEmpty(this.Priority3EmailField))
            {
                FieldInfo fi = FindFieldByLogicalName(this.Priority3EmailField);
                if (fi != null)
                {
                    returnMe = CurrentAddressObject.GetValue(fi) as String;
                }
            }

            // Only the third priority is tested for whitespace. If EmailAddress is also empty, the
            // result is an empty string.
            if (String.IsNullOrWhiteSpace(returnMe))
            {
                returnMe = this.EmailAddress;
            }
            
            returnMe = returnMe.Trim();
            return returnMe;
        }

    }
}
