// Stand-in for the Unity engine (UnityEngine): Animator, legacy Animation and ParticleSystem keep their state and animate nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        // The state last asked for (by name or hash) and its layer.
        internal string m_stateName;
        internal int m_stateHash;
        internal int m_layer;

        /// <summary>
        /// normalizedTime is ignored: only the state and layer are recorded, and nothing is
        /// evaluated or played as in Unity.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_stateName = stateName;
            m_stateHash = StringToHash(stateName);
            m_layer = layer;
        }

        public void Play(int stateNameHash, int layer)
        {
            m_stateName = null;
            m_stateHash = stateNameHash;
            m_layer = layer;
        }

        /// <summary>
        /// Switches at once with no blend; the transition duration is ignored, unlike Unity.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }

        public int GetInteger(string name)
        {
            return m_parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        }

        /// <summary>
        /// Empty: unlike Unity's Animator.Update, no state is evaluated or advanced.
        /// </summary>
        public void Update(float deltaTime)
        {
        }

        // No transition is ever under way: the next state is empty.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        internal static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class Animation : Behaviour
    {
        // Clip names the animation holds (set by its prefab description), and the one last played.
        internal List<string> m_clips = new List<string>();
        internal string m_playing;

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>
        /// mode is ignored and true is returned even for a name not in m_clips, where Unity returns
        /// false.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            m_playing = animation;
            return true;
        }

        public int GetClipCount()
        {
            return m_clips.Count;
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        internal bool m_isPlaying;

        public void Play(bool withChildren)
        {
            m_isPlaying = true;
            if (!withChildren) return;
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
            {
                if (ps != this) ps.m_isPlaying = true;
            }
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_isPlaying = false;
            if (!withChildren) return;
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
            {
                ps.m_isPlaying = false;
            }
        }
    }
}
