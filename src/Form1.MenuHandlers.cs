/*
 * Handles the main form's menu and button clicks and wraps small operations on the navigator tree,
 * the mail header list and the status strip. The open and export menu items forward to BtbOpenMail
 * and ExportAllMail, and the activation and about items open modal dialogs owned by this form.
 * After the activation dialog closes, Set_ProductTitle_Activation calls software_activation() and
 * sets the window title and Text2 to either the full or the trial strings, and AboutForm later
 * receives that Text2. The tree helpers pair BeginUpdate with EndUpdate and switch the tree's
 * enabled state around long operations.
 */
using System;
using System.Windows.Forms;
using System.Security.Policy;
using System.Runtime.CompilerServices;

namespace PSTtoMBOXConverter
{
    public partial class Form1 : Form
    {
        private void button_FacebookVisit_Click(object sender, EventArgs e)
        {
            // Passing a string to Process.Start hands it to the shell, which opens it with
            // whatever handler is registered for it.
            System.Diagnostics.Process.Start(Strings.facebook);
        }
        private void button_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void menuItem1_Click(object sender, EventArgs e)
        {
            // Sender and event args are passed as null, so BtbOpenMail must not depend on
            // them.
            BtbOpenMail(null, null);
        }
        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Sender and event args are passed as null, so ExportAllMail must not depend on
            // them.
            ExportAllMail(null, null);
        }
        private void Exit_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void menuItem3_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(Strings.facebook);
        }

        private void activateMenuItem_Click(object sender, EventArgs e)
        {
            ActivationForm actFrm = null;
            if (actFrm == null)
            {
                // The main form stays disabled until the FormClosed handler below enables it
                // again, which runs before ShowDialog returns.
                this.Enabled = false;
                actFrm = new ActivationForm();
                actFrm.Owner = this;
                actFrm.lc = lc;
                actFrm.StartPosition = FormStartPosition.CenterScreen;
                actFrm.FormClosed += delegate (object i, FormClosedEventArgs arg)
                {
                    actFrm = null;
                    Enabled = true;
                };
                // ShowDialog blocks until the dialog closes, so the title refresh below sees any
                // activation change made in it.
                actFrm.ShowDialog();
               
            }
            // Runs whether or not activation succeeded, so the title always reflects the current
            // state.
            Set_ProductTitle_Activation();
        }
        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            AboutForm abForm = null;
            if (abForm == null)
            {
                abForm = new AboutForm();
                abForm.Owner = this;
                // The about dialog gets the settings, the selected tree node and the current
                // Text2, so its text matches this form's activation state.
                abForm.SetInitSetting(initSetting);
                abForm.SetTrvText(trvPstFileNameSelectedNode);
                abForm.Set_Lisence(lc);
                abForm.MessageMove(Text2);
                abForm.StartPosition = FormStartPosition.CenterScreen;
                abForm.FormClosed += delegate (object i, FormClosedEventArgs arg)
                {
                    abForm = null;
                };
                abForm.ShowDialog();
                
            }
        }
        private void FormMain_Show()
        {
            // Nodes can only show images by index or key once the tree has this image list.
            mtvNavigator.ImageList = imageList1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Set_ProductTitle_Activation()
        {
            // When this returns true, Text2 becomes Strings.unlimited and the title becomes
            // Strings.appTitle; otherwise they become Strings.days and Strings.appTitleTrial.
            if (software_activation() == true)
            {
                try
                {
                    Text2 = Strings.unlimited;
                    this.Text = Strings.appTitle;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                try
                {
                    Text2 = Strings.days;
                    this.Text = Strings.appTitleTrial;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        private void treeView1_Begin()
        {
            // Repainting is suspended until treeView1_End calls EndUpdate, so the two calls must
            // be paired.
            mtvNavigator.BeginUpdate();
        }
        private void treeView1_End()
        {
            mtvNavigator.EndUpdate();
        }
        private void treeView1_Disable()
        {
            mtvNavigator.Enabled = false;
        }
        private void TreeViewGUIErrorClear()
        {
            // Resets the progress bar and status text and re-enables the tree, which undoes
            // treeView1_Disable after a failed operation.
            toolStripProgressBar1.Value = 0;
            toolStrpLblMsg.Text = "";
            mtvNavigator.Enabled = true;
        }
        private static void FormMain_CloseError(object sender, FormClosedEventArgs e)
        {

        }
        private void trvFileFolders_Clear()
        {
            mtvNavigator.Nodes.Clear();
        }
        private void treeView1_Enable()
        {
            mtvNavigator.Enabled = true;
        }
        private void realObjectListView_Clear()
        {
            // Removes every object shown in the mail header list.
            lstvMailHeader.ClearObjects();
        }
        private void LV_Mailinfo_Clear()
        {
            mtvNavigator.Nodes.Clear();
        }
        private void TreeView_Enable()
        {
            mtvNavigator.Enabled = true;
        }
        private void realObjectListView1_Clear()
        {
            lstvMailHeader.ClearObjects();
        }
        private void treeView1_Expand()
        {
            // The progress bar is reset first; ExpandAll then opens every node in the tree, at
            // every depth.
            toolStripProgressBar1.Value = 0;
            mtvNavigator.ExpandAll();
        }
    }
}
