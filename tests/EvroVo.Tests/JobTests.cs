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
                // "show" prints the current page, its named elements, the menu items and the idle
                // detection state.
                string screen = phone.Play("show");
                Assert.StartsWith("page /Navigator.xaml\n", screen);
                // This hint appears only until it has been tapped once.
                Assert.Contains("  BubbleHint: No sound available, please go to Settings > Sound to set custom ringtone\n", screen);
                // The item of the running mode is shown disabled, so menu 0, the steady light, is
                // the mode at start.
                Assert.Contains("menu 0: ON (disabled)\nmenu 1: ON\nmenu 2: ON\nmenu 3: OFF\nmenu 4: About\n", screen);
                Assert.DoesNotContain("Failed to Check HTC Device", phone.Log);

                phone.Play("tap BubbleHint", "back");
                // The tap is stored as a setting, so the hint stays hidden after a restart.
                phone.Start();
                Assert.DoesNotContain("BubbleHint", phone.Play("show"));
            }
        }

        [Fact]
        public void PowerButtonStepsTheLevelOnTheLedAndTheScreen()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                // With no registry default the light starts at the low level.
                Assert.Equal("LED: low\n", phone.Start());
                // Each tap steps mid, high, off, low. A change between two lit levels goes through
                // off first, and idle detection is enabled only while the light is off.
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
            // A registry default of 2 starts the light at mid.
            using (PhoneRun phone = new PhoneRun("2"))
            {
                Assert.Equal("LED: mid\n", phone.Start());
                Assert.Equal("Mid", PhoneRun.LevelShown(phone.Play("show")));
            }
        }

        [Fact]
        public void AutoFlashBlinksHalfSecondsAtHighWhenTheLightWasOff()
        {
            using (PhoneRun phone = new PhoneRun("0"))
            {
                phone.Start();
                // The light was off, so auto flash lights at high.
                Assert.Equal("LED: high\n", phone.Play("menu 1"));
                string screen = phone.Play("show");
                Assert.Contains("  Mode_Text: ON\n", screen);
                Assert.Contains("menu 0: ON\nmenu 1: ON (disabled)\nmenu 2: ON\nmenu 3: OFF\nmenu 4: About\n", screen);
                // The first change comes at 0.5 s. After that each 1 s holds one off and one lit
                // half-second.
                Assert.Equal("", phone.Play("wait 0.4"));
                Assert.Equal("LED: off\n", phone.Play("wait 0.1"));
                Assert.Equal("LED: high\nLED: off\n", phone.Play("wait 1"));
            }
        }

        [Fact]
        public void SosPlaysItsSequenceAtTheCurrentLevel()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                // The first SOS step is at the default value and the LED is already lit low, so
                // nothing is printed.
                Assert.Equal("", phone.Play("menu 2"));
                // Changes come at 0.5, 1.0, 1.5, 2.0 and 2.5 s. The long 1500 ms step then starts
                // at 4.0 s.
                Assert.Equal("LED: off\nLED: low\nLED: off\nLED: low\nLED: off\n", phone.Play("wait 2.5"));
                Assert.Equal("", phone.Play("wait 1.4"));
                Assert.Equal("LED: low\n", phone.Play("wait 0.1"));
                Assert.Contains("menu 2: ON (disabled)\n", phone.Play("show"));
            }
        }

        [Fact]
        public void NormalStopsAnEffectAtASteadyLightAndThePowerButtonStopsItWithTheLightOff()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                phone.Play("menu 1", "menu 0", "menu 2", "wait 0.5");
                // Choosing normal ends the effect with a steady low light, and nothing changes
                // afterwards.
                Assert.Equal("LED: low\n", phone.Play("menu 0"));
                Assert.Equal("", phone.Play("wait 2"));
                string screen = phone.Play("show");
                Assert.DoesNotContain("Mode_Text", screen);
                Assert.Contains("menu 0: ON (disabled)\nmenu 1: ON\nmenu 2: ON\nmenu 3: OFF\nmenu 4: About\n", screen);

                phone.Play("menu 1", "wait 0.5");
                // The power button stops the effect and leaves the light off rather than at a
                // level.
                Assert.EndsWith("LED: off\n", phone.Play("tap btn_Power_button_comp"));
                Assert.Equal("", phone.Play("wait 2"));
                Assert.Equal("None", PhoneRun.LevelShown(phone.Play("show")));
            }
        }

        [Fact]
        public void SoundChoiceSwitchesTheItemTextAndIsReadAtTheNextStart()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                phone.Play("menu 3");
                Assert.Contains("menu 3: ON\n", phone.Play("show"));
                phone.Play("back");
                // The sound choice is read back at the next start.
                phone.Start();
                Assert.Contains("menu 3: ON\n", phone.Play("show"));
                phone.Play("menu 3");
                Assert.Contains("menu 3: OFF\n", phone.Play("show"));
            }
        }

        [Fact]
        public void AboutShowsTheTitleVersionBuildAndCopyrightAndBackReturns()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                phone.Play("menu 4");
                Assert.Equal("page /GarraTro/AboutBox.xaml\n  ProgramName: Flashlight\n  Version: 1.0\n  BuildNumber: 0.0\n"
                    + "  CopyRight: Copyright (c) 2005-2010\n  SupportLink: Technical support\nidle detection: Disabled\n", phone.Play("show"));
                phone.Play("back");
                Assert.StartsWith("page /Navigator.xaml\n", phone.Play("show"));
                // Back on the main page closes the app, and its handler runs only once.
                Assert.EndsWith("the app closed\n", phone.Play("back"));
                Assert.Single(phone.Log.Split('\n'), line => line.Contains("[MainPage]::HandleBackKeyPressed"));
            }
        }

        [Fact]
        public void SupportLinkOpensTheBrowserWithTheLightOffAndComingBackRelightsIt()
        {
            // Registry default 3 gives the high level that coming back relights.
            using (PhoneRun phone = new PhoneRun("3"))
            {
                phone.Start();
                phone.Play("menu 4");
                // The light goes off before the browser opens.
                Assert.Equal("LED: off\nbrowser: http://localhost/support\n", phone.Play("tap SupportLink"));
                Assert.Equal("LED: high\n", phone.Play("back"));
                Assert.StartsWith("page /GarraTro/AboutBox.xaml\n", phone.Play("show"));
            }
        }

        [Fact]
        public void DeviceWithoutAUsableLedShowsTheNotCompatibleBubbleAndNoMenu()
        {
            // Hardware type 2 fails the LED check, so the light never lights and no menu is built.
            using (PhoneRun phone = new PhoneRun(null, "2"))
            {
                Assert.Equal("", phone.Start());
                string screen = phone.Play("show");
                Assert.Contains("  DisableMask\n  BubbleHint: This feature is not compatible with your device\n", screen);
                Assert.DoesNotContain("menu ", screen);
                Assert.Equal("no menu is shown\n", phone.Play("menu 0"));
            }
        }

        [Fact]
        public void LightTimesOutAfterTenMinutesLit()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                // The timeout fires at exactly 600 s lit, not before.
                Assert.Equal("", phone.Play("wait 599.9"));
                Assert.Equal("LED: off\n", phone.Play("wait 0.1"));
                string screen = phone.Play("show");
                Assert.Equal("None", PhoneRun.LevelShown(screen));
                Assert.Contains("menu 0: ON (disabled)\nmenu 1: ON\nmenu 2: ON\nmenu 3: OFF\nmenu 4: About\nidle detection: Enabled\n", screen);
            }
        }

        [Fact]
        public void LeavingStopsTheEffectWithTheLightOffAndComingBackRelightsTheLevel()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                phone.Play("menu 1", "wait 0.5");
                // Leaving the app stops the effect at the level and then turns the light off.
                // Nothing plays while away.
                Assert.Equal("start screen\nLED: low\nLED: off\n", phone.Play("start"));
                Assert.Equal("", phone.Play("wait 5"));
                Assert.Equal("LED: low\n", phone.Play("return"));
                Assert.Contains("menu 0: ON (disabled)\nmenu 1: ON\n", phone.Play("show"));

                // Locking turns the light off and enables idle detection. Unlocking relights the
                // level and disables it.
                Assert.Equal("LED: off\n", phone.Play("lock"));
                Assert.Contains("idle detection: Enabled\n", phone.Play("show"));
                Assert.Equal("LED: low\n", phone.Play("unlock"));
                Assert.Contains("idle detection: Disabled\n", phone.Play("show"));
            }
        }

        [Fact]
        public void BackStopsTheEffectTurnsTheLightOffAndClosesTheApp()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                phone.Play("menu 1");
                // Back stops the effect and turns the light off before the app closes.
                Assert.EndsWith("LED: off\nthe app closed\n", phone.Play("back"));
                Assert.Contains("Application_Closing", phone.Log);
                Assert.Contains("[App]::App_OnExit - ", phone.Log);
                Assert.DoesNotContain("Failed to DeInit HTC Registry", phone.Log);
            }
        }
    }
}
