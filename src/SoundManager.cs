/*
 * Plays short WAV sound effects through a single lazily created shared manager. The first
 * GetInstance call loads four files into one SoundEffect and one reusable SoundEffectInstance
 * each, indexed by EffectType. PlaySound does nothing while the static IsEnableSound flag is
 * false. Otherwise it stops the instance of the previously played effect when a different effect
 * is requested, so only the newest effect keeps sounding.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace EvroVo
{
    /// <summary>
    /// Only GetInstance can build it, because the constructor is private.
    /// </summary>
    public class SoundManager
    {
        // WAV Sound
        private string[] WaveFileName = new string[] { "ElteDor-Off.wav",
                                                       "ElteDor-On1.wav",
                                                       "ElteDor-On2.wav",
                                                       "ElteDor-On3.wav",
                                                        };
        /// <summary>
        /// Both arrays are indexed by (int)EffectType, so the entries of WaveFileName must stay in
        /// the same order as the enum values.
        /// </summary>
        private SoundEffect[] BtnClickEffect;
        private SoundEffectInstance[] BtnClickEffectInst;

        /// <summary>
        /// Because this is static, it can be set before the instance exists. It defaults to false,
        /// so nothing plays until it is turned on.
        /// </summary>
        public static bool IsEnableSound { get; set; }

        // Used to save last effect inst idx
        private EffectType LastInstIdx = EffectType.WAV_LAST;

        /// <summary>
        /// GetInstance creates this on its first call and returns it from then on.
        /// </summary>
        private static SoundManager instance;

        public enum EffectType
        {
            WAV_Off = 0,
            WAV_On1,
            WAV_On2,
            WAV_On3,

            /// <summary>
            /// This value is both the number of sounds (4) and the marker for "nothing played yet"
            /// in LastInstIdx.
            /// </summary>
            WAV_LAST
        };

        private SoundManager()
        {
            // Allocate for array
            BtnClickEffect = new SoundEffect[(int)EffectType.WAV_LAST];
            BtnClickEffectInst = new SoundEffectInstance[(int)EffectType.WAV_LAST];

            if (BtnClickEffect == null || BtnClickEffectInst == null)
            {
                DebugUtil.Fatal("Failed to allocate SoundEffect Instance");
                return;
            }

            // Allocate for actual SoundEffect & SoundEffectInst
            for (int i = 0; i < (int)EffectType.WAV_LAST; i++)
            {
                EffectType t = (EffectType)i;

                // For example, i = 2 opens "Res/Generic/sounds/ElteDor-On2.wav".
                Stream stream = TitleContainer.OpenStream("Res/Generic/sounds/" + WaveFileName[i]);

                if (stream != null)
                {
                    BtnClickEffectInst[i] = null;
                    BtnClickEffect[i] = SoundEffect.FromStream(stream);
                    // FromStream has already read the data by this point, so the stream is closed
                    // right away.
                    stream.Dispose();

                    if (BtnClickEffect[i] == null)
                    {
                        DebugUtil.Fatal("Failed to Create BtnClickEffect {0} Stream", t.ToString());
                        continue;
                    }

                    BtnClickEffectInst[i] = BtnClickEffect[i].CreateInstance();

                    if (BtnClickEffectInst[i] == null)
                        DebugUtil.Fatal("Failed to Create BtnClickEffect {0} Instance", t.ToString());
                }
            }
        }

        /// <summary>
        /// The first call does all the file loading, so its cost lands on whoever calls first.
        /// </summary>
        public static SoundManager GetInstance()
        {
            if (instance == null)
                instance = new SoundManager();
            return instance;
        }

        public void PlaySound(EffectType effectID)
        {
            if (IsEnableSound == false)
            {
                return;
            }

            if (BtnClickEffect == null || BtnClickEffectInst == null)
            {
                DebugUtil.Fatal("Failed to allocate SoundEffect Instance");
                return;
            }

            switch (effectID)
            {
                case EffectType.WAV_Off:
                case EffectType.WAV_On1:
                case EffectType.WAV_On2:
                case EffectType.WAV_On3:
                    {
                        SoundEffect _BtnClickEffect = BtnClickEffect[(int)effectID];
                        SoundEffectInstance _BtnClickEffectInst = BtnClickEffectInst[(int)effectID];

                        // For example, playing WAV_On1 and then WAV_Off stops the WAV_On1
                        // instance. Playing the same effect twice skips the stop.
                        if (LastInstIdx != EffectType.WAV_LAST)
                        {
                            if (effectID != LastInstIdx)
                            {
                                SoundEffectInstance _LastBtnClickEffectInst = BtnClickEffectInst[(int)LastInstIdx];

                                if (_LastBtnClickEffectInst != null && _LastBtnClickEffectInst.IsDisposed == false)
                                {
                                    _LastBtnClickEffectInst.Stop();
                                }
                            }
                        }

                        // A missing or disposed stored instance is replaced by a new one, which is
                        // used only for this call.
                        if (_BtnClickEffectInst == null || _BtnClickEffectInst.IsDisposed)
                        {
                            _BtnClickEffectInst = _BtnClickEffect.CreateInstance();
                        }

                        if (_BtnClickEffectInst != null)
                        {
                            // The last index is recorded only when something actually plays.
                            LastInstIdx = effectID;
                            _BtnClickEffectInst.Play();
                        }
                    }
                    break;
            }
        }
    }
}
