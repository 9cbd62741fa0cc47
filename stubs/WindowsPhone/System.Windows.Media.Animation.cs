// Stand-in of Silverlight's storyboards, with no drawing: a begun Storyboard is Active until the dispatcher
// next runs; then, for each of its animations, the last key frame at or before the Duration it had when begun
// is set on the target, the storyboard fills and Completed is raised. No value precedence between animation
// and code.
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    public enum ClockState
    {
        Active,
        Filling,
        Stopped
    }

    public struct KeyTime
    {
        private KeyTime(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }

        public static implicit operator KeyTime(TimeSpan timeSpan)
        {
            return new KeyTime(timeSpan);
        }
    }

    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }

        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            if (null != Completed)
            {
                Completed(this, EventArgs.Empty);
            }
        }
    }

    public sealed class DiscreteObjectKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }

        public object Value { get; set; }
    }

    [ContentProperty("KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public Collection<DiscreteObjectKeyFrame> KeyFrames { get; } = new Collection<DiscreteObjectKeyFrame>();
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        private static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        private static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(string), typeof(Storyboard), null);

        private ClockState m_state = ClockState.Stopped;
        private bool m_paused;
        private Duration m_played;

        public Collection<Timeline> Children { get; } = new Collection<Timeline>();

        public static void SetTargetName(Timeline element, string name)
        {
            element.SetValue(TargetNameProperty, name);
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.SetValue(TargetPropertyProperty, path);
        }

        public void Begin()
        {
            m_state = ClockState.Active;
            m_paused = false;
            m_played = Duration;
            PhoneClock.Queue(this);
        }

        /// <summary>
        /// Only the state changes here, so values that a run already set stay on their targets,
        /// whereas Silverlight's Stop returns the animated properties to their base values.
        /// </summary>
        public void Stop()
        {
            m_state = ClockState.Stopped;
        }

        public void Pause()
        {
            m_paused = true;
        }

        public void Resume()
        {
            m_paused = false;
            PhoneClock.Queue(this);
        }

        // The key frames before Duration give the same values wherever the play starts, and nothing is
        // drawn on the way, so the position is not kept.
        public void Seek(TimeSpan offset)
        {
        }

        public ClockState GetCurrentState()
        {
            return m_state;
        }

        internal void Run()
        {
            if (ClockState.Active != m_state || m_paused)
            {
                return;
            }

            TimeSpan end = m_played.HasTimeSpan ? m_played.TimeSpan : TimeSpan.MaxValue;
            // Every child is cast to ObjectAnimationUsingKeyFrames, so in this stub any other
            // timeline type among Children throws InvalidCastException here, whereas Silverlight
            // also plays other animation types.
            foreach (ObjectAnimationUsingKeyFrames animation in Children)
            {
                DiscreteObjectKeyFrame last = null;
                foreach (DiscreteObjectKeyFrame frame in animation.KeyFrames)
                {
                    if (frame.KeyTime.TimeSpan <= end && (null == last || last.KeyTime.TimeSpan <= frame.KeyTime.TimeSpan))
                    {
                        last = frame;
                    }
                }

                if (null != last)
                {
                    object target = m_nameScope.FindName((string)animation.GetValue(TargetNameProperty));
                    PropertyInfo property = target.GetType().GetProperty((string)animation.GetValue(TargetPropertyProperty));
                    property.SetValue(target, XamlLoader.Convert(last.Value, property.PropertyType));
                }
            }

            m_state = ClockState.Filling;
            RaiseCompleted();
        }
    }
}
