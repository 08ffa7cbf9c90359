// Stand-in for the UCSS HTTP helper asset (UCSS.HTTP, the Ucss callbacks and Ucss.UCSSconfig) that
// SocialNetworkingManager downloads avatars with. A request is a transaction with an id: it is fetched in
// the frame loop after the call returns (as the asset's own object in the scene does) with the Unity
// stand-in's WWW, and answered with a Texture2D of the bytes, the error, or the time-out when the answer
// took longer than the time allowed. A transaction removed before then is not answered.
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Ucss;

namespace Ucss
{
    public delegate void EventHandlerHTTPTexture(Texture2D texture, string transactionId);
    public delegate void EventHandlerServiceError(string error, string transactionId);
    public delegate void EventHandlerServiceTimeOut(string transactionId);

    public static class UCSSconfig
    {
        /// <summary>The asset's default time for a request, in seconds; the game sets it, and every request
        /// it makes gives its own time.</summary>
        public static int requestDefaultTimeOut;
    }
}

namespace UCSS
{
    public static class HTTP
    {
        static int lastTransaction;
        static HTTPComponent component;

        public static string GetTexture(string url, EventHandlerHTTPTexture onTexture, EventHandlerServiceError onError,
            EventHandlerServiceTimeOut onTimeOut, int timeOut)
        {
            string id = "ucss-" + (++lastTransaction);
            if (component == null)
            {
                GameObject go = new GameObject("UCSS");
                Object.DontDestroyOnLoad(go);
                component = go.AddComponent<HTTPComponent>();
            }
            component.pending.Add(new KeyValuePair<string, System.Action>(id, () =>
            {
                Stopwatch clock = Stopwatch.StartNew();
                WWW www = new WWW(url);
                if (clock.Elapsed.TotalSeconds > timeOut)
                {
                    onTimeOut(id);
                }
                else if (www.error != null)
                {
                    onError(www.error, id);
                }
                else
                {
                    Texture2D texture = new Texture2D(2, 2);
                    onTexture(texture.LoadImage(www.bytes) ? texture : null, id);
                }
            }));
            return id;
        }

        public static void RemoveTransaction(string transactionId)
        {
            if (component != null)
            {
                component.pending.RemoveAll(p => p.Key == transactionId);
            }
        }

        /// <summary>Runs the open transactions in the frame loop, oldest first.</summary>
        sealed class HTTPComponent : MonoBehaviour
        {
            internal readonly List<KeyValuePair<string, System.Action>> pending = new List<KeyValuePair<string, System.Action>>();

            void Update()
            {
                while (pending.Count > 0)
                {
                    System.Action run = pending[0].Value;
                    pending.RemoveAt(0);
                    run();
                }
            }
        }
    }
}
