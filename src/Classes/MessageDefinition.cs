/*
 * Turns a message's sender, subject, text bodies and options into one MIME message string, unless
 * CustomMime is set, in which case that text is returned as is. The result is an outer
 * multipart/related part that holds a multipart/alternative part with a plain body and either an
 * HTML or a rich text body. One inline part follows for each image found in
 * HTMLImageLocationFolder. Before the HTML is written, image paths are swapped for cid:
 * references, an unsubscribe link is added, and links and a view pixel are routed through tracking
 * URLs.
 */
namespace LanviRia.Classes
{
    using System;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;
    using System.Text;


    public class MessageDefinition
    {
        private string mFromAddress = "";
        private string mPlainText = "";
        private string mHTMLText = "";
        private string mRichText = "";
        private string FileAttachments = "";
        private string mSubjectLine = "";
        private bool mImportant=false;
        /// <summary>
        /// When false, ConvertToBase64RFC returns its input untouched, so the subject and plain
        /// body go out as raw text.
        /// </summary>
        public bool EncodeBase64 = false;
        public bool TrackViews = true;
        public bool TrackClicks = true;
        /// <summary>
        /// Replaces the "[Email]" token in tracking URLs with the fixed value "Anonymous".
        /// </summary>
        public bool AnonymousTracking = false;
        public bool InsertRemovalLink = true;
        public string RemovalLinkText = "Click here to unsubscribe";
        private string mCustomMime="";
        /// <summary>
        /// Backslash-separated folder path. Only its last segment is matched against paths in the
        /// HTML, so a folder ending in "images" matches links like "images/logo.png".
        /// </summary>
        public string HTMLImageLocationFolder="";
        /// <summary>
        /// The default To header is the literal "[Email]" token rather than an address.
        /// </summary>
        private string mToLine = "[Email]";


        public string CustomMime
        {
            get { return mCustomMime; }
            set { mCustomMime = value; }
        }
        public string FromAddress
        {
            get { return mFromAddress; }
            set { mFromAddress = value; }
        }
        public string HtmlText
        {
            get { return mHTMLText; }
            set { mHTMLText = value; }
        }
        public bool Important
        {
            get { return mImportant; }
            set { mImportant = value; }
        }
        public string PlainText
        {
            get { return mPlainText; }
            set { mPlainText = value; }
        }
        public string RichText
        {
            get { return mRichText; }
            set { mRichText = value; }
        }
        public string SubjectLine
        {
            get { return mSubjectLine; }
            set { mSubjectLine = value; }
        }
        public string ToLine
        {
            get { return mToLine; }
            set { mToLine = value; }
        }


        /// <summary>
        /// A non-empty CustomMime wins, so none of the other properties affect a custom message;
        /// null or empty falls through to building the message.
        /// </summary>
        public String GetMimeCode()
        {
            if (!string.IsNullOrEmpty(mCustomMime))
            {
                return mCustomMime;
            }
            else
            {
                return AssembleMessageCode();
            }
        }

        /// <summary>
        /// Encodes only when EncodeBase64 is set and the UTF-8 byte count exceeds the character
        /// count, that is, when the text has non-ASCII characters. For example, "café" has 4
        /// characters and 5 bytes and is encoded, while "cafe" is returned unchanged. Header use
        /// (includeISO) keeps the Base64 on one line and wraps it with the UTF-8 B prefix. Body use
        /// inserts line breaks every 76 characters.
        /// </summary>
        private String ConvertToBase64RFC(String aString, bool includeISO)
        {
            if (!this.EncodeBase64)
            {
                return aString;
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(aString);
            if (bytes.Length > aString.Length)
            {
                string outvalue = Convert.ToBase64String(bytes, includeISO ? Base64FormattingOptions.None : Base64FormattingOptions.InsertLineBreaks);
                if (includeISO)
                {
                    return "=?UTF-8?B?" + outvalue + "=?=";

                }
                else
                {
                    return outvalue;
                }
            }
            else
            {
                return aString;
            }
        }

        private String AssembleMessageCode()
        {
            String mySubJectLine = "";
            String myFromLine = "";
            String myHTMLText = "";
            String myPlainText = "";
            string myAllAttachments="";

            // Only the subject and the plain body pass through the encoder; From, HTML and rich
            // text are written as given.
            mySubJectLine = ConvertToBase64RFC(this.SubjectLine, true);
            myFromLine = this.FromAddress;
            myHTMLText = this.HtmlText;
            myPlainText = ConvertToBase64RFC(this.PlainText, false);

            // Runs before the unsubscribe link and tracking, so the cid: swaps see the original
            // image paths. When the folder is unset or missing, it returns without touching either
            // argument, and the message gets no image parts.
            ProcessHTMLImages(ref myHTMLText, ref myAllAttachments);

            if (this.InsertRemovalLink)
            {
                // Only the lowercase "</body>" is matched, so HTML that closes with another casing
                // gets no link. The inserted href=" link is itself rewritten by PrepareTracking
                // below when TrackClicks is on.
                myHTMLText = myHTMLText.Replace("</body>", "<a href=\"http://www.unsubscribe.example/removal.aspx\">" + this.RemovalLinkText + "</a></body>");
            }

            string myMessageText = "";
            myMessageText = myMessageText + "Reply-To: " + myFromLine + Environment.NewLine;
            myMessageText = myMessageText + "From: " + myFromLine + Environment.NewLine;
            myMessageText = myMessageText + "To: " + this.ToLine + Environment.NewLine;
            myMessageText = myMessageText + "Subject: " + mySubJectLine + Environment.NewLine;
            myMessageText = myMessageText + "MIME-Version: 1.0" + Environment.NewLine;
            myMessageText = myMessageText + "X-Mailer: AspQMail 2.0 4.03 (QSM260971F)" + Environment.NewLine;

            if (this.Important)
            {
                myMessageText = myMessageText + "Importance: High" + Environment.NewLine;
            }
            else
            {
                myMessageText = myMessageText + "Importance: Normal" + Environment.NewLine;
            }

            // Boundaries are declared without the two extra leading hyphens that MIME delimiter
            // lines add, which is why the part lines below start with six hyphens.
            myMessageText = myMessageText + "Content-Type: multipart/related; boundary=\"----=_MSG_PART_1\"" + Environment.NewLine;
            myMessageText = myMessageText + Environment.NewLine;

            myMessageText = myMessageText + "------=_MSG_PART_1" + Environment.NewLine;
            myMessageText = myMessageText + "Content-Type: multipart/alternative; boundary=\"----=_MSG_PART_2\"" + Environment.NewLine;
            myMessageText = myMessageText + "Content-Transfer-Encoding: 8bit" + Environment.NewLine;
            myMessageText = myMessageText + Environment.NewLine;

            myMessageText = myMessageText + Environment.NewLine;

            // Equal lengths mean the encoder returned the text unchanged, so the raw PlainText
            // goes out as 8bit. Otherwise the Base64 text goes out with a base64 transfer
            // encoding.
            if (myPlainText.Length == PlainText.Length)
            {
                myMessageText = myMessageText + "------=_MSG_PART_2" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Type: text/plain" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Transfer-Encoding: 8bit" + Environment.NewLine;
                myMessageText = myMessageText + Environment.NewLine;
                myMessageText = myMessageText + PlainText;
                myMessageText = myMessageText + Environment.NewLine;
            }
            else
            {
                myMessageText = myMessageText + "------=_MSG_PART_2" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Type: text/plain" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Transfer-Encoding: base64" + Environment.NewLine;
                myMessageText = myMessageText + Environment.NewLine;
                myMessageText = myMessageText + myPlainText;
                myMessageText = myMessageText + Environment.NewLine;
            }

            // HTML takes priority: rich text is written only when the HTML body is blank, so at
            // most one of the two follows the plain part.
            if (this.HtmlText.Trim().Length > 0)
            {
                myMessageText = myMessageText + "------=_MSG_PART_2" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Type: text/html" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Transfer-Encoding: 8bit" + Environment.NewLine;
                myMessageText = myMessageText + Environment.NewLine;
                // Tracking works on the processed copy, which already holds the cid: references
                // and the unsubscribe link.
                myMessageText = myMessageText + PrepareTracking(myHTMLText).Trim();
                myMessageText = myMessageText + Environment.NewLine;
            }
            else if (this.RichText.Trim().Length > 0)
            {
                myMessageText = myMessageText + "------=_MSG_PART_2" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Type: text/richtext" + Environment.NewLine;
                myMessageText = myMessageText + "Content-Transfer-Encoding: 8bit" + Environment.NewLine;
                myMessageText = myMessageText + Environment.NewLine;
                myMessageText = myMessageText + this.RichText.Trim();
                myMessageText = myMessageText + Environment.NewLine;
            }

            myMessageText = myMessageText + "------=_MSG_PART_2--" + Environment.NewLine;
            myMessageText = myMessageText + Environment.NewLine;

            // Image parts sit after the closed alternative part but inside the outer related part,
            // and each opens with its own PART_1 delimiter.
            if (!string.IsNullOrEmpty(myAllAttachments))
            {
                myMessageText = myMessageText + myAllAttachments;
            }

            // Normalises line endings. Existing Environment.NewLine sequences are parked under a
            // placeholder token, each remaining lone "\n" becomes Environment.NewLine, and then
            // the token is restored. With a "\r\n" newline, "a\r\nb\nc" becomes "a\r\nb\r\nc"
            // without doubling the first break.
            myMessageText = myMessageText.Replace(Environment.NewLine, "<jnjnnjnjfefnjhebjgcgegf>");
            myMessageText = myMessageText.Replace("\n", Environment.NewLine);
            myMessageText = myMessageText.Replace("<jnjnnjnjfefnjhebjgcgegf>", Environment.NewLine);

            // Added after normalisation, so the closing outer delimiter is the last line.
            myMessageText = myMessageText + "------=_MSG_PART_1--" + Environment.NewLine;

            return myMessageText;
        }

        /// <summary>
        /// Scans every file in the folder, swaps "folder/file" references in the HTML for
        /// "cid:file", and builds one Base64 part for each recognised image. Returns true once the
        /// folder exists, even if no file is an image.
        /// </summary>
        private bool  
            ProcessHTMLImages(ref String anHTMLText, ref String anAttachmentString)
        {
            if (string.IsNullOrEmpty(this.HTMLImageLocationFolder))
                return false;

            if (!Directory.Exists(this.HTMLImageLocationFolder))
                return false;

            anAttachmentString="";

            string[] myFileNames = Directory.GetFiles(this.HTMLImageLocationFolder);
            string myContentInfo = null;
            string myFileAttachmentString=null;
            string myReducedFileName = null;

            // Trailing backslashes are trimmed first, so a path with or without a final backslash
            // gives the same last segment.
            string[] myLocationArray = this.HTMLImageLocationFolder.TrimEnd('\\').Split('\\');

            string myFolderName = myLocationArray[myLocationArray.Length - 1];
            
            foreach(String myFileName in myFileNames)
            {
                myReducedFileName = Path.GetFileName(myFileName); 
                // The swap runs for every file, before the type check, so links to non-image files
                // also become cid: references without a matching part.
                anHTMLText = anHTMLText.Replace(myFolderName + "/" + myReducedFileName, "cid:" + myReducedFileName);
                myContentInfo = GetContentTypeInfo(myReducedFileName);
                if (string.IsNullOrEmpty(myContentInfo))
                    continue;//not an image: no part without a content type
                myFileAttachmentString = EncodeBase64File(myFileName);
                anAttachmentString = anAttachmentString + "------=_MSG_PART_1" + Environment.NewLine;
                anAttachmentString = anAttachmentString + myContentInfo;
                anAttachmentString = anAttachmentString + myFileAttachmentString;
                anAttachmentString = anAttachmentString + Environment.NewLine + Environment.NewLine;
            }
            return true;
        }


        /// <summary>
        /// Returns Base64 with line breaks. If the file cannot be read, the returned text is
        /// "Error: " plus the exception details, which the caller embeds as the part body.
        /// </summary>
        private string EncodeBase64File(String aFileName)
        {
            try
            {
                byte[] fileContentBuffer = File.ReadAllBytes(aFileName);
                string base64String = Convert.ToBase64String(fileContentBuffer, Base64FormattingOptions.InsertLineBreaks);

                return base64String;
            }
            catch (Exception myException)
            {
                return "Error: " + myException.ToString();
            }
        }


 

        /// <summary>
        /// Returns the headers and the blank separator line for an image part, or an empty string
        /// for other names, which tells the caller to skip the file. A leading "cid:" is stripped
        /// case-insensitively. Extensions are matched anywhere in the lowercased name in the order
        /// gif, jpg/jpeg, png, bmp, so "logo.gif.png" is typed as image/gif. The Content-ID is the
        /// bare file name in angle brackets, matching the cid: references.
        /// </summary>
        private string GetContentTypeInfo(string aFileName)
        {
            string ContentInfo = "";

            if (aFileName.ToLower().StartsWith("cid:"))
            {
                aFileName = aFileName.Substring(4);
            }

            if (aFileName.ToLower().IndexOf(".gif") > -1)
            {
                aFileName = "<" + aFileName + ">";
                ContentInfo = ContentInfo + "Content-Type: image/gif" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-Transfer-Encoding: base64" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-ID: " + aFileName + Environment.NewLine;
                ContentInfo = ContentInfo + Environment.NewLine;
            }
            else if ((aFileName.ToLower().IndexOf(".jpg") > -1) | (aFileName.ToLower().IndexOf(".jpeg") > -1))
            {
                aFileName = "<" + aFileName + ">";
                ContentInfo = ContentInfo + "Content-Type: image/jpeg" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-Transfer-Encoding: base64" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-ID: " + aFileName + Environment.NewLine;
                ContentInfo = ContentInfo + Environment.NewLine;
            }
            else if (aFileName.ToLower().IndexOf(".png") > -1)
            {
                aFileName = "<" + aFileName + ">";
                ContentInfo = ContentInfo + "Content-Type: image/png" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-Transfer-Encoding: base64" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-ID: " + aFileName + Environment.NewLine;
                ContentInfo = ContentInfo + Environment.NewLine;
            }
            else if (aFileName.ToLower().IndexOf(".bmp") > -1)
            {
                aFileName = "<" + aFileName + ">";
                ContentInfo = ContentInfo + "Content-Type: image/bmp" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-Transfer-Encoding: base64" + Environment.NewLine;
                ContentInfo = ContentInfo + "Content-ID: " + aFileName + Environment.NewLine;
                ContentInfo = ContentInfo + Environment.NewLine;
            }

            return ContentInfo;
        }


        /// <summary>
        /// Every tracking URL carries the "[=RDJOBID]" token and either "[Email]" or "Anonymous".
        /// </summary>
        private String PrepareTracking(String anHTMLText)
        {
            const String Host = "www.tracking.example";
            String aHTMLText = anHTMLText;
            String mLinkTo = "[Email]";


            if (this.AnonymousTracking)
                mLinkTo = "Anonymous";

            if (this.TrackClicks)
            {
                aHTMLText = aHTMLText.Replace("href=h", "href=http://" + Host + "/tu/tr.aspx?ID=[=RDJOBID]&LEA=" + mLinkTo + "&T=h");
                aHTMLText = aHTMLText.Replace("href=\"", "href=\"http://" + Host + "/tu/tr.aspx?ID=[=RDJOBID]&LEA=" + mLinkTo + "&T=\"");
                aHTMLText = aHTMLText.Replace("&T=\"", "&T=");
            }

            // Skipped when the HTML already contains the view-tracking URL, so a pixel is not
            // added twice. The three Replace calls cover the lowercase, uppercase and capitalised
            // closing body tags.
            if (!(aHTMLText.Contains("http://" + Host + "/tu/t.aspx")) && TrackViews)
            {

                aHTMLText = aHTMLText.Replace("</body>", "<img border=0 src=\"http://" + Host + "/tu/t.aspx?ID=[=RDJOBID]&LEA=" + mLinkTo + "&T=V\" width=1 height=1></body>");
                aHTMLText = aHTMLText.Replace("</BODY>", "<img border=0 src=\"http://" + Host + "/tu/t.aspx?ID=[=RDJOBID]&LEA=" + mLinkTo + "&T=V\" width=1 height=1></BODY>");
                aHTMLText = aHTMLText.Replace("</Body>", "<img border=0 src=\"http://" + Host + "/tu/t.aspx?ID=[=RDJOBID]&LEA=" + mLinkTo + "&T=V\" width=1 height=1></Body>");
            }
            return aHTMLText;
        }
    }
}
