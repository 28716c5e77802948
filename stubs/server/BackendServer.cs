// Stand-in for the launcher's web backend: login, events, game catalogue and game zips over HttpListener.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public class BackendServer
{
    readonly string data;
    readonly Dictionary<string, string> routes = new Dictionary<string, string>(); // path -> endpoint name
    readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
    readonly ConcurrentDictionary<string, JObject> plans = new ConcurrentDictionary<string, JObject>();
    HttpListener listener;
    public string Prefix { get; }

    public BackendServer(string dataFolder)
    {
        data = dataFolder;
        var urls = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "api_endpoints.json")));
        foreach (var p in urls.Properties()) routes[new Uri((string)p.Value).AbsolutePath] = p.Name;
        Prefix = new Uri((string)urls["login"]).GetLeftPart(UriPartial.Authority) + "/";
    }

    public void Start()
    {
        var l = listener = new HttpListener();
        l.Prefixes.Add(Prefix);
        l.Start();
        Task.Run(async () =>
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        });
    }

    public void Stop() { listener?.Close(); listener = null; }

    public void SetPlan(string username, string name, string status) =>
        plans[username] = new JObject { ["user_id"] = username, ["subscription_name"] = name, ["subscription_status"] = status };

    void Handle(HttpListenerContext ctx)
    {
        var res = ctx.Response;
        try
        {
            var (status, type, body) = Route(ctx.Request);
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = body.Length;
            if (ctx.Request.HttpMethod != "HEAD") res.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Backend stand-in: " + e.Message);
            try { res.StatusCode = 500; } catch { }
        }
        finally { try { res.Close(); } catch { } }
    }

    (int, string, byte[]) Route(HttpListenerRequest req)
    {
        string path = req.Url.AbsolutePath, m = req.HttpMethod;
        bool get = m == "GET" || m == "HEAD";
        routes.TryGetValue(path, out var key);
        if (key == "login" && m == "POST") return Login(req);
        if (key == "events" && get) return Events(req);
        if (key == "downloadGameData" && get)
            return Json(200, File.ReadAllText(D("catalogue.json")).Replace("\"files/", "\"" + Prefix + "files/"));
        if ((key == "website" || key == "help") && get)
            return (200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body><h1>Backend stand-in: " + key + "</h1></body></html>"));
        if (get && path.StartsWith("/files/")) return Files(Uri.UnescapeDataString(path.Substring(7)));
        return Error(404, "not found");
    }

    (int, string, byte[]) Login(HttpListenerRequest req)
    {
        JObject body = null;
        try { body = JObject.Parse(new StreamReader(req.InputStream, req.ContentEncoding).ReadToEnd()); } catch { }
        var u = Users().FirstOrDefault(x => body != null && (string)x["username"] == (string)body["username"]
                                            && (string)x["password"] == (string)body["password"]);
        if (u == null) return Error(403, "invalid username or password");
        var token = Guid.NewGuid().ToString("N");
        tokens[token] = (string)u["username"];
        return Json(200, new JObject { ["token"] = token, ["user_display_name"] = u["display_name"],
            ["user_nicename"] = u["nicename"], ["user_email"] = u["email"] }.ToString());
    }

    (int, string, byte[]) Events(HttpListenerRequest req)
    {
        var h = req.Headers["Authorization"] ?? "";
        if (!h.StartsWith("Bearer ") || !tokens.TryGetValue(h.Substring(7).Trim(), out var name)) return Error(403, "invalid token");
        var subs = new JArray();
        if (plans.TryGetValue(name, out var plan)) subs.Add(plan);
        var u = Users().FirstOrDefault(x => (string)x["username"] == name);
        return Json(200, new JObject { ["subscription"] = subs, ["events"] = u?["events"] ?? new JArray() }.ToString());
    }

    (int, string, byte[]) Files(string file)
    {
        if (file.EndsWith(".png")) return (200, "image/png", File.ReadAllBytes(D("blank.png")));
        if (file.EndsWith(".mp4")) return (200, "video/mp4", File.ReadAllBytes(D("blank.mp4")));
        int i = file.LastIndexOf('_');
        string name = i > 0 ? file.Substring(0, i) : "";
        string dir = D("packages", name);
        if (!file.EndsWith(".zip") || name == "" || name.StartsWith(".") || Path.GetFileName(name) != name || !Directory.Exists(dir))
            return Error(404, "no such package");
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                var e = zip.CreateEntryFromFile(f, name + "/" + Path.GetRelativePath(dir, f).Replace('\\', '/'));
                if (f.EndsWith(".exe")) e.ExternalAttributes = Convert.ToInt32("100755", 8) << 16;
            }
        return (200, "application/zip", ms.ToArray());
    }

    JArray Users() => JArray.Parse(File.ReadAllText(D("users.json")));
    string D(params string[] parts) => Path.Combine(new[] { data }.Concat(parts).ToArray());
    static (int, string, byte[]) Json(int status, string text) => (status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(text));
    static (int, string, byte[]) Error(int status, string message) => Json(status, new JObject { ["error"] = message }.ToString());
}
