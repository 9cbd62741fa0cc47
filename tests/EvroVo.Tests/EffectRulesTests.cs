using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EvroVo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvroVo.Tests
{
    /// <summary>
    /// Tests share Application.Current and process environment variables such as LED_HW_TYPE, which
    /// is why parallel test runs are disabled for this assembly.
    /// </summary>
    public class EffectRulesTests
    {
        [Fact]
        public void SosEffectPlaysItsThreeGroupsInSeventeenAndAHalfSeconds()
        {
            EffectCenter center = new EffectCenter();
            center.LoadEffects();
            center.CurrentEffectMode = MainPage.FLASHLIGHTMENU.MENUITEM_SOSFLASH;
            Pattern sos = center.CurrentPattern;

            // Current holds the first step before any MoveNext, so it is collected first. The cap
            // of 18 stops the loop if the pattern never ends.
            List<LEDOP> steps = new List<LEDOP> { sos.Current };
            while (steps.Count < 18 && sos.MoveNext())
            {
                steps.Add(sos.Current);
            }

            // D marks a step at LEDLevel.DEFAULT_VALUE and O marks any other level, followed by
            // the step length in milliseconds.
            string played = string.Join(" ", steps.Select(step => (LEDCOMAdapter.LEDLevel.DEFAULT_VALUE == step.level ? "D" : "O") + step.Duration.TotalMilliseconds));
            Assert.Equal("D500 O500 D500 O500 D500 O1500 D1500 O500 D1500 O500 D1500 O1500 D500 O500 D500 O500 D500 O4000", played);
            // The three groups last 4000 + 7000 + 6500 = 17500 ms.
            Assert.Equal(17500, steps.Sum(step => step.Duration.TotalMilliseconds));
            // After the last step the pattern wraps back to its first 500 ms step instead of
            // ending.
            Assert.True(sos.MoveNext());
            Assert.Equal(500, sos.Current.Duration.TotalMilliseconds);
        }

        [Fact]
        public void PatternRepeatPlaysTheStepsOnceMoreThanItsCountAndInfLoopNeverEnds()
        {
            Pattern twice = new Pattern(MainPage.FLASHLIGHTMENU.MENUITEM_AUTOFLASH, Converter.LoadPeriodicalEffect(""));
            twice.REPEAT = 2;
            int steps = 1;
            while (steps < 100 && twice.MoveNext())
            {
                steps++;
            }
            // With REPEAT = 2 the two steps play three times, 3 × 2 = 6, and the count starts at 1
            // for the first Current.
            Assert.Equal(6, steps);
            Assert.False(twice.MoveNext());

            Pattern endless = new Pattern(MainPage.FLASHLIGHTMENU.MENUITEM_AUTOFLASH, Converter.LoadPeriodicalEffect(""));
            // Without a REPEAT the pattern loops forever, so MoveNext keeps returning true.
            Assert.All(Enumerable.Range(0, 1000), i => Assert.True(endless.MoveNext()));
        }

        [Fact]
        public void EffectCenterPlaysOnlyARegisteredEffect()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                EffectCenter center = ((App)Application.Current).m_EccController;
                // No effect mode has been chosen yet, so there is nothing to play.
                Assert.False(center.Play());

                center.CurrentEffectMode = MainPage.FLASHLIGHTMENU.MENUITEM_AUTOFLASH;
                // The sound switch is not a registered effect. The mode falls to MENUITEM_LAST and
                // drops the AUTOFLASH set just before.
                center.CurrentEffectMode = MainPage.FLASHLIGHTMENU.MENUITEM_SOUNDSWITCH;
                Assert.Equal(MainPage.FLASHLIGHTMENU.MENUITEM_LAST, center.CurrentEffectMode);
                Assert.False(center.Play());
                Assert.False(center.IsPlaying);
            }
        }

        [Fact]
        public void EffectStepsAtTheDefaultValueAreLitAtTheDefaultLevel()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                EffectCenter center = ((App)Application.Current).m_EccController;
                center.DefaultLevel = LEDCOMAdapter.LEDLevel.CURRENT_MEDIUM_VALUE;
                center.CurrentEffectMode = MainPage.FLASHLIGHTMENU.MENUITEM_AUTOFLASH;
                Assert.Equal("LED: off\nLED: mid\n", phone.Printed(() => Assert.True(center.Play())));
            }
        }

        [Fact]
        public void StopStartsThePatternOver()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                EffectCenter center = ((App)Application.Current).m_EccController;
                center.CurrentEffectMode = MainPage.FLASHLIGHTMENU.MENUITEM_SOSFLASH;
                for (int i = 0; i < 6; i++)
                {
                    center.Play();
                }
                // Six plays leave the sixth SOS step, the 1500 ms gap, current.
                Assert.Equal(1500, center.CurrentPattern.Current.Duration.TotalMilliseconds);

                center.Stop();
                Assert.False(center.IsPlaying);
                // Stop rewinds the pattern to its first 500 ms step.
                Assert.Equal(500, center.CurrentPattern.Current.Duration.TotalMilliseconds);
            }
        }

        [Fact]
        public void BackFromTheBrowserIsAnsweredOncePerVisit()
        {
            using (PhoneRun phone = new PhoneRun())
            {
                phone.Start();
                App app = (App)Application.Current;
                app.HandleOpenBrowser();
                // A second open during the same visit does not add a second answer.
                app.HandleOpenBrowser();
                Assert.True(App.HandleBackFromBrowser());
                Assert.False(App.HandleBackFromBrowser());
            }
        }
    }
}
