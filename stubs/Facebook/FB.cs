// Stand-in for the Facebook SDK 6 for Unity (FB, FBResult, Facebook.HttpMethod, Facebook.FacebookDelegate):
// a sign-in service with one local profile. The profile, its friends and its invitable friends are the data
// file Facebook/profile.json next to this assembly (or the file the FB_PROFILE setting, an environment
// variable, names). Login signs that profile in with a token the stand-in makes up for it; the session is
// kept in a file under Application.persistentDataPath, as the SDK keeps it on the device, so a new start is
// still logged in until Logout. API answers the Graph queries on "me" from the data file in the Graph's JSON
// shape; AppRequest and Feed succeed and write what was sent to the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod
    {
        GET
    }

    public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    static string userId = "";
    static string accessToken = "";
    static int lastRequest;

    public static bool IsInitialized { get; private set; }

    public static bool IsLoggedIn
    {
        get { return accessToken != ""; }
    }

    public static string AccessToken
    {
        get { return accessToken; }
    }

    public static string UserId
    {
        get { return userId; }
    }

    static string SessionPath
    {
        get { return Path.Combine(Application.persistentDataPath, "facebook-session.json"); }
    }

    static JsonObject Profile()
    {
        string path = Environment.GetEnvironmentVariable("FB_PROFILE");
        if (string.IsNullOrEmpty(path))
        {
            path = Path.Combine(Path.GetDirectoryName(typeof(FB).Assembly.Location), "Facebook", "profile.json");
        }
        return JsonNode.Parse(File.ReadAllText(path)).AsObject();
    }

    static string Name(JsonObject person)
    {
        return string.Join(" ", new[] { (string)person["first_name"], (string)person["last_name"] }.Where(s => !string.IsNullOrEmpty(s)));
    }

    /// <summary>Restores the session saved on the device, then calls back.</summary>
    public static void Init(Action onInitComplete)
    {
        userId = "";
        accessToken = "";
        if (File.Exists(SessionPath))
        {
            JsonObject session = JsonNode.Parse(File.ReadAllText(SessionPath)).AsObject();
            userId = (string)session["user_id"];
            accessToken = (string)session["access_token"];
        }
        IsInitialized = true;
        Debug.Log("Facebook: initialized, " + (IsLoggedIn ? "logged in as " + userId : "not logged in"));
        onInitComplete();
    }

    public static void Login(string scope, Facebook.FacebookDelegate callback)
    {
        JsonObject profile = Profile();
        userId = (string)profile["id"];
        accessToken = "local-" + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SessionPath, new JsonObject { ["user_id"] = userId, ["access_token"] = accessToken }.ToJsonString());
        Debug.Log("Facebook: logged in as " + userId + " (" + Name(profile) + "), permissions " + scope);
        callback(new FBResult(new JsonObject { ["is_logged_in"] = true, ["user_id"] = userId, ["access_token"] = accessToken }.ToJsonString(), null));
    }

    /// <summary>Signs out and forgets the saved session.</summary>
    public static void Logout()
    {
        userId = "";
        accessToken = "";
        File.Delete(SessionPath);
        Debug.Log("Facebook: logged out");
    }

    /// <summary>Answers a Graph query on "me" ("me?fields=..." with fields, edges such as friends{...} or
    /// invitable_friends.limit(n), and picture) from the data file.</summary>
    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback)
    {
        Debug.Log("Facebook: Graph " + method + " " + query);
        if (!IsLoggedIn)
        {
            callback(new FBResult(null, "An active access token must be used to query information about the current user."));
            return;
        }
        string[] pathAndQuery = Uri.UnescapeDataString(query).Split(new[] { '?' }, 2);
        if (pathAndQuery[0] != "me")
        {
            callback(new FBResult(null, "Unsupported get request: " + pathAndQuery[0]));
            return;
        }
        string fields = pathAndQuery.Length < 2 ? null : pathAndQuery[1].Split('&')
            .Where(p => p.StartsWith("fields=", StringComparison.Ordinal)).Select(p => p.Substring(7)).FirstOrDefault();
        List<string> unknown = new List<string>();
        JsonObject answer = Fields(Profile(), fields ?? "id,name", unknown);
        callback(unknown.Count > 0
            ? new FBResult(null, "(#100) Tried accessing nonexisting field (" + unknown[0] + ")")
            : new FBResult(answer.ToJsonString(), null));
    }

    /// <summary>The asked fields of a person; an edge without its own field list gives the Graph's default
    /// fields of its entries.</summary>
    static JsonObject Fields(JsonObject person, string fields, List<string> unknown)
    {
        JsonObject result = new JsonObject();
        foreach (string field in SplitFields(fields))
        {
            int brace = field.IndexOf('{');
            string[] head = (brace < 0 ? field : field.Substring(0, brace)).Split('.');
            string subFields = brace < 0 ? null : field.Substring(brace + 1, field.Length - brace - 2);
            string name = head[0];
            JsonArray edge = person[name] as JsonArray;
            if (name == "name")
            {
                result["name"] = Name(person);
            }
            else if (name == "picture")
            {
                result["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = (string)person["picture"] } };
            }
            else if (edge != null)
            {
                string limit = head.Skip(1).Where(m => m.StartsWith("limit(", StringComparison.Ordinal)).Select(m => m.Substring(6, m.Length - 7)).FirstOrDefault();
                JsonArray data = new JsonArray();
                foreach (JsonObject other in edge.Take(limit == null ? edge.Count : int.Parse(limit)))
                {
                    data.Add(Fields(other, subFields ?? (name == "invitable_friends" ? "id,name,picture" : "id,name"), unknown));
                }
                result[name] = new JsonObject { ["data"] = data };
            }
            else if (person[name] != null)
            {
                result[name] = person[name].DeepClone();
            }
            else
            {
                unknown.Add(name);
            }
        }
        if (!result.ContainsKey("id"))
        {
            result["id"] = (string)person["id"];
        }
        return result;
    }

    /// <summary>Splits a field list at the commas that are not inside (...) or {...}.</summary>
    static IEnumerable<string> SplitFields(string fields)
    {
        int depth = 0;
        int start = 0;
        for (int i = 0; i <= fields.Length; i++)
        {
            if (i == fields.Length || (fields[i] == ',' && depth == 0))
            {
                if (i > start)
                {
                    yield return fields.Substring(start, i - start);
                }
                start = i + 1;
            }
            else if (fields[i] == '(' || fields[i] == '{')
            {
                depth++;
            }
            else if (fields[i] == ')' || fields[i] == '}')
            {
                depth--;
            }
        }
    }

    /// <summary>Sends an app request to the given friends; the answer names the request and its receivers.</summary>
    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients,
        string data, string title, Facebook.FacebookDelegate callback)
    {
        string request = (++lastRequest).ToString();
        Debug.Log("Facebook: app request " + request + " \"" + title + "\" from " + userId + " to " + string.Join(",", to)
            + ": \"" + message + "\", data " + data);
        JsonArray receivers = new JsonArray(to.Select(id => (JsonNode)id).ToArray());
        callback(new FBResult(new JsonObject { ["request"] = request, ["to"] = receivers }.ToJsonString(), null));
    }

    /// <summary>Posts to the feed; the answer names the post under the "request" key, where the game's
    /// share callback reads success.</summary>
    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
        string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties,
        Facebook.FacebookDelegate callback)
    {
        string post = userId + "_" + (++lastRequest);
        Debug.Log("Facebook: feed post " + post + " to " + (string.IsNullOrEmpty(toId) ? userId : toId) + ": \"" + linkName
            + "\", caption \"" + linkCaption + "\", link " + link + ", picture " + picture);
        callback(new FBResult(new JsonObject { ["request"] = post }.ToJsonString(), null));
    }
}
