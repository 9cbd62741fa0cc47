/*
 * Persists small integer flags in the application's isolated-storage settings: a power-button hint
 * marker and a sound-effect switch, plus general int get and set helpers. Every instance takes the
 * shared ApplicationSettings object in its constructor, so all instances read and write the same
 * store. Each write calls Save at once. Every query returns a default rather than failing when the
 * store or key is absent.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using HTC.Debug.Log;

namespace EvroVo
{
    public class IsolatedStorageManager
    {
        #region Constant Values
        private const string PWRBtnHintKey = "PowerButtonHint";
        private const string SoundEffectOn = "SoundEffectOn";
        private const bool IsSimulation = false;
        #endregion

        private IsolatedStorageSettings m_ISS;

        public IsolatedStorageManager()
        {
            m_ISS = IsolatedStorageSettings.ApplicationSettings;
        }

        /// <summary>
        /// Adds the marker as 1 only if the key is absent, so later calls do nothing and this
        /// method can never reset the hint.
        /// </summary>
        public void SavePowerButtonHintSetting()
        {
            if (m_ISS == null)
                return;
            if (!m_ISS.Contains(PWRBtnHintKey))
            {
                m_ISS.Add(PWRBtnHintKey,1);
                m_ISS.Save();
                DebugUtil.Reg("[IsolatedStorageManager]::SavePowerButtonHintSetting End");
            }
        }

        /// <summary>
        /// Reads the marker written by SavePowerButtonHintSetting and returns true only when it
        /// exists and is nonzero. A missing key, a failed read or a stored 0 all give false.
        /// </summary>
        public bool QueryBubbleHintSetting()
        {
            bool bResult = false;
            if (m_ISS == null) return bResult;
            if (m_ISS.Contains(PWRBtnHintKey))
            {
                int Value = 0;
                bool bFound;
                bFound = m_ISS.TryGetValue(PWRBtnHintKey, out Value);
                if (bFound && Value != 0)
                {
                    bResult = true;
                }
            }
            DebugUtil.Reg("[IsolatedStorageManager]::QueryBubbleHintSetting : {0}", bResult.ToString());
            return bResult;
        }

        public bool QueryIntSetting(string Key, out int value)
        {
            bool bResult = false;
            // Set before any early return, so callers get 0 whenever the method returns false
            // (null key, empty key or absent key).
            value = 0;
            if (m_ISS == null) return bResult;
            if (Key == null || Key.Length <= 0) return bResult;
            if (m_ISS.Contains(Key))
            {
                bResult = m_ISS.TryGetValue(Key, out value);
            }
            return bResult;
        }

        public void SetIntSetting(string Key, int value)
        {
            if (m_ISS == null) return;
            if (Key == null || Key.Length <= 0) return;
            try
            {
                // The indexer adds or overwrites, unlike Add in SavePowerButtonHintSetting.
                // Exceptions from it or from Save are logged and swallowed, so callers never see a
                // failed write.
                m_ISS[Key] = value;
                m_ISS.Save();
            }
            catch (Exception e)
            {
                DebugUtil.Fatal("[IsolatedStorageManager]::SetIntSetting exception : " + e.ToString());
            }
        }

        public bool QuerySoundSetting()
        {
            int value = 0;
            bool bFound = QueryIntSetting(SoundEffectOn, out value);
            DebugUtil.Info("[IsolatedStorageManager]::QuerySoundSetting : {0} ", value.ToString());
            // Sound defaults to on, and only an explicitly stored 0 turns it off. For example, no
            // key gives true, a stored 0 gives false and a stored 5 gives true.
            if (bFound == true && value == 0)
                return false;
            return true;
        }

        public void SetSoundSetting(bool bOn)
        {
            int value = 0;
            if (bOn)
                value = 1;
            else
                value = 0;
            SetIntSetting(SoundEffectOn, value);
            DebugUtil.Info("[IsolatedStorageManager]::SetSoundSetting : {0} ", value.ToString());
        }
    }
}
