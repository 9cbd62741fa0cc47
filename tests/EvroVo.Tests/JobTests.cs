using Xunit;

namespace EvroVo.Tests
{
    // One test a job, through the phone host as a user runs the app.
    public class JobTests
    {
        [Fact]
        public void StartShowsTheMainPageWithItsMenuAndTheHintOnAFirstStartOnly()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                string screen = phone.Play("show");
                Assert.StartsWith("page /Navigator.xaml\n", screen);
                Assert.Contains("  BubbleHint: No sound available, please go to Settings > Sound to set custom ringtone\n", screen);
                Assert.Contains("menu 0: ON (disabled)\nmenu 1: ON\nmenu 2: ON\nmenu 3: OFF\nmenu 4: About\n", screen);
                Assert.DoesNotContain("Failed to Check HTC Device", phone.Log);

                phone.Play("tap BubbleHint", "back");
                phone.Start();
                Assert.DoesNotContain("BubbleHint", phone.Play("show"));
            }
        }
    }
}
