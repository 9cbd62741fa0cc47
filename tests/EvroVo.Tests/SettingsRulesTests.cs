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
                Assert.False(settings.QueryIntSetting("LEDCompatible", out value));
                Assert.Equal(0, value);
            }
        }
    }
}
