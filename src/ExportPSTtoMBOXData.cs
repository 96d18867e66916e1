/*
 * The caller sets the public fields before showing this form: the tree, FolderList, SourcePSTPath,
 * DestinationStoreName, and SoftwareAs, which becomes the title on load. Export opens the store at
 * SourcePSTPath for this run only and looks each checked folder up again by its id. It then passes
 * every message of that folder through WriteMboxMessage, whose helpers build the address and
 * header texts. Progress counts folders, not messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;

namespace PSTtoMBOXConverter
{
    // Writes each checked folder of the store to its own mbox file (mboxrd) under
    // <destination>/<DestinationStoreName>/, the folder's path giving the file's name.
    public class ExportPSTtoMBOXData : Form
    {
        public string tempPath;
        public TreeView treeView;
        public string SoftwareAs;
        public string SourcePSTPath;
        /// <summary>
        /// Each entry's folderInfo is used only for its EntryId, which must name a folder in the
        /// store at SourcePSTPath.
        /// </summary>
        public List<clsFolderList> FolderList;
        public string DestinationStoreName;

        private Label lblDestination;
        private TextBox txtDestination;
        private Button btnBrowse;
        private Button btnExport;
        private Button btnClose;
        private ProgressBar progressExport;
        private Label lblStatus;

        public ExportPSTtoMBOXData()
        {
            InitializeComponent();
        }

        private void ExportPSTtoMBOXData_Load(object sender, EventArgs e)
        {
            Text = SoftwareAs;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtDestination.Text = dialog.SelectedPath;
                }
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            string destination = txtDestination.Text.Trim();
            // Only an empty or all-blank entry is refused here; a destination that does not exist
            // yet is created by Directory.CreateDirectory further down.
            if (destination == "")
            {
                MessageBox.Show("Choose a destination folder before exporting");
                return;
            }
            try
            {
                string storeFolder = Path.Combine(destination, DestinationStoreName);
                // The entries of the folders checked in this tree, matched by TreeNode.
                List<clsFolderList> checkedFolders = FolderList.FindAll(entry => entry.TreeNode != null && entry.TreeNode.TreeView == treeView && entry.TreeNode.Checked);
                int messageCount = 0;
                // With no checked folders, the bar stays at 0 and the summary reads 0 messages
                // from 0 folders.
                progressExport.Maximum = checkedFolders.Count;
                progressExport.Value = 0;
                using (PersonalStorage storage = PersonalStorage.FromFile(SourcePSTPath))
                {
                    foreach (clsFolderList entry in checkedFolders)
                    {
                        FolderInfo folder = storage.GetFolderById(entry.folderInfo.EntryId);
                        string folderPath = folder.RetrieveFullPath();
                        lblStatus.Text = "Exporting " + folderPath + "..";
                        lblStatus.Refresh();
                        // The backslash-separated folder path becomes nested directories, with its
                        // last part as the file name. With store name Mail, \Inbox\Work becomes
                        // <destination>\Mail\Inbox\Work.mbox, and Mail\Inbox is created first. A
                        // path with no parts gives <destination>\Mail.mbox.
                        string mboxFile = Path.Combine(storeFolder, Path.Combine(folderPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))) + ".mbox";
                        Directory.CreateDirectory(Path.GetDirectoryName(mboxFile));
                        // An existing file is overwritten, not appended to. It is written as UTF-8
                        // without a byte-order mark, so the file starts directly with the first
                        // separator line.
                        using (StreamWriter writer = new StreamWriter(mboxFile, false, new UTF8Encoding(false)))
                        {
                            foreach (MessageInfo messageInfo in folder.GetContents())
                            {
                                WriteMboxMessage(writer, storage.ExtractMessage(messageInfo));
                                messageCount++;
                            }
                        }
                        progressExport.Value++;
                    }
                }
                lblStatus.Text = "Exported " + messageCount + " messages from " + checkedFolders.Count + " folders to " + storeFolder;
            }
            catch (Exception ex)
            {
                // Any failure ends the whole run and shows its message; mbox files already written
                // stay on disk, and the bar keeps its position.
                MessageBox.Show(ex.Message);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        // One mboxrd entry: the "From " line, the message in MIME, and a blank line. A line that
        // starts with "From " after any '>'s gets one more '>'.
        private static void WriteMboxMessage(TextWriter writer, MapiMessage message)
        {
            string boundary = "=_" + Guid.NewGuid().ToString("N");
            StringBuilder mime = new StringBuilder();
            mime.Append("From: ").Append(Mailbox(message.SenderName, message.SenderEmailAddress)).Append('\n');
            // To and Cc lines are always written, and they are empty when there are no such
            // recipients; Bcc recipients are never written.
            mime.Append("To: ").Append(Recipients(message, MapiRecipientType.MAPI_TO)).Append('\n');
            mime.Append("Cc: ").Append(Recipients(message, MapiRecipientType.MAPI_CC)).Append('\n');
            mime.Append("Subject: ").Append(EncodeHeader(message.Subject)).Append('\n');
            // The clock value is written with a fixed +0000 offset, whatever the DateTimeKind,
            // using invariant English day and month names.
            mime.Append("Date: ").Append(message.DeliveryTime.ToString("ddd, dd MMM yyyy HH:mm:ss +0000", CultureInfo.InvariantCulture)).Append('\n');
            mime.Append("MIME-Version: 1.0\n");
            mime.Append("Content-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\n\n");
            mime.Append("--").Append(boundary).Append('\n');
            // Plain text goes out as text/plain; HTML as it is, and RTF after MarkupConverter1
            // turns it into HTML, go out as text/html. Both use 8bit, so the body is not encoded.
            if (message.BodyType == BodyContentType.PlainText)
            {
                mime.Append("Content-Type: text/plain; charset=utf-8\n");
                mime.Append("Content-Transfer-Encoding: 8bit\n\n").Append(message.Body).Append('\n');
            }
            else
            {
                string html = message.BodyType == BodyContentType.Html ? message.BodyHtml : new MarkupConverter.MarkupConverter1().ConvertRtfToHtml(message.BodyRtf);
                mime.Append("Content-Type: text/html; charset=utf-8\n");
                mime.Append("Content-Transfer-Encoding: 8bit\n\n").Append(html).Append('\n');
            }
            // Each attachment becomes its own part. Its bytes are base64 with a line break every
            // 76 characters, and a non-ASCII file name becomes an encoded word inside the quotes.
            foreach (MapiAttachment attachment in message.Attachments)
            {
                string name = EncodeHeader(attachment.FileName);
                mime.Append("--").Append(boundary).Append('\n');
                mime.Append("Content-Type: application/octet-stream; name=\"").Append(name).Append("\"\n");
                mime.Append("Content-Disposition: attachment; filename=\"").Append(name).Append("\"\n");
                mime.Append("Content-Transfer-Encoding: base64\n\n");
                mime.Append(Convert.ToBase64String(attachment.BinaryData, Base64FormattingOptions.InsertLineBreaks)).Append('\n');
            }
            mime.Append("--").Append(boundary).Append("--");

            // The separator line needs an address, so a missing sender gives MAILER-DAEMON. The
            // format {2,2} pads the day to two characters, so day 5 is written as " 5", which
            // gives the asctime layout From sender Www Mmm dd hh:mm:ss yyyy.
            string sender = string.IsNullOrEmpty(message.SenderEmailAddress) ? "MAILER-DAEMON" : message.SenderEmailAddress;
            DateTime time = message.DeliveryTime;
            writer.Write(string.Format(CultureInfo.InvariantCulture, "From {0} {1:ddd MMM} {2,2} {1:HH:mm:ss yyyy}\n", sender, time, time.Day));
            foreach (string line in mime.ToString().Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                // Examples: "From x" becomes ">From x" and ">>From x" becomes ">>>From x", so a
                // reader that strips one '>' gets the original line back. CR and CRLF were turned
                // into LF above, so every line ends in LF alone.
                writer.Write(Regex.IsMatch(line, "^>*From ") ? ">" + line + "\n" : line + "\n");
            }
            writer.Write("\n");
        }

        private static string Recipients(MapiMessage message, MapiRecipientType recipientType)
        {
            return string.Join(", ", message.Recipients.Where(r => r.RecipientType == recipientType).Select(r => Mailbox(r.DisplayName, r.EmailAddress)));
        }

        /// <summary>
        /// A missing name gives the bare address. An ASCII name is quoted, with its double quotes
        /// turned into single quotes; any other name is encoded. A missing address leaves only the
        /// name, so Ann with no address gives "Ann" in quotes.
        /// </summary>
        private static string Mailbox(string name, string address)
        {
            if (string.IsNullOrEmpty(name))
            {
                return address;
            }
            string displayName = IsAscii(name) ? "\"" + name.Replace("\"", "'") + "\"" : EncodeHeader(name);
            return string.IsNullOrEmpty(address) ? displayName : displayName + " <" + address + ">";
        }

        // Text outside ASCII goes as an RFC 2047 encoded word.
        private static string EncodeHeader(string text)
        {
            // All of the UTF-8 bytes go into a single base64 word. For example é (bytes C3 A9)
            // becomes =?utf-8?B?w6k=?=.
            if (text == null || IsAscii(text))
            {
                return text;
            }
            return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
        }

        private static bool IsAscii(string text)
        {
            // This checks UTF-16 code units, so any char at 128 or above, surrogate halves
            // included, counts as non-ASCII; an empty string counts as ASCII.
            return text.All(c => c < 128);
        }

        private void InitializeComponent()
        {
            this.lblDestination = new Label();
            this.txtDestination = new TextBox();
            this.btnBrowse = new Button();
            this.btnExport = new Button();
            this.btnClose = new Button();
            this.progressExport = new ProgressBar();
            this.lblStatus = new Label();
            this.SuspendLayout();
            this.lblDestination.AutoSize = true;
            this.lblDestination.Location = new Point(12, 15);
            this.lblDestination.Text = "Destination folder:";
            this.txtDestination.Location = new Point(12, 35);
            this.txtDestination.Size = new Size(370, 20);
            this.btnBrowse.Location = new Point(388, 33);
            this.btnBrowse.Size = new Size(80, 25);
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.progressExport.Location = new Point(12, 70);
            this.progressExport.Size = new Size(456, 20);
            this.lblStatus.Location = new Point(12, 98);
            this.lblStatus.Size = new Size(456, 40);
            this.btnExport.Location = new Point(307, 145);
            this.btnExport.Size = new Size(75, 25);
            this.btnExport.Text = "Export";
            this.btnExport.Click += new EventHandler(this.btnExport_Click);
            this.btnClose.Location = new Point(393, 145);
            this.btnClose.Size = new Size(75, 25);
            this.btnClose.Text = "Close";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(480, 182);
            this.Controls.AddRange(new Control[] { this.lblDestination, this.txtDestination, this.btnBrowse, this.progressExport, this.lblStatus, this.btnExport, this.btnClose });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.ExportPSTtoMBOXData_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
