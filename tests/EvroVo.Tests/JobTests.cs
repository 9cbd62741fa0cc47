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

        [Fact]
        public void PowerButtonStepsTheLevelOnTheLedAndTheScreen()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                Assert.Equal("LED: low\n", phone.Start());
                string[][] steps =
                {
                    new[] { "LED: off\nLED: mid\n", "Mid", "Disabled" },
                    new[] { "LED: off\nLED: high\n", "Hi", "Disabled" },
                    new[] { "LED: off\n", "None", "Enabled" },
                    new[] { "LED: low\n", "Low", "Disabled" },
                };
                foreach (string[] step in steps)
                {
                    Assert.Equal(step[0], phone.Play("tap btn_Power_button_comp"));
                    string screen = phone.Play("show");
                    Assert.Equal(step[1], PhoneRun.LevelShown(screen));
                    Assert.Contains("idle detection: " + step[2] + "\n", screen);
                    Assert.DoesNotContain("BubbleHint", screen);
                }
            }
        }

        [Fact]
        public void RegistryDefaultLevelPicksTheStartLevel()
        {
            using (PhoneRun phone = new PhoneRun("2"))
            {
                Assert.Equal("LED: mid\n", phone.Start());
                Assert.Equal("Mid", PhoneRun.LevelShown(phone.Play("show")));
            }
        }
    }
}
