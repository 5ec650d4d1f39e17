/*
 * Plays music on one AudioSource that is created on first use, and sound effects on one
 * AudioSource per channel number. Clips are loaded from Resources under "Sounds/". At most one
 * fade coroutine runs at a time, because each music call first stops the current fade through
 * StopFade. Volume and mute are kept in fields and applied on every play, so they carry over
 * across clips and after a fade ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyreVik.Framework
{
    /// <summary>
    /// Music on one AudioSource and sound effects on one AudioSource per channel.
    /// </summary>
    public class AudioPlayer : GameFramework
    {
        private const string SoundPath = "Sounds/";
        private const float FadeInTime = 1f;

        private AudioSource _musicSource;
        private readonly Dictionary<int, AudioSource> _channels = new Dictionary<int, AudioSource>();
        private float _musicVolume = 1f;
        private bool _isMusicMute;
        private IEnumerator _fadeRoutine;

        public string PlayingMusicClipName { get; private set; }

        public bool IsMusicMute
        {
            get { return _isMusicMute; }
            set
            {
                _isMusicMute = value;
                // The value is applied to the current source at once and also stored for later
                // plays.
                MusicSource.mute = value;
            }
        }

        public float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                MusicSource.volume = value;
            }
        }

        private AudioSource MusicSource
        {
            get
            {
                // The AudioSource is added on first use, so setting MusicVolume or IsMusicMute can
                // create it.
                if (_musicSource == null)
                    _musicSource = gameObject.AddComponent<AudioSource>();
                return _musicSource;
            }
        }

        public void PlayMusic(string inName, bool inLoop)
        {
            StopFade();
            MusicSource.clip = Resources.Load<AudioClip>(SoundPath + inName);
            MusicSource.loop = inLoop;
            MusicSource.volume = _musicVolume;
            MusicSource.mute = _isMusicMute;
            MusicSource.Play();
            PlayingMusicClipName = inName;
        }

        public void StopMusic()
        {
            StopFade();
            MusicSource.Stop();
            // Restores the stored volume so that a play after a fade-out does not start at the
            // faded level.
            MusicSource.volume = _musicVolume;
            PlayingMusicClipName = null;
        }

        public void FadeOutMusic(Action inFinishCallback, float duraionTime)
        {
            StopFade();
            _fadeRoutine = ProcessFadeOut(inFinishCallback, duraionTime);
            StartCoroutine(_fadeRoutine);
        }

        public void FadeInMusic(string inName)
        {
            PlayMusic(inName, true);
            // PlayMusic set full volume, but the coroutine's first step runs inside StartCoroutine
            // and sets the volume to 0 before the frame ends.
            _fadeRoutine = ProcessFadeIn(FadeInTime);
            StartCoroutine(_fadeRoutine);
        }

        public void PlayAudio(int inChannel, string inName)
        {
            AudioSource source;
            if (!_channels.TryGetValue(inChannel, out source))
            {
                // Each channel number gets its own source on first use. Later calls on that
                // channel replace the clip and restart playback, which cuts off the previous
                // sound.
                source = gameObject.AddComponent<AudioSource>();
                _channels[inChannel] = source;
            }
            source.clip = Resources.Load<AudioClip>(SoundPath + inName);
            source.Play();
        }

        private void StopFade()
        {
            if (_fadeRoutine != null)
            {
                StopCoroutine(_fadeRoutine);
                _fadeRoutine = null;
            }
        }

        private IEnumerator ProcessFadeOut(Action inFinishCallback, float inDuration)
        {
            float time = 0f;
            while (time < inDuration)
            {
                // This is a linear ramp from the stored volume down to 0. With volume 0.8 and a 2
                // second fade, 0.5 seconds in gives 0.8 × 0.75 = 0.6.
                MusicSource.volume = _musicVolume * (1f - time / inDuration);
                yield return null;
                time += Time.deltaTime;
            }
            // The field is cleared before StopMusic so that its StopFade finds no routine to stop.
            _fadeRoutine = null;
            StopMusic();
            if (inFinishCallback != null)
                inFinishCallback();
        }

        private IEnumerator ProcessFadeIn(float inDuration)
        {
            float time = 0f;
            while (time < inDuration)
            {
                // _musicVolume is read each frame, so a MusicVolume change during the fade moves
                // the level the fade ramps toward.
                MusicSource.volume = _musicVolume * time / inDuration;
                yield return null;
                time += Time.deltaTime;
            }
            MusicSource.volume = _musicVolume;
            _fadeRoutine = null;
        }
    }
}
