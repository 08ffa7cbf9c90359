// Stand-in for the Unity engine's audio (a device's speaker): nothing is heard; an AudioSource keeps its
// clip, settings and whether it is playing, for the length of its clip unless it loops.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Custom
    }

    public class AudioClip : Object
    {
        /// <summary>Host only: set when the clip is made.</summary>
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        float startedAt = float.NegativeInfinity;
        bool paused;

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float dopplerLevel = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying
        {
            get
            {
                if (paused || clip == null || float.IsNegativeInfinity(startedAt))
                {
                    return false;
                }
                return loop || (Time.realtimeSinceStartup - startedAt) * System.Math.Abs(pitch) < clip.length;
            }
        }

        public float time
        {
            get { return isPlaying ? (Time.realtimeSinceStartup - startedAt) % (clip.length > 0 ? clip.length : 1) : 0; }
            set { startedAt = Time.realtimeSinceStartup - value; }
        }

        public void Play()
        {
            paused = false;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            paused = false;
            startedAt = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                paused = true;
            }
        }

        public void PlayOneShot(AudioClip oneShot)
        {
        }
    }
}
