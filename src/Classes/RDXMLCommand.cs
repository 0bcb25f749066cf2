/*
 * Holds the text fields of one command, filled from the attributes of an XML node. Writes them out
 * as a single delimited string framed by "<RDCMD>" and "<FinishedXMLStream>". Every field defaults
 * to an empty string, so a command built by hand serialises as long as no field is set to null.
 */
namespace LanviRia.Classes
{
    using System;
    using System.Xml;
    using System.Windows.Forms;

    internal class RDXMLCommand
    {
        /// <summary>
        /// Attributes are read in the listed order. A missing attribute or a null node throws, and
        /// the exception is swallowed. Fields from that point on keep their previous values, while
        /// the earlier ones are already overwritten.
        /// </summary>
        public void CreateFromNode(XmlNode aCommand)
        {
            try
            {
                Command = aCommand.Attributes["CMD"].Value.ToString();
                UserName = aCommand.Attributes["User"].Value.ToString();
                Password = aCommand.Attributes["UserPassword"].Value.ToString();
                UserEmailAddress = aCommand.Attributes["UserAddress"].Value.ToString();
                Fields = aCommand.Attributes["Fields"].Value.ToString();
                Logfile = aCommand.Attributes["Log"].Value.ToString();
                Message = aCommand.Attributes["Message"].Value.ToString();
                MacAddress = aCommand.Attributes["Mac"].Value.ToString();
                Name = aCommand.Attributes["Name"].Value.ToString();
                SenderIP = aCommand.Attributes["SenderIP"].Value.ToString();
                NewPassword = aCommand.Attributes["NewPassword"].Value.ToString();
                JobID = aCommand.Attributes["JobID"].Value.ToString();
                RecipientCount = aCommand.Attributes["RecipientCount"].Value.ToString();
                RecipientList = aCommand.Attributes["RecipientList"].Value.ToString();
                EUVersion = aCommand.Attributes["EUVersion"].Value.ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes fourteen fields in a fixed order, each with "°" replaced by "_mychr176_", trimmed
        /// and followed by "°". Every field after the first is preceded by a space, so Command
        /// "SEND" and UserName "bob" start "&lt;RDCMD&gt;SEND° bob°". SenderIP is read by
        /// CreateFromNode but is not written here. A null field throws, and the method then returns
        /// an empty string.
        /// </summary>
        public String ToXMLString()
        {
            try
            {
                string myResult = "";
                string myDelimiter = "°";
                myResult = Command.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + UserName.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + Password.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + UserEmailAddress.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + Fields.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + Logfile.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + Message.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + MacAddress.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + Name.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + NewPassword.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + JobID.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + RecipientCount.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + RecipientList.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                myResult = myResult + " " + EUVersion.Replace(myDelimiter, "_mychr176_").Trim() + myDelimiter;
                return "<RDCMD>" + myResult + "<FinishedXMLStream>";
            }
            catch (Exception)
            {
                return "";
            }
        }

        private void LogCall(string aParameter)
        {
        }

        /// <summary>
        /// Public fields that CreateFromNode fills and ToXMLString writes; they must be non-null
        /// for ToXMLString to produce output.
        /// </summary>
        public string Command = "";
        public string UserName = "";
        public string Password = "";
        public string UserEmailAddress = "";
        public string Fields = "";
        public string Logfile = "";
        public string Message = "";
        public string MacAddress = "";
        public string Name = "";
        public string SenderIP = "";
        public string NewPassword = "";
        public string JobID = "";
        public string RecipientCount = "";
        public string RecipientList = "";
        public string EUVersion = "";
    }
}
