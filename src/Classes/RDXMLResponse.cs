/*
 * Carries a server response's counters and texts and converts them to and from text. CreateXMLDoc
 * and ToCrudeString produce two output forms, both ending in "<FinishedXML>".
 * CreateFromCrudeString reads back the form that ToCrudeString writes, with '?' as the field
 * separator.
 */
namespace LanviRia.Classes
{
    using System;
    using System.Xml;
    using System.Windows.Forms;

    class RDXMLResponse
    {
        public string MaxMails = "0";
        public string MaxSize = "0";
        public string EmailsSent = "0";
        public string RemainingMails = "0";
        public string ResponseString = "";
        public string Report = "";
        public string MessageToUser = "";
        public string UserName = "";
        public string UserEmail = "";
        public string JobID = "";
        public string IsTrialAccount = "";
        public string Logfile = "";
        public string Pwd = "";

        /// <summary>
        /// The Report attribute holds only the report's length, for example "3" for "abc". The
        /// report text itself follows the closing element, and only when Logfile is non-empty.
        /// </summary>
        public string CreateXMLDoc()
        {
            String mReturn = "";
            XmlDocument myXMLDoc = new XmlDocument();
            XmlElement myXMLRoot;


            myXMLRoot = myXMLDoc.CreateElement("RDC");
            myXMLRoot.SetAttribute("MaxMails", MaxMails);
            myXMLRoot.SetAttribute("MaxSize", MaxSize);
            myXMLRoot.SetAttribute("EmailsSent", EmailsSent);
            myXMLRoot.SetAttribute("RemainingMails", RemainingMails);
            myXMLRoot.SetAttribute("ResponseString", ResponseString);
            myXMLRoot.SetAttribute("Report", Report.Length.ToString());
            myXMLRoot.SetAttribute("MessageToUser", MessageToUser);
            myXMLRoot.SetAttribute("UserName", UserName);
            myXMLRoot.SetAttribute("JobID", JobID);
            myXMLRoot.SetAttribute("IsTrialAccount", IsTrialAccount);
            myXMLRoot.SetAttribute("Logfile", Logfile);
            myXMLRoot.SetAttribute("UserEmail", UserEmail);
            myXMLRoot.SetAttribute("Pwd", Pwd);

            mReturn = myXMLRoot.OuterXml.Trim();

            if (!string.IsNullOrEmpty(Logfile))
            {
                mReturn = mReturn + Report;
            }

            return mReturn + "<FinishedXML>";
        }

        /// <summary>
        /// Writes thirteen fields after "&lt;RDXML&gt;", each as a space, the value and '?'. Text
        /// fields have '?' replaced by "_mychr176_" so they cannot split the record. MaxMails,
        /// MaxSize, EmailsSent, RemainingMails, JobID and IsTrialAccount are written unescaped and
        /// must not contain '?'.
        /// </summary>
        public string ToCrudeString()
        {
            string mResult = null;

            mResult = "<RDXML>";
            mResult = mResult + " " + MaxMails + "?";
            mResult = mResult + " " + MaxSize + "?";
            mResult = mResult + " " + EmailsSent + "?";
            mResult = mResult + " " + RemainingMails + "?";
            mResult = mResult + " " + ResponseString.Replace("?", "_mychr176_") + "?";
            mResult = mResult + " " + Report.Replace("?","_mychr176_") + "?";
            mResult = mResult + " " + MessageToUser.Replace("?", "_mychr176_") + "?";
            mResult = mResult + " " + UserName.Replace("?", "_mychr176_") + "?";
            mResult = mResult + " " + JobID + "?";
            mResult = mResult + " " + IsTrialAccount + "?";
            mResult = mResult + " " + Logfile.Replace("?", "_mychr176_") + "?";
            mResult = mResult + " " + UserEmail.Replace("?", "_mychr176_") + "?";
            mResult = mResult + " " + Pwd.Replace("?", "_mychr176_") + "?";
            
            return mResult + "<FinishedXML>";
        }
        public void CreateFromCrudeString(string aString)
        {
            if (string.IsNullOrEmpty(aString))
                return;

            string myString = null ;

            // Skips the seven characters of "<RDXML>", and input shorter than that throws. The two
            // Replace calls hide the '?' inside "=?UTF-8?B?" and "=?=" markers, such as a subject
            // encoded by MessageDefinition, so that Split does not cut them apart.
            myString = aString.Substring(7);
            myString = myString.Replace("=?UTF-8?B?", "=_utfqm_UTF-8_utfqm_B_utfqm_");
            myString = myString.Replace("=?=", "=_utfqm_=");
            
            // Needs at least thirteen parts, or the indexing throws; the trailing "<FinishedXML>"
            // lands in part 13 and is ignored. For example, "<RDXML> 100? 5?..." gives MaxMails
            // "100" and MaxSize "5".
            string[] myArray = myString.Split('?');
            MaxMails = myArray[0].Trim();
            MaxSize = myArray[1].Trim();
            EmailsSent = myArray[2].Trim();
            RemainingMails = myArray[3].Trim();
            ResponseString = myArray[4].Replace("_mychr176_", "?").Trim();
            Report = myArray[5].Replace("_mychr176_", "?").Trim();
            MessageToUser = myArray[6].Replace("_mychr176_", "?").Trim();
            UserName = myArray[7].Replace("_mychr176_", "?").Trim();
            JobID = myArray[8].Trim();
            IsTrialAccount = myArray[9].Trim();
            Logfile = myArray[10].Replace("_mychr176_", "?").Trim();
            UserEmail = myArray[11].Replace("_mychr176_", "?").Trim();
            Pwd = myArray[12].Replace("_mychr176_", "?").Trim(); 
            // Only these three fields get the hidden markers restored; in the other fields the
            // "_utfqm_" text stays.
            ResponseString = ResponseString.Replace("_utfqm_", "?");
            Report = Report.Replace("_utfqm_","?");
            MessageToUser = MessageToUser.Replace("_utfqm_", "?");
        }
    }
}
