// Stand-in for the Tapjoy SDK for Unity (TapjoyUnity.Tapjoy, TJPlacement, TJActionRequest). By this
// project's rule an ad that is asked for is ready and, when shown, is watched to the end: Connect succeeds,
// RequestContent makes the placement's content ready, ShowContent shows it and the content is dismissed on
// the next frame (as the SDK's own object in the scene would pass it on); shown content is used up until it
// is asked for again. Each step is written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;

        public static bool IsConnected { get; private set; }

        public static void Connect()
        {
            IsConnected = true;
            Debug.Log("Tapjoy: connected");
            if (OnConnectSuccess != null)
            {
                OnConnectSuccess();
            }
        }

        public static void SetUserID(string userId)
        {
            Debug.Log("Tapjoy: user id " + userId);
        }
    }

    /// <summary>An action the content asks the game for; the stand-in's content asks for none.</summary>
    public class TJActionRequest
    {
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
        public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

        static TapjoyComponent component;

        readonly string name;
        bool contentReady;

        TJPlacement(string name)
        {
            this.name = name;
        }

        public static TJPlacement CreatePlacement(string name)
        {
            return new TJPlacement(name);
        }

        public void RequestContent()
        {
            contentReady = true;
            Debug.Log("Tapjoy: placement \"" + name + "\" content ready");
            Raise(OnRequestSuccess);
            Raise(OnContentReady);
        }

        public bool IsContentReady()
        {
            return contentReady;
        }

        public void ShowContent()
        {
            if (!contentReady)
            {
                return;
            }
            contentReady = false;
            Debug.Log("Tapjoy: placement \"" + name + "\" content shown");
            Raise(OnContentShow);
            if (component == null)
            {
                GameObject go = new GameObject("TapjoyUnity");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<TapjoyComponent>();
            }
            component.shown.Enqueue(this);
        }

        void Raise(Action<TJPlacement> handlers)
        {
            if (handlers != null)
            {
                handlers(this);
            }
        }

        /// <summary>Dismisses the shown content, watched to the end, in the frame loop.</summary>
        sealed class TapjoyComponent : MonoBehaviour
        {
            internal readonly Queue<TJPlacement> shown = new Queue<TJPlacement>();

            void Update()
            {
                while (shown.Count > 0)
                {
                    TJPlacement placement = shown.Dequeue();
                    Debug.Log("Tapjoy: placement \"" + placement.name + "\" content watched and dismissed");
                    placement.Raise(OnContentDismiss);
                }
            }
        }
    }
}
