// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Audio and legacy Animation: play state and time only; no sound is made and no pose is computed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's AudioClip, AudioSource and legacy Animation. Sources and animations join
    /// EngineHost's tickers when attached, and each Tick advances play time by deltaTime, scaled by
    /// pitch or by state speed. Playback ends when a clip's length is reached, so isPlaying and
    /// state times change only as the host steps frames.
    /// </summary>
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds; the host sets it on the clips it makes.</summary>
        public float length { get; set; } = 1f;
    }

    /// <summary>A sound source: isPlaying holds from Play until its clip's length has passed (for ever when looping).</summary>
    public class AudioSource : Behaviour, ITicker
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time, m_OneShotLeft;

        public bool isPlaying => m_Playing || m_OneShotLeft > 0;

        internal override void OnAttached() { EngineHost.s_Tickers.Add(this); }

        internal override void OnLiveChanged(bool live)
        {
            if (live && playOnAwake && clip != null) Play();
            if (!live) Stop();
        }

        public void Play() { m_Playing = clip != null; m_Time = 0; }
        public void Stop() { m_Playing = false; m_Time = 0; m_OneShotLeft = 0; }
        /// <summary>
        /// volumeScale is ignored. A one-shot only keeps isPlaying true for its clip's length, and
        /// overlapping one-shots keep the longest remaining time.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_OneShotLeft = Math.Max(m_OneShotLeft, clip.length); }

        void ITicker.Tick(float deltaTime)
        {
            if (!m_EngineLive) return;
            float step = deltaTime * Math.Abs(pitch);
            m_OneShotLeft = Math.Max(0, m_OneShotLeft - step);
            if (!m_Playing) return;
            m_Time += step;
            float length = clip != null ? clip.length : 0f;
            if (m_Time < length) return;
            if (loop && length > 0) m_Time %= length;
            else Stop();
        }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public sealed class AnimationClip : Object
    {
        /// <summary>Seconds; the host sets it on the clips it makes.</summary>
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }

        public AnimationClip clip { get; }
        public string name { get; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length => clip.length;
    }

    /// <summary>Legacy animation: playing states advance with time; Once/Default states stop at their end, the others go on.</summary>
    public class Animation : Behaviour, IEnumerable, ITicker
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        List<AnimationClip> m_Clips = new List<AnimationClip>();
        List<string> m_ClipNames = new List<string>();
        [NonSerialized] List<AnimationState> m_States;

        internal override void OnAttached() { EngineHost.s_Tickers.Add(this); }
        internal override void OnLiveChanged(bool live) { if (live && playAutomatically && clip != null) Play(); }

        List<AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                if (clip != null && !m_Clips.Contains(clip)) { m_Clips.Insert(0, clip); m_ClipNames.Insert(0, clip.name); }
                m_States = m_Clips.Select((c, i) => new AnimationState(c, m_ClipNames[i])).ToList();
                return m_States;
            }
        }

        /// <summary>The named state; an unknown name gets a clip of EngineHost.DefaultAnimationClipLength when that is set.</summary>
        AnimationState Find(string name, bool create)
        {
            AnimationState s = States.FirstOrDefault(x => x.name == name);
            if (s != null || !create || EngineHost.DefaultAnimationClipLength <= 0) return s;
            AddClip(new AnimationClip { name = name, length = EngineHost.DefaultAnimationClipLength }, name);
            return States.Last();
        }

        /// <summary>
        /// Unity gives null for an unknown name. Here a new state is created when
        /// EngineHost.DefaultAnimationClipLength is set.
        /// </summary>
        public AnimationState this[string name] => Find(name, true);
        public bool isPlaying => States.Any(s => s.enabled);
        public bool IsPlaying(string name) => Find(name, false)?.enabled == true;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveClip(newName);
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
            States.Add(new AnimationState(clip, newName));
        }

        public void RemoveClip(string clipName)
        {
            int i = m_ClipNames.IndexOf(clipName);
            if (i >= 0) { m_Clips.RemoveAt(i); m_ClipNames.RemoveAt(i); }
            States.RemoveAll(s => s.name == clipName);
        }

        public bool Play() => clip != null ? Play(clip.name) : States.Count > 0 && Play(States[0].name);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = Find(animation, true);
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState o in States)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0; }
            if (!s.enabled) s.time = 0;
            s.enabled = true;
            s.weight = 1f;
            return true;
        }

        /// <summary>
        /// fadeLength is ignored: the animation starts at full weight at once, where Unity blends
        /// over fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0; } }
        public void Rewind() { foreach (AnimationState s in States) s.time = 0; }

        public IEnumerator GetEnumerator() => States.ToList().GetEnumerator();

        void ITicker.Tick(float deltaTime)
        {
            if (!m_EngineLive) return;
            foreach (AnimationState s in States.Where(x => x.enabled))
            {
                s.time += deltaTime * s.speed;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
                if ((s.speed >= 0 && s.time >= s.length) || (s.speed < 0 && s.time <= 0)) { s.enabled = false; s.time = 0; }
            }
        }
    }
}
