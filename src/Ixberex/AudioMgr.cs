using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Sounds and background music from Resources. Both switches are kept in PlayerPrefs and are
    /// on by default; nothing plays while its switch is off, and music stops and restarts with its
    /// switch. Each sound or music played logs one line.
    /// </summary>
    [TMonoSingleton("[App]/AudioMgr")]
    public class AudioMgr : TMonoSingleton<AudioMgr>
    {
        private const string KEY_SOUND_ENABLE = "SoundEnable";
        private const string KEY_MUSIC_ENABLE = "MusicEnable";

        private AudioSource m_SoundSource;
        private AudioSource m_LoopSource;
        private AudioSource m_MusicSource;
        private string m_MusicName;
        private bool m_IsMusicPlaying = false;

        public bool isSoundEnable
        {
            get { return PlayerPrefs.GetInt(KEY_SOUND_ENABLE, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(KEY_SOUND_ENABLE, value ? 1 : 0);
                PlayerPrefs.Save();
                if (!value && m_LoopSource != null)
                {
                    m_LoopSource.Stop();
                }
            }
        }

        public bool isMusicEnable
        {
            get { return PlayerPrefs.GetInt(KEY_MUSIC_ENABLE, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(KEY_MUSIC_ENABLE, value ? 1 : 0);
                PlayerPrefs.Save();
                if (value)
                {
                    if (!m_IsMusicPlaying)
                    {
                        PlayMusic();
                    }
                }
                else
                {
                    StopMusic();
                }
            }
        }

        /// <summary>
        /// A looping sound keeps playing until the next looping sound or until sound is turned off.
        /// </summary>
        public void PlaySound(string name, bool loop = false)
        {
            if (!isSoundEnable || string.IsNullOrEmpty(name))
            {
                return;
            }

            AudioClip clip = Resources.Load<AudioClip>(name);
            if (clip == null)
            {
                return;
            }

            Log.i("Sound: {0}", name);
            if (loop)
            {
                m_LoopSource = GetSource(m_LoopSource);
                m_LoopSource.clip = clip;
                m_LoopSource.loop = true;
                m_LoopSource.Play();
            }
            else
            {
                m_SoundSource = GetSource(m_SoundSource);
                m_SoundSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// The name is kept while music is off, so turning music on starts it.
        /// </summary>
        public void PlayBg(string name)
        {
            m_MusicName = name;
            if (isMusicEnable)
            {
                PlayMusic();
            }
        }

        private void PlayMusic()
        {
            if (string.IsNullOrEmpty(m_MusicName))
            {
                return;
            }

            m_MusicSource = GetSource(m_MusicSource);
            m_MusicSource.clip = Resources.Load<AudioClip>(m_MusicName);
            m_MusicSource.loop = true;
            m_MusicSource.Play();
            m_IsMusicPlaying = true;
            Log.i("Music: {0}", m_MusicName);
        }

        private void StopMusic()
        {
            if (m_MusicSource != null)
            {
                m_MusicSource.Stop();
            }
            m_IsMusicPlaying = false;
        }

        private AudioSource GetSource(AudioSource source)
        {
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
            return source;
        }
    }

    /// <summary>
    /// Button click sound; the game sets the default name once its tables are loaded.
    /// </summary>
    public static class SoundButton
    {
        public static string defaultClickSound = string.Empty;
    }

    /// <summary>
    /// Measures the frame rate over a run of frames and logs it.
    /// </summary>
    [TMonoSingleton("[App]/ShowFps")]
    public class ShowFps : TMonoSingleton<ShowFps>
    {
        private const int CHECK_FRAMES = 30;

        // -1 while no check runs.
        private int m_FrameCount = -1;
        private float m_StartTime;

        public void CheckFps()
        {
            m_FrameCount = 0;
            m_StartTime = Time.realtimeSinceStartup;
        }

        private void Update()
        {
            if (m_FrameCount < 0)
            {
                return;
            }

            m_FrameCount++;
            if (m_FrameCount < CHECK_FRAMES)
            {
                return;
            }

            float elapsed = Time.realtimeSinceStartup - m_StartTime;
            if (elapsed > 0)
            {
                Log.i("FPS: {0:F1}", CHECK_FRAMES / elapsed);
            }
            m_FrameCount = -1;
        }
    }
}
