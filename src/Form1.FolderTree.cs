/*
 * Loads the folder hierarchy of a PST file into the mtvNavigator tree on a background worker. Each
 * folder also goes into folderList, paired with its tree node. LoadFoldersWorker_DoWork applies
 * the email license, opens the store with Aspose.Email and adds each top-level folder. It then
 * hands each one to AddSubFolders, which recurses depth-first. Every tree change goes through
 * Invoke when the caller is off the UI thread, and GetFolderImageIndex chooses each node's icon.
 * The remaining members are menu and link handlers, a file-writing helper, a checked-leaf counter,
 * an RTF-to-HTML wrapper and the license decryption run before the store opens.
 */
using Aspose.Email.Outlook.Pst;
using MarkupConverter;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace PSTtoMBOXConverter
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Tests the branches top to bottom and returns the index of the first match. Some branches
        /// test only the display name, and others also accept a substring of the container class. A
        /// folder whose name matches an early branch never reaches the later container-class
        /// checks. If a Contains test is reached with a null containerClass, it throws
        /// NullReferenceException.
        /// </summary>
        private int GetFolderImageIndex(String folderName, string containerClass)
        {
            int imageIndex = 0;
            if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6166))
            {
                imageIndex = 0;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4098) || folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6230))
            {
                imageIndex = 3;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4112) || folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6260))
            {
                imageIndex = 10;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4124))
            {
                imageIndex = 9;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4168))
            {
                imageIndex = 7;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4188))
            {
                imageIndex = 5;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4202))
            {
                imageIndex = 10;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4224))
            {
                imageIndex = 4;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4240) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6284)) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6310)))
            {
                // A folder lands here on a name match or when its container class contains either
                // substring, so an unfamiliar name can still get index 2 through its class.
                imageIndex = 2;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4260) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6336)) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6370)))
            {
                imageIndex = 1;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6404) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6418)) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6450)))
            {
                imageIndex = 8;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6482) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6500)) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6526)))
            {
                imageIndex = 6;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4280))
            {
                imageIndex = 10;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4306) || folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4290) || folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6552) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6564)) || containerClass.Contains(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6584)))
            {
                imageIndex = 9;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4324))
            {
                imageIndex = 10;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4344))
            {
                imageIndex = 10;
            }
            else if (folderName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4368))
            {
                imageIndex = 10;
            }
            else
            {
                // Unmatched folders get 10, the same index several named branches return, so those
                // branches give the same result as falling through.
                imageIndex = 10;
            }
            return imageIndex;
        }
        /// <summary>
        /// Everything inside the store-loading block runs only when fileName exists. A missing file
        /// skips straight to the final reset. A failure opening the store ends the load, but a
        /// failure on one folder only skips that folder.
        /// </summary>
        private void LoadFoldersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TreeNode rootNode = null;
            if (File.Exists(fileName))
            {
                // rootNode is assigned inside the delegate. Control.Invoke blocks until the
                // delegate has run, so rootNode is set before the folder loop reads it.
                MethodInvoker addRootNode = delegate
                {
                    // The open handlers have already added the file's root node; reuse it.
                    rootNode = mtvNavigator.Nodes.Count > 0 ? mtvNavigator.Nodes[0] : mtvNavigator.Nodes.Add(fileName);
                };
                if (mtvNavigator.InvokeRequired)
                {
                    mtvNavigator.Invoke(addRootNode);
                }
                else
                {
                    addRootNode();
                }
                try
                {
                    ApplyEmailLicense();
                    // The store is assigned to the field before the using block, so the field
                    // still references it after the block disposes it.
                    _PersonalStoreage = Aspose.Email.Outlook.Pst.PersonalStorage.FromFile(fileName);
                    using (_PersonalStoreage)
                    {
                        var subFolders = _PersonalStoreage.RootFolder.GetSubFolders();
                        foreach (FolderInfo folderInfo in subFolders)
                        {
                            TreeNode folderNode = null;
                            try
                            {
                                // ContentCount is read on the worker thread before the delegate is
                                // built, so the UI-thread delegate needs no further store access
                                // for the count.
                                int messageCount = folderInfo.ContentCount;
                                MethodInvoker addFolderNode = delegate
                                {
                                    int imageIndex = GetFolderImageIndex(folderInfo.DisplayName, folderInfo.ContainerClass);
                                    folderNode = rootNode.Nodes.Add(folderInfo.DisplayName, folderInfo.DisplayName, imageIndex, imageIndex);
                                    folderNode.Checked = true;
                                    if (messageCount != 0)
                                    {
                                        // Empty folders keep the bare display name. For a count of
                                        // 12, the text becomes the name, the first fixed string,
                                        // "12" and the second fixed string.
                                        folderNode.Text += T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6604) + messageCount.ToString() + T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6610);
                                    }
                                };
                                if (mtvNavigator.InvokeRequired)
                                {
                                    mtvNavigator.Invoke(addFolderNode);
                                }
                                else
                                {
                                    addFolderNode();
                                }
                                // folderNode is already set here because Invoke waits for
                                // addFolderNode. If the delegate threw, Invoke rethrows and this
                                // entry is skipped.
                                clsFolderList folderEntry = new clsFolderList();
                                folderEntry.folderInfo = folderInfo;
                                folderEntry.TreeNode = folderNode;
                                folderList.Add(folderEntry);
                                // Recursion depth follows the folder nesting depth, and each level
                                // runs on this same worker thread.
                                AddSubFolders(_PersonalStoreage, folderInfo, folderNode);
                            }
                            catch (Exception ex)
                            {
                                // The message is shown on the UI thread and blocks the worker
                                // until dismissed. The loop then moves on to the next top-level
                                // folder.
                                mtvNavigator.Invoke(new MethodInvoker(delegate { MessageBox.Show(ex.Message); }));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when the license step, opening the file or listing the root's
                    // subfolders throws. Execution still continues to the reset below.
                    mtvNavigator.Invoke(new MethodInvoker(delegate { MessageBox.Show(ex.Message); }));
                }
            }
            // On the worker thread the reset is handed to treeView1_Expand on the UI thread and the
            // method returns. Otherwise the progress value and expansion are set directly.
            if (mtvNavigator.InvokeRequired)
            {
                mtvNavigator.Invoke(new MethodInvoker(treeView1_Expand));
                return;
            }
            toolStripProgressBar1.Value = 0;
            mtvNavigator.ExpandAll();
        }
        /// <summary>
        /// Works like the top-level loop but attaches nodes under parentNode. storage is only
        /// passed along to the recursive call. The outer try covers GetSubFolders for this parent,
        /// so a failure there drops all of its children while the caller's siblings continue.
        /// </summary>
        private void AddSubFolders(PersonalStorage storage, FolderInfo parentFolder, TreeNode parentNode)
        {
            try
            {
                var subFolders = parentFolder.GetSubFolders();
                foreach (FolderInfo folderInfo in subFolders)
                {
                    TreeNode folderNode = null;
                    try
                    {
                        int messageCount = folderInfo.ContentCount;
                        MethodInvoker addFolderNode = delegate
                        {
                            int imageIndex = GetFolderImageIndex(folderInfo.DisplayName, folderInfo.ContainerClass);
                            folderNode = parentNode.Nodes.Add(folderInfo.DisplayName, folderInfo.DisplayName, imageIndex, imageIndex);
                            folderNode.Checked = true;
                            if (messageCount != 0)
                            {
                                // Uses the same count suffix format as the top-level folders, so
                                // labels are uniform at every depth.
                                folderNode.Text = folderNode.Text + T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6604) + messageCount.ToString() + T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6610);
                            }
                        };
                        if (mtvNavigator.InvokeRequired)
                        {
                            mtvNavigator.Invoke(addFolderNode);
                        }
                        else
                        {
                            addFolderNode();
                        }
                        clsFolderList folderEntry = new clsFolderList();
                        folderEntry.folderInfo = folderInfo;
                        folderEntry.TreeNode = folderNode;
                        folderList.Add(folderEntry);
                        // Nodes are added parent first and then children, so folderList ends up in
                        // depth-first pre-order.
                        AddSubFolders(storage, folderInfo, folderNode);
                    }
                    catch (Exception ex)
                    {
                        // One failing subfolder is reported and skipped, and its later siblings
                        // are still processed.
                        mtvNavigator.Invoke(new MethodInvoker(delegate { MessageBox.Show(ex.Message); }));
                    }
                }
            }
            catch (Exception ex)
            {
                mtvNavigator.Invoke(new MethodInvoker(delegate { MessageBox.Show(ex.Message); }));
            }
        }
        /// <summary>
        /// Empty handler, so clicking it has no effect.
        /// </summary>
        private void NoOp_Click(object sender, EventArgs e)
        {
        }
        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void NoOp2_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// aboutForm is a local that is set to null just before the test, so every click builds and
        /// shows a new dialog. The FormClosed handler clears only this local.
        /// </summary>
        private void ShowAboutForm_Click(object sender, EventArgs e)
        {
            AboutForm aboutForm = null;
            if (aboutForm == null)
            {
                aboutForm = new AboutForm();
                aboutForm.Owner = this;
                aboutForm.SetInitSetting(initSetting);
                aboutForm.SetTrvText(trvPstFileNameSelectedNode);
                aboutForm.Set_Lisence(lc);
                aboutForm.MessageMove(Text2);
                aboutForm.StartPosition = FormStartPosition.CenterScreen;
                aboutForm.FormClosed += (closedSender, closedArgs) =>
                {
                    aboutForm = null;
                };
                // ShowDialog is modal, so Set_ProductTitle_Activation runs only after the dialog has closed.
                aboutForm.ShowDialog();
            }
            // Runs after the modal dialog returns, so any activation change made in the dialog is
            // reflected in the title.
            Set_ProductTitle_Activation();
        }
        private void OpenWebsite_Click(object sender, EventArgs e)
        {
            try
            {
                // Any failure to launch the target is swallowed here. The support and help
                // handlers below have no such catch, so their exceptions reach the caller.
                System.Diagnostics.Process.Start(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6616));
            }
            catch (Exception)
            {
            }
        }
        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void OpenSupportLink_Click(object sender, EventArgs e)
        {
            // This handler and the next pass the same string to Process.Start, so the two open the
            // same target.
            System.Diagnostics.Process.Start(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6636));
        }
        private void OpenSupportLink2_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6636));
        }
        private void OpenHelpLink_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6790));
        }
        /// <summary>
        /// FileMode.Create truncates an existing file or creates a new one. The method returns true
        /// only when the full array is written. Any exception, including a null data array or an
        /// invalid path, is logged to the console and returns false.
        /// </summary>
        private bool WriteBytesToFile(string path, byte[] data)
        {
            try
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(data, 0, data.Length);
                    fileStream.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The exception's full text, including its stack trace, is passed as the format
                // argument.
                System.Console.WriteLine(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6874), ex.ToString());
            }
            return false;
        }
        /// <summary>
        /// Counts checked nodes that have no children, recursing into every node that has children.
        /// A parent's own Checked state is ignored. For example, a checked parent with two leaves,
        /// only one of them checked, yields 1. A null collection yields 0.
        /// </summary>
        private int CountCheckedLeafNodes(TreeNodeCollection nodes)
        {
            int count = 0;
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Nodes.Count == 0 && node.Checked)
                    {
                        count++;
                    }
                    else if (node.Nodes.Count > 0)
                    {
                        count += CountCheckedLeafNodes(node.Nodes);
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Creates a new converter for each call, so no converter state carries over between
        /// messages.
        /// </summary>
        private String ConvertRtfToHtml(String rtf)
        {
            MarkupConverter.MarkupConverter1 converter = new MarkupConverter.MarkupConverter1();
            return converter.ConvertRtfToHtml(rtf);
        }
        /// <summary>
        /// Must run before PersonalStorage.FromFile, which is why DoWork calls it first. Any
        /// failure is silently swallowed, so the store is still opened even if no license was set.
        /// </summary>
        private void ApplyEmailLicense()
        {
            try
            {
                String licenseText = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6942);
                Aspose.Email.License license = new Aspose.Email.License();
                // Order matters: decrypt first, then Decode, then encode as UTF-8 for
                // SetLicense.
                licenseText = DecryptLicense(licenseText);
                String licenseXml = Decode(licenseText);
                // The license text is re-encoded as UTF-8 bytes for SetLicense. Seek leaves the
                // position at 0, where a new MemoryStream already starts.
                Stream licenseStream = new MemoryStream(Encoding.UTF8.GetBytes(licenseXml));
                licenseStream.Seek(0, SeekOrigin.Begin);
                license.SetLicense(licenseStream);
                licenseStream.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Decrypts a Base64 AES ciphertext. The key and IV are derived by PBKDF2
        /// (Rfc2898DeriveBytes) from a password and a fixed ASCII salt. Because both come from
        /// successive GetBytes calls on one derivation, the 16-byte IV is the next output after the
        /// 32-byte key. A wrong password or damaged input throws, usually at Close, and
        /// ApplyEmailLicense catches it.
        /// </summary>
        private static string DecryptLicense(string cipherText)
        {
            String password = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(12372);
            // The substring replacement happens before Base64 decoding. FromBase64String throws
            // FormatException if the result is not valid Base64.
            cipherText = cipherText.Replace(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(4534), T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(12428));
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(password, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                aes.Key = keyDerivation.GetBytes(32);
                aes.IV = keyDerivation.GetBytes(16);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
                        // Closing the CryptoStream flushes the final block and removes padding.
                        // Only after this does memoryStream hold the complete plaintext, and
                        // ToArray still works on the closed stream.
                        cryptoStream.Close();
                    }
                    // Encoding.Unicode is UTF-16 little-endian, so the plaintext must have been
                    // encrypted from UTF-16 bytes.
                    cipherText = Encoding.Unicode.GetString(memoryStream.ToArray());
                }
            }
            return cipherText;
        }
    }
}
