/*
 * Wraps a DispatcherTimer so a caller can restart it with a new interval, stop it, and ask whether
 * it is running. The tick callback is attached only by the two-argument constructor. A timer built
 * with the parameterless constructor has no callback, so Start never runs it. The interval cannot
 * be changed while the timer counts, which is why Extend stops the timer first.
 */
using System;
using System.Windows.Threading;


namespace EvroVo
{
    public class ClsDispatchTimer
    {
        private DispatcherTimer m_timer;

        private EventHandler m_timerCb;

        /// <summary>
        /// Set only when a constructor attached a Tick handler; Start refuses to run the timer
        /// without one.
        /// </summary>
        private bool m_timerCbConnected;


        public bool IsCounting
        {
            get
            {
                return m_timer.IsEnabled;
            }
        }


        public ClsDispatchTimer()
        {
            m_timer = new DispatcherTimer();
            m_timerCbConnected = false;

        }


        public ClsDispatchTimer(EventHandler ProcessTimerEventCb, TimeSpan peroid)
        {
            m_timer = new DispatcherTimer();

            m_timerCb = ProcessTimerEventCb;
            m_timerCbConnected = true;

            m_timer.Tick += m_timerCb;

            SetPeriod(peroid);
            // Leaves the new timer idle, so ticks begin only after an explicit Start.
            Stop();
        }


        public bool SetPeriod(TimeSpan peroid)
        {
            // Returns false and leaves the interval unchanged while the timer runs, so callers
            // must stop the timer first.
            if (true == IsCounting)
            {
                return false;
            }

            m_timer.Interval = peroid;
            return true;
        }


        public void Start(TimeSpan peroid)
        {
            Extend(peroid);
            Start();
        }


        public bool Extend(TimeSpan peroid)
        {
            bool retV = true;

            if (true == IsCounting)
            {
                Stop();
            }

            if (false == SetPeriod(peroid))
            {
                retV = false;
            }

            return retV;
        }


        public void Start()
        {
            if (false == IsCounting && m_timerCbConnected)
            {
                m_timer.Start();
            }
        }


        public void Stop()
        {
            if (IsCounting)
            {
                m_timer.Stop();
            }
        }
    }
}
