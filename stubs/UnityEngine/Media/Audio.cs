// Stand-in for UnityEngine and UnityEngine.Audio (Unity audio module): AudioClip (length from a WAV header or Create), AudioSource (plays silently for the clip's length), AudioMixer values (set and read).
using System;
using System.Text;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Audio file types.</summary>
    public enum AudioType
    {
        WAV = 20
    }

    /// <summary>A sound placeholder: a name and a length in seconds, no samples.</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary>A silent clip of lengthSamples samples at frequency (length = samples / frequency).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        /// <summary>A clip named name, with the length a WAV file's header gives (0 if it is not a readable WAV).</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            var clip = new AudioClip { name = name };
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE")
            {
                return clip;
            }
            int byteRate = 0;
            for (int at = 12; at + 8 <= data.Length;)
            {
                string id = Encoding.ASCII.GetString(data, at, 4);
                int size = BitConverter.ToInt32(data, at + 4);
                if (id == "fmt " && at + 20 <= data.Length)
                {
                    byteRate = BitConverter.ToInt32(data, at + 16);
                }
                else if (id == "data" && byteRate > 0)
                {
                    clip.length = (float)size / byteRate;
                    break;
                }
                at += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    /// <summary>Plays clips silently: isPlaying stays true for the clip's length (scaled by pitch), or until Stop; looping plays until Stop.</summary>
    public class AudioSource : Behaviour
    {
        private float playingUntil;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => Time.unscaledTime < playingUntil;

        public void Play()
        {
            playingUntil = clip == null ? 0f : loop ? float.PositiveInfinity : Until(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                playingUntil = Mathf.Max(playingUntil, Until(clip));
            }
        }

        public void Stop() => playingUntil = 0f;

        private float Until(AudioClip c) => Time.unscaledTime + c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer: exposed float parameters kept by name.</summary>
    public class AudioMixer : Object
    {
        private readonly PropertyTable values = new PropertyTable();

        public bool SetFloat(string name, float value)
        {
            values.Set(name, value);
            return true;
        }

        /// <summary>The value last set under name; false when none was set.</summary>
        public bool GetFloat(string name, out float value)
        {
            value = values.Get(name, float.NaN);
            return !float.IsNaN(value);
        }
    }

    /// <summary>A mixer output group.</summary>
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
