/*
 * Wraps one Storyboard so it can be played between named time markers read from its Markers
 * attached property. Init must run first: it stores the storyboard and fills a
 * name-to-milliseconds table. After that, Play(from, to), the plain playback methods and IsPlaying
 * all act on that storyboard. Only one Completed handler can be attached at a time, and it can be
 * detached later.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace EvroVo
{
    public class StoryboardWrapper 
    {
        #region Member Variables

        private Storyboard m_Storyboard;
        /// <summary>
        /// Handler currently attached to Completed, or null; it is kept so it can be detached
        /// later.
        /// </summary>
        private EventHandler m_CurrentCompletehHandler;

        #endregion Member Variables

        /// <summary>
        /// Maps marker names to offsets in milliseconds; Init adds to it without clearing, so a
        /// second Init keeps names from the first.
        /// </summary>
        Dictionary<string, int> m_MainMarkers = new Dictionary<string, int>();

        public void Init(Storyboard sb)
        {
            m_Storyboard = sb;

            string sMakers = Markers.GetMarkers(sb);
            char[] delimiterChars = { ',', ' ' };
            // Splits on commas and spaces, so "in=0, out=1500" gives "in=0", "" and "out=1500".
            // The empty token and any token without exactly one '=' are skipped, a repeated name
            // keeps its first value, and a non-numeric value makes Convert.ToInt32 throw.
            string[] tokens = sMakers.Split(delimiterChars);

            foreach (string it in tokens)
            {
                string[] keyvalue = it.Split('=');
                if (keyvalue.GetLength(0) == 2 && !m_MainMarkers.ContainsKey(keyvalue[0]))
                {
                    m_MainMarkers.Add(keyvalue[0], Convert.ToInt32(keyvalue[1]));
                }
            }
        }

        public bool IsAttached
        {
            get
            {
                return null != m_Storyboard;
            }
        }

        public bool IsPlaying
        {
            get
            {

                // Needs Init to have run first; true only while the storyboard clock state is
                // Active.
                return ClockState.Active == this.m_Storyboard.GetCurrentState();
            }
        }

        /// <summary>
        /// The "to" marker sets Duration on the stopped storyboard, measured from the storyboard
        /// start; it then starts and seeks to the "from" marker, e.g. from=500,to=2000 plays 500 to
        /// 2000 ms. Unknown names are ignored.
        /// </summary>
        public void Play(string from, string to)
        {
            // The storyboard is stopped first so its Duration can be changed before Begin restarts
            // it.
            this.m_Storyboard.Stop();

            int nPos = 0;
            if (m_MainMarkers.TryGetValue(to, out nPos))
            {

                this.m_Storyboard.Duration = new TimeSpan(0, 0, 0, 0, nPos);
            }

            this.m_Storyboard.Begin();

            if (m_MainMarkers.TryGetValue(from, out nPos))
            {
                this.m_Storyboard.Seek(new TimeSpan(0, 0, 0, 0, nPos));
            }
        }

        public void Begin()
        {
            this.m_Storyboard.Begin();
        }

        public void Play()
        {
            this.m_Storyboard.Begin();
        }

        public void Stop()
        {

            this.m_Storyboard.Stop();
        }

        public void Pause()
        {
            this.m_Storyboard.Pause();
        }

        public void Resume()
        {
            this.m_Storyboard.Resume();
        }

        /// <summary>
        /// Ignored while a handler is already attached, so a second handler is not added until
        /// RemoveCompletedEventHandler has run.
        /// </summary>
        public void SetCompletedEventHandler(EventHandler handler)
        {
            if (null != m_CurrentCompletehHandler)
            {
                return;
            }

            DebugUtil.Info("[StoryboardWrapper]::AddCompletedEventHandler");
            m_CurrentCompletehHandler = handler;
            this.m_Storyboard.Completed += m_CurrentCompletehHandler;
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise detaches it and clears the field so
        /// a new one can be set.
        /// </summary>
        public void RemoveCompletedEventHandler()
        {
            if (null == m_CurrentCompletehHandler)
            {
                return;
            }

            DebugUtil.Info("[StoryboardWrapper]::RemoveCompletedEventHandler");
            this.m_Storyboard.Completed -= m_CurrentCompletehHandler;
            m_CurrentCompletehHandler = null;
        }

    }
}
