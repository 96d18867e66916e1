/*
 * Shared helpers that start and load the main window in the program's own order and reach its
 * private fields and methods by reflection. StartForm clears the stored licence key and waits for
 * the title to be set. OpenStore writes the given text as a .pst file, sets the fields the open
 * handlers set, then runs the form's folder loader on a BackgroundWorker while pumping. PumpUntil
 * drives the UI loop and fails after 30 seconds, and WhenShown polls with a timer for a modal
 * dialog. Parallel runs are turned off because the tests share a registry key and temp files.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSTtoMBOXConverter.Tests
{
    // Drives the forms as the program joins them; their private members are reached by name.
    static class Harness
    {
        /// <summary>
        /// The text written as the .pst file. Its folder classes, typed bodies, base64 attachments
        /// and contact parts give each test its expected data. The '..' attachment and the Notes
        /// body line that begins with From feed the skip check and the escaping check.
        /// </summary>
        public const string Store = @"<store>
  <folder name='Inbox' class='IPF.Note'>
    <message subject='Plan' senderName='Ann Lee' senderEmail='ann@example.com' delivered='2024-03-01T09:30:00'>
      <to name='Bob Stone' email='bob@example.com'/><to name='Eve' email='eve@example.com'/>
      <cc name='Cy Ho' email='cy@example.com'/>
      <body type='Html'>&lt;p&gt;Hello&lt;/p&gt;</body>
      <attachment name='notes.txt'>aGVsbG8=</attachment>
      <attachment name='..'>aGVsbG8=</attachment>
    </message>
    <message subject='No address' senderName='Bob Stone'/>
    <folder name='Projects' class='IPF.Note'><folder name='Old' class='IPF.Note'/></folder>
  </folder>
  <folder name='Contacts' class='IPF.Contact'>
    <message class='IPM.Contact' subject='Ann Lee'>
      <NameInfo DisplayName='Ann Lee'/><ProfessionalInfo CompanyName='Acme'/>
      <PhysicalAddresses><WorkAddress City='Oslo'/></PhysicalAddresses>
      <Telephones MobileTelephoneNumber='555-0101'/>
    </message>
  </folder>
  <folder name='Notes' class='IPF.Note'>
    <message subject='Rich'><body type='Rtf'>{\rtf1\ansi Rich \b text\b0}</body></message>
    <message subject='Lines' senderName='Di'><body type='PlainText'>From here&#10;&gt;From there</body></message>
  </folder>
</store>";

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string field)
        {
            // A field name that is not found makes GetField give null, and GetValue then throws
            // NullReferenceException. Private fields declared on a base class are not found
            // through the runtime type.
            return (T)target.GetType().GetField(field, Members).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Members).SetValue(target, value);
        }

        public static object Call(object target, string method, params object[] args)
        {
            // GetMethod throws AmbiguousMatchException when the name is overloaded. An exception
            // thrown inside the method reaches the caller wrapped in TargetInvocationException.
            return target.GetType().GetMethod(method, Members).Invoke(target, args);
        }

        public static void PumpUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                // done is checked before each pump, so an early true returns at once; the sleep
                // keeps the loop from spinning.
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Program's start with no licence stored: the window is loaded and the licence check has
        // set the title.
        public static Form1 StartForm()
        {
            Form1 form = new Form1();
            // The form has to exist first so its LkBAuyX7SY path can be read. The key is deleted
            // before Show, so loading finds no licence, and the false argument means no error when
            // the key is already gone.
            Registry.CurrentUser.DeleteSubKey(Get<string>(form, "LkBAuyX7SY"), false);
            form.Show();
            PumpUntil(() => form.Text != "");
            return form;
        }

        // What the open handlers do once the file dialog has given a file: the store name, a
        // root node for the file, and LoadFoldersWorker_DoWork on a background worker.
        public static Form1 OpenStore(string content)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pst");
            File.WriteAllText(path, content);
            Form1 form = StartForm();
            Set(form, "fileName", path);
            Set(form, "storeName", Path.GetFileNameWithoutExtension(path));
            // The root's text is the full path, which is what the browse tests expect to see.
            Get<TreeView>(form, "mtvNavigator").Nodes.Add(new TreeNode() { Text = path });
            bool completed = false;
            BackgroundWorker worker = new BackgroundWorker();
            // CreateDelegate binds the form's private handler by name, and DoWork runs it on a
            // pool thread while this thread pumps.
            worker.DoWork += (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), form, "LoadFoldersWorker_DoWork");
            // RunWorkerCompleted is raised even when DoWork throws, so a failing load ends the
            // wait and does not hang it.
            worker.RunWorkerCompleted += delegate { completed = true; };
            worker.RunWorkerAsync();
            PumpUntil(() => completed);
            return form;
        }

        // Runs act on the dialog of type T, other than the main window, once a caller has shown
        // it modally.
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            // A Forms timer ticks on the UI thread, including inside the caller's modal loop, so
            // the tick can find the dialog while that call blocks. WhenShown must therefore be
            // called before the call that shows the dialog.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 50 };
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible && !(form is Form1));
                if (dialog != null)
                {
                    // The timer is disposed before act runs, so act runs at most once.
                    timer.Dispose();
                    act(dialog);
                }
            };
            timer.Start();
        }
    }
}
