/*
 * Checks the licence handling of the main window: entering a key through the activation dialog,
 * reading and decoding the stored key, the compression round trip, the date check and the About
 * box. Keys are kept under a current-user registry key whose path the form holds in LkBAuyX7SY.
 * Each test that writes the key deletes it in finally, so the next test starts with no licence.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static PSTtoMBOXConverter.Tests.Harness;

namespace PSTtoMBOXConverter.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void AKeyThatDoesNotValidateLeavesTheTrialTitle()
        {
            using (Form1 form = StartForm())
            {
                string keyPath = Get<string>(form, "LkBAuyX7SY");
                try
                {
                    // The handler is set up before the menu call, because that call shows the
                    // dialog modally and blocks until it closes.
                    WhenShown<ActivationForm>(dialog =>
                    {
                        Get<TextBox>(dialog, "txtLicenseKey").Text = "ABCD-1234-EFGH";
                        Call(dialog, "btnActivate_Click", null, EventArgs.Empty);
                    });
                    Call(form, "activateMenuItem_Click", null, EventArgs.Empty);
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                    {
                        // The key holds exactly one value, the text that was typed; ConvertAll
                        // reads each value name through GetValue.
                        Assert.Equal(new object[] { "ABCD-1234-EFGH" }, Array.ConvertAll(key.GetValueNames(), key.GetValue));
                    }
                    // A key that does not validate leaves the trial title, Text2 set to
                    // Strings.days, and the window still enabled.
                    Assert.False(form.software_activation());
                    Assert.Equal(Strings.appTitleTrial, form.Text);
                    Assert.Equal(Strings.days, Get<string>(form, "Text2"));
                    Assert.True(form.Enabled);
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKey(keyPath, false);
                }
            }
        }

        [Fact]
        public void SoftwareActivationIsFalseWithoutAKeyOrWithOneThatIsNotAnEncodedLicence()
        {
            using (Form1 form = new Form1())
            {
                string keyPath = Get<string>(form, "LkBAuyX7SY");
                Registry.CurrentUser.DeleteSubKey(keyPath, false);
                Assert.False(form.software_activation());
                try
                {
                    // Base64 of text that is not compressed, so decoding gives up and the raw
                    // value is not XML either.
                    form.SaveLicenseKey(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("<licence/>")));
                    Assert.False(form.software_activation());
                    // STATUS stays null because nothing was parsed into lc.
                    Assert.Null(Get<Lisense>(form, "lc").STATUS);
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKey(keyPath, false);
                }
            }
        }

        [Fact]
        public void CompressedTextDecompressesToTheSame()
        {
            using (Form1 form = new Form1())
            {
                string text = "<licence><plan>Ünlimited</plan></licence>";
                string compressed = (string)Call(form, "CompressString", text);
                // Ü is a non-ASCII character; the round trip must bring it back unchanged, so the
                // encoding keeps it.
                Assert.NotEqual(text, compressed);
                Assert.Equal(text, Call(form, "DecompressString", compressed));
            }
        }

        [Fact]
        public void ThePeriodIncludesBothEnds()
        {
            using (Form1 form = new Form1())
            {
                DateTime start = new DateTime(2026, 1, 1);
                DateTime expiry = new DateTime(2026, 12, 31);
                // Both bounds count as inside, and one tick past either bound counts as outside.
                Assert.True((bool)Call(form, "IsWithinPeriod", start, start, expiry));
                Assert.True((bool)Call(form, "IsWithinPeriod", expiry, start, expiry));
                Assert.False((bool)Call(form, "IsWithinPeriod", start.AddTicks(-1), start, expiry));
                Assert.False((bool)Call(form, "IsWithinPeriod", expiry.AddTicks(1), start, expiry));
            }
        }

        [Fact]
        public void AboutShowsTheLicenceDetailsAndTheTextsHandedIn()
        {
            using (Form1 form = StartForm())
            {
                Lisense lc = Get<Lisense>(form, "lc");
                lc.Product = "Converter";
                lc.Plan = "Business";
                lc.email_id = "ann@example.com";
                lc.expire_date = "2027-01-31";
                lc.STATUS = "Expired";
                // The selected node's name is set directly, and About must show it.
                Set(form, "trvPstFileNameSelectedNode", "Inbox");
                string shown = null;
                WhenShown<AboutForm>(dialog =>
                {
                    shown = Get<TextBox>(dialog, "txtDetails").Text;
                    // Closing the dialog lets the modal About call return, and the text has
                    // already been read.
                    dialog.Close();
                });
                Call(form, "aboutMenuItem_Click", null, EventArgs.Empty);
                // Each licence field, Strings.days and the node name must appear somewhere in the
                // details text, in any order.
                foreach (string value in new[] { "Converter", "Business", "ann@example.com", "2027-01-31", "Expired", Strings.days, "Inbox" })
                {
                    Assert.Contains(value, shown);
                }
            }
        }
    }
}
