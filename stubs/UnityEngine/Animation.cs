// Stand-in for the Unity engine's animation (legacy Animation, Animator): nothing is animated; each keeps
// the clips, state name, parameters and play state the scripts set and read back. A state's normalized
// time grows with the time since it was entered, one unit per clip length (1 s when the length is unknown).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        /// <summary>Host only: set when the clip is made.</summary>
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;

        public float length
        {
            get { return clip == null ? 0 : clip.length; }
        }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        float playStarted;

        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public string playing { get; private set; }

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

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            playing = animation;
            playStarted = Time.time;
            return true;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public void Stop()
        {
            playing = null;
        }

        public bool isPlaying
        {
            get
            {
                AnimationState state = playing == null ? null : this[playing];
                return state != null && (Time.time - playStarted) * Math.Abs(state.speed) < state.length;
            }
        }

        public bool IsPlaying(string name)
        {
            return playing == name && isPlaying;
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
        LeftFoot,
        RightFoot,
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

        public int shortNameHash
        {
            get { return Animator.StringToHash(stateName ?? ""); }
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
        public bool applyRootMotion;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                stateName = null;
            }
        }

        public string CurrentStateName
        {
            get { return stateName; }
        }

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

        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName);
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }

        public bool GetBool(string name)
        {
            object v;
            return parameters.TryGetValue(name, out v) && v is bool && (bool)v;
        }

        public float GetFloat(string name)
        {
            object v;
            return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }

        public int GetInteger(string name)
        {
            object v;
            return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = stateName, normalized = stateOffset + (Time.time - stateEntered) * speed };
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }

        internal override void OnCloned()
        {
            parameters = new Dictionary<string, object>(parameters);
            hashedNames = new Dictionary<int, string>(hashedNames);
        }
    }
}
