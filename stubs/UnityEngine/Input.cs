// Stand-in for the Unity engine's Input (the device's touch screen and keys). The host injects touches
// and key presses for the next frames; the game reads them as on a device.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        static readonly Queue<Touch[]> touchFrames = new Queue<Touch[]>();
        static readonly Queue<KeyCode> keyUps = new Queue<KeyCode>();
        static Touch[] current = new Touch[0];
        static KeyCode currentKeyUp = KeyCode.None;

        /// <summary>Host only: the touches of one coming frame each (a swipe is Began, Moved, Ended).</summary>
        public static void QueueTouchFrame(params Touch[] touches)
        {
            touchFrames.Enqueue(touches);
        }

        /// <summary>Host only: a key released in a coming frame.</summary>
        public static void QueueKeyUp(KeyCode key)
        {
            keyUps.Enqueue(key);
        }

        internal static void NextFrame()
        {
            current = touchFrames.Count > 0 ? touchFrames.Dequeue() : new Touch[0];
            currentKeyUp = keyUps.Count > 0 ? keyUps.Dequeue() : KeyCode.None;
        }

        public static Touch[] touches
        {
            get
            {
                return current;
            }
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return currentKeyUp == key;
        }
    }
}
