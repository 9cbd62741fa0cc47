// Stand-in of Silverlight's DispatcherTimer, on the phone clock: time passes only when the phone host lets
// it (`wait`); the timers that fall due then tick in time order, on the one thread, and the dispatcher runs
// the begun storyboards after each tick and after each command of the host.
using System.Collections.Generic;
using System.Windows.Media.Animation;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        internal TimeSpan m_due;
        internal long m_order;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            PhoneClock.Start(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            PhoneClock.Stop(this);
        }

        internal void RaiseTick()
        {
            if (null != Tick)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }

    internal static class PhoneClock
    {
        private static readonly List<DispatcherTimer> s_timers = new List<DispatcherTimer>();
        private static readonly List<Storyboard> s_storyboards = new List<Storyboard>();
        private static long s_order;

        internal static TimeSpan Now { get; private set; }

        // A new phone: time zero, no timer running, nothing queued.
        internal static void Reset()
        {
            Now = TimeSpan.Zero;
            s_timers.Clear();
            s_storyboards.Clear();
        }

        internal static void Start(DispatcherTimer timer)
        {
            timer.m_due = Now + timer.Interval;
            timer.m_order = ++s_order;
            if (!s_timers.Contains(timer))
            {
                s_timers.Add(timer);
            }
        }

        internal static void Stop(DispatcherTimer timer)
        {
            s_timers.Remove(timer);
        }

        internal static void Queue(Storyboard storyboard)
        {
            if (!s_storyboards.Contains(storyboard))
            {
                s_storyboards.Add(storyboard);
            }
        }

        internal static void RunDispatcher()
        {
            while (0 < s_storyboards.Count)
            {
                Storyboard storyboard = s_storyboards[0];
                s_storyboards.RemoveAt(0);
                storyboard.Run();
            }
        }

        internal static void Advance(TimeSpan span)
        {
            TimeSpan end = Now + span;
            RunDispatcher();
            while (true)
            {
                DispatcherTimer next = null;
                foreach (DispatcherTimer timer in s_timers)
                {
                    if (timer.m_due <= end && (null == next || timer.m_due < next.m_due || (timer.m_due == next.m_due && timer.m_order < next.m_order)))
                    {
                        next = timer;
                    }
                }

                if (null == next)
                {
                    break;
                }

                Now = next.m_due;
                Start(next);
                next.RaiseTick();
                RunDispatcher();
            }
            Now = end;
        }
    }
}
