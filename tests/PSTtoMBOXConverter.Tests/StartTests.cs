/*
 * Starts the form through the test harness and checks that its title and Text2 show the trial
 * strings.
 */
using Xunit;

namespace PSTtoMBOXConverter.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWithNoLicenceShowsTheTrialTitle()
        {
            using (Form1 form = Harness.StartForm())
            {
                Assert.Equal(Strings.appTitleTrial, form.Text);
                // Text2 is read by name through the harness, so renaming that member breaks this
                // check.
                Assert.Equal(Strings.days, Harness.Get<string>(form, "Text2"));
            }
        }
    }
}
