/*
 * Exports the test store with the export dialog and reads back the mbox files it writes. The
 * helper fills the dialog's public fields from the main window's private state, then presses
 * Export. One test checks the layout: each checked folder gives Name.mbox, and its subfolders go
 * in a directory named after it. The other checks the message format: the From_ separator,
 * headers, MIME parts for the body and for base64 attachments, and the escaping of body lines that
 * begin with From.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static PSTtoMBOXConverter.Tests.Harness;

namespace PSTtoMBOXConverter.Tests
{
    public class ExportTests
    {
        // The dialog given what ExportAllMail hands it, shown without a modal loop, and its
        // Export button pressed with a destination chosen.
        static string Export(Form1 form)
        {
            // A fresh GUID folder keeps each call clear of output left by earlier runs.
            string destination = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (ExportPSTtoMBOXData dialog = new ExportPSTtoMBOXData())
            {
                dialog.Owner = form;
                dialog.tempPath = Get<string>(form, "tempDirectory");
                dialog.treeView = Get<TreeView>(form, "mtvNavigator");
                dialog.SoftwareAs = form.Text;
                dialog.SourcePSTPath = Get<string>(form, "fileName");
                dialog.FolderList = Get<System.Collections.Generic.List<clsFolderList>>(form, "folderList");
                dialog.DestinationStoreName = Get<string>(form, "storeName");
                // Show instead of ShowDialog, so the call returns and the test can fill the
                // destination box and press Export itself.
                dialog.Show();
                Get<TextBox>(dialog, "txtDestination").Text = destination;
                Call(dialog, "btnExport_Click", null, EventArgs.Empty);
            }
            // The export puts its files in a folder named after the store, inside the chosen
            // destination.
            return Path.Combine(destination, Get<string>(form, "storeName"));
        }

        [Fact]
        public void ExportWritesOneMboxPerCheckedFolder()
        {
            using (Form1 form = OpenStore(Store))
            {
                Get<TreeView>(form, "mtvNavigator").Nodes.Find("Contacts", true).Single().Checked = false;
                string store = Export(form);
                // Paths are made relative to the store folder and sorted; the expected list is
                // sorted the same way, so the comparison does not depend on order.
                string[] files = Directory.GetFiles(store, "*.mbox", SearchOption.AllDirectories).Select(file => file.Substring(store.Length + 1)).OrderBy(file => file).ToArray();
                Assert.Equal(new[] { "Inbox.mbox", Path.Combine("Inbox", "Projects.mbox"), Path.Combine("Inbox", "Projects", "Old.mbox"), "Notes.mbox" }.OrderBy(file => file), files);
                Assert.Equal(2, File.ReadLines(Path.Combine(store, "Inbox.mbox")).Count(line => line.StartsWith("From ")));
                // An empty folder still gives an mbox file, with no content.
                Assert.Equal("", File.ReadAllText(Path.Combine(store, "Inbox", "Projects.mbox")));
            }
        }

        [Fact]
        public void AMessageIsWrittenAsMimeWithItsAttachmentsAndEscapedFromLines()
        {
            using (Form1 form = OpenStore(Store))
            {
                string store = Export(form);
                string[] inbox = File.ReadAllLines(Path.Combine(store, "Inbox.mbox"));
                // The From_ line holds the sender address and an asctime-style date, with a
                // single-digit day padded by a space.
                Assert.Equal("From ann@example.com Fri Mar  1 09:30:00 2024", inbox[0]);
                Assert.Equal("From: \"Ann Lee\" <ann@example.com>", inbox[1]);
                Assert.Equal("To: \"Bob Stone\" <bob@example.com>, \"Eve\" <eve@example.com>", inbox[2]);
                Assert.Equal("Cc: \"Cy Ho\" <cy@example.com>", inbox[3]);
                Assert.Equal("Subject: Plan", inbox[4]);
                Assert.Equal("Date: Fri, 01 Mar 2024 09:30:00 +0000", inbox[5]);
                // ReadAllLines accepts \r\n or \n line endings, so joining with \n lets the
                // multi-line Contains checks work whichever ending was written.
                string text = string.Join("\n", inbox);
                Assert.Contains("Content-Type: text/html; charset=utf-8\nContent-Transfer-Encoding: 8bit\n\n<p>Hello</p>\n", text);
                Assert.Contains("Content-Disposition: attachment; filename=\"notes.txt\"\nContent-Transfer-Encoding: base64\n\naGVsbG8=\n", text);

                string notes = File.ReadAllText(Path.Combine(store, "Notes.mbox"));
                Assert.Contains("Rich <strong>text</strong>", notes);
                // "From here" gains one > and ">From there" gains another, so every body line that
                // begins with From or >From is escaped.
                Assert.Contains("\n>From here\n>>From there\n", notes);
                // The first message in Notes has no sender, so its separator uses MAILER-DAEMON.
                Assert.StartsWith("From MAILER-DAEMON ", notes);
            }
        }
    }
}
