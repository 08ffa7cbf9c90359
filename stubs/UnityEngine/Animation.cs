// Stand-in for the Unity engine's animation (legacy Animation, Animator): nothing is animated; each keeps
// the clips, state name and parameters the scripts set and read back. A state's normalized
// time grows with the time since it was entered, one unit per clip length (1 s when the length is unknown).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the clips and animator state that scripts set so they can read them back; nothing is
    /// animated.
    /// </summary>
    public enum WrapMode
    {
        Once = 1
    }

    public class AnimationClip : Object
    {
        /// <summary>Host only: set when the clip is made.</summary>
        public float length = 1f;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;

        public float length
        {
            get { return clip == null ? 0 : clip.length; }
        }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip;
        public bool playAutomatically = true;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return states.TryGetValue(name, out state) ? state : null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { name = newName, clip = clip };
        }

        /// <summary>
        /// Only reports whether the clip was added; unlike Unity, nothing starts playing.
        /// </summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empty here; Unity stops every playing animation.
        /// </summary>
        public void Stop()
        {
        }

        internal override void OnCloned()
        {
            Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
            foreach (KeyValuePair<string, AnimationState> pair in states)
            {
                copy[pair.Key] = new AnimationState { name = pair.Value.name, clip = pair.Value.clip, speed = pair.Value.speed };
            }
            states = copy;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public enum AvatarIKGoal
    {
        LeftHand,
        RightHand
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float normalized;

        public bool IsName(string name)
        {
            return stateName == name || (stateName != null && stateName.EndsWith("." + name, StringComparison.Ordinal));
        }

        public float normalizedTime
        {
            get { return normalized; }
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<int, string> hashedNames = new Dictionary<int, string>();
        string stateName;
        float stateEntered;
        float stateOffset;
        RuntimeAnimatorController controller;

        public float speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                stateName = null;
            }
        }

        /// <summary>
        /// A simple string hash of its own, so values differ from Unity's; the hash-taking Play
        /// finds only names already played by name.
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = 23;
                foreach (char c in name)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            hashedNames[StringToHash(stateName)] = stateName;
            this.stateName = stateName;
            stateEntered = Time.time;
            stateOffset = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string name;
            Play(hashedNames.TryGetValue(stateNameHash, out name) ? name : stateNameHash.ToString(), layer, normalizedTime);
        }

        /// <summary>
        /// Switches at once, ignoring transitionDuration, where Unity blends over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName);
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = stateName, normalized = stateOffset + (Time.time - stateEntered) * speed };
        }

        /// <summary>
        /// The IK setters do nothing here, unlike Unity.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }

        internal override void OnCloned()
        {
            parameters = new Dictionary<string, object>(parameters);
            hashedNames = new Dictionary<int, string>(hashedNames);
        }
    }
}
