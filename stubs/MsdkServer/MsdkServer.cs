// Stand-in for MSDK's relation and share service and for the game's web server (not the real
// ones): a small HTTP server on this machine. The game reaches it through http_proxy, so the code's
// fixed addresses are never called. Each answer is computed from the request and the data file of
// users: {"users": {"<openid>": {"token", "nickName", "gender", "figureurl_qq", "sex", "provice",
// "city", "picture", "is_qq_vip", "qq_vip_level", "is_qq_year_vip", "qqFriends": [openids],
// "wxFriends": [openids], "game": {RoleId, RoleName, ...}, "starsSent": {"<openid>": count}}}}.
// Usage: MsdkServer <port> <data file>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public static class MsdkServer
{
    public static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args[1]);
        Console.WriteLine("MSDK and web server stand-in on port " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string dataFile)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(() => Answer(context, dataFile));
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context, string dataFile)
    {
        var request = context.Request;
        string body = new StreamReader(request.InputStream).ReadToEnd();
        var users = JsonNode.Parse(File.ReadAllText(dataFile))["users"].AsObject();
        JsonNode answer;
        try
        {
            answer = request.Url.AbsolutePath.StartsWith("/relation/") || request.Url.AbsolutePath.StartsWith("/share/")
                ? Msdk(request.Url.AbsolutePath, request.QueryString["openid"], JsonNode.Parse(body), users)
                : WebServer(body, users);
        }
        catch (Exception e)
        {
            context.Response.StatusCode = 400;
            answer = new JsonObject { ["ret"] = -1, ["msg"] = e.Message };
        }
        Console.WriteLine("[MsdkServer] " + request.HttpMethod + " " + request.Url + " -> " + answer.ToJsonString());
        byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    static JsonArray Each(JsonNode ids, JsonObject users, Func<string, JsonNode, JsonObject> make) =>
        new JsonArray(ids.AsArray().Select(id => (string)id).Where(users.ContainsKey).Select(id => (JsonNode)make(id, users[id])).ToArray());

    /// <summary>The MSDK paths: the caller's open id comes in the query, its access token in the body.</summary>
    static JsonNode Msdk(string path, string openid, JsonNode req, JsonObject users)
    {
        var self = users[openid ?? ""];
        if (self == null || (string)self["token"] != (string)(req["accessToken"] ?? req["access_token"]))
            return new JsonObject { ["ret"] = -1, ["msg"] = "invalid openid or access token" };
        JsonNode lists = path switch
        {
            "/relation/qqfriends_detail/" => Each(self["qqFriends"], users, (id, u) => new JsonObject
                { ["openid"] = id, ["nickName"] = u["nickName"]?.DeepClone(), ["gender"] = u["gender"]?.DeepClone(), ["figureurl_qq"] = u["figureurl_qq"]?.DeepClone() }),
            "/relation/qqfriends_vip/" => Each(req["fopenids"], users, (id, u) => new JsonObject
                { ["openid"] = id, ["is_qq_vip"] = (int?)u["is_qq_vip"] ?? 0, ["qq_vip_level"] = (int?)u["qq_vip_level"] ?? 0, ["is_qq_year_vip"] = (int?)u["is_qq_year_vip"] ?? 0 }),
            "/relation/wxfriends_profile/" => Each(self["wxFriends"], users, (id, u) => new JsonObject
                { ["openid"] = id, ["sex"] = (int?)u["sex"] ?? 0, ["provice"] = u["provice"]?.DeepClone(), ["city"] = u["city"]?.DeepClone(), ["picture"] = u["picture"]?.DeepClone() }),
            "/relation/qqstrange_profile/" => Each(req["vcopenid"], users, (id, u) => new JsonObject
                { ["openid"] = id, ["qqpicture40"] = (string)u["figureurl_qq"] + "40" }),
            "/relation/wxprofile/" => Each(req["openids"], users, (id, u) => new JsonObject
                { ["openid"] = id, ["picture"] = u["picture"]?.DeepClone() }),
            "/share/qq/" => null,
            _ => throw new ArgumentException("unknown path " + path),
        };
        string msg = lists == null ? "shared with " + req["fopenids"].AsArray().Count + " friends" : "success";
        return new JsonObject { ["ret"] = 0, ["msg"] = msg, ["is_lost"] = "0", ["lists"] = lists };
    }

    /// <summary>The game web server's form posts: cmd 3 friends' game data and stars, cmd 9 Wx share.</summary>
    static JsonNode WebServer(string body, JsonObject users)
    {
        var form = body.Split('&').Select(f => f.Split('=')).ToDictionary(f => f[0], f => Uri.UnescapeDataString(f[1]));
        var content = JsonNode.Parse(form["content"]);
        switch (form["cmd"])
        {
            case "3":
                string self = (string)content["selfOpenID"];
                var players = content["allOpenID"].AsArray().Select(id => (string)id).Where(id => users[id]?["game"] != null).ToList();
                return new JsonObject
                {
                    ["selfOpenID"] = self,
                    ["friendInfo"] = new JsonArray(players.Select(id =>
                    {
                        var game = users[id]["game"].DeepClone();
                        game["OpenId"] = id;
                        return game;
                    }).ToArray()),
                    ["starList"] = new JsonArray(players.Where(id => users[id]["starsSent"]?[self] != null).Select(id => (JsonNode)new JsonObject
                    {
                        ["friendOpenID"] = id,
                        ["friendPlayerID"] = users[id]["game"]["RoleId"].DeepClone(),
                        ["roleName"] = users[id]["game"]["RoleName"].DeepClone(),
                        ["friendSentStarNum"] = users[id]["starsSent"][self].DeepClone(),
                        ["alreadyRev"] = false,
                    }).ToArray()),
                };
            case "9":
                return new JsonObject { ["ret"] = 0, ["msg"] = "shared with " + (string)content["fopenid"] };
            default:
                throw new ArgumentException("unknown cmd " + form["cmd"]);
        }
    }
}
