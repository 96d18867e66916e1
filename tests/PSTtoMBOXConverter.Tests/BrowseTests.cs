/*
 * Opens a test store in the main window and checks how it is browsed. Loading builds one root with
 * the folders and their message counts, and checking a folder carries down to its subtree.
 * Selecting a folder lists its message headers as row objects and keeps them for the next visit.
 * Selecting a message fills the preview boxes and writes the body, contact details and attachments
 * into the temp folder. Each test acts by setting TreeView or ListView state directly, then pumps
 * the message loop until the form has caught up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Welbelix;
using Xunit;
using static PSTtoMBOXConverter.Tests.Harness;

namespace PSTtoMBOXConverter.Tests
{
    public class BrowseTests
    {
        /// <summary>
        /// Find matches node Name, not Text, across all levels; Text carries the count suffix while
        /// Name is the plain folder name. Single throws unless exactly one node has that name, so
        /// the store's folder names must stay unique.
        /// </summary>
        static TreeNode Folder(Form1 form, string name)
        {
            return Get<TreeView>(form, "mtvNavigator").Nodes.Find(name, true).Single();
        }

        // Selects a folder as a click does and waits for its messages to be listed.
        static ObjectListView SelectFolder(Form1 form, string name, int messages)
        {
            // Setting SelectedNode raises the tree's selection events as a click does. The wait
            // also needs the tree enabled, so the next step never meets a tree that is still busy.
            TreeView tree = Get<TreeView>(form, "mtvNavigator");
            ObjectListView list = Get<ObjectListView>(form, "lstvMailHeader");
            tree.SelectedNode = Folder(form, name);
            PumpUntil(() => list.Items.Count == messages && tree.Enabled);
            return list;
        }

        static void SelectMessage(Form1 form, string folder, int messages, int index)
        {
            SelectFolder(form, folder, messages).Items[index].Selected = true;
            // Setting Selected only queues the work; DoEvents lets the selection handlers run
            // before the asserts read the preview.
            Application.DoEvents();
        }

        static string Count(int messages)
        {
            // The expected suffix is built from the same two hidden strings around the number, so
            // it matches whatever they hold; "Inbox" + Count(2) is the Inbox node's text.
            return T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6604) + messages + T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(6610);
        }

        [Fact]
        public void OpeningAStoreShowsItsFoldersUnderOneCheckedRoot()
        {
            using (Form1 form = OpenStore(Store))
            {
                // The root's text is the full .pst path, because OpenStore adds the root with Text
                // set to that path.
                TreeNode root = Assert.Single(Get<TreeView>(form, "mtvNavigator").Nodes.Cast<TreeNode>());
                Assert.Equal(Get<string>(form, "fileName"), root.Text);
                // Only a folder's own messages are counted: Inbox shows 2 although Projects sits
                // beneath it.
                Assert.Equal(new[] { "Inbox" + Count(2), "Contacts" + Count(1), "Notes" + Count(2) }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                TreeNode projects = root.Nodes[0].Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Projects", projects.Text);
                Assert.Equal("Old", projects.Nodes.Cast<TreeNode>().Single().Text);
                // folderList has one entry per folder at any depth, 5 here (Inbox, Projects, Old,
                // Contacts, Notes), and each one starts checked.
                Assert.All(Get<List<clsFolderList>>(form, "folderList"), entry => Assert.True(entry.TreeNode.Checked));
                Assert.Equal(5, Get<List<clsFolderList>>(form, "folderList").Count);
                Assert.True(projects.IsExpanded);
            }
        }

        [Fact]
        public void AFileThatIsNotAStoreLeavesTheRootAlone()
        {
            // The handler closes the dialog that the failed load shows, so the modal call returns
            // and the worker can complete.
            WhenShown<Form>(box => box.Close());
            using (Form1 form = OpenStore("not a store"))
            {
                TreeNode root = Assert.Single(Get<TreeView>(form, "mtvNavigator").Nodes.Cast<TreeNode>());
                Assert.Empty(root.Nodes);
                Assert.Empty(Get<List<clsFolderList>>(form, "folderList"));
            }
        }

        [Fact]
        public void ANonBreakingSpaceInAnHtmlBodyStaysASpaceInPlainText()
        {
            using (Form1 form = StartForm())
            {
                // &nbsp; must come out as an ordinary space, so "one two" is found in the text.
                Assert.Contains("one two", (string)Call(form, "ConvertHtmlToPlainText", "<p>one&nbsp;two</p>"));
            }
        }

        [Fact]
        public void CheckingAFolderCarriesItsSubtree()
        {
            using (Form1 form = OpenStore(Store))
            {
                TreeNode inbox = Folder(form, "Inbox");
                // AfterCheck runs during the assignment: unchecking Inbox unchecks Projects and
                // Old beneath it but leaves the sibling Notes checked, and checking it again
                // restores them.
                inbox.Checked = false;
                Assert.False(Folder(form, "Projects").Checked);
                Assert.False(Folder(form, "Old").Checked);
                Assert.True(Folder(form, "Notes").Checked);
                inbox.Checked = true;
                Assert.True(Folder(form, "Old").Checked);
            }
        }

        [Fact]
        public void SelectingAFolderListsItsMessagesAndCachesThem()
        {
            using (Form1 form = OpenStore(Store))
            {
                // no is the zero-based position within the folder. From is "name <email>", or only
                // the name when the message has no sender email. Att is true only for the message
                // with attachments.
                clsMessageHeader[] rows = SelectFolder(form, "Inbox", 2).Items.Cast<OLVListItem>().Select(item => (clsMessageHeader)item.RowObject).ToArray();
                Assert.Equal(new[] { 0, 1 }, rows.Select(row => row.no));
                Assert.Equal(new[] { "Ann Lee <ann@example.com>", "Bob Stone" }, rows.Select(row => row.From));
                Assert.Equal(new[] { true, false }, rows.Select(row => row.Att));
                Assert.Equal("Plan", rows[0].Subject);
                // Date is DateTime.ToString in the current culture, so the expected value is
                // formatted the same way.
                Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0).ToString(), rows[0].Date);

                SelectFolder(form, "Notes", 2);
                ObjectListView list = Get<ObjectListView>(form, "lstvMailHeader");
                // No pump follows this line, so the Inbox rows must be in the list at once and
                // equal the objects from the first load, which shows they come from the cache and
                // not from a new read.
                Get<TreeView>(form, "mtvNavigator").SelectedNode = Folder(form, "Inbox");
                Assert.Equal(rows, list.Items.Cast<OLVListItem>().Select(item => item.RowObject));
            }
        }

        [Fact]
        public void SelectingAMessageFillsThePreviewAndSavesItsAttachments()
        {
            string saved = Path.Combine(Path.GetTempPath(), "notes.txt");
            // The file is deleted first, so reading it later proves this run saved it; File.Delete
            // does not fail when the file is missing.
            File.Delete(saved);
            using (Form1 form = OpenStore(Store))
            {
                SelectMessage(form, "Inbox", 2, 0);
                Assert.Equal("Ann Lee <ann@example.com>", Get<TextBox>(form, "txtFrom").Text);
                // Recipients are written as name<email> with no space and joined by "; ", unlike
                // From, which keeps the space.
                Assert.Equal("Bob Stone<bob@example.com>; Eve<eve@example.com>", Get<TextBox>(form, "txtTo").Text);
                Assert.Equal("Cy Ho<cy@example.com>", Get<TextBox>(form, "txtCc").Text);
                Assert.Equal("Plan", Get<TextBox>(form, "txtSubject").Text);
                // The attachment named ".." would leave the temp folder and is skipped.
                Assert.Equal(new[] { "notes.txt" }, Get<ListView>(form, "lvAttachments").Items.Cast<ListViewItem>().Select(item => item.Text));
                Assert.Equal("hello", File.ReadAllText(saved));
                string body = Path.Combine(Path.GetTempPath(), "temp.html");
                // The HTML body is written unchanged to temp.html in the temp folder.
                Assert.Equal("<p>Hello</p>", File.ReadAllText(body));
            }
        }

        [Fact]
        public void SelectingAContactWritesItsDetailsBesideTheBody()
        {
            using (Form1 form = OpenStore(Store))
            {
                SelectMessage(form, "Contacts", 1, 0);
                string details = File.ReadAllText(Path.Combine(Path.GetTempPath(), "temp.cont.html"));
                // Each contact field becomes a bold label, its value and <br>, in this order:
                // display name, company, work city, mobile number.
                Assert.Equal("<b>Display Name: </b>Ann Lee<br><b>Company Name: </b>Acme<br><b>Work City: </b>Oslo<br><b>Mobile Telephone Number: </b>555-0101<br>", details);
                // The page the preview opens, temp-cont.html, refers to the details file by name.
                Assert.Contains("temp.cont.html", File.ReadAllText(Path.Combine(Path.GetTempPath(), "temp-cont.html")));
            }
        }

        [Fact]
        public void AnRtfBodyIsShownConvertedToHtml()
        {
            using (Form1 form = OpenStore(Store))
            {
                SelectMessage(form, "Notes", 2, 0);
                string body = File.ReadAllText(Path.Combine(Path.GetTempPath(), "temp.html"));
                Assert.Contains("Rich <strong>text</strong>", body);
                // The RTF body is converted, so bold becomes strong and no raw rtf1 control word
                // is left in the page.
                Assert.DoesNotContain("rtf1", body);
            }
        }
    }
}
