/*
 * Plays game audio: music tracks and shuffled playlists, looping ambience, a single unit voice
 * channel and pooled sound effects. Clips can be looked up by string key from the scene's
 * SoundLibrary, and the same lookup serves the mod API's ISoundLibrary. Effect sources are created
 * on demand on this GameObject, routed to the SFX mixer group and recycled through GetSource.
 * LastUsed records play order so sources can be reused once the pool is full. Update advances the
 * playlist whenever list mode is on and the music source has stopped.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

using WusModApi;

namespace SoltaVex.Citizens.Managers.SoundManager
{
    /// <summary>
    /// Pairs a clip with the string key that GetLibraryClip and GetLibraryClips match against.
    /// </summary>
    [Serializable]
    public class ReferencedSound
    {
        public AudioClip Sound;
        public string Reference;
    }

    /// <summary>
    /// Scene singleton of serialized clip references; a later duplicate destroys its whole
    /// GameObject.
    /// </summary>
    public class SoundLibrary : MonoBehaviour
    {
        public static SoundLibrary Instance;

        public List<ReferencedSound> ReferencedSounds = new List<ReferencedSound>();

        [Header("UI")]
        public AudioClip ButtonClick;
        public AudioClip ButtonHover;
        public AudioClip OpenBuildingBanel;
        public AudioClip FateButtonClick;
        public AudioClip FateButtonShow;
        public AudioClip ChooseCardClick;
        public AudioClip UnlockHero;
        public AudioClip UnlockHero_NotAvailable;

        [Header("Caravans")]
        public AudioClip CaravanAppeared;
        public AudioClip CaravanReachedTarget;

        [Header("Units")]
        public List<AudioClip> UnitSelectionSounds = new List<AudioClip>();
        public List<AudioClip> UnitSpawnSounds = new List<AudioClip>();
        public List<AudioClip> UnitAttackSounds = new List<AudioClip>();
        public List<AudioClip> UnitMoveSounds = new List<AudioClip>();

        [Header("Game")]
        public List<AudioClip> BuildSounds = new List<AudioClip>();
        public List<AudioClip> ChaosLaugh = new List<AudioClip>();

        public AlchemySounds Alchemy;

        private void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
            }
            else if(Instance != this)
            {
                Destroy(gameObject);
            }
        }
    }

    [Serializable]
    public class AlchemySounds
    {
        public List<AudioClip> Bubbles = new List<AudioClip>();
        public List<AudioClip> MagicWoosh = new List<AudioClip>();
    }


    public class SoundManager : MonoBehaviour, WusModApi.ISoundLibrary
    {
        public static SoundManager Instance;

        [Header("Mixers")]
        public AudioMixerGroup MasterVolumeAudioMixerGroup;
        public AudioMixerGroup MusicAudioMixerGroup;
        public AudioMixerGroup SFXAudioMixerGroup;

        [Header("Music")]
        public AudioSource MusicSource;
        public AudioSource AmbienceSource;
        public AudioSource UnitVoiceSource;

        public bool PlayingMusicList;

        //Effects
        public List<AudioSource> EffectsSources = new List<AudioSource>();
        /// <summary>
        /// A source is appended each time Play or the pooled RandomSoundEffect starts it, so
        /// entries can repeat. GetSource takes from the front of this list once the pool holds 20
        /// sources.
        /// </summary>
        public List<AudioSource> LastUsed = new List<AudioSource>();

        //Sound pitch
        public float LowPitchRange = .95f;
        public float HighPitchRange = 1.05f;

        private List<AudioClip> _currentMusicList = new List<AudioClip>();
        public AudioClip MusicTest;

        /// <summary>
        /// Searches the ObjectFactory factories for Id LoudSound on every read and returns null
        /// when there is none.
        /// </summary>
        public FactoryType LoudFactory
        {
            get
            {
                return ObjectFactory.Instance.Factories.FirstOrDefault(n => n.Id == "LoudSound");
            }
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                // Returning early keeps a duplicate from calling DontDestroyOnLoad, so only the
                // surviving instance persists across scene loads.
                return;
            }

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Lerps volume from its starting value to targetVolume over duration seconds, one step per
        /// frame; fading 1 to 0 over 0.5 s gives about 0.5 after 0.25 s. Mathf.Lerp clamps t above
        /// 1, so the last frame lands on the target. A duration of 0 or less leaves the volume
        /// untouched.
        /// </summary>
        public IEnumerator StartFade(AudioSource audioSource, float duration, float targetVolume)
        {
            float currentTime = 0;
            float start = audioSource.volume;

            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
                yield return null;
            }

            yield break;
        }

        public void Play(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }

            AudioSource source = GetSource();
            source.clip = clip;
            source.Play();

            LastUsed.Add(source);
        }

        /// <summary>
        /// Plays on a source the caller owns; when it is null, one is created and stored back
        /// through ref. A new source joins EffectsSources, so GetSource may hand it out when it is
        /// idle. A source that is still playing is left alone unless overridePrevious is set.
        /// </summary>
        public void Play(AudioClip clip, ref AudioSource source, bool overridePrevious = false)
        {
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.outputAudioMixerGroup = SFXAudioMixerGroup;

                EffectsSources.Add(source);
            }

            if (source.isPlaying && !overridePrevious)
            {
                return;
            }

            source.clip = clip;
            source.Play();

            LastUsed.Add(source);
        }


        [ContextMenu("Test Music")]
        public void TestMusic()
        {
            PlayMusicLoop(MusicTest, true, true);
        }

        public void PlayMusicLoop(AudioClip clip, bool loop = true, bool fade = true)
        {
            // Turning list mode off stops Update from replacing this clip when it ends.
            PlayingMusicList = false;
            if (MusicSource == null)
            {
                MusicSource = gameObject.AddComponent<AudioSource>();
                MusicSource.outputAudioMixerGroup = MusicAudioMixerGroup;
            }

            // Starts a 0.5 s fade toward 0 and a 0.5 s fade toward the settings music volume; the
            // clip is swapped without waiting for either.
            if (fade)
            {
                StartCoroutine(StartFade(MusicSource, 0.5f, 0f));
                StartCoroutine(StartFade(MusicSource, 0.5f, SettingsManager.Instance.MusicVolume));
            }
            MusicSource.loop = loop;
            MusicSource.clip = clip;
            MusicSource.Play();
        }

        void Update()
        {
            if(PlayingMusicList && !MusicSource.isPlaying)
            {
                PlayNextMusic();
            }
        }

        public void PlayMusicList(List<AudioClip> music)
        {
            // The lists are compared by reference, so passing the list already playing does
            // nothing, while a different list with the same clips restarts playback.
            if (_currentMusicList == music) return;

            // With no music source yet there is nothing to fade, so the first track starts at
            // once. Otherwise the current track fades out over 1 s, and PlayNextMusicRoutine
            // switches lists after that same second.
            if (MusicSource == null)
            {
                MusicSource = gameObject.AddComponent<AudioSource>();
                MusicSource.outputAudioMixerGroup = MusicAudioMixerGroup;
                MusicSource.loop = false;

                _currentMusicList = music;
                PlayNextMusic();
            }
            else
            {
                StartCoroutine(StartFade(MusicSource, 1f, 0f));
                StartCoroutine(PlayNextMusicRoutine(1f, music));
            }
        }

        public IEnumerator PlayNextMusicRoutine(float duration, List<AudioClip> music)
        {
            yield return new WaitForSeconds(duration);
            
                MusicSource.loop = false;

                _currentMusicList = music;
                PlayNextMusic();
            
        }

        /// <summary>
        /// Picks a random track; if it equals the current clip, one more draw is made, which can
        /// still land on the same track. With three tracks and track 0 playing, a first draw of 0
        /// is redrawn from 0 to 2. The new track fades from the current volume to the music setting
        /// over 1 s, and list mode is then switched on.
        /// </summary>
        public void PlayNextMusic()
        {

                AudioClip clip = _currentMusicList.ElementAt(UnityEngine.Random.Range(0, _currentMusicList.Count));
                if (MusicSource.clip != null)
                {
                    if (MusicSource.clip == clip)
                    {
                        clip = new List<AudioClip>(_currentMusicList).ElementAt(UnityEngine.Random.Range(0, _currentMusicList.Count));
                    }
                }

                MusicSource.clip = clip;
                MusicSource.Play();
                StartCoroutine(StartFade(MusicSource, 1f, SettingsManager.Instance.MusicVolume));

            PlayingMusicList = true;
        }

        public void PlayAmbience(AudioClip clip)
        {
            if(AmbienceSource == null)
            {
                AmbienceSource = gameObject.AddComponent<AudioSource>();
                AmbienceSource.loop = true;
            }

            AmbienceSource.clip = clip;
            AmbienceSource.Play();
        }

        public void PlayVoiceLine(AudioClip clip, bool overrideVoice = false)
        {
            if (UnitVoiceSource == null)
            {
                UnitVoiceSource = gameObject.AddComponent<AudioSource>();
                UnitVoiceSource.loop = false;
                UnitVoiceSource.outputAudioMixerGroup = SFXAudioMixerGroup;
            }

            // Only one voice line plays at a time; a new one is dropped while another is playing
            // unless overrideVoice is set.
            if (UnitVoiceSource.isPlaying && !overrideVoice)
            {
                return;
            }

            UnitVoiceSource.clip = clip;
            UnitVoiceSource.Play();
        }

        /// <summary>
        /// The first entry whose Reference matches wins; null means nothing matched.
        /// </summary>
        public AudioClip GetLibraryClip(string id)
        {
            foreach (var item in SoundLibrary.Instance.ReferencedSounds)
            {
                if(item.Reference == id)
                {
                    return item.Sound;
                }
            }

            return null;
        }

        /// <summary>
        /// Results follow library order, not the order of ids. Unknown ids are skipped, and a key
        /// listed twice in the library yields both clips.
        /// </summary>
        public List<AudioClip> GetLibraryClips(List<string> ids)
        {
            List<AudioClip> clips = new List<AudioClip>();
            foreach (var item in SoundLibrary.Instance.ReferencedSounds)
            {
                if (ids.Contains(item.Reference))
                {
                    clips.Add(item.Sound);
                }
            }

            return clips;
        }


        public void RandomSoundEffect(List<AudioClip> clips)
        {
            if(clips.Count == 0)
            {
                return;
            }

            // The int Range excludes its upper bound, so every index is valid. The float Range
            // includes both ends, giving a pitch from 0.95 to 1.05 by default.
            int randomNumber = UnityEngine.Random.Range(0, clips.Count);
            float randomPitch = UnityEngine.Random.Range(LowPitchRange, HighPitchRange);

            AudioSource source = GetSource();
            if(source == null)
            {
                Debug.LogWarning("Random sound effect source is null!");
                return;
            }
            
            source.pitch = randomPitch;
            source.clip = clips[randomNumber];
            source.Play();

            LastUsed.Add(source);
        }

        public void RandomSoundEffect(List<AudioClip> clips, AudioSource source)
        {
            if (clips.Count == 0)
            {
                return;
            }

            // The caller's source is routed to the SFX group but is not added to the pool or to
            // LastUsed.
            source.outputAudioMixerGroup = SFXAudioMixerGroup;

            int randomNumber = UnityEngine.Random.Range(0, clips.Count);
            float randomPitch = UnityEngine.Random.Range(LowPitchRange, HighPitchRange);

            source.pitch = randomPitch;
            source.clip = clips[randomNumber];
            source.Play();
        }

        public void RandomSoundEffect(List<AudioClip> clips, AudioSource source, float lowPitch, float highPitch)
        {
            if (clips.Count == 0)
            {
                return;
            }

            source.outputAudioMixerGroup = SFXAudioMixerGroup;

            int randomNumber = UnityEngine.Random.Range(0, clips.Count);
            float randomPitch = UnityEngine.Random.Range(lowPitch, highPitch);

            source.pitch = randomPitch;
            source.clip = clips[randomNumber];
            source.Play();
        }

        /// <summary>
        /// Tries, in order: the first idle pooled source; then, if there are at least 20 sources
        /// and LastUsed is not empty, the oldest recorded entry, which is taken out of LastUsed and
        /// replayed; otherwise a new source on the SFX group. Below 20 sources, the pool keeps
        /// growing whenever every source is busy.
        /// </summary>
        private AudioSource GetSource()
        {
            AudioSource source;
            if (EffectsSources.Count > 0)
            {
                foreach (AudioSource currentSource in EffectsSources.Where(currentSource => !currentSource.isPlaying))
                {
                    return currentSource;
                }
            }

            if (EffectsSources.Count >= 20 && LastUsed.Count > 0)
            {
                AudioSource toReuse = LastUsed.FirstOrDefault();

                LastUsed.Remove(toReuse);
                return toReuse;
            }

            //else
            source = gameObject.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = SFXAudioMixerGroup;

            EffectsSources.Add(source);
            return source;
        }

        /// <summary>
        /// These ISoundLibrary members for mods forward to the key lookup and to the pooled Play.
        /// </summary>
        public AudioClip GetModSound(string name)
        {
            return GetLibraryClip(name);
        }

        public void PlaySound(AudioClip clip)
        {
            Play(clip);
        }
    }

}
