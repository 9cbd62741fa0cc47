using System;
using System.Windows.Media.Animation;
using Xunit;

namespace EvroVo.Tests
{
    public class LightRulesTests
    {
        [Theory]
        [InlineData("0", "", "None")]
        [InlineData("7", "LED: low\n", "Low")]
        public void DefaultLevelZeroStaysOffAndOutOfRangeGivesLow(string defaultLevel, string led, string image)
        {
            using (PhoneRun phone = new PhoneRun(defaultLevel))
            {
                Assert.Equal(led, phone.Start());
                Assert.Equal(image, PhoneRun.LevelShown(phone.Play("show")));
            }
        }

        [Fact]
        public void LedControllerSwitchesOffBetweenTwoLitLevelsAndLeavesTheLevelItHas()
        {
            using (PhoneRun run = new PhoneRun())
            {
                LEDFlashController controller = new LEDFlashController(null);
                Assert.Equal("LED: low\n", run.Printed(() => controller.SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_LOW_VALUE)));
                // Moving from one lit level to another switches off first.
                Assert.Equal("LED: off\nLED: high\n", run.Printed(() => controller.SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_HIGH_VALUE)));
                // Asking for the level already set prints nothing and still reports success.
                Assert.Equal("", run.Printed(() => Assert.True(controller.SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_HIGH_VALUE))));
                Assert.Equal("LED: off\n", run.Printed(() => controller.SetLEDState(LEDCOMAdapter.LEDLevel.CURRENT_OFF_VALUE)));
            }
        }

        [Fact]
        public void StoryboardMarkersKeepTheFirstOfTwoEqualNamesAndSkipTokensWithoutOneEqualsSign()
        {
            Storyboard board = new Storyboard();
            // The second A is ignored, keeping A at 0. C has no equals sign and D=1=2 has two, so
            // both are skipped.
            Markers.SetMarkers(board, "A=0, A=500,B=1000 C D=1=2");
            StoryboardWrapper wrapper = new StoryboardWrapper();
            wrapper.Init(board);

            wrapper.Play("A", "B");
            Assert.Equal(TimeSpan.FromMilliseconds(1000), board.Duration.TimeSpan);
            // D was never registered, so the duration stays at the 1000 ms of the previous play.
            wrapper.Play("A", "D");
            Assert.Equal(TimeSpan.FromMilliseconds(1000), board.Duration.TimeSpan);
            // Playing from a later marker to an earlier one gives a zero duration.
            wrapper.Play("B", "A");
            Assert.Equal(TimeSpan.Zero, board.Duration.TimeSpan);
        }

        [Theory]
        [InlineData("0", false)]
        [InlineData("1", true)]
        [InlineData("2", false)]
        [InlineData("3", true)]
        [InlineData("4", false)]
        public void OnlyAnLedAloneOrWithXenonIsCompatible(string hardwareType, bool compatible)
        {
            using (new PhoneRun(null, hardwareType))
            {
                Assert.Equal(compatible, new LEDCOMAdapter().IsLEDCompatible);
            }
        }

        [Fact]
        public void DispatchTimerRefusesANewPeriodWhileRunningAndExtendLeavesItStopped()
        {
            ClsDispatchTimer timer = new ClsDispatchTimer((sender, e) => { }, TimeSpan.FromSeconds(1));
            timer.Start();
            Assert.True(timer.IsCounting);
            // A running timer keeps its period, while Extend succeeds but leaves the timer
            // stopped.
            Assert.False(timer.SetPeriod(TimeSpan.FromSeconds(2)));
            Assert.True(timer.Extend(TimeSpan.FromSeconds(2)));
            Assert.False(timer.IsCounting);

            // A timer built without a handler never starts counting.
            ClsDispatchTimer unconnected = new ClsDispatchTimer();
            unconnected.Start();
            Assert.False(unconnected.IsCounting);
        }
    }
}
