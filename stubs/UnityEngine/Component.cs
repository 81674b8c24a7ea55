// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Components, behaviours and scripts (MonoBehaviour) with their lifecycle state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        internal override bool Exists => !m_Destroyed && m_GameObject != null;
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        // Unity 4 shortcuts to sibling components.
        public Collider collider => GetComponent<Collider>();
        public Camera camera => GetComponent<Camera>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Animation animation => GetComponent<Animation>();

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

        /// <summary>Called when the component joins its game object (engine components set up state here).</summary>
        internal virtual void OnAttached() { }

        /// <summary>Called when the component is destroyed (engine components release state here).</summary>
        internal virtual void OnDetached() { }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        [NonSerialized] internal bool m_EngineLive;

        internal virtual void OnEnabledChanged() { EngineHost.SyncEngineBehaviour(this); }

        /// <summary>Engine behaviours: called when they become enabled on an active object, or stop being so.</summary>
        internal virtual void OnLiveChanged(bool live) { }
    }

    /// <summary>A game script. The engine calls its messages (Awake, Start, Update...) by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Live;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_Destroying;

        internal override void OnEnabledChanged() { EngineHost.SyncBehaviour(this); }

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine; yielding it waits until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal bool m_EndOfFrame;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
