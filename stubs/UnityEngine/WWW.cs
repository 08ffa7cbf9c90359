// Stand-in for the Unity engine's WWW and WWWForm: real HTTP(S) and file:// requests, fetched before the
// constructor returns and, as in Unity, done from the next frame on. The device has no other network:
// the setting UNITY_WWW_MAP (an environment variable, "fromPrefix=toPrefix;..." ) points the servers the
// code names at this machine (a file:// folder or a server on 127.0.0.1); any other address that is not
// loopback fails as an unreachable host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        byte[] content = new byte[0];
        readonly int frame = Time.frameCount;

        public string error { get; private set; }

        /// <summary>As in Unity, a request is never done in the frame that made it.</summary>
        public bool isDone
        {
            get { return Time.frameCount > frame; }
        }

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            string target = Map(url);
            try
            {
                Uri uri = new Uri(target);
                if (uri.IsFile)
                {
                    content = File.ReadAllBytes(uri.LocalPath);
                }
                else if (!uri.IsLoopback)
                {
                    error = "Cannot resolve destination host";
                }
                else
                {
                    HttpResponseMessage response = form == null
                        ? client.GetAsync(uri).GetAwaiter().GetResult()
                        : client.PostAsync(uri, new FormUrlEncodedContent(form.fields)).GetAwaiter().GetResult();
                    content = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        /// <summary>The address after the UNITY_WWW_MAP setting; a plain local path becomes a file:// address.</summary>
        static string Map(string url)
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_WWW_MAP") ?? "";
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0 && url.StartsWith(entry.Substring(0, eq), StringComparison.Ordinal))
                {
                    return entry.Substring(eq + 1) + url.Substring(eq);
                }
            }
            return Path.IsPathRooted(url) ? new Uri(url).AbsoluteUri : url;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(content); }
        }

        /// <summary>The Unity 4 name of text.</summary>
        public string data
        {
            get { return text; }
        }

        public byte[] bytes
        {
            get { return content; }
        }

        public void Dispose()
        {
        }
    }
}
