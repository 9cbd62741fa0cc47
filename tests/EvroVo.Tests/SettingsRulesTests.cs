/*
 * Checks the settings that apply when nothing has been stored, and checks that a positive LED
 * hardware result is remembered across restarts. Each test runs inside a PhoneRun scope.
 */
using System;
using Xunit;

namespace EvroVo.Tests
{
    public class SettingsRulesTests
    {
        [Fact]
        public void MissingSettingsMeanSoundOnAndHintNotYetShown()
        {
            using (new PhoneRun())
            {
                IsolatedStorageManager settings = new IsolatedStorageManager();
                int value;
                Assert.True(settings.QuerySoundSetting());
                Assert.False(settings.QueryBubbleHintSetting());
                // An absent key makes QueryIntSetting return false and leaves the out value at 0.
                Assert.False(settings.QueryIntSetting("LEDCompatible", out value));
                Assert.Equal(0, value);
            }
        }

        [Fact]
        public void OnlyAPositiveLedProbeIsKept()
        {
            using (PhoneRun phone = new PhoneRun(null, "0"))
            {
                phone.Start();
                Assert.Contains("BubbleHint: This feature is not compatible", phone.Play("show", "back"));

                Environment.SetEnvironmentVariable("LED_HW_TYPE", "1");
                phone.Start();
                Assert.Contains("menu 4: About\n", phone.Play("show", "back"));

                // The About menu still appears after the variable returns to 0, so the earlier
                // positive result must have been kept.
                Environment.SetEnvironmentVariable("LED_HW_TYPE", "0");
                phone.Start();
                Assert.Contains("menu 4: About\n", phone.Play("show"));
            }
        }
    }
}
