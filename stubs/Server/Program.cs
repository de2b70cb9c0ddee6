// Stand-in server: one small HTTP program on 127.0.0.1 standing in for the outside servers the
// scripts call. The engine's web-request stand-in sends every request for a `https://*.example`
// host here, keeping path and query, so all hosts share one set of paths:
//
//   GET  /                              connection check (app-server.example): 200 while the server is up.
//   POST /api/v3/auth/registration      sign-up: fields name, email, password. Stores the user
//                                       (users.json in the data folder, salted PBKDF2 password
//                                       hash) and answers {"success":true,"token":"...","hasKey":false};
//                                       a second sign-up with the same e-mail answers
//                                       {"success":false,"message":"The email has already been taken."}.
//   POST /api/v3/auth/login             sign-in: fields email, password. Checks the stored
//                                       password: {"success":true,"token":"...","hasKey":false},
//                                       else {"success":false,"message":"Authentication failed."}.
//   POST /api/v2/token/verify           licence server, always refuses: {"success":false,"message":...}
//                                       ("Authentication failed." for a token it never issued,
//                                       "The token field is required." when none is sent).
//   POST /api/v3/key/registration       licence server, always refuses ("Token mismatch." for a
//                                       token it never issued, else "The activation key is not valid.").
//   POST /api/v2/key/info               licence server, always refuses.
//   POST /api/v3/product/version        update server: {"version":newest,"windows_beta":link of the
//                                       newest,"download":[{"version","link","linkType"}, newest first]}
//                                       (no "success" field: the caller reads one as a failure).
//   GET  /downloads/{file}              the update file the version list links to (written by the
//                                       server into its data folder at start). The links are
//                                       http://127.0.0.1:PORT/... because the scripts download
//                                       with System.Net.WebClient, which the engine stand-in does
//                                       not redirect.
//   POST /api/physics/check/status      translations server: {"physics_interface_translation":"yyyy-MM-dd HH:mm:ss"},
//                                       the date the server's data folder was made.
//   POST /api/physics/get/translations  translations server: no new translations: {"lang":[],"TextField":[]}.
//   POST /api/wd/password/reset         password reset (accounts.example): field email.
//                                       {"success":true,"message":...} for a stored user, else
//                                       {"success":false,"message":...}.
//
// Every refusal is an HTTP 200 with "success" false: the scripts turn any HTTP error status into a
// network error before they read the message. Other paths and methods answer 404. POST fields are
// read from a url-encoded body, as the scripts' forms send them. The server answers one request
// at a time and prints one line per request to standard output; its first line names the address.
//
// Settings (command line first, then environment):
//   --port N            LAB_SERVER_PORT          port on 127.0.0.1 (default 5080; 0 = a free port,
//                                                printed on the first line).
//   --data DIR          LAB_SERVER_DATA          data folder for users.json and the update files
//                                                (default: a new temporary folder, removed on stop).
//   --versions LIST     LAB_SERVER_VERSIONS      the versions the update route offers, such as
//                                                "1.0.0,1.1.0" (default "1.0.0").
//   --smtp N            LAB_SMTP_PORT            also the SMTP stand-in (Smtp.cs) on this port of
//                                                127.0.0.1 (0 = a free one), mail kept in DATA/mail;
//                                                its address is printed on the second line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace LabServer
{
    public class VersionEntry
    {
        public string Version, Link, LinkType, FilePath;
    }

    public static class Program
    {
        private record Reply(int Status, string Json, string FilePath = null);

        private const int UpdateFileSize = 256 * 1024;

        private static readonly JsonSerializerOptions ReplyOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static UserStore _store;
        private static List<VersionEntry> _versions;
        private static string _baseUrl;

        public static int Main(string[] args)
        {
            var settings = new Dictionary<string, string>
            {
                ["--port"] = Environment.GetEnvironmentVariable("LAB_SERVER_PORT"),
                ["--data"] = Environment.GetEnvironmentVariable("LAB_SERVER_DATA"),
                ["--versions"] = Environment.GetEnvironmentVariable("LAB_SERVER_VERSIONS"),
                ["--smtp"] = Environment.GetEnvironmentVariable("LAB_SMTP_PORT"),
            };
            for (var i = 0; i < args.Length; i++)
            {
                var option = args[i].Split('=', 2);
                if (!settings.ContainsKey(option[0]) || option.Length == 1 && i + 1 >= args.Length)
                {
                    Console.Error.WriteLine("usage: Server [--port N] [--data DIR] [--versions LIST] [--smtp N]");
                    return 2;
                }
                settings[option[0]] = option.Length == 2 ? option[1] : args[++i];
            }

            var temporary = string.IsNullOrEmpty(settings["--data"]);
            var dataFolder = temporary ? Directory.CreateTempSubdirectory("lab-server-").FullName : Path.GetFullPath(settings["--data"]);
            var listener = new HttpListener();
            try
            {
                var port = string.IsNullOrEmpty(settings["--port"]) ? 5080 : int.Parse(settings["--port"]);
                if (port == 0)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                _baseUrl = "http://127.0.0.1:" + port;
                _store = new UserStore(dataFolder);
                _versions = ReadVersions(string.IsNullOrEmpty(settings["--versions"]) ? "1.0.0" : settings["--versions"], dataFolder);
                listener.Prefixes.Add(_baseUrl + "/");
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot start: " + e.Message);
                if (temporary) Directory.Delete(dataFolder, true);
                return 1;
            }

            void Stop(PosixSignalContext context)
            {
                context.Cancel = true;
                listener.Stop();
            }

            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);
            Console.WriteLine("stand-in server listening on " + _baseUrl + "/ (data " + dataFolder + ", " + _store.UserCount +
                              " users, versions " + string.Join(",", _versions.Select(v => v.Version)) + ")");
            if (!string.IsNullOrEmpty(settings["--smtp"]))
                Console.WriteLine("stand-in SMTP listening on 127.0.0.1:" + ((IPEndPoint)Smtp.Start(int.Parse(settings["--smtp"]),
                    Path.Combine(dataFolder, "mail")).LocalEndpoint).Port + " (mail kept in " + Path.Combine(dataFolder, "mail") + ")");
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { break; }
                Handle(context);
            }
            listener.Close();
            if (temporary) Directory.Delete(dataFolder, true);
            Console.WriteLine("stand-in server stopped");
            return 0;
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            Reply reply;
            try
            {
                reply = Route(request.HttpMethod, request.Url.AbsolutePath.TrimEnd('/'), ReadFields(request));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
                reply = Refusal(500, "Server error.");
            }
            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                byte[] bytes;
                if (reply.FilePath != null)
                {
                    response.ContentType = "application/octet-stream";
                    response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(reply.FilePath) + "\"");
                    bytes = File.ReadAllBytes(reply.FilePath);
                }
                else
                {
                    response.ContentType = "application/json; charset=utf-8";
                    bytes = Encoding.UTF8.GetBytes(reply.Json);
                }
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes);
                response.Close();
            }
            catch (Exception e)
            {
                // The client went away, or the listener itself has answered (411 to a POST without a length).
                Console.WriteLine("reply not sent: " + e.Message);
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + request.HttpMethod + " " + request.Url.PathAndQuery +
                              " -> " + reply.Status + " " + Shorten(reply.FilePath != null ? Path.GetFileName(reply.FilePath) : reply.Json));
        }

        private static string Shorten(string text) => text.Length > 120 ? text.Substring(0, 120) + "..." : text;

        // The fields of a url-encoded body.
        private static Dictionary<string, string> ReadFields(HttpListenerRequest request)
        {
            var fields = new Dictionary<string, string>();
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            foreach (var pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var field = pair.Split('=', 2);
                fields[WebUtility.UrlDecode(field[0])] = field.Length == 2 ? WebUtility.UrlDecode(field[1]) : "";
            }
            return fields;
        }

        private static Reply Route(string method, string path, Dictionary<string, string> fields)
        {
            string Field(string name) => fields.TryGetValue(name, out var value) ? value : null;
            var knownToken = _store.IsKnownToken(Field("token"));
            if (method == "GET" && path == "")
                return Ok(new JsonObject { ["success"] = true, ["message"] = "Server is up." });
            if (method == "GET" && path.StartsWith("/downloads/", StringComparison.Ordinal))
            {
                var entry = _versions.FirstOrDefault(v => v.FilePath != null && "/downloads/" + Path.GetFileName(v.FilePath) == path);
                return entry != null ? new Reply(200, null, entry.FilePath) : Refusal(404, "Not found.");
            }
            if (method != "POST") return Refusal(404, "Not found.");
            switch (path)
            {
                case "/api/v3/auth/registration":
                    return SignedIn(_store.Register(Field("name"), Field("email"), Field("password")), "The email has already been taken.");
                case "/api/v3/auth/login":
                    return SignedIn(_store.Login(Field("email"), Field("password")), "Authentication failed.");
                // The licence server of the stand-in never grants a key.
                case "/api/v2/token/verify":
                case "/api/v2/key/info":
                    return Refusal(200, knownToken ? "No activation key is registered for this account."
                        : Field("token") == null ? "The token field is required." : "Authentication failed.");
                case "/api/v3/key/registration":
                    return Refusal(200, knownToken ? "The activation key is not valid." : "Token mismatch.");
                case "/api/v3/product/version":
                    var download = new JsonArray();
                    foreach (var v in _versions)
                        download.Add(new JsonObject { ["version"] = v.Version, ["link"] = v.Link, ["linkType"] = v.LinkType });
                    return Ok(new JsonObject { ["version"] = _versions[0].Version, ["windows_beta"] = _versions[0].Link, ["download"] = download });
                case "/api/physics/check/status":
                    // Nothing has changed since the server's data folder was made.
                    return Ok(new JsonObject { ["physics_interface_translation"] = _store.CreatedAt });
                case "/api/physics/get/translations":
                    return Ok(new JsonObject { ["lang"] = new JsonArray(), ["TextField"] = new JsonArray() });
                case "/api/wd/password/reset":
                    return _store.IsUser(Field("email"))
                        ? Ok(new JsonObject { ["success"] = true, ["message"] = "We have emailed your password reset link." })
                        : Refusal(200, "We can't find a user with that email address.");
            }
            return Refusal(404, "Not found.");
        }

        private static Reply Ok(JsonObject body) => new Reply(200, body.ToJsonString(ReplyOptions));

        private static Reply SignedIn(string token, string refusal) =>
            token == null ? Refusal(200, refusal) : Ok(new JsonObject { ["success"] = true, ["token"] = token, ["hasKey"] = false });

        /// <summary>The refusal shape the scripts parse: success false and a message.</summary>
        private static Reply Refusal(int status, string message) =>
            new Reply(status, new JsonObject { ["success"] = false, ["message"] = message }.ToJsonString(ReplyOptions));

        // The version list, newest first (the scripts take the first entry as the latest release);
        // each version gets an update file in the data folder, served under /downloads/.
        private static List<VersionEntry> ReadVersions(string source, string dataFolder)
        {
            var entries = source.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(version => new VersionEntry { Version = version, LinkType = "windows_final" }).ToList();
            if (entries.Count == 0) throw new FormatException("no versions in " + source);
            entries.Sort((x, y) => CompareVersions(y.Version, x.Version));

            var folder = Path.Combine(dataFolder, "downloads");
            Directory.CreateDirectory(folder);
            foreach (var entry in entries)
            {
                var name = "update-" + Regex.Replace(entry.Version, "[^A-Za-z0-9.-]", "_") + ".bin";
                entry.FilePath = Path.Combine(folder, name);
                entry.Link = _baseUrl + "/downloads/" + name;
                var text = new StringBuilder();
                for (var line = 0; text.Length < UpdateFileSize; line++)
                    text.Append("stand-in update package, version ").Append(entry.Version).Append(", line ").Append(line.ToString("D6")).Append('\n');
                File.WriteAllText(entry.FilePath, text.ToString(0, UpdateFileSize));
            }
            return entries;
        }

        /// <summary>Compares versions such as "1.0.0", "1.2.0b3" or "2.0.1f1" part by part: numbers as
        /// numbers, and the release letters a (alpha) &lt; b (beta) &lt; f (final), below any number.</summary>
        public static int CompareVersions(string x, string y)
        {
            static List<long> Parts(string version) => Regex.Matches(version, "[0-9]+|[abfABF]")
                .Select(m => char.IsDigit(m.Value[0]) ? long.Parse(m.Value) : -10 + "abf".IndexOf(char.ToLowerInvariant(m.Value[0])))
                .ToList();
            List<long> left = Parts(x), right = Parts(y);
            for (var i = 0; i < Math.Max(left.Count, right.Count); i++)
            {
                var order = (i < left.Count ? left[i] : -1).CompareTo(i < right.Count ? right[i] : -1);
                if (order != 0) return order;
            }
            return 0;
        }
    }
}
