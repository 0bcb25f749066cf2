/*
 * Client for a remote mail-sending service that speaks an XML command protocol over TCP, either as
 * plain text or over TLS 1.2. Each public operation fills an RDXMLCommand with the stored
 * credentials and a command name and passes it to SendCommand. It then checks the reply's
 * ResponseString and unpacks fields such as MessageToUser, Report or MaxMails, often by splitting
 * them on newlines, ';' or '|'. SendCommand picks the TLS or plain path from UseSSL, and if
 * ServerIP is empty either path first downloads a "host:port" text to fill it in. Many methods
 * report failure by setting the shared mHasError and mErrorDetails fields and returning null,
 * "failed" or an empty object rather than throwing, so callers read HasError() and
 * GetErrorDetails() after each call. These fields, the connection status and the last response all
 * belong to the instance and are overwritten by later calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Data;
using System.Diagnostics;
using System.Net.Security;
using System.Net;
using System.Security.Authentication;

namespace LanviRia.Classes
{
    /// <summary>
    /// Holds the connection settings and credentials that every request reuses. Set UserName,
    /// Password and either ServerIP with ServerPort, or SSLPort with UseSSL, before calling.
    /// Alternatively, leave ServerIP empty and the first request will look the server up.
    /// </summary>
    public class AlnedexClient
    {
        #region // constants

        /// <summary>
        /// Outcome of the most recent plain-socket request. Only SendUnencryptedCommand sets values
        /// other than INITIALZED, so with UseSSL on the status stays INITIALZED after every
        /// request.
        /// </summary>
        public enum ConnectionStatus { INITIALZED = 0, SUCCESSFUL = 1, OTHER_ERROR = 2, SOCKET_READ_ERROR = 3, TIME_OUT = 4 }

        #endregion

        #region //member variables ////////////////////////////////////////////////

        /// <summary>
        /// An empty value makes the next request call AutoRetrieveServerIPAndPort, which overwrites
        /// both this and mServerPort. Once it is filled, no further lookup happens.
        /// </summary>
        private string mServerIP = "";
        /// <summary>
        /// Used only by the plain-socket path. The TLS path connects to mServerSSLPort instead, so
        /// a port found by the lookup never applies when UseSSL is on.
        /// </summary>
        private int mServerPort = 0;
        private int mServerSSLPort = 443;
        private string mProxyServer = "";
        /// <summary>
        /// Shared error flag. Each send path clears it when a request starts and the public methods
        /// set it on failure, so it describes only the most recent call.
        /// </summary>
        private bool mHasError = false;
        /// <summary>
        /// Not cleared when a new request starts. Several failure branches set it only when the
        /// server sent a message, so it can still hold text from an earlier call.
        /// </summary>
        private string mErrorDetails = "";
        private string mUserName = "";
        private string mPassword = "";
        /// <summary>
        /// Sent as EUVersion with every request, because SendCommand copies it into the command.
        /// The ApplicationName setter caps it at 45 characters.
        /// </summary>
        private string mApplicationName = "AlnedexConnect.NET";
        /// <summary>
        /// Updated at the end of each plain-socket request and by the admin CreateTrial overload.
        /// The TLS path leaves both this and mLastResponseComment untouched.
        /// </summary>
        private string mLastResponseString = "";
        private string mLastResponseComment = "";
        /// <summary>
        /// Idle limit in milliseconds, applied only to the plain-socket reply loop. The TLS stream
        /// uses fixed 30000 ms read and write timeouts instead.
        /// </summary>
        private int mTimeout = 30000; //30 seconds
        private bool mUseSSL = false;
        /// <summary>
        /// Host name that the TLS handshake checks the server certificate against. If it does not
        /// match, ValidateServerCertificate rejects the connection and the request fails.
        /// </summary>
        private string mAutothenticationCertificateName = "mailserver.example";

        private string mPurchaseUrl = "";
        private string mTermsAndConditionsUrl = "";
        private ConnectionStatus mConnectionStatus;
        #endregion

        public delegate void GotResultEventHandler(string aResult);
        /// <summary>
        /// Raised synchronously on the calling thread by SendUnencryptedCommand once its reply loop
        /// ends, passing the reply's ResponseString. The TLS path never raises it.
        /// </summary>
        public event GotResultEventHandler GotResult;

        #region //helper methods ////////////////////////////////////////////////
        public string AutothenticationCertificateName
        {
            get { return mAutothenticationCertificateName; }
            set { mAutothenticationCertificateName = value; }
        }


public string ProxyServer
        {
            get { return mProxyServer; }
            set { mProxyServer = value; }
        }

        /// <summary>
        /// Setting this back to an empty string makes the next request look the server address up
        /// again.
        /// </summary>
        public string ServerIP
        {
            get { return mServerIP; }
            set { mServerIP = value; }
        }
        public int ServerPort
        {
            get { return mServerPort; }
            set { mServerPort = value; }
        }
        /// <summary>
        /// Defaults to 443 and is not changed by the automatic server lookup, which fills only
        /// ServerIP and ServerPort.
        /// </summary>
        public int SSLPort
        {
            get { return mServerSSLPort; }
            set { mServerSSLPort = value; }
        }
        /// <summary>
        /// SendCommand reads this on every request, so changing it between calls switches the
        /// transport for the next call.
        /// </summary>
        public bool UseSSL
        {
            get { return mUseSSL; }
            set { mUseSSL = value; }
        }
        /// <summary>
        /// In milliseconds, and only the plain-socket path reads it. CreateDomainkey raises it to
        /// 120000 as a side effect.
        /// </summary>
        public int Timeout
        {
            get { return mTimeout; }
            set { mTimeout = value; }
        }
        /// <summary>
        /// Returns the reply string saved by the last plain-socket request or the text set by the
        /// admin CreateTrial overload. It is empty until one of these runs.
        /// </summary>
        public string GetLastServerResponse()
        {
            return mLastResponseString;
        }

        public string GetLastServerComment()
        {
            return mLastResponseComment;
        }

        public bool HasError()
        {
            return mHasError;
        }

        public string GetErrorDetails()
        {
            return mErrorDetails;
        }

        /// <summary>
        /// Reflects only what SendUnencryptedCommand recorded; see ConnectionStatus.
        /// </summary>
        public ConnectionStatus GetConnectionStatus()
        {
            return mConnectionStatus;
        }

        public string UserName
        {
            set { mUserName = value; }
            get { return mUserName; }
        }
        public string Password
        {
            set { mPassword = value; }
            get { return mPassword; }
        }
        public string ApplicationName
        {
            set
            {
                // Names longer than 45 characters are cut, so a 50-character name keeps only its
                // first 45. A null value throws NullReferenceException at the Length check.
                if (value.Length > 45)
                    mApplicationName = value.Substring(0, 45);
                else
                    mApplicationName = value;

            }
            get { return mApplicationName; }
        }

        public string PurchaseUrl
        {
            set
            {
                // Same rule with a 255-character cap. The value is only stored and returned by
                // this class.
                if (value.Length > 255)
                mPurchaseUrl = value.Substring(0, 255);
                else
                    mPurchaseUrl = value;
            }
            get { return mPurchaseUrl; }
        }

        public string TermsUrl
        {
            set
            {
                if (value.Length > 255)
                    mTermsAndConditionsUrl = value.Substring(0, 255);
                else
                    mTermsAndConditionsUrl = value;
            }
            get { return mTermsAndConditionsUrl; }
        }

        #endregion

        #region //external methods ////////////////////////////////////////////////


        /// <summary>
        /// Sends "RetrieveInfo" and converts the four counters in the reply with Convert.ToInt32.
        /// No try block surrounds this method, so a non-numeric counter throws out of it. Any other
        /// reply gives an AccountStatus with default values and sets HasError, and the error
        /// details change only when the server supplied MessageToUser.
        /// </summary>
        public AccountStatus RetrieveAccountStat()
        {
            RDXMLCommand tCommandObject = new RDXMLCommand();
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RetrieveInfo";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;
            
            
            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);
            
            AccountStatus tRetVal = new AccountStatus();
            if (tResponseObject.ResponseString == "Here are the Account Stats")
            {
                tRetVal.TotalEmailCredits = Convert.ToInt32(tResponseObject.MaxMails);
                tRetVal.EmailCreditsUsed = Convert.ToInt32(tResponseObject.EmailsSent);
                tRetVal.EmailCreditsLeft = Convert.ToInt32(tResponseObject.RemainingMails);
                tRetVal.MaximumEmailSize = Convert.ToInt32(tResponseObject.MaxSize);
                return tRetVal;
            }
            else
                if (tResponseObject.ResponseString == "Failed")
                {
                    // The send paths also build a "Failed" reply themselves on connection, timeout
                    // and read errors, and several of those set mErrorDetails, so the details are
                    // left as they are here.
                    mHasError = true;
                    return new AccountStatus();
                }//if (tResponseObject == "Failed")
                else
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                    return new AccountStatus();
                }

        }//public AccountStatus RetrieveAccountStat()

        /// <summary>
        /// Sends the contact ID in the JobID field and the wanted field names in Fields. The reply
        /// carries field names in MessageToUser and values in Report, both '|'-separated and paired
        /// by position, so "First|Last" with "Ann|Lee" gives {First: Ann, Last: Lee}. A repeated
        /// field name makes Dictionary.Add throw, and fewer values than names throws
        /// IndexOutOfRangeException; neither is caught here. Any other reply returns null.
        /// </summary>
        public Dictionary<string,string> RetrieveContact(string aContactID, string aListOfFields)
        {
            Dictionary<string, string> tRetVal = new Dictionary<string, string>();
            RDXMLCommand tCommandObject = new RDXMLCommand();
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RDRetrieveContact";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;
            tCommandObject.JobID = aContactID;
            tCommandObject.Fields = aListOfFields;
            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

            if (tResponseObject.ResponseString == "RDContactData")
            {
                string[] tFields = tResponseObject.MessageToUser.Split('|');
                string[] tValues = tResponseObject.Report.Split('|');
               

                int x = 0;
                for (x = 0; x <= tFields.Length-1; x++)
                {
                    tRetVal.Add(tFields[x], tValues[x]);
                }


                return tRetVal;
            }
            else
                if (tResponseObject.ResponseString == "Failed")
                {
                    mHasError = true;
                    return null;
                }//if (tResponseObject == "Failed")
                else
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                    return null;
                }

        }//public Dictionary<string,string> RetrieveContact(string aContactID, string aListOfFields)



        /// <summary>
        /// Passes aStartTimeDate in Message and expects "RDListOfForms", with one form per line in
        /// MessageToUser and seven ';'-separated fields per line in the order assigned below.
        /// Returns an empty list when no lines arrive, and null with HasError set for any other
        /// reply.
        /// </summary>
        public List<FormInformation> RetrieveForms(string aStartTimeDate)
        {
            List<FormInformation> tRetVal = new List<FormInformation>();
            RDXMLCommand tCommandObject = new RDXMLCommand();
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RDRetrieveForms";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;
            tCommandObject.Message = aStartTimeDate;

            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

            if (tResponseObject.ResponseString == "RDListOfForms")
            {
                // RemoveEmptyEntries drops blank lines between '\n' separators. With "\r\n" line
                // ends, the '\r' stays at the end of each line's last field.
                string[] tForms = tResponseObject.MessageToUser.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string tLine in tForms)
                {
                    FormInformation tForm = new FormInformation();
                    if (!string.IsNullOrWhiteSpace(tLine))
                    {
                        try
                        {
                            string[] tCategories = tLine.Split(new char[] { ';' });

                            tForm.ID = tCategories[0];
                            tForm.FormName = tCategories[1];
                            tForm.Heading = tCategories[2];
                            tForm.ResponseCount = tCategories[3];
                            tForm.NewSignUpCount = tCategories[4];
                            tForm.Category = tCategories[5];
                            tForm.FormFields = tCategories[6];

                            tRetVal.Add(tForm);
                        }
                        catch (Exception)
                        {
                            // A line with fewer than seven fields throws at the first missing
                            // index and lands here. The placeholder object is never added, so the
                            // line is simply left out. Fields past the seventh are ignored.
                            tForm.FormName = "Could not parse";
                            tForm.ID = "error";
                        }
                    }//if (!string.IsNullOrWhiteSpace(tLine))


                }//foreach (string tLine in tForms)


            }
            else
            {
                mHasError = true;
                mErrorDetails = tResponseObject.MessageToUser;
                return null;
            }

            return tRetVal;
        }//public List<FormInformation> RetrieveForms(string aStartTimeDate)



        /// <summary>
        /// Packs the start value and form ID into one Message joined by '_', so a start of "S" with
        /// the default form ID gives "S_all". Reply lines are parsed with the same rule as
        /// RetrieveForms: a line with too few fields is dropped.
        /// </summary>
        public List<FormSubmission> RetrieveFormSignUps(string aStartTimeDate, string aFormID = "all")
        {
            List<FormSubmission> tRetVal = new List<FormSubmission>();
            RDXMLCommand tCommandObject = new RDXMLCommand();
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RDFormSubmissions";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;
            tCommandObject.Message = aStartTimeDate +"_"+aFormID ;

            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

            if (tResponseObject.ResponseString == "RDListOfFormSubmissions")
            {
                string[] tSubmissions = tResponseObject.MessageToUser.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string tLine in tSubmissions)
                {
                    FormSubmission tSubmission = new FormSubmission();
                    if (!string.IsNullOrWhiteSpace(tLine))
                    {
                        try
                        {
                            string[] tCategories = tLine.Split(new char[] { ';' });
                            //ID + ";" + 
	                        //Form_ID + ";" + 
	                        //Submission_Date + " " + Submission_Time + ";" + 
	                        //IP_Address + ";" + 
	                        //Referrer + ";" + 
	                        //Email_Address + ";" + 
	                        //Contact_ID + ";

                            tSubmission.ID = tCategories[0];
                            tSubmission.Form_ID = tCategories[1];
                            tSubmission.SubmissionTime = tCategories[2];
                            tSubmission.IP = tCategories[3];
                            tSubmission.Referrer = tCategories[4];
                            tSubmission.Email = tCategories[5];
                            tSubmission.Contact_ID = tCategories[6];


                            tRetVal.Add(tSubmission);
                        }
                        catch (Exception)
                        {
                            tSubmission.Form_ID = "Could not parse";
                            tSubmission.ID = "error";
                        }
                    }//if (!string.IsNullOrWhiteSpace(tLine))


                }//foreach (string tLine in tSubmissions)


            }
            else
            {
                mHasError = true;
                mErrorDetails = tResponseObject.MessageToUser;
                return null;
            }

            return tRetVal;
        }//public List<FormSubmission> RetrieveFormSignUps(string aStartTimeDate, string aFormID = "all")


        /// <summary>
        /// Requests the job list with "RDGetListOfJobs" and parses each MessageToUser line into a
        /// JobInformation, using the field order in the comment below. Returns null with HasError
        /// set for any reply other than "RDListOfJobs".
        /// </summary>
        public List<JobInformation> RetrieveJobs(int aNumberOfJobs = 50)
        {
            List<JobInformation> tRetVal = new List<JobInformation>();
            RDXMLCommand tCommandObject = new RDXMLCommand();
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RDGetListOfJobs";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;

            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

            if (tResponseObject.ResponseString == "RDListOfJobs")
            {
                string[] tJobs = tResponseObject.MessageToUser.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string tLine in tJobs)
                {
                    JobInformation tJobInfo = new JobInformation();
                    if (!string.IsNullOrWhiteSpace(tLine))
                    {
                        try
                        {
                            string[] tCategories = tLine.Split(new char[] { ';' });
                            //"RecipientCount;Status;From;SubmitDate;FromIP;MailName;JobID;Subject"
                            tJobInfo.RecipientCount = tCategories[0];
                            tJobInfo.Status = tCategories[1];
                            tJobInfo.From = tCategories[2];
                            tJobInfo.SubmitDate = tCategories[3];
                            tJobInfo.FromIP = tCategories[4];
                            // The mailing name and subject may arrive MIME-encoded, and
                            // ConvertFromBase64 decodes them. A decoding exception lands in the
                            // catch, which drops the whole line.
                            tJobInfo.MailingName = ConvertFromBase64(tCategories[5]);
                            tJobInfo.JobID = tCategories[6];
                            // '°' is turned back into ';' before decoding, because a raw ';'
                            // inside the subject would have split the line into extra fields. A
                            // line needs at least eight fields or it is dropped.
                            tJobInfo.Subject = ConvertFromBase64(tCategories[7].Replace('°', ';'));

                            tRetVal.Add(tJobInfo);
                        }
                        catch (Exception)
                        {
                            tJobInfo.MailingName = "Could not parse";
                            tJobInfo.JobID = "error";
                        }
                    }//if (!string.IsNullOrWhiteSpace(tLine))


                }//foreach (string tLine in tJobs)


            }
            else
            {
                mHasError = true;
                mErrorDetails = tResponseObject.MessageToUser;
                return null;
            }

            return tRetVal;
        }//public List<JobInformation> RetrieveJobs(int aNumberOfJobs = 50)

        /// <summary>
        /// Changes only text that contains the "=?UTF-8?B?" marker. It removes the marker and every
        /// "=?=" sequence, then decodes the rest as Base64 UTF-8 bytes. Any other text, including
        /// plain names, comes back unchanged. FromBase64String throws FormatException on text that
        /// is not valid Base64, and that exception is left to the caller.
        /// </summary>
        private string ConvertFromBase64(string aString)
        {
            string tRetVal = aString;
            if (tRetVal.Contains("=?UTF-8?B?"))
            {
                tRetVal = tRetVal.Replace("=?UTF-8?B?", "");
                tRetVal = tRetVal.Replace("=?=", "");

                var tBytes = Convert.FromBase64String(tRetVal);
                tRetVal = Encoding.UTF8.GetString(tBytes);
            }//if (tRetVal.Contains("=?UTF-8?B?"))

            return tRetVal;
        }//private string ConvertFromBase64(string aString)

        /// <summary>
        /// Sends the job ID with "RDGetClicksViews" and reads Report line by line. Lines with at
        /// least three ';' fields become items (address, type, time), extra fields are ignored and
        /// shorter lines are skipped. On any other reply it stores MessageToUser in mErrorDetails
        /// and returns null without setting HasError.
        /// </summary>
        public List<TrackingLogItem> RetrieveTrackingLog(string aJobID)
        {
            List<TrackingLogItem> tRetVal = new List<TrackingLogItem>();
            RDXMLCommand tCommandObject = new RDXMLCommand();
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RDGetClicksViews";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;
            tCommandObject.JobID = aJobID;

            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

            if (tResponseObject.ResponseString == "RDGetClicksViewsOk")
            {
                string[] tLines = tResponseObject.Report.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string[] tCategories = null;
                foreach (string tLine in tLines)
                {
                    TrackingLogItem tItem = new TrackingLogItem();

                    tCategories = tLine.Split(new char[] { ';' });
                    if (tCategories.Length > 2)
                    {
                        tItem.EmailAddress = tCategories[0];
                        tItem.Type = tCategories[1];
                        tItem.TimeDate = tCategories[2];

                        tRetVal.Add(tItem);
                    }//if
                    
                }//foreach (string tLine in tLines)
                return tRetVal;

            }
            else
            {
                mErrorDetails = tResponseObject.MessageToUser;
                return null;
            }
        }



       /// <summary>
       /// The query name travels in Name and its parameter in Message. On success the Report text
       /// is returned unparsed, leaving its layout to the caller. Failures return null and record
       /// MessageToUser without setting HasError.
       /// </summary>
       public string RetrieveSpecialQuery(string aJobID, string aSpecialQuery, string aSpecialQueryParameter)
        {
            RDXMLCommand tCommandObject = new RDXMLCommand();
            
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RDGetSpecialQuery";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;
            tCommandObject.JobID = aJobID;
            tCommandObject.Name = aSpecialQuery;
            tCommandObject.Message = aSpecialQueryParameter;

            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

            if (tResponseObject.ResponseString == "RDGetSpecialQueryOk")
            {
                return tResponseObject.Report;

            }
            else
            {
                mErrorDetails = tResponseObject.MessageToUser;
                return null;
            }
        }

        /// <summary>
        /// Report lines must split into exactly five ';' fields; the first four are copied and the
        /// fifth is not stored. A line with a trailing ';' counts too, so "a;b;c;d;" splits into
        /// "a", "b", "c", "d" and "" and is accepted. Failures return null without setting
        /// HasError.
        /// </summary>
        public List<DeliveryLogItem> RetrieveDeliveryLog(string aJobID)
        {
            List<DeliveryLogItem> tRetVal = new List<DeliveryLogItem>();
            RDXMLCommand tCommandObject = new RDXMLCommand();
            tCommandObject.EUVersion = this.ApplicationName;
            tCommandObject.Command = "RetrieveReport";
            tCommandObject.UserName = this.UserName;
            tCommandObject.Password = this.Password;
            tCommandObject.JobID = aJobID;

            RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

            if (tResponseObject.ResponseString == "Report retrieved successfully")
            {
                string[] tLines = tResponseObject.Report.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string[] tCategories = null;
                foreach (string tLine in tLines)
                {
                    DeliveryLogItem tItem = new DeliveryLogItem();
                    tCategories = tLine.Split(new char[] { ';' });
                    if (tCategories.Length == 5)
                    {
                        tItem.EmailAddress = tCategories[0];
                        tItem.DeliveryResult = tCategories[1];
                        tItem.ResultExplanation = tCategories[2];
                        tItem.TimeDate = tCategories[3];

                        tRetVal.Add(tItem);
                    }//if

                }//foreach (string tLine in tLines)

                return tRetVal;

            }
            else
            {
                mErrorDetails = tResponseObject.MessageToUser;
                return null;
            }
        }


        /// <summary>
        /// Sends the message's MIME text from GetMimeCode together with its sender address, and
        /// returns the server's trigger report in Description. Both failure replies set HasError
        /// and return an empty result, while an unrecognised reply returns an empty result without
        /// touching the error state. Exceptions, including any raised while building the MIME text,
        /// are caught and recorded in full, and the empty tRetVal is returned.
        /// </summary>
        public SpamCheckResult PerformSpamCheck(MessageDefinition aMessageDefinition)
        {
            SpamCheckResult tRetVal = new SpamCheckResult();
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "CheckSpamTriggers";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.Message = aMessageDefinition.GetMimeCode();
                tCommandObject.UserEmailAddress = aMessageDefinition.FromAddress;


                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "SpamTriggerReport")
                {
                    tRetVal.Description = tResponseObject.MessageToUser;
                }
                else
                    if (tResponseObject.ResponseString == "Failed")
                    {
                        mHasError = true;
                        if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                        return new SpamCheckResult();
                    }//if (tResponseObject == "Failed")
                    else
                        if (tResponseObject.ResponseString == "SpamTriggerFailed")
                        {
                            if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                            mHasError = true;
                            return new SpamCheckResult();
                        }//if (tResponseObject == "SpamTriggerFailed")
                        else
                        {
                            return new SpamCheckResult();
                        }


            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = e.ToString();
            }

            return tRetVal;
        }//public SpamCheckResult PerformSpamCheck(MessageDefinition aMessageDefinition)

        

        /// <summary>
        /// Splits the downloaded text on ':' and accepts it only when that yields exactly two
        /// parts, so "srv:7000" sets ServerIP "srv" and ServerPort 7000. The failure text from
        /// GetAlnedexServerAddress starts with "Failure: " and the exception's ToString adds at
        /// least one more colon, so it yields more than two parts and returns false.
        /// Convert.ToInt32 tolerates surrounding whitespace such as a trailing line break, but a
        /// non-numeric port throws, and the calling send path catches it.
        /// </summary>
        private bool AutoRetrieveServerIPAndPort()
        {
            string tResponse = GetAlnedexServerAddress();
            string[] tResult = tResponse.Split(':');
            if (tResult.Length == 2)
            {
                this.ServerIP = tResult[0];
                this.ServerPort = Convert.ToInt32(tResult[1]);
                return true;
            }//if (tResult.Length == 2)
            else
                return false;


        }//private bool AutoRetrieveServerIPAndPort()

        #endregion

        #region // helper methods

        /// <summary>
        /// Downloads the server address text over HTTPS with a WebClient and returns the body as
        /// is. On any exception it returns a descriptive "Failure: ..." string instead of throwing,
        /// so the caller has to tell the two apart by their content.
        /// </summary>
        private string GetAlnedexServerAddress()
        {
            WebClient webClient = new WebClient();
            string src = null;
            try
            {
                src = webClient.DownloadString("https://www.mailserver.example/rds.htm");
                return src;
            }
            catch (Exception e)
            {
                return "Failure: " + e.ToString() + " - please check your internet connection";
            }
        }//private string GetAlnedexServerAddress()

        /// <summary>
        /// Single entry point for every request. It stamps ApplicationName into EUVersion, so
        /// commands built without it, such as the CreateTrial ones, still carry it. It then picks
        /// the TLS or plain path from UseSSL at call time. The command is passed by ref, but
        /// neither path replaces it.
        /// </summary>
        private RDXMLResponse SendCommand(RDXMLCommand aCommand)
        {
            aCommand.EUVersion = this.ApplicationName;
            if (UseSSL)
                return SendSSLCommand( ref aCommand);
            else
                return SendUnencryptedCommand(ref aCommand);
        }//private RDXMLResponse SendCommand(RDXMLCommand aCommand)

   

        /// <summary>
        /// Opens a new TCP connection to ServerIP on SSLPort for this one request and negotiates
        /// TLS 1.2 with certificate checking. It then writes the command XML as UTF-8, reads until
        /// the end marker and parses the text into an RDXMLResponse. The result starts as "Failed"
        /// and stays that way on lookup, handshake or I/O errors, with the reason in MessageToUser.
        /// Unlike the plain path, it does not advance the connection status past INITIALZED, update
        /// the last-response fields or raise GotResult.
        /// </summary>
        private RDXMLResponse SendSSLCommand(ref RDXMLCommand aCommand)
        {
            RDXMLResponse tRetVal = new RDXMLResponse();
            tRetVal.ResponseString = "Failed";
            // Reset before anything else, so HasError and GetConnectionStatus describe only this
            // request. mErrorDetails is not reset.
            this.mConnectionStatus = ConnectionStatus.INITIALZED;
            this.mHasError = false;
            // Create a TCP/IP client socket.
            try
            {
                if (string.IsNullOrEmpty(this.ServerIP))
                {
                    if (!AutoRetrieveServerIPAndPort())
                    {
                        tRetVal.MessageToUser = "Could not retrieve server IP and port number";
                        return tRetVal;
                    }
                }

                TcpClient client = new TcpClient(this.ServerIP, this.SSLPort);
                Console.WriteLine("Client connected.");
                // Create an SSL stream that will close the client's stream.
                SslStream sslStream = new SslStream(
                    client.GetStream(),
                    false,
                    new RemoteCertificateValidationCallback(ValidateServerCertificate),
                    null
                    );
                // Fixed 30-second limits that ignore the Timeout property. A read that exceeds
                // them throws IOException, which the outer catch below reports as "Error: ...".
                sslStream.ReadTimeout = 30000;
                sslStream.WriteTimeout = 30000;
                try
                {
                    // The server name must match the name on the server certificate.
                    sslStream.AuthenticateAsClient(this.AutothenticationCertificateName, null, SslProtocols.Tls12, false);
                }
                catch (AuthenticationException e)
                {
                    // Reached when the handshake fails, including when ValidateServerCertificate
                    // returns false. The socket is closed and the "Failed" reply carries the
                    // exception text in MessageToUser, while mErrorDetails is left unchanged.
                    Console.WriteLine("Exception: {0}", e.Message);
                    if (e.InnerException != null)
                    {
                        Console.WriteLine("Inner exception: {0}", e.InnerException.Message);
                    }
                    tRetVal.MessageToUser = "Error: Authentication failed. " + e.ToString();
                    client.Close();
                    return tRetVal;
                }

                // Encoded as UTF-8 here, whereas the plain path encodes the command with
                // Encoding.Default.
                byte[] tData = Encoding.UTF8.GetBytes(aCommand.ToXMLString());

                //wait for write availability
                while (!sslStream.CanWrite)
                {
                    System.Threading.Thread.Sleep(10);
                }//while(!sslStream.CanWrite)

                sslStream.Write(tData);
                sslStream.Flush();

                string tResult = "";
                while (!sslStream.CanRead)
                {
                    System.Threading.Thread.Sleep(10);
                }//while(!sslStream.CanRead)



                // The bool result is not checked. When the first chunk lacks "<RDXML>", tResult
                // keeps its initial value and that is what gets parsed.
                ReadSSLResponse(sslStream, ref tResult);
                client.Close();
                sslStream.Close();
                tRetVal.CreateFromCrudeString(tResult);
                return tRetVal;
            }
            catch (Exception e)
            {
                // Any other failure, such as a refused connection, an unknown host or a read
                // timeout, keeps the "Failed" response and copies the exception text into both
                // MessageToUser and mErrorDetails.
                tRetVal.MessageToUser = "Error: " + e.ToString();
                mErrorDetails = e.ToString();
            }
            return tRetVal;
        }//private RDXMLResponse SendSSLCommand(ref RDXMLCommand aCommand)


        /// <summary>
        /// Reads in chunks of up to 16001 bytes. The first chunk must contain "&lt;RDXML&gt;";
        /// otherwise the method returns false at once and leaves aString unchanged. Reading stops
        /// once "&lt;FinishedXMLStream&gt;" appears anywhere in the accumulated text, so a marker
        /// split across two chunks is still found, or when Read returns 0 at the end of the stream.
        /// </summary>
        private static bool ReadSSLResponse(SslStream sslStream, ref string aString)
        {
            byte[] to_char_array = new byte[16001];
            StringBuilder sb = new StringBuilder();
            // Read the  message sent by the server. 
            // The end of the message is signaled using the 
            // XML ending tag. 
            int bytes = -1;
            bool RDXMLStreamStarted = false;
            // one decoder for all reads: it keeps a character split between two reads
            Decoder decoder = Encoding.UTF8.GetDecoder();
            do
            {
                bytes = sslStream.Read(to_char_array, 0, to_char_array.Length);

                char[] chars = new char[decoder.GetCharCount(to_char_array, 0, bytes)];
                decoder.GetChars(to_char_array, 0, bytes, chars, 0);
                string tString = new string(chars);
                if (!RDXMLStreamStarted)//if it's not the start of an RDXML stream, ignore it
                {
                    if (tString.IndexOf("<RDXML>") == -1)
                    {
                        return false;
                    }//if IndexOf...== -1


                    RDXMLStreamStarted = true;
                }//if stream not started yet
                sb.Append(chars);

                // Check for the end of the message. 
                if (sb.ToString().IndexOf("<FinishedXMLStream>") != -1)
                {
                    break;
                }

            } while (bytes != 0);
            aString = sb.ToString();
            return true;
        }
        // The following method is invoked by the RemoteCertificateValidationDelegate. 
        public static Boolean ValidateServerCertificate(
              object sender,
              System.Security.Cryptography.X509Certificates.X509Certificate certificate,
              System.Security.Cryptography.X509Certificates.X509Chain chain,
              SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the certificate only when the platform found no policy error. A name that
            // does not match AutothenticationCertificateName, an untrusted chain or a certificate
            // outside its validity period each make the handshake fail.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            Console.WriteLine("Certificate error: {0}", sslPolicyErrors);

            // Do not allow this client to communicate with unauthenticated servers. 
            return false;
        }

        private RDXMLResponse SendUnencryptedCommand_testnotworking(ref RDXMLCommand aCommand)
        {
            RDXMLResponse tRetVal = new RDXMLResponse();
            tRetVal.ResponseString = "Failed";
            this.mConnectionStatus = ConnectionStatus.INITIALZED;
            this.mHasError = false;
            // Create a TCP/IP client socket.
            try
            {
                if (string.IsNullOrEmpty(this.ServerIP))
                {
                    if (!AutoRetrieveServerIPAndPort())
                    {
                        tRetVal.MessageToUser = "Could not retrieve server IP and port number";
                        return tRetVal;
                    }
                }

                
                TcpClient client = new TcpClient(this.ServerIP, this.ServerPort);
                Console.WriteLine("Client connected.");
                // Create an non secure stream for i/o tasks
                NetworkStream tStream = client.GetStream();
                tStream.ReadTimeout = 30000;
                tStream.WriteTimeout = 30000;

                byte[] tData = Encoding.UTF8.GetBytes(aCommand.ToXMLString());

                //wait for write availability
                while (!tStream.CanWrite)
                {
                    System.Threading.Thread.Sleep(10);
                }//while(!tStream.CanWrite)

                tStream.Write(tData,0,tData.Length);
                tStream.Flush();

                string tResult = "";
                while (!tStream.CanRead)
                {
                    System.Threading.Thread.Sleep(10);
                }//while(!tStream.CanRead)

                client.Close();
                tStream.Close();
                tRetVal.CreateFromCrudeString(tResult);
                return tRetVal;
            }
            catch (Exception e)
            {
                tRetVal.MessageToUser = "Error: " + e.ToString();
            }

            return tRetVal;
        }//private RDXMLResponse SendUnencryptedCommand_testnotworking(ref RDXMLCommand aCommand)

        /// <summary>
        /// Plain-socket counterpart of SendSSLCommand, used when UseSSL is false. It connects a raw
        /// TCP socket to ServerIP:ServerPort, sends the command XML, and then polls for the reply
        /// until "&lt;FinishedXML&gt;" appears, the peer disconnects or the idle time reaches
        /// Timeout. It records the outcome in mConnectionStatus, mHasError and mErrorDetails,
        /// stores the reply string and comment for GetLastServerResponse and GetLastServerComment,
        /// and raises GotResult.
        /// </summary>
        private RDXMLResponse SendUnencryptedCommand(ref RDXMLCommand aCommand)
        {
            RDXMLResponse tRetVal = new RDXMLResponse();
            tRetVal.ResponseString = "Failed";
            this.mConnectionStatus = ConnectionStatus.INITIALZED;
            this.mHasError = false;
            try
            {
                if (string.IsNullOrEmpty(this.ServerIP))
                {
                    if (!AutoRetrieveServerIPAndPort())
                    {
                        tRetVal.MessageToUser = "Could not retrieve server IP and port number";
                        return tRetVal;
                    }//if (!AutoRetrieveServerIPAndPort())
                }//if (string.IsNullOrEmpty(this.ServerIP))

                Socket tServerSocket = null;
                int tSockErrorCode = 0;

                // AddressFamily.InterNetwork limits the socket to IPv4. Connect with a host name
                // resolves the name first.
                tServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    try
                    {
                        tServerSocket.Connect(this.ServerIP, Convert.ToInt32(this.ServerPort));//connect to the remote node
                    }
                    catch (SocketException exc)
                    {
                        // A connection failure returns early. The result stays "Failed" and
                        // mErrorDetails names the target, but HasError stays false from the reset
                        // above, and the last-response fields are not updated because the end of
                        // the method is skipped.
                        tSockErrorCode = exc.ErrorCode;
                        mErrorDetails = "AlnedexClient.ConnectToServer: Could not connect to " + this.ServerIP + ":" + this.ServerPort;
                        return tRetVal;
                    }

                    int numBytes = 0;
                    int charsReceived = 0;

                    string strDialogue = "";
                    string strTemp = "";

                    //count the elapsed time, in order to detect error/timeout if
                    //no response is received
                    int tTimeout = Timeout; //in miliseconds
                    int tEscapedMilliSeconds = 0;
                    //remote node is connected
                    if (tSockErrorCode == 0 & tServerSocket.Connected == true)
                    {
                        Byte[] bytesReceived = new Byte[16001];//socket read buffer, maximum is 16KB
                        Decoder tDecoder = Encoding.UTF8.GetDecoder();//keeps a character split between two reads

                        LogCall("Alnedex.SendCommand: Begin of transmission to " + this.ServerIP);

                        // Encoded with Encoding.Default, which is the system ANSI code page on
                        // .NET Framework and UTF-8 on .NET Core, while replies are decoded as
                        // UTF-8.
                        Byte[] bytesSent = Encoding.Default.GetBytes(aCommand.ToXMLString());

                        tServerSocket.Send(bytesSent);
                        // A half-second pause before the first poll of Available. It is not
                        // counted against Timeout.
                        System.Threading.Thread.Sleep(500);
                        strDialogue = "";
                        while (tServerSocket.Connected == true)
                        {
                            strTemp = "";
                            // Available reports only bytes already buffered, so this inner loop
                            // drains what has arrived and exits when the buffer is momentarily
                            // empty, not when the reply is complete.
                            numBytes = tServerSocket.Available;
                            while (numBytes > 0)
                            {
                                // Any received data resets the idle counter, so Timeout limits the
                                // silence since the last bytes arrived, not the total length of
                                // the request.
                                tEscapedMilliSeconds = 0;
                                numBytes = tServerSocket.Available;
                                try
                                {
                                    // charsReceived holds the number of bytes read, at most 16001
                                    // per call.
                                    charsReceived = tServerSocket.Receive(bytesReceived);
                                }
                                catch (Exception e)
                                {
                                    // A read error closes the socket, sets SOCKET_READ_ERROR and
                                    // returns a fresh "Failed" response at once, skipping the
                                    // last-response update and GotResult.
                                    this.mHasError = true;
                                    this.mErrorDetails = "Alnedex.SendCommand.SocketReadError: " + e.ToString();
                                    this.mConnectionStatus = ConnectionStatus.SOCKET_READ_ERROR;
                                    charsReceived = 0;
                                    tServerSocket.Close();

                                    tRetVal = new RDXMLResponse();
                                    tRetVal.ResponseString = "Failed";
                                    return tRetVal;
                                }
                                char[] tChars = new char[tDecoder.GetCharCount(bytesReceived, 0, charsReceived)];
                                tDecoder.GetChars(bytesReceived, 0, charsReceived, tChars, 0);
                                strTemp = new string(tChars);
                                strDialogue = strDialogue + strTemp;
                                // A short pause between receives lets more of the reply arrive
                                // before Available is checked again. These pauses do not count
                                // toward the idle time.
                                System.Threading.Thread.Sleep(100);
                                numBytes = tServerSocket.Available;
                            }

                            // IndexOf returns -1 when the marker is absent. A marker at index 0
                            // also takes this branch, so the marker has to follow some other text,
                            // such as the opening tag.
                            if (strDialogue.IndexOf("<FinishedXML>") <= 0)//no complete reply yet: counts towards the timeout
                            {
                                // Each idle pass adds 300 ms and sleeps 300 ms. The default
                                // Timeout of 30000 therefore allows 100 consecutive passes without
                                // new data, about 30 seconds, and the 120000 set by
                                // CreateDomainkey allows 400.
                                tEscapedMilliSeconds = tEscapedMilliSeconds + 300;
                                if (tEscapedMilliSeconds >= tTimeout)//timed-out
                                {
                                    // On timeout the method returns a fresh "Failed" response with
                                    // TIME_OUT status at once, skipping the last-response update
                                    // and GotResult.
                                    this.mHasError = true;
                                    this.mErrorDetails = "Timeout connecting to " + this.ServerIP + ":" + this.ServerPort;
                                    this.mConnectionStatus = ConnectionStatus.TIME_OUT;

                                    tRetVal = new RDXMLResponse();
                                    tRetVal.ResponseString = "Failed";
                                    return tRetVal;
                                }//if
                                Thread.Sleep(300);
                            }//if not timed-out
                            else
                            {
                                tEscapedMilliSeconds = 0;
                                if (strDialogue.IndexOf("<FinishedXML>") > 0)
                                {
                                    tRetVal = new RDXMLResponse();
                                    // The whole accumulated dialogue, including any bytes after
                                    // the marker, is handed to CreateFromCrudeString to fill the
                                    // response fields.
                                    tRetVal.CreateFromCrudeString(strDialogue);
                                    break;
                                }//if()
                            }//if not EOF

                        }//while

                        // Reached after the break above or when Connected turns false. In the
                        // second case tRetVal is still the initial "Failed" response, yet the
                        // status below is still set to SUCCESSFUL and HasError to false.
                        tServerSocket.Close();
                        tServerSocket = null;

                        this.mHasError = false;
                        this.mConnectionStatus = ConnectionStatus.SUCCESSFUL;

                        // Subscribers run here, before the last-response fields are updated at the
                        // end of the method, so GetLastServerResponse called inside a handler
                        // still returns the previous reply.
                        if (null != GotResult)
                        {
                            GotResult(tRetVal.ResponseString);
                        }//if (null != GotResult)
                        
                    }//if remote node is connected

            }
            catch (Exception e)
            {
                // Exceptions not caught by the inner handlers end up here with OTHER_ERROR, for
                // example from the server-address lookup or from Send. Execution then continues to
                // the lines below, which record the "Failed" reply.
                this.mHasError = true;
                this.mErrorDetails = "RDSClient.ConnectToServer.Error: " + e.ToString();
                this.mConnectionStatus = ConnectionStatus.OTHER_ERROR;
            }//try

            // Runs after normal completion and after the outer catch, but not after the early
            // returns above.
            this.mLastResponseString = tRetVal.ResponseString;
            this.mLastResponseComment = tRetVal.MessageToUser;
            return tRetVal;
        }//private RDXMLResponse SendUnencryptedCommand(RDXMLCommand aCommand)



        private bool SubmitData(string aString, Socket aSocket)
        {
            try
            {
                byte[] tBytes = Encoding.UTF8.GetBytes(aString);

                aSocket.Send(tBytes, SocketFlags.None);
                return true;
            }
            catch (Exception e)
            {
                LogCall("SubmitData(" + aString + ") Error: " + e.ToString());
                return false;
            }
        }//private bool SubmitData(string aString)

        private string ConvertTimeDateToUTC(string aDateTime)
        {
            try
            {
                // "Thu, 26 Dec 2013 16:43:00"
                if (string.IsNullOrEmpty(aDateTime))
                    return "";

                System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US", true);
                provider.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd HH:mm";

                DateTime t = DateTime.Parse(aDateTime, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

                TimeZone tz = TimeZone.CurrentTimeZone;
                DateTime local = t;
                DateTime utc = tz.ToUniversalTime(local);
                TimeSpan tOffset = tz.GetUtcOffset(utc);

                Debug.Print("{0,-20:yyyy-MM-dd HH:mm}{1,-20:yyyy-MM-dd HH:mm}{2,-12}{3}",
                local, utc, tOffset, tz.IsDaylightSavingTime(utc));

                string tDateTime = utc.ToString("HH:mm yyyy/dd/MM");

                return tDateTime;
            }
            catch (Exception e)
            {
                LogCall("RDSClient.ConvertTimeDateToUTC(" + aDateTime + ") CatchAll Exception: " + e.ToString());
                return "";
            }//try
        }//private string ConvertTimeDateToUTC(string aDateTime)
        #endregion

        #region // external methods

       

        /// <summary>
        /// Returns false only for a "Failed" reply or an exception; every other reply string counts
        /// as success. HasError is not set here, though the send path may have changed it.
        /// </summary>
        public bool RetryMailing(string aJobID)
        {
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDRetryMailing";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);//could take a long time

                if (tResponseObject.ResponseString == "Failed")
                {
                    return false;
                }//if (tResponseObject == "Failed")
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }//public bool RetryMailing(string aJobID)
        


        #endregion

        #region // more external methods

        /// <summary>
        /// Same request shape and result rule as RetryMailing, using the "RDCancelMailing" command.
        /// </summary>
        public bool CancelMailing(string aJobID)
        {
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDCancelMailing";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "Failed")
                {
                    return false;
                }//if (tResponseObject == "Failed")
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }//public bool CancelMailing(string aJobID)



        /// <summary>
        /// Same request shape and result rule as RetryMailing, using the "RDPauseMailing" command.
        /// </summary>
        public bool PauseMailing(string aJobID)
        {
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDPauseMailing";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "Failed")
                {
                    return false;
                }//if (tResponseObject == "Failed")
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }//public bool PauseMailing(string aJobID)
        /// <summary>
        /// Same request shape and result rule as RetryMailing, using the "RDResumeMailing" command.
        /// </summary>
        public bool ResumeMailing(string aJobID)
        {
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDResumeMailing";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "Failed")
                {
                    return false;
                }//if (tResponseObject == "Failed")
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }//public bool ResumeMailing(string aJobID)

        /// <summary>
        /// Sends the job ID, empty by default, with "RetDoNotEmail" and parses Report lines that
        /// have exactly six ';' fields. Fields 0, 1, 3 and 4 are kept, and entries of type
        /// "InvUser" are left out. Returns null for any other reply or an exception, without
        /// setting HasError or the error details.
        /// </summary>
        public List<DoNotEmailListItem> RetrieveDoNotEmailListForJob(string aJobID = "")
        {
            List<DoNotEmailListItem> tRetVal = new List<DoNotEmailListItem>();
            try
            {

                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RetDoNotEmail";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);


                if (tResponseObject.ResponseString == "RetDoNotEmailOk")
                {
                    string[] tLines = tResponseObject.Report.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string tLine in tLines)
                    {
                        string[] tCategories = tLine.Split(new char[] { ';' });

                        if (tCategories.Length == 6)
                        {
                            DoNotEmailListItem tListItem = new DoNotEmailListItem();
                            tListItem.EmailAddress = Convert.ToString(tCategories[0]);
                            tListItem.JobID = Convert.ToString(tCategories[1]);
                            tListItem.TimeDate = Convert.ToString(tCategories[3]);
                            tListItem.Type = Convert.ToString(tCategories[4]);

                            if (tListItem.Type != "InvUser")
                            {
                                tRetVal.Add(tListItem);
                            }// if (tListItem.Type != "InvUser")
                        }//if (tCategories.Length == 6)

                    }//foreach (string tLine in tLines)
                    
                    return tRetVal;
                }
                else { return null; }

            }
            catch (Exception)
            {

                return null;
            }

        }



        /// <summary>
        /// Turns a DataTable into the text recipient format and forwards it to the string overload.
        /// The email column comes first in both the field list and each row, followed by the other
        /// columns in table order. Each value ends in ';' and each row ends in a line break.
        /// </summary>
        public string SendMailing(MessageDefinition aMessageDefinition, DataTable aContactList)
        {

            string tListOfFields = "Email;";
            string tContactString = "";
            int tRecipientCount = 0;
            bool tEmailFieldIsPresent = false;
            StringBuilder tContactStringBuilder = new StringBuilder();

            //parse contact list and add all fields expect 'email'
            foreach (DataColumn tColumn in aContactList.Columns)
            {
                if (tColumn.ColumnName.ToLower() == "email")
                {
                    tEmailFieldIsPresent = true;
                }//if (tColumn.ColumnName.ToLower() == "email")
                else
                {
                    // Builds the field list with the email column first. For columns Name, EMAIL
                    // and City it becomes "Email;Name;City;", because the email column is matched
                    // case-insensitively and never repeated.
                    tListOfFields += tColumn.ColumnName + ";";
                }//if not lower(columname)= "email"
            }//foreach Column

            // Without an email column nothing is sent, HasError is set and "failed" is returned.
            if (!tEmailFieldIsPresent)
            {
                mErrorDetails = "no email field supplied";
                mHasError = true;
                return "failed";
            }

            
            string tValue = null;
            int i = 0;
            foreach (DataRow tRow in aContactList.Rows)
            {
                // tRow["email"] finds the column whatever its case, because DataRow lookup by name
                // falls back to a case-insensitive match.
                tValue = tRow["email"].ToString() + ";";
                // A row is sent only if its email value contains both '@' and '.'; other rows are
                // skipped silently and not counted. For a row with Name "Ann" and City "Rome", the
                // address is followed by "Ann;Rome;" and a line break.
                if (tValue.Contains("@") & tValue.Contains("."))
                {
                    tContactStringBuilder.Append(tValue);
                    tRecipientCount++;
                    foreach (DataColumn tColumn in aContactList.Columns)
                    {
                        if (tColumn.ColumnName.ToLower() != "email")
                        {
                            tContactStringBuilder.Append(tRow[tColumn.ColumnName].ToString() + ";");
                        }//if != email

                    }//foreach Column
                    tContactStringBuilder.Append(Environment.NewLine);
                }//if contains an email address
                // Counts every row, sent or skipped, and prints the current recipient count to
                // debug output every 50 rows.
                i++;
                if (i == 50)
                {
                    Debug.Print("Processing record " + tRecipientCount);
                    i = 0;
                }//if i=50
                
            }//foreach ROW

            // An empty table, or one where every row was skipped, also returns "failed".
            if (tRecipientCount == 0)
            {
                mErrorDetails = "no contacts supplied";
                mHasError = true;
                return "failed";
            }
            tContactString = tContactStringBuilder.ToString();
            return SendMailing(aMessageDefinition, tContactString, tListOfFields, tRecipientCount);

        }//public string SendMailing(MessageDefinition aMessageDefinition, DataTable aContactList)


        /// <summary>
        /// Builds a "Send" command from the message's MIME text and sender address, together with
        /// the prepared recipient text, field list and count. Returns the new job ID on "Email
        /// delivery successful" and "failed" with HasError set on failure replies or exceptions.
        /// Any other reply returns an empty string, so callers must check for all three outcomes.
        /// </summary>
        public string SendMailing(MessageDefinition aMessageDefinition, string aContactList, string aListOfFields, int aRecipientCount)
        {
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "Send";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = "";
                tCommandObject.Fields = aListOfFields;
                tCommandObject.Message = aMessageDefinition.GetMimeCode();
                tCommandObject.RecipientList = aContactList;
                tCommandObject.RecipientCount = aRecipientCount.ToString();
                tCommandObject.UserEmailAddress = aMessageDefinition.FromAddress;


                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);//could take a long time

                if (tResponseObject.ResponseString == "Failed")
                {
                    mHasError = true;
                    return "failed";
                }//if (tResponseObject == "Failed")
                else
                    if (tResponseObject.ResponseString == "Email delivery failed")
                    {
                        mHasError = true;
                        if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                        return "failed";
                    }//if (tResponseObject == "Email delivery failed")
                    else
                        if (tResponseObject.ResponseString == "Email delivery successful")
                        {
                            return tResponseObject.JobID;
                        }//if (tResponseObject == "Email delivery successful")
                        else
                        {
                            return "";
                        }
            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = e.ToString();
                return "failed";
            }
        }//public string SendMailing(MessageDefinition aMessageDefinition, string aContactList, string aListOfFields, int aRecipientCount)


        /// <summary>
        /// Same flow and return values as the string SendMailing overload, but it takes ready MIME
        /// text, a sender address and the recipient count as a string, so no MessageDefinition is
        /// involved.
        /// </summary>
        public string SendMIMEMailing(string aMIME, string aFromAddress,  string aContactList, string aListOfFields,string aRecipientCount)
        {
           try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "Send";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = "";
                tCommandObject.Fields = aListOfFields;
                tCommandObject.Message = aMIME;
                tCommandObject.RecipientList = aContactList;
                tCommandObject.RecipientCount = aRecipientCount;
                tCommandObject.UserEmailAddress = aFromAddress;


                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);//could take a long time

                if (tResponseObject.ResponseString == "Failed")
                {
                    mHasError = true;
                    return "failed";
                }//if (tResponseObject == "Failed")
                else
                    if (tResponseObject.ResponseString == "Email delivery failed")
                    {
                        mHasError = true;
                        if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                        return "failed";
                    }//if (tResponseObject == "Email delivery failed")
                    else
                        if (tResponseObject.ResponseString == "Email delivery successful")
                        {
                            return tResponseObject.JobID;
                        }//if (tResponseObject == "Email delivery successful")
                        else
                        {
                            return "";
                        }
            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = e.ToString();
                return "failed";
            }
        }//public string SendMIMEMailing(...)

        /// <summary>
        /// Requests a trial account without logging in: no UserName is set, the chosen password and
        /// contact address go into the command, and SendCommand adds EUVersion. Any reply other
        /// than the two failure strings counts as success, and the reply's UserName is returned.
        /// </summary>
        public string CreateTrial(string aName, string anEmailAddress, string aPassword)
        {
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "CreateTrial";
                tCommandObject.Name = aName;
                tCommandObject.UserEmailAddress = anEmailAddress;
                tCommandObject.Password = aPassword;
                tCommandObject.MacAddress = "";

                RDXMLResponse tResponseObject = new RDXMLResponse();
                tResponseObject = this.SendCommand(tCommandObject);//could take a long time

                if (tResponseObject.ResponseString == "Trial Account Creation Failed")
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                    return "failed";
                }//if 
                else
                    if (tResponseObject.ResponseString == "Failed")
                    {
                        mHasError = true;
                        return "failed";
                    }//if 
                    else
                    {
                        return tResponseObject.UserName;
                    }//if 
            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = e.ToString();
                return "failed";
            }
        }//public string CreateTrial(string aName, string anEmailAddress, string aPassword)




        /// <summary>
        /// Makes two round trips. The first is a "RetrieveInfo" with the admin credentials, whose
        /// MessageToUser must be "1". The second is the trial request, carrying the client IP, a
        /// fixed MacAddress value and the referrer ID in the JobID field.
        /// </summary>
        public string CreateTrial(string aName, string anEmailAddress, string aPassword, string anIP, string anAdminUser, string anAdminPwd, string aReferrerID = "")
        {
            //First retrieve Admin info
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RetrieveInfo";
                tCommandObject.UserName = anAdminUser;
                tCommandObject.Password = anAdminPwd;

                RDXMLResponse tResponseObject = new RDXMLResponse();
                tResponseObject = this.SendCommand(tCommandObject);

                // This failure and the admin-level failure below return "failed" and replace the
                // last-response text, but do not set HasError or the error details. Because this
                // assignment follows SendCommand, GetLastServerResponse reports this text rather
                // than the server's reply.
                if (tResponseObject.ResponseString == "Login failed")
                {
                    mLastResponseString = "Invalid Admin Login";

                    return "failed";
                }//if

                string tAdminLevelStr = tResponseObject.MessageToUser;
                // Any reply other than "Login failed" reaches this check, including transport
                // failures, which then fail here as "no admin account".
                if (tAdminLevelStr != "1")
                {
                    mLastResponseString = "no admin account";
                    return "failed";
                }//if tAdminLevelStr != "1"

                tCommandObject = new RDXMLCommand();

                tCommandObject.Command = "CreateTrial";
                tCommandObject.Name = aName;
                tCommandObject.UserEmailAddress = anEmailAddress;
                tCommandObject.Password = aPassword;
                tCommandObject.SenderIP = anIP;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.MacAddress = "1283:3993:3233:334A";
                tCommandObject.JobID = aReferrerID;

                tResponseObject = new RDXMLResponse();
                tResponseObject = this.SendCommand(tCommandObject);//could take a long time

                if (tResponseObject.ResponseString == "Trial Account Creation Failed")
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                    return "failed";
                }//if 
                else
                    if (tResponseObject.ResponseString == "Failed")
                    {
                        mHasError = true;
                        return "failed";
                    }//if 
                    else
                    {
                        return tResponseObject.UserName;
                    }//if 
            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = e.ToString();
                return "failed";
            }
        }//public string CreateTrial(string aName, string anEmailAddress, string aPassword, ...)

        /// <summary>
        /// The summary arrives in MessageToUser as '|'-separated values and must split into exactly
        /// seven parts. The first six are copied, the seventh is not stored, and JobID comes from
        /// the argument. No success string is checked, so any reply other than "Failed" whose text
        /// splits into seven parts is accepted. A wrong count, a null MessageToUser, a "Failed"
        /// reply or an exception returns an empty JobInformation with HasError set.
        /// </summary>
        public JobInformation RetrieveJobInformation(string aJobID)
        {
            JobInformation tJobInfo = new JobInformation();
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDJobSummary";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;////no  jobid 'all' supported

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "Failed")
                {
                    mHasError = true;
                    mErrorDetails = tResponseObject.MessageToUser;
                    return new JobInformation();
                }

                string[] tResult = tResponseObject.MessageToUser.Split('|');
                if (tResult.Length == 7)
                {
                    tJobInfo.RecipientCount = tResult[0];
                    tJobInfo.Status = tResult[1];
                    tJobInfo.From = tResult[2];
                    tJobInfo.SubmitDate = tResult[3];
                    tJobInfo.FromIP = tResult[4];
                    tJobInfo.MailingName = tResult[5];
                    tJobInfo.JobID = aJobID;

                    return tJobInfo;
                }//if (tResult.Length == 7)
                else //something wrong, parse error
                {
                    mHasError = true;
                    mErrorDetails = "RetrieveJobInformation parse error";
                    return new JobInformation();
                }//if

            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = "Exception in RetrieveJobInformation(" + aJobID + "):" + e.ToString();
                return new JobInformation();
            }//try

        }//public JobInformation RetrieveJobInformation(string aJobID)


        /// <summary>
        /// Same pattern as RetrieveJobInformation, but the text must split into exactly nine parts,
        /// of which the first eight are copied in order. On a wrong count the fixed parse-error
        /// text is stored only when MessageToUser is non-empty; otherwise mErrorDetails keeps its
        /// earlier value.
        /// </summary>
        public JobStatistics RetrieveJobStatistics(string aJobID)
        {
            JobStatistics tJobStat = new JobStatistics();

            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDJobStatistics";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;////no  jobid 'all' supported

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "Failed")
                {
                    mHasError = true;
                    mErrorDetails = tResponseObject.MessageToUser;
                    return new JobStatistics();
                }

                string[] tResult = tResponseObject.MessageToUser.Split('|');
                if (tResult.Length == 9)
                {
                    tJobStat.TotalRecipients = tResult[0];
                    tJobStat.Success = tResult[1];
                    tJobStat.UserUnknown = tResult[2];
                    tJobStat.HostUnknown = tResult[3];
                    tJobStat.RelayDenied = tResult[4];
                    tJobStat.OtherError = tResult[5];
                    tJobStat.DoNotEmail = tResult[6];
                    tJobStat.Timeout = tResult[7];
                    tJobStat.JobID = aJobID;

                    return tJobStat;
                }//if (tResult.Length == 9)
                else //something wrong, parse error
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = "RetrieveJobStatistics parse error";
                    return new JobStatistics();
                }//if

            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = "Exception in RetrieveJobStatistics(" + aJobID + "):" + e.ToString();
                return new JobStatistics();
            }//try

        }//public JobStatistics RetrieveJobStatistics(string aJobID)



        /// <summary>
        /// The result code comes back in the MaxMails field and the explanation in MessageToUser.
        /// Any reply other than "TestMessageStatusResult" yields an empty result with HasError set.
        /// </summary>
        public TestMessageResult RetrieveTestMessageResult(string aJobID)
        {
            TestMessageResult tTestMessageResult = new TestMessageResult();
            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "TestMessageStatus";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.JobID = aJobID;////no  jobid 'all' supported

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "TestMessageStatusResult")
                {
                    tTestMessageResult.ResultCode = tResponseObject.MaxMails;
                    tTestMessageResult.ResultExplanation = tResponseObject.MessageToUser;

                    return tTestMessageResult;
                }//if successful 
                else //something wrong, parse error
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                    return new TestMessageResult();
                }//if

            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = "Exception in RetrieveTestMessageResult(" + aJobID + "):" + e.ToString();
                return new TestMessageResult();
            }//try

        }//public TestMessageResult RetrieveTestMessageResult(string aJobID)

        /// <summary>
        /// Sends the field list, the recipient text and a category name, the name going in Message.
        /// On success the record count is read from MaxMails and the new category ID from
        /// MessageToUser, both through Convert.ToInt32. A non-numeric value throws, is caught, and
        /// gives an empty result with HasError set.
        /// </summary>
        public ContactImportResult ImportContacts(string aFieldList, string aRecipientList, string aCategoryName)
        {
            ContactImportResult tResult = new ContactImportResult();

            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDImportContacts";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.Fields = aFieldList;
                tCommandObject.RecipientList = aRecipientList;
                tCommandObject.Message = aCategoryName;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "RDImportContactsOk")
                {
                    tResult.RecordCount = Convert.ToInt32(tResponseObject.MaxMails);
                    tResult.ImportFileCategoryID = Convert.ToInt32(tResponseObject.MessageToUser);

                    return tResult;
                }//if successful 
                else //something wrong, parse error
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                    return new ContactImportResult();
                }//if

            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = "Exception in ImportContacts():" + e.ToString();
                return new ContactImportResult();
            }//try

        }//public ContactImportResult ImportContacts(string aFieldList, string aRecipientList, string aCategoryName)


        /// <summary>
        /// Returns the token text from MessageToUser on "RDTokenCreated", and null with HasError
        /// set otherwise.
        /// </summary>
        public string CreateLoginToken()
        {

            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDCreateToken";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "RDTokenCreated")
                {
                    return tResponseObject.MessageToUser;
                }//if successful 
                else //something wrong, parse error
                {
                    mHasError = true;
                    if (!string.IsNullOrEmpty(tResponseObject.MessageToUser)) this.mErrorDetails = tResponseObject.MessageToUser;
                    return null;
                }//if

            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = "Exception in CreateLoginToken():" + e.ToString();
                return null;
            }//try
        }//public string CreateLoginToken()

        /// <summary>
        /// Returns the server's MessageToUser on success and null otherwise. A failure reply does
        /// not set HasError; only an exception does.
        /// </summary>
        public string CreateDomainkey(string aDomainName)
        {

            try
            {
                RDXMLCommand tCommandObject = new RDXMLCommand();
                tCommandObject.Command = "RDCreateDomainKey";
                tCommandObject.UserName = this.UserName;
                tCommandObject.Password = this.Password;
                tCommandObject.EUVersion = this.ApplicationName;
                tCommandObject.Message = aDomainName;

                // Raises Timeout to 120 seconds before sending and does not restore it, so every
                // later plain-socket request on this instance also uses 120000. The TLS path does
                // not read it.
                this.Timeout = 120000;

                RDXMLResponse tResponseObject = this.SendCommand(tCommandObject);

                if (tResponseObject.ResponseString == "RDCreateDomainKeyOk")
                {
                    return tResponseObject.MessageToUser;
                }//if successful 
                else //something wrong, parse error
                {
                    return null;
                }//if

            }
            catch (Exception e)
            {
                mHasError = true;
                mErrorDetails = "Exception in CreateDomainkey(" + aDomainName + "):"  + e.ToString();
                return null;
            }//try
        }//public string CreateDomainkey(string aDomainName)

       
        #region // diagnostic method

        private void LogCall(string aParameter)
        {
        }//private void LogCall(string aParameter)


        #endregion

        #endregion

    }//class AlnedexClient
}//namespace
