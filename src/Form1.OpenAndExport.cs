/*
 * Opens a PST file, loads one folder's messages into the header list view, and hands the loaded
 * state to the activation and export dialogs; it also holds helpers for Base64 text, HTML-to-text
 * conversion and MD5 hex digests. The two open handlers set the shared fileName and storeName
 * fields, reset the navigator tree to a single root node and start LoadFoldersWorker_DoWork on a
 * BackgroundWorker. LoadFolderContents reopens the file named by fileName and appends to the
 * shared msgList and msgListHeader. ExportAllMail needs checked folders under that root node
 * before it passes fileName, storeName, folderList and the tree to the export dialog. Control
 * updates that may run off the UI thread go through Invoke.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;

using Aspose.Email.Outlook.Pst;
using Welbelix;

using Aspose.Email;
using Aspose.Email.Outlook;
using System.Security.Cryptography;
using System.Reflection;

namespace PSTtoMBOXConverter
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reopens the PST named by fileName on every call and finds the folder by the EntryId
        /// stored in folderEntry. Each message is extracted in full and appended to msgList, and a
        /// header row is added to lstvMailHeader and msgListHeader. This method only appends to
        /// those two lists and never clears them. Any exception from opening the file is shown in a
        /// message box.
        /// </summary>
        private void LoadFolderContents(clsFolderList folderEntry)
        {
            try
            {
                // The store is assigned to the _PersonalStoreage field, but the using block
                // disposes it when this method ends.
                using (_PersonalStoreage = Aspose.Email.Outlook.Pst.PersonalStorage.FromFile(fileName))
                {
                    // If no folder has this EntryId, fid is null and no messages are read, but the
                    // lists are still assigned below.
                    Aspose.Email.Outlook.Pst.FolderInfo fid = _PersonalStoreage.GetFolderById(folderEntry.folderInfo.EntryId);
                    if (fid != null)
                    {
                        MessageInfoCollection msgInfoCol = fid.GetContents();

                        // The method may run on a worker thread, so control updates are marshalled
                        // to the UI thread when InvokeRequired is true.
                        if (lblFilePath.InvokeRequired)
                        {
                            lblFilePath.Invoke((MethodInvoker)delegate
                            {
                                // The maximum is one more than the message count, so a folder with
                                // 4 messages gets a maximum of 5, and the value never goes past 3
                                // in the loop.
                                toolStripProgressBar1.Maximum = msgInfoCol.Count + 1;
                                toolStrpLblMsg.Text = "Loading messages from folder:" + fid.RetrieveFullPath().ToString() + "..";
                            });
                        }
                        else
                        {
                            toolStripProgressBar1.Maximum = msgInfoCol.Count + 1;
                            toolStrpLblMsg.Text = "Loading messages from folder:" + fid.RetrieveFullPath().ToString() + "..";
                        }


                        // An empty folder skips the loop and leaves the header list as it was.
                        if (msgInfoCol.Count > 0)
                        {
                            int i_cnt = 0;

                            foreach (var messageInfo in msgInfoCol)
                            {
                                // The empty catch below skips only the failing message, so one
                                // unreadable item does not stop the rest of the folder from
                                // loading.
                                try
                                {

                                    // Extracts the full MapiMessage, including its attachments, so
                                    // the attachment flag below can be set from it.
                                    MapiMessage msg = _PersonalStoreage.ExtractMessage(messageInfo);
                                    msgList.Add(msg);
                                    
                                    clsMessageHeader tempheader = new clsMessageHeader();

                                    if (msg.Attachments.Count > 0)
                                    {
                                        tempheader.Att = true;
                                    }
                                    else
                                    {
                                        tempheader.Att = false;
                                    }

                                    // no is the zero-based position in this folder's contents. The
                                    // progress bar is set to it before i_cnt is incremented.
                                    tempheader.no = i_cnt;
                                    tempheader.Date = msg.DeliveryTime.ToString();
                                    tempheader.From = msg.SenderName;
                                    // When the sender address is non-empty, From becomes the
                                    // sender name followed by the address in angle brackets.
                                    // Otherwise it is the name alone.
                                    if (msg.SenderEmailAddress != "" && msg.SenderEmailAddress != null)
                                    {
                                        tempheader.From = tempheader.From + " <" + msg.SenderEmailAddress + ">";

                                    }
                                    tempheader.Subject = msg.Subject;

                                    // Because of the anonymous delegate, tempheader and i_cnt are
                                    // read when the call runs. Invoke blocks until then, so the
                                    // values seen are this iteration's.
                                    if (this.lstvMailHeader.InvokeRequired)
                                    {
                                        this.lstvMailHeader.Invoke((MethodInvoker)delegate
                                        {
                                            toolStripProgressBar1.Value = i_cnt;
                                            lstvMailHeader.AddObject(tempheader);
                                        });
                                    }
                                    else
                                    {
                                        toolStripProgressBar1.Value = i_cnt;
                                        lstvMailHeader.AddObject(tempheader);
                                    }


                                    // msgListHeader receives the same header object that was added
                                    // to the list view.
                                    msgListHeader.Add(tempheader);

                                    // After the increment, i_cnt is the 1-based count used in the
                                    // status text, for example "3 of 10".
                                    i_cnt++;

                                    if (lblFilePath.InvokeRequired)
                                    {
                                        lblFileName.Invoke((MethodInvoker)delegate
                                        {
                                            toolStrpLblMsg.Text = "Loading Message of Folder :" + i_cnt + " of " + msgInfoCol.Count + ", Subject:" + msg.Subject.ToString() + "..";
                                        });
                                    }
                                    else
                                    {
                                        if (msg.Subject != null)
                                        {
                                            toolStrpLblMsg.Text = "Loading Message of Folder :" + i_cnt + " of " + msgInfoCol.Count + ", Subject:" + msg.Subject.ToString() + "..";
                                        }
                                    }

                                }
                                catch { }
                            }
                        }
                       
                    }

                    // Stores the shared lists on the folder entry, not copies of them.
                    folderEntry.MessageList = msgList;
                    folderEntry.MessageHeaderList = msgListHeader;
                }

            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }

        }

        /// <summary>
        /// Turns Base64 text back into a string by reading the decoded bytes as UTF-8. Input that
        /// is not valid Base64 makes Convert.FromBase64String throw a FormatException.
        /// </summary>
        private string Decode(string encodedString)
        {
            byte[] decodedBytes = Convert.FromBase64String(encodedString);

            string decodedString = Encoding.UTF8.GetString(decodedBytes);

            return decodedString;
        }

        private string GetVersionForProcess(string processPath)
        {
            return string.Empty;
        }

        /// <summary>
        /// A null property gives an empty string.
        /// </summary>
        private static string GetPhysicalAddress(object property)
        {
            if (property == null) return "";

            // Any other value must be an object array with at least one element. The first
            // element's ToString is returned, and a non-array or an empty array throws.
            object[] array = (object[])property;

            return array[0].ToString();
        }
        /// <summary>
        /// Reduces HTML to plain text with a fixed sequence of regex replacements. The steps run in
        /// this order: whitespace is flattened, head, script and style blocks are removed, layout
        /// tags become tabs or line breaks, the remaining tags are stripped, entities are decoded
        /// and blank runs are squeezed. On any exception it shows a message and returns the input
        /// unchanged.
        /// </summary>
        private string ConvertHtmlToPlainText(string html)
        {
            try
            {
                // Line breaks become spaces first so that the non-greedy ".*?" patterns, which do
                // not match newlines, can span a whole head, script or style block.
                string text = html.Replace("\n", " ");

                text = text.Replace("\r", " ");

                text = text.Replace("\t", string.Empty);

                // Collapses runs of spaces, so "a   b" becomes "a b".
                text = System.Text.RegularExpressions.Regex.Replace(text, @"( )+", " ");

                // Opening tags that have attributes, such as <head lang=x>, are rewritten to a
                // bare <head> so that the block pattern two steps later can match them.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"<head.*?>", "<head>", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"</head.*?>", "</head>", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"(<head>).*?(</head>)", string.Empty, RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"<script.*?>", "<script>", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"</script.*?>", "</script>", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"(<script>).*?(</script>)", string.Empty, RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"<style.*?>", "<style>", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"</style.*?>", "</style>", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"(<style>).*?(</style>)", string.Empty, RegexOptions.IgnoreCase);

                // Each table cell start becomes a tab. Line breaks and list items become one
                // newline, and div, tr and p tags become a blank line.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"<td.*?>", "\t", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"<br.*?>", "\n", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"<li.*?>", "\n", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"<div.*?>", "\n\n", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"<tr.*?>", "\n\n", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"<p.*?>", "\n\n", RegexOptions.IgnoreCase);

                // All remaining tags, including every closing tag, are removed before the entities
                // are decoded. This way a decoded "&lt;" is not stripped as if it were a tag.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"<.*?>", string.Empty, RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&nbsp;", " ", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&bull;", " * ", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&lt;", "<", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&gt;", ">", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&trade;", "(tm)", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&frasl;", "/", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&#60;", "<", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&#62;", ">", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&copy;", "(c)", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"&reg;", "(r)", RegexOptions.IgnoreCase);

                // Any other entity of two to six characters is dropped entirely, for example
                // "&amp;" produces no text.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"&(.{2,6});", string.Empty, RegexOptions.IgnoreCase);

                text = text.Replace("\r", "\n");

                // A line that holds only spaces is reduced to an empty line, so "\n   \n" becomes
                // "\n\n". The next three steps drop spaces between tabs and newlines in the same
                // way.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"(\n)( )+(\n)", "\n\n", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"(\t)( )+(\t)", "\t\t", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"(\t)( )+(\n)", "\t\n", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"(\n)( )+(\t)", "\n\t", RegexOptions.IgnoreCase);

                // A line of only tabs becomes an empty line. After that, leading tabs on a line
                // collapse to one, so "\n\t\t\tX" becomes "\n\tX".
                text = System.Text.RegularExpressions.Regex.Replace(text, @"(\n)(\t)+(\n)", "\n\n", RegexOptions.IgnoreCase);

                text = System.Text.RegularExpressions.Regex.Replace(text, @"(\n)(\t)+", "\n\t", RegexOptions.IgnoreCase);

                // On pass i, the loop replaces a run of i+3 newlines with two and a run of i+5
                // tabs with four. The bound text.Length is checked again after each pass, as the
                // text shrinks.
                string breaks = "\n\n\n";

                string tabs = "\t\t\t\t\t";

                for (int i = 0; i < text.Length; i++)
                {
                    text = text.Replace(breaks, "\n\n");

                    text = text.Replace(tabs, "\t\t\t\t");

                    breaks = breaks + "\n";

                    tabs = tabs + "\t";
                }

                return text;
            }
            catch { MessageBox.Show("Sorry, but some issue in html to plaintext converstion.."); return html; }
        }

        /// <summary>
        /// Disables this form while the modal ActivationForm is open, handing it lc. The FormClosed
        /// handler enables this form again.
        /// </summary>
        private void ActivateButton_Click(object sender, System.EventArgs e)
        {
            ActivationForm frmAct = null;
            if (frmAct == null)
            {
                this.Enabled = false;
                frmAct = new ActivationForm();
                frmAct.Owner = this;
                frmAct.lc = lc;
                frmAct.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

                frmAct.FormClosed += delegate
                {
                    this.Enabled = true;
                    frmAct = null;
                };


                frmAct.ShowDialog();
            }

            // Runs after ShowDialog returns, so the title reflects whatever the activation dialog
            // changed.
            Set_ProductTitle_Activation();
        }
       
        /// <summary>
        /// Returns the MD5 digest of the input as 32 uppercase hex characters.
        /// </summary>
        private string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash

            MD5 md5 = System.Security.Cryptography.MD5.Create();

            // The bytes, and so the hash, depend on Encoding.Default. The same text can hash
            // differently where the default encoding differs.
            byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input);

            byte[] hashBytes = md5.ComputeHash(inputBytes);
            
            // Convert the byte array to hexadecimal string

            StringBuilder sb = new StringBuilder();

            // "X2" writes each byte as two uppercase hex digits, so 0x0A becomes "0A".
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }

            return sb.ToString();

        }
        /// <summary>
        /// Opens the export dialog for the loaded PST, provided a root node exists and at least one
        /// of its child folders is checked.
        /// </summary>
        private void ExportAllMail(object sender, System.EventArgs e)
        {
            // No root node yet, or no checked folder under it, means nothing to export.
            if (mtvNavigator.Nodes.Count == 0 || CountCheckedLeafNodes(mtvNavigator.Nodes[0].Nodes) == 0)
            {
                MessageBox.Show("Load source before exporting");
                return;
            }

            // The dialog works from this form's current fileName, storeName, folderList, navigator
            // tree and temp directory, and it is shown modally.
            ExportPSTtoMBOXData frm = new ExportPSTtoMBOXData();            
            frm.Owner = this;
            frm.tempPath = tempDirectory;
            frm.treeView = mtvNavigator;
            frm.SoftwareAs = Text;
            frm.SourcePSTPath = fileName;
            frm.FolderList = folderList;
            frm.DestinationStoreName = storeName;
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.ShowDialog();
        }
        /// <summary>
        /// Lets the user pick a .pst file, then resets the tree and header list and loads the
        /// folder list on a background worker.
        /// </summary>
        private void BtbOpenMail(object sender, System.EventArgs e)
        {            
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = ".PST Files|*.pst";
            ofd.RestoreDirectory = false;
            ofd.ShowHelp = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // fileName is the shared path that LoadFolderContents and the export dialog reopen
                // later.
                fileName = ofd.FileName;
                
                // storeName is the lowercased file name with every ".pst" removed, so "My.PST"
                // becomes "my".
                storeName = ofd.SafeFileName.ToLower().Replace(".pst", "");
                        
                // The tree is reset to one root node labelled with the full path. ExportAllMail
                // reads the checked folders under Nodes[0].
                this.mtvNavigator.Invoke((MethodInvoker)delegate
                {
                    mtvNavigator.Nodes.Clear();
                });
                this.mtvNavigator.Invoke((MethodInvoker)delegate
                {
                    this.mtvNavigator.Nodes.Add(new TreeNode() { Text = fileName });
                });
                this.lstvMailHeader.Invoke((MethodInvoker)delegate
                {
                     try
                        {
                            lstvMailHeader.DeSelectAllItems();
                            lstvMailHeader.ClearObjects();
                            lstvMailHeader.Rebuild();
                        }
                        catch
                        { }
                });

                try
                {
                    try
                    {
                        // Folder loading runs in LoadFoldersWorker_DoWork off the UI thread. The
                        // status text is set right after the worker starts, not when it finishes.
                        BackgroundWorker workerOpenPST = new BackgroundWorker();
                        workerOpenPST.DoWork += new DoWorkEventHandler(LoadFoldersWorker_DoWork);
                        workerOpenPST.RunWorkerAsync();
                    }
                    catch
                    {
                    }
                    toolStrpLblMsg.Text = "Loading folder list from PST file..";
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            
        }
        /// <summary>
        /// Runs the same steps as BtbOpenMail, with the same .pst file filter.
        /// </summary>
        private void btnOpenEDB_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = ".PST Files|*.pst";
            ofd.RestoreDirectory = false;
            ofd.ShowHelp = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                fileName = ofd.FileName;

                storeName = ofd.SafeFileName.ToLower().Replace(".pst", "");

                this.mtvNavigator.Invoke((MethodInvoker)delegate
                {
                    mtvNavigator.Nodes.Clear();
                });
                this.mtvNavigator.Invoke((MethodInvoker)delegate
                {
                    this.mtvNavigator.Nodes.Add(new TreeNode() { Text = fileName });
                });
                this.lstvMailHeader.Invoke((MethodInvoker)delegate
                {
                    try
                    {
                        lstvMailHeader.DeSelectAllItems();
                        lstvMailHeader.ClearObjects();
                        lstvMailHeader.Rebuild();
                    }
                    catch
                    { }
                });

                try
                {
                    try
                    {
                        BackgroundWorker workerOpenPST = new BackgroundWorker();
                        workerOpenPST.DoWork += new DoWorkEventHandler(LoadFoldersWorker_DoWork);
                        workerOpenPST.RunWorkerAsync();
                    }
                    catch
                    {
                    }
                    toolStrpLblMsg.Text = "Loading folder list from PST file..";
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }
    }
}
