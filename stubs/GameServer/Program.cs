// Stands in for the game's progress-sync server, the one UpdateManager calls under
// https://game.example/br1/. It listens on http://127.0.0.1:<port>/br1/ and keeps what it is sent
// in <dataFolder>/users.json. Run: dotnet run --project stubs/GameServer -- <port> <dataFolder>
//   set_login.xml?fbid=&fbtoken=     issues a token for that fbid: <token>...</token>
//   set_public_user_info.json (POST) stores the posted fields for the token's fbid
//   get_public_user_info.json (POST) {"user_info":{...},"fbid":"..."} for the posted token or fbid
// The Facebook token is not checked with Facebook: nothing here calls an outside address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;
using System.Xml.Linq;

class Store
{
    public Dictionary<string, string> Tokens { get; set; } = new Dictionary<string, string>();
    public Dictionary<string, Dictionary<string, string>> Users { get; set; } = new Dictionary<string, Dictionary<string, string>>();
}

static class Program
{
    static string storePath;
    static Store store;

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        Directory.CreateDirectory(args[1]);
        storePath = Path.Combine(args[1], "users.json");
        store = File.Exists(storePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(storePath)) : new Store();

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/br1/");
        listener.Start();
        Console.WriteLine("Listening on http://127.0.0.1:" + port + "/br1/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            int status = 200;
            string body;
            try
            {
                body = Answer(context.Request, ref status);
            }
            catch (Exception e)
            {
                status = 500;
                body = e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = context.Request.Url.AbsolutePath.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static string Answer(HttpListenerRequest request, ref int status)
    {
        var form = HttpUtility.ParseQueryString(request.Url.Query);
        if (request.HasEntityBody)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            }
        }

        switch (request.Url.AbsolutePath)
        {
            case "/br1/set_login.xml":
                {
                    string fbid = form["fbid"];
                    if (string.IsNullOrEmpty(fbid))
                    {
                        status = 400;
                        return "<error>fbid is missing</error>";
                    }
                    // One token per user: a new login replaces the user's earlier token.
                    foreach (var old in store.Tokens.Where(t => t.Value == fbid).Select(t => t.Key).ToList())
                    {
                        store.Tokens.Remove(old);
                    }
                    string token = Guid.NewGuid().ToString("N");
                    store.Tokens[token] = fbid;
                    Save();
                    return "<token>" + token + "</token>";
                }
            case "/br1/set_public_user_info.json":
                {
                    string fbid;
                    if (!store.Tokens.TryGetValue(form["token"] ?? "", out fbid))
                    {
                        status = 401;
                        return "{\"error\":\"unknown token\"}";
                    }
                    Dictionary<string, string> user;
                    if (!store.Users.TryGetValue(fbid, out user))
                    {
                        user = new Dictionary<string, string>();
                        store.Users[fbid] = user;
                    }
                    foreach (string key in form.AllKeys.Where(k => k != null && k != "token"))
                    {
                        user[key] = form[key];
                    }
                    if (form["PlayerSettings"] != null)
                    {
                        // The game reads the unlocked skins back as comma-separated keys whose last
                        // character is the skin index; they are taken from the posted settings.
                        var settings = XDocument.Parse(form["PlayerSettings"]).Root.Elements()
                            .Select(e => new { Key = (string)e.Element("Key"), Value = (string)e.Element("Value") }).ToList();
                        user["BikeSkins"] = string.Join(",", settings.Where(s => s.Key != null && s.Key.StartsWith("k_BuyedTransportBase_") && s.Value != "0").Select(s => s.Key));
                        user["PlayerSkins"] = string.Join(",", settings.Where(s => s.Key != null && s.Key.StartsWith("k_BuyedPlayerSkin_") && s.Value != "0").Select(s => s.Key));
                    }
                    Save();
                    return "{\"result\":\"ok\"}";
                }
            case "/br1/get_public_user_info.json":
                {
                    // The player's own data comes by token, a friend's score by fbid.
                    string fbid = form["fbid"];
                    if (fbid == null)
                    {
                        store.Tokens.TryGetValue(form["token"] ?? "", out fbid);
                    }
                    Dictionary<string, string> user = null;
                    if (fbid != null)
                    {
                        store.Users.TryGetValue(fbid, out user);
                    }
                    var answer = new Dictionary<string, object>
                    {
                        { "user_info", user ?? new Dictionary<string, string>() },
                        { "fbid", fbid ?? "" }
                    };
                    return JsonSerializer.Serialize(answer, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
                }
            default:
                status = 404;
                return "{\"error\":\"not found\"}";
        }
    }

    static void Save()
    {
        File.WriteAllText(storePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
    }
}
