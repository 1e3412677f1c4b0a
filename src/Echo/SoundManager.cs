using System.Collections.Generic;
using VelvaLia.Util.Impl;
using UnityEngine;
using UnityEngine.Audio;

namespace Echo
{
    // global sound manager
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// One entry per name; several clips in m_clips are picked from at random on each play, so
        /// the array must not be empty.
        /// </summary>
        [System.Serializable]
        public class NamedClip
        {
            public string m_name = string.Empty;
            public AudioClip[] m_clips;
            public AudioMixerGroup m_mixerGroup;
            public bool m_forceLoop;
            /// <summary>
            /// Only values above zero make a looped clip stop on its own after this many seconds;
            /// replaying it while running resets the timer instead of starting a second copy.
            /// </summary>
            public float m_forceLoopDuration = -1.0f;
            public bool m_forcePitch;
            /// <summary>
            /// Used only when m_forcePitch is set, and then it replaces the random pitch noise.
            /// </summary>
            public float m_forcePitchAmount = 1.0f;
        }

        /// <summary>
        /// Groups without an entry here have no clip limit at all.
        /// </summary>
        [System.Serializable]
        public class MixerGroupSettings
        {
            // this is the key / id        
            public AudioMixerGroup m_mixerGroup;

            // if there is more than one of this sound playing at once, what do we do
            // when a new request for play comes in?
            public bool m_endOldClipsForNew;

            // maximum number of clips from this mixer group
            public int m_maxClips = -1;
        }

        #region Member Variables
        // key / name for the options service
        private const string PLAYERPREFS_MUSICLEVEL = "PLAYERPREFS_MUSICLEVEL";
        private const string PLAYERPREFS_SFXLEVEL = "PLAYERPREFS_SFXLEVEL";
        public NamedClip[] m_clips = null;
        public MixerGroupSettings[] m_groupSettings = null;
        public AudioSource m_soundSourcePrefab = null;
        public AudioMixerSnapshot GameSnapshot;
        public AudioMixerSnapshot MenuSnapshot;

        /// <summary>
        /// Keys must be unique: Awake uses Add, so two clips with the same name throw on startup.
        /// </summary>
        private Dictionary<string, NamedClip> m_clipDict = new Dictionary<string, NamedClip>();
        private Dictionary<AudioMixerGroup, MixerGroupSettings> m_groupSettingsDict = new Dictionary<AudioMixerGroup, MixerGroupSettings>();
        /// <summary>
        /// Holds the seconds left for each forced loop that is playing; a name is present only
        /// while its stop coroutine runs.
        /// </summary>
        private Dictionary<string, float> m_loopDurations = new Dictionary<string, float>();
        private string m_currentBackgroundMusicClip = string.Empty;
        #endregion Member Variables

        #region Unity Methods
        /// <summary>
        /// Builds lookups before subscribing so that a signal never reaches a handler while the
        /// dictionaries are still empty.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < m_clips.Length; ++i)
            {
                m_clipDict.Add(m_clips[i].m_name, m_clips[i]);
            }

            for (int i = 0; i < m_groupSettings.Length; ++i)
            {
                // Two settings entries for the same mixer group throw here, as with duplicate clip
                // names.
                m_groupSettingsDict.Add(m_groupSettings[i].m_mixerGroup, m_groupSettings[i]);
            }

            EchoSignalManager.Instance.SubscribeToSignal<float>(
                "MusicSettingChange", OnMusicSettingChange);
            EchoSignalManager.Instance.SubscribeToSignal<float>(
                "SFXSettingChange", OnSFXSettingChange);
            EchoSignalManager.Instance.SubscribeToSignal(
                "kPlayerDeathStart", OnPlayerDeath);
            EchoSignalManager.Instance.SubscribeToSignal<string>(
                "SetStateTrigger", OnStateTriggerSet);
            EchoSignalManager.Instance.SubscribeToSignal<string>(
                "PlayClip", OnPlayClip);
            VelvaLia.TaldevanSignalManager.Instance.SubscribeToSignal<string>(
                "PlayAudioClip", OnPlayClip);
        }

        /// <summary>
        /// Unsubscribes with the same names and handlers as Awake; a mismatch would leave the
        /// singleton calling into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal<float>(
                "MusicSettingChange", OnMusicSettingChange);
            EchoSignalManager.Instance.UnsubscribeToSignal<float>(
                "SFXSettingChange", OnSFXSettingChange);
            EchoSignalManager.Instance.UnsubscribeToSignal(
                "kPlayerDeathStart", OnPlayerDeath);
            EchoSignalManager.Instance.UnsubscribeToSignal<string>(
                "SetStateTrigger", OnStateTriggerSet);
            EchoSignalManager.Instance.UnsubscribeToSignal<string>(
                "PlayClip", OnPlayClip);
            VelvaLia.TaldevanSignalManager.Instance.UnsubscribeToSignal<string>(
                "PlayAudioClip", OnPlayClip);
        }
        #endregion Unity Methods

        #region Properties
        public float MusicVolume
        {
            get
            {
                // Defaults to full volume when nothing has been saved yet.
                return PlayerPrefs.GetFloat(PLAYERPREFS_MUSICLEVEL, 1.0f);
            }
        }

        public float SFXVolume
        {
            get
            {
                return PlayerPrefs.GetFloat(PLAYERPREFS_SFXLEVEL, 1.0f);
            }
        }
        #endregion Properties

        #region Private Methods
        /// <summary>
        /// Only sources tagged "Music" follow this change; effects read SFXVolume once when they
        /// start, so ones already playing keep their old volume.
        /// </summary>
        public void OnMusicSettingChange(float newVolume)
        {
            //changes the background music
            PlayerPrefs.SetFloat(PLAYERPREFS_MUSICLEVEL, newVolume);

            //changes the volume of all current music tagged clips
            for (int i = 0; i < transform.childCount; ++i)
            {
                var child = transform.GetChild(i);
                if (child.CompareTag("Music"))
                {
                    child.GetComponent<AudioSource>().volume = newVolume;
                }
            }
        }

        public void OnSFXSettingChange(float newVolume)
        {
            PlayerPrefs.SetFloat(PLAYERPREFS_SFXLEVEL, newVolume);
        }

        /// <summary>
        /// Setting the time left to zero lets the stop coroutine end the loop on its next frame; a
        /// no-op when no "Shoot" loop is running.
        /// </summary>
        private void OnPlayerDeath()
        {
            // only needed during player death because shoot is the only sound we loop continuously
            SetStopTimeForLoopingClip("Shoot", 0.0f);
        }

        private void OnStateTriggerSet(string trigger)
        {
            if (trigger == "Pause Game")
            {
                SetStopTimeForLoopingClip("Shoot", 0.0f);
            }
        }

        public void StartBackgroundMusic(string _clipName)
        {
            // Normally this should't be called each time we enter a level, but if
            // it is, then make sure we only start one copy of the audio
            if (m_currentBackgroundMusicClip != _clipName)
            {
                // The track already playing stops before the new one starts.
                if (m_currentBackgroundMusicClip != string.Empty)
                {
                    StopClip(m_currentBackgroundMusicClip);
                    m_currentBackgroundMusicClip = string.Empty;
                }

                // Music loops, has no pitch or volume noise and ignores the effects volume, so
                // only MusicVolume scales it.
                AudioSource musicSource = PlayClip(_clipName, 128, MusicVolume, true, false, false, false);
                if (musicSource != null)
                {
                    // the reason we have this second identifier is because normal sounds get looped very
                    // frequently and i don't want to be fucking with their volume for no reason
                    musicSource.gameObject.tag = "Music";
                    m_currentBackgroundMusicClip = _clipName;
                }
            }
        }

        public void OnPlayClip(string clipName)
        {
            PlayClip(clipName);
        }

        /// <summary>
        /// Returns null when the clip was already looping (its timer is reset instead) or when its
        /// group is full; callers must check before using the result.
        /// </summary>
        public AudioSource PlayClip(
            string _clipName, int _priority = 128, float _volume = 1.0f,
            bool _loop = false, bool _randomizePitch = true,
            bool _randomizeVolume = true, bool _useSFXVolume = true)
        {
            // A forced loop with a timer is never started twice: a repeat request only extends it
            // back to the full duration.
            if (m_loopDurations.ContainsKey(_clipName))
            {
                // Throws KeyNotFoundException for an unknown name, as does CanPlayClip below.
                SetStopTimeForLoopingClip(_clipName, m_clipDict[_clipName].m_forceLoopDuration);
                return null;
            }

            if (!CanPlayClip(_clipName))
            {
                return null;
            }

            TALDEVANPoolableManager manager = EchoServiceLocator.singleton.PoolableManager;
            // Sources come from a pool, so every field set below must be set on each play to clear
            // values left from earlier use.
            AudioSource source = manager.Get(m_soundSourcePrefab.gameObject, transform).GetComponent<AudioSource>();

            // StopClip finds sources by this name, so the prefix plus clip name must stay in it.
            source.gameObject.name = "Audio: " + _clipName;
            source.transform.parent = transform; // as a child of this gameobject

            NamedClip clip = m_clipDict[_clipName];

            source.clip = clip.m_clips[Random.Range(0, clip.m_clips.Length)]; // random clip in the set of clips        
            source.loop = _loop || clip.m_forceLoop;

            // “0” is the highest Priority setting, “256” is the lowest value Priority setting.
            source.priority = _priority;

            // Unity provides a value here, from 0 - 2, so just add noise to it
            if (clip.m_forcePitch)
            {
                source.pitch = clip.m_forcePitchAmount;
            }
            else if (_randomizePitch)
            {
                // A small pitch spread, for example 0.96 to 1.04, keeps repeated effects from
                // sounding identical.
                source.pitch = Random.Range(0.96f, 1.04f);
            }
            else
            {
                source.pitch = 1.0f;
            }

            source.volume = _volume;
            if (_randomizeVolume)
            {
                // Unity provides a value here, from 0 - 1, so then add noise to it
                source.volume *= Random.Range(0.96f, 1.04f);
            }

            if (_useSFXVolume)
            {
                source.volume *= SFXVolume;
            }

            source.outputAudioMixerGroup = clip.m_mixerGroup;

            // beware: the behavior of the underlying AudioSource is different if it this is looping
            // vs if it's a return value of playOneShot. so we don't get some super strange case where
            // we're trying to stop a looping clip and instead destroy a non-looping clip
            if (_loop || clip.m_forceLoop)
            {
                source.Play();
                if (clip.m_forceLoopDuration > 0.0f)
                {
                    m_loopDurations[_clipName] = clip.m_forceLoopDuration;

                    // Looping sources with no positive duration are never returned to the pool
                    // here; callers must stop them with StopClip.
                    StartCoroutine(StopForceLoop(_clipName, source));
                }
            }
            else
            {
                // The one-shot plays at the source's volume set above, so its scale stays 1.
                source.PlayOneShot(source.clip, 1.0f);
                // The source goes back to the pool after the clip's length in seconds.
                manager.Repool(source.gameObject, m_soundSourcePrefab.gameObject, source.clip.length);
            }

            return source;
        }

        public void StopClip(string _clipName)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                // Matches by substring, so a name that is part of a longer clip name can stop that
                // other clip; only the first match is stopped.
                if (child.name.Contains(_clipName))
                {
                    EchoServiceLocator.singleton.PoolableManager.Repool(child.gameObject, m_soundSourcePrefab.gameObject);
                    return;
                }
            }
        }

        public void StopClip(AudioSource source)
        {
            EchoServiceLocator.singleton.PoolableManager.Repool(source.gameObject, m_soundSourcePrefab.gameObject);
        }

        public void SetStopTimeForLoopingClip(string clipName, float newDuration)
        {
            if (m_loopDurations.ContainsKey(clipName))
            {
                m_loopDurations[clipName] = newDuration;
            }
        }

        /*******************************\
        *  Private Member Functions     *
        \*******************************/

        private System.Collections.IEnumerator StopForceLoop(string clipName, AudioSource source)
        {
            // Counts down in scaled time, so a paused time scale holds the loop open.
            while (m_loopDurations[clipName] > 0.0f)
            {
                // Stopped early (StopClip or its group's limit): the source is no longer this
                // loop's, so only the timer entry goes.
                if (source.transform.parent != transform || source.gameObject.name != "Audio: " + clipName)
                {
                    m_loopDurations.Remove(clipName);
                    yield break;
                }
                m_loopDurations[clipName] -= Time.deltaTime;
                yield return null;
            }

            m_loopDurations.Remove(clipName);
            EchoServiceLocator.singleton.PoolableManager.Repool(source.gameObject, m_soundSourcePrefab.gameObject);
        }

        /// <summary>
        /// Counts children on the same mixer group; at the limit the oldest child is dropped when
        /// m_endOldClipsForNew is set, otherwise the new request is refused.
        /// </summary>
        private bool CanPlayClip(string _clipName)
        {
            AudioMixerGroup clipGroup = m_clipDict[_clipName].m_mixerGroup;
            if (m_groupSettingsDict.ContainsKey(clipGroup))
            {
                AudioSource firstSource = null;
                int count = 0;

                // self
                for (int i = 0; i < transform.childCount; ++i)
                {
                    // Every child is expected to carry an AudioSource; another child here would
                    // throw.
                    AudioSource source = transform.GetChild(i).GetComponent<AudioSource>();
                    if (source.outputAudioMixerGroup == clipGroup)
                    {
                        ++count;
                        if (firstSource == null)
                        {
                            firstSource = source;
                        }
                    }
                }

                // The default m_maxClips of -1 means any existing group entry refuses (or ends the
                // oldest) as soon as one clip on that group plays.
                if (count >= m_groupSettingsDict[clipGroup].m_maxClips)
                {
                    // see if we want to force the sound to play
                    if (m_groupSettingsDict[clipGroup].m_endOldClipsForNew && firstSource != null)
                    {
                        EchoServiceLocator.singleton.PoolableManager.Repool(firstSource.gameObject, m_soundSourcePrefab.gameObject);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion Private Methods
    }
}
