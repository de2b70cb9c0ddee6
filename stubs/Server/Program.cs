// Stand-in server: one small HTTP program on 127.0.0.1 standing in for the outside servers the
// scripts call. The engine's web-request stand-in sends every request for a `https://*.example`
// host here, keeping path and query, so all hosts share one set of paths:
//
//   GET  /                              connection check (app-server.example): 200 while the server is up.
//   POST /api/v3/auth/registration      sign-up: fields app, name, email, password, checkUnique.
//                                       Stores the user (users.json in the data folder, salted
//                                       PBKDF2 password hash) and answers
//                                       {"success":true,"token":"...","hasKey":false};
//                                       a second sign-up with the same e-mail answers
//                                       {"success":false,"message":"The email has already been taken."}.
//   POST /api/v3/auth/login             sign-in: fields app, email, password. Checks the stored
//                                       password: {"success":true,"token":"...","hasKey":false},
//                                       else {"success":false,"message":"Authentication failed."}.
//   POST /api/v2/token/verify           licence server, always refuses: {"success":false,"message":...}
//                                       ("Authentication failed." for a token it never issued).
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
//                                       the date the translations last changed.
//   POST /api/physics/get/translations  translations server: the translations file, or, without
//                                       one, no new translations: {"lang":[],"TextField":[]}.
//   POST /api/wd/password/reset         password reset (accounts.example): field email.
//                                       {"success":true,"message":...} for a stored user, else
//                                       {"success":false,"message":...}.
//
// Every refusal is an HTTP 200 with "success" false: the scripts turn any HTTP error status into a
// network error before they read the message. Unknown paths answer 404, wrong methods 405.
// The server prints one line per request to standard output; its first line names the address.
// POST bodies may be url-encoded, multipart or JSON; a POST with no Content-Length at all is
// answered 411 by HttpListener itself.
//
// Settings (command line first, then environment):
//   --port N            LAB_SERVER_PORT          port on 127.0.0.1 (default 5080; 0 = a free port,
//                                                printed on the first line).
//   --data DIR          LAB_SERVER_DATA          data folder for users.json and the update files
//                                                (default: a new temporary folder, removed on stop).
//   --versions LIST     LAB_SERVER_VERSIONS      the versions the update route offers: a path to a
//                                                JSON file (["1.0.0","1.1.0"] or
//                                                [{"version":"1.1.0","linkType":"windows_final"}])
//                                                or a list such as "1.0.0,1.1.0" (default "1.0.0").
//   --translations FILE LAB_SERVER_TRANSLATIONS  a translations JSON file ({"lang":[...],"TextField":[...]})
//                                                to serve; its write time is the status date.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace LabServer
{
    public class VersionEntry
    {
        public string Version;
        public string Link;
        public string LinkType;
        public string FilePath;
    }

    public class Settings
    {
        public int Port = 5080;
        public string DataFolder;
        public bool IsTemporaryDataFolder;
        public string VersionsSource = "1.0.0";
        public string TranslationsFile;

        public static Settings Read(string[] args)
        {
            var settings = new Settings();

            var port = Environment.GetEnvironmentVariable("LAB_SERVER_PORT");
            var data = Environment.GetEnvironmentVariable("LAB_SERVER_DATA");
            var versions = Environment.GetEnvironmentVariable("LAB_SERVER_VERSIONS");
            var translations = Environment.GetEnvironmentVariable("LAB_SERVER_TRANSLATIONS");

            for (var i = 0; i < args.Length; i++)
            {
                var name = args[i];
                string value = null;
                var equals = name.IndexOf('=');
                if (name.StartsWith("--", StringComparison.Ordinal) && equals > 0)
                {
                    value = name.Substring(equals + 1);
                    name = name.Substring(0, equals);
                }

                if (name == "--help" || name == "-h")
                {
                    throw new ArgumentException("");
                }

                if (value == null)
                {
                    if (i + 1 >= args.Length)
                    {
                        throw new ArgumentException("missing value for " + name);
                    }

                    value = args[++i];
                }

                switch (name)
                {
                    case "--port": port = value; break;
                    case "--data": data = value; break;
                    case "--versions": versions = value; break;
                    case "--translations": translations = value; break;
                    default: throw new ArgumentException("unknown option " + name);
                }
            }

            if (!string.IsNullOrEmpty(port))
            {
                if (!int.TryParse(port, out settings.Port) || settings.Port < 0 || settings.Port > 65535)
                {
                    throw new ArgumentException("bad port " + port);
                }
            }

            settings.IsTemporaryDataFolder = string.IsNullOrEmpty(data);
            settings.DataFolder = settings.IsTemporaryDataFolder
                ? Directory.CreateTempSubdirectory("lab-server-").FullName
                : Path.GetFullPath(data);

            if (!string.IsNullOrEmpty(versions))
            {
                settings.VersionsSource = versions;
            }

            if (!string.IsNullOrEmpty(translations))
            {
                settings.TranslationsFile = Path.GetFullPath(translations);
            }

            return settings;
        }

        public const string Usage =
            "usage: Server [--port N] [--data DIR] [--versions FILE|LIST] [--translations FILE]\n" +
            "  environment: LAB_SERVER_PORT, LAB_SERVER_DATA, LAB_SERVER_VERSIONS, LAB_SERVER_TRANSLATIONS";
    }

    public static class Program
    {
        private const int UpdateFileSize = 256 * 1024;

        private static readonly JsonSerializerOptions ReplyOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static Settings _settings;
        private static UserStore _store;
        private static List<VersionEntry> _versions;
        private static string _baseUrl;

        public static int Main(string[] args)
        {
            try
            {
                _settings = Settings.Read(args);
            }
            catch (ArgumentException e)
            {
                if (e.Message != "")
                {
                    Console.Error.WriteLine(e.Message);
                }

                Console.Error.WriteLine(Settings.Usage);
                return e.Message == "" ? 0 : 2;
            }

            var port = _settings.Port == 0 ? FindFreePort() : _settings.Port;
            _baseUrl = "http://127.0.0.1:" + port;

            try
            {
                _store = new UserStore(_settings.DataFolder);
                _versions = ReadVersions(_settings.VersionsSource);
                WriteUpdateFiles();
                if (_settings.TranslationsFile != null)
                {
                    // Read once now so a broken file stops the start instead of a later request.
                    JsonNode.Parse(File.ReadAllText(_settings.TranslationsFile));
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException || e is FormatException)
            {
                Console.Error.WriteLine("cannot start: " + e.Message);
                RemoveTemporaryDataFolder();
                return 1;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add(_baseUrl + "/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine("cannot listen on " + _baseUrl + ": " + e.Message);
                RemoveTemporaryDataFolder();
                return 1;
            }

            using var stopping = new CancellationTokenSource();
            void Stop(PosixSignalContext context)
            {
                context.Cancel = true;
                stopping.Cancel();
            }

            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);

            Console.WriteLine("stand-in server listening on " + _baseUrl + "/ (data " + _settings.DataFolder +
                              ", " + _store.UserCount + " users, versions " +
                              string.Join(",", _versions.Select(entry => entry.Version)) +
                              (_settings.TranslationsFile != null ? ", translations " + _settings.TranslationsFile : "") + ")");

            RunAsync(listener, stopping.Token).GetAwaiter().GetResult();

            listener.Close();
            RemoveTemporaryDataFolder();
            Console.WriteLine("stand-in server stopped");
            return 0;
        }

        private static void RemoveTemporaryDataFolder()
        {
            if (_settings.IsTemporaryDataFolder && Directory.Exists(_settings.DataFolder))
            {
                Directory.Delete(_settings.DataFolder, true);
            }
        }

        private static async Task RunAsync(HttpListener listener, CancellationToken stopping)
        {
            using var registration = stopping.Register(listener.Stop);

            while (!stopping.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (stopping.IsCancellationRequested)
                {
                    break;
                }
                catch (HttpListenerException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        #region Requests

        private class Reply
        {
            public int Status = 200;
            public string Json;
            public string FilePath;
            public string Note;
            public string Allow;
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            if (path.Length > 1)
            {
                path = path.TrimEnd('/');
            }

            if ((request.HttpMethod == "POST" || request.HttpMethod == "PUT") && request.Headers["Content-Length"] == null &&
                request.Headers["Transfer-Encoding"] == null)
            {
                // The listener itself has already answered 411 to a body-less POST without a length.
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + request.HttpMethod + " " + path +
                                  " -> 411 no Content-Length (answered by the listener)");
                return;
            }

            Reply reply;
            try
            {
                reply = Route(request, path);
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is FormatException)
            {
                reply = Refusal(400, "The request could not be read.", "bad request: " + e.Message);
            }
            catch (Exception e)
            {
                reply = Refusal(500, "Server error.", "error: " + e.GetType().Name + ": " + e.Message);
            }

            try
            {
                Send(context, reply);
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                reply.Note += " (client went away: " + e.Message + ")";
            }

            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + request.HttpMethod + " " + path +
                              (request.Url.Query.Length > 0 ? request.Url.Query : "") +
                              " -> " + reply.Status + " " + reply.Note);
        }

        private static Reply Route(HttpListenerRequest request, string path)
        {
            if (path == "/")
            {
                return Expect(request, "GET,HEAD,POST") ?? Ok(new JsonObject
                {
                    ["success"] = true,
                    ["message"] = "Server is up."
                }, "connection check");
            }

            if (path.StartsWith("/downloads/", StringComparison.Ordinal))
            {
                return Expect(request, "GET,HEAD") ?? Download(path.Substring("/downloads/".Length));
            }

            switch (path)
            {
                case "/api/v3/auth/registration":
                    return Expect(request, "POST") ?? Registration(RequestFields.Read(request));
                case "/api/v3/auth/login":
                    return Expect(request, "POST") ?? Login(RequestFields.Read(request));
                case "/api/v2/token/verify":
                    return Expect(request, "POST") ?? TokenVerify(RequestFields.Read(request));
                case "/api/v3/key/registration":
                    return Expect(request, "POST") ?? KeyRegistration(RequestFields.Read(request));
                case "/api/v2/key/info":
                    return Expect(request, "POST") ?? KeyInfo(RequestFields.Read(request));
                case "/api/v3/product/version":
                    return Expect(request, "POST") ?? ProductVersion(RequestFields.Read(request));
                case "/api/physics/check/status":
                    return Expect(request, "POST") ?? TranslationsStatus(RequestFields.Read(request));
                case "/api/physics/get/translations":
                    return Expect(request, "POST") ?? Translations(RequestFields.Read(request));
                case "/api/wd/password/reset":
                    return Expect(request, "POST") ?? PasswordReset(RequestFields.Read(request));
            }

            return Refusal(404, "Not found.", "no such route");
        }

        /// <summary>Null when the method is allowed, else the 405 reply.</summary>
        private static Reply Expect(HttpListenerRequest request, string methods)
        {
            if (methods.Split(',').Contains(request.HttpMethod))
            {
                return null;
            }

            var reply = Refusal(405, "Method not allowed.", "method not allowed");
            reply.Allow = methods.Replace(",", ", ");
            return reply;
        }

        private static void Send(HttpListenerContext context, Reply reply)
        {
            var response = context.Response;
            response.StatusCode = reply.Status;
            if (reply.Allow != null)
            {
                response.AddHeader("Allow", reply.Allow);
            }

            if (reply.FilePath != null)
            {
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = new FileInfo(reply.FilePath).Length;
                response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(reply.FilePath) + "\"");
                if (context.Request.HttpMethod != "HEAD")
                {
                    using var file = File.OpenRead(reply.FilePath);
                    file.CopyTo(response.OutputStream);
                }
            }
            else
            {
                var bytes = Encoding.UTF8.GetBytes(reply.Json ?? "");
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                if (context.Request.HttpMethod != "HEAD")
                {
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }

            response.Close();
        }

        private static Reply Ok(JsonNode body, string note)
        {
            return new Reply { Status = 200, Json = body.ToJsonString(ReplyOptions), Note = note };
        }

        /// <summary>The refusal shape the scripts parse: success false and a message.</summary>
        private static Reply Refusal(int status, string message, string note)
        {
            return new Reply
            {
                Status = status,
                Json = new JsonObject { ["success"] = false, ["message"] = message }.ToJsonString(ReplyOptions),
                Note = note
            };
        }

        private static Reply Refused(string message, string note)
        {
            return Refusal(200, message, note);
        }

        #endregion

        #region Sign-in

        private static string RequiredFieldMessage(Dictionary<string, string> fields, params string[] names)
        {
            foreach (var name in names)
            {
                if (string.IsNullOrWhiteSpace(RequestFields.Get(fields, name)))
                {
                    return "The " + name + " field is required.";
                }
            }

            return null;
        }

        private static bool IsEmailAddress(string text)
        {
            // The same test as the sign-up view's, so the server takes every address the view lets through.
            try
            {
                new MailAddress(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static Reply Registration(Dictionary<string, string> fields)
        {
            var missing = RequiredFieldMessage(fields, "name", "email", "password");
            if (missing != null)
            {
                return Refused(missing, "sign-up refused: " + missing);
            }

            var email = RequestFields.Get(fields, "email");
            var password = RequestFields.Get(fields, "password");

            if (!IsEmailAddress(email))
            {
                return Refused("The email must be a valid email address.", "sign-up refused: bad e-mail");
            }

            if (password.Length < 6)
            {
                return Refused("The password must be at least 6 characters.", "sign-up refused: short password");
            }

            if (!_store.TryRegister(RequestFields.Get(fields, "name").Trim(), email, password, out var token))
            {
                return Refused("The email has already been taken.", "sign-up refused: " + UserStore.NormalizeEmail(email) + " taken");
            }

            return Ok(new JsonObject
            {
                ["success"] = true,
                ["token"] = token,
                ["hasKey"] = false
            }, "signed up " + UserStore.NormalizeEmail(email));
        }

        private static Reply Login(Dictionary<string, string> fields)
        {
            var missing = RequiredFieldMessage(fields, "email", "password");
            if (missing != null)
            {
                return Refused(missing, "login refused: " + missing);
            }

            var email = RequestFields.Get(fields, "email");
            if (!_store.TryLogin(email, RequestFields.Get(fields, "password"), out var token))
            {
                return Refused("Authentication failed.", "login refused: " + UserStore.NormalizeEmail(email));
            }

            return Ok(new JsonObject
            {
                ["success"] = true,
                ["token"] = token,
                ["hasKey"] = false
            }, "logged in " + UserStore.NormalizeEmail(email));
        }

        private static Reply PasswordReset(Dictionary<string, string> fields)
        {
            var missing = RequiredFieldMessage(fields, "email");
            if (missing != null)
            {
                return Refused(missing, "reset refused: " + missing);
            }

            var email = RequestFields.Get(fields, "email");
            if (!_store.TryRequestPasswordReset(email))
            {
                return Refused("We can't find a user with that email address.", "reset refused: " + UserStore.NormalizeEmail(email) + " unknown");
            }

            return Ok(new JsonObject
            {
                ["success"] = true,
                ["message"] = "We have emailed your password reset link."
            }, "reset requested for " + UserStore.NormalizeEmail(email));
        }

        #endregion

        #region Licence

        // The licence server of the stand-in never grants a key: every route refuses, with the
        // message the scripts read for the case at hand.

        private static Reply TokenVerify(Dictionary<string, string> fields)
        {
            var token = RequestFields.Get(fields, "token");
            if (string.IsNullOrEmpty(token))
            {
                return Refused("The token field is required.", "token refused: no token");
            }

            if (!_store.IsKnownToken(token))
            {
                return Refused("Authentication failed.", "token refused: unknown token");
            }

            return Refused("No activation key is registered for this account.", "token refused: no key");
        }

        private static Reply KeyRegistration(Dictionary<string, string> fields)
        {
            var missing = RequiredFieldMessage(fields, "key");
            if (missing != null)
            {
                return Refused(missing, "key refused: no key");
            }

            if (!_store.IsKnownToken(RequestFields.Get(fields, "token")))
            {
                return Refused("Token mismatch.", "key refused: unknown token");
            }

            return Refused("The activation key is not valid.", "key refused: " + RequestFields.Get(fields, "key"));
        }

        private static Reply KeyInfo(Dictionary<string, string> fields)
        {
            if (!_store.IsKnownToken(RequestFields.Get(fields, "token")))
            {
                return Refused("Authentication failed.", "key info refused: unknown token");
            }

            return Refused("No activation key is registered for this account.", "key info refused: no key");
        }

        #endregion

        #region Update

        private static List<VersionEntry> ReadVersions(string source)
        {
            var entries = new List<VersionEntry>();

            if (File.Exists(source))
            {
                var root = JsonNode.Parse(File.ReadAllText(source));
                var array = root as JsonArray ?? root?["versions"] as JsonArray
                            ?? throw new FormatException("versions file " + source + " holds no list");
                foreach (var item in array)
                {
                    if (item is JsonValue)
                    {
                        entries.Add(new VersionEntry { Version = item.GetValue<string>() });
                    }
                    else if (item is JsonObject entry)
                    {
                        entries.Add(new VersionEntry
                        {
                            Version = entry["version"]?.GetValue<string>() ?? throw new FormatException("a version entry has no \"version\""),
                            Link = entry["link"]?.GetValue<string>(),
                            LinkType = entry["linkType"]?.GetValue<string>()
                        });
                    }
                }
            }
            else
            {
                foreach (var version in source.Split(new[] { ',', ';', ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    entries.Add(new VersionEntry { Version = version });
                }
            }

            if (entries.Count == 0)
            {
                throw new FormatException("no versions in " + source);
            }

            foreach (var entry in entries)
            {
                entry.LinkType ??= "windows_final";
            }

            // Newest first: the scripts take the first entry as the latest release.
            entries.Sort((x, y) => CompareVersions(y.Version, x.Version));
            return entries;
        }

        /// <summary>
        /// Compares versions such as "1.0.0", "1.2.0b3" or "2.0.1f1" part by part: numbers as
        /// numbers, and the release letters a (alpha) &lt; b (beta) &lt; f (final).
        /// </summary>
        public static int CompareVersions(string x, string y)
        {
            var left = VersionParts(x);
            var right = VersionParts(y);
            for (var i = 0; i < Math.Max(left.Count, right.Count); i++)
            {
                var a = i < left.Count ? left[i] : -1;
                var b = i < right.Count ? right[i] : -1;
                if (a != b)
                {
                    return a.CompareTo(b);
                }
            }

            return 0;
        }

        private static List<long> VersionParts(string version)
        {
            var parts = new List<long>();
            var number = new StringBuilder();
            foreach (var character in version)
            {
                if (char.IsDigit(character))
                {
                    number.Append(character);
                    continue;
                }

                if (number.Length > 0)
                {
                    parts.Add(long.Parse(number.ToString()));
                    number.Clear();
                }

                // A release letter sorts below any number of a next part, and by its rank.
                var rank = "abf".IndexOf(char.ToLowerInvariant(character));
                if (rank >= 0)
                {
                    parts.Add(-10 + rank);
                }
            }

            if (number.Length > 0)
            {
                parts.Add(long.Parse(number.ToString()));
            }

            return parts;
        }

        private static void WriteUpdateFiles()
        {
            var folder = Path.Combine(_settings.DataFolder, "downloads");
            Directory.CreateDirectory(folder);

            foreach (var entry in _versions.Where(entry => entry.Link == null))
            {
                var safeVersion = new string(entry.Version.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_').ToArray());
                var name = "update-" + safeVersion + ".bin";
                entry.FilePath = Path.Combine(folder, name);
                entry.Link = _baseUrl + "/downloads/" + name;

                var builder = new StringBuilder(UpdateFileSize + 64);
                for (var line = 0; builder.Length < UpdateFileSize; line++)
                {
                    builder.Append("stand-in update package, version ").Append(entry.Version)
                        .Append(", line ").Append(line.ToString("D6")).Append('\n');
                }

                File.WriteAllText(entry.FilePath, builder.ToString(0, UpdateFileSize));
            }
        }

        private static Reply ProductVersion(Dictionary<string, string> fields)
        {
            var download = new JsonArray();
            foreach (var entry in _versions)
            {
                download.Add(new JsonObject
                {
                    ["version"] = entry.Version,
                    ["link"] = entry.Link,
                    ["linkType"] = entry.LinkType
                });
            }

            var newest = _versions[0];
            return Ok(new JsonObject
            {
                ["version"] = newest.Version,
                ["windows_beta"] = newest.Link,
                ["download"] = download
            }, "versions " + string.Join(",", _versions.Select(entry => entry.Version)) +
               (RequestFields.Get(fields, "app") is string app ? " for " + app : ""));
        }

        private static Reply Download(string name)
        {
            var entry = _versions.FirstOrDefault(item => item.FilePath != null && Path.GetFileName(item.FilePath) == name);
            if (entry == null)
            {
                return Refusal(404, "Not found.", "no such download");
            }

            return new Reply { Status = 200, FilePath = entry.FilePath, Note = "download " + name + " (" + new FileInfo(entry.FilePath).Length + " bytes)" };
        }

        #endregion

        #region Translations

        private static string TranslationsDate()
        {
            // With a translations file the date is its last change; without one nothing has changed
            // since the server's data folder was made.
            return _settings.TranslationsFile != null
                ? File.GetLastWriteTimeUtc(_settings.TranslationsFile).ToString(UserStore.DateFormat)
                : _store.CreatedAt;
        }

        private static Reply TranslationsStatus(Dictionary<string, string> fields)
        {
            return Ok(new JsonObject
            {
                ["physics_interface_translation"] = TranslationsDate()
            }, "translations date " + TranslationsDate());
        }

        private static Reply Translations(Dictionary<string, string> fields)
        {
            if (_settings.TranslationsFile != null)
            {
                var text = File.ReadAllText(_settings.TranslationsFile);
                JsonNode.Parse(text);
                return new Reply { Status = 200, Json = text, Note = "translations from " + Path.GetFileName(_settings.TranslationsFile) };
            }

            return Ok(new JsonObject
            {
                ["lang"] = new JsonArray(),
                ["TextField"] = new JsonArray()
            }, "no new translations");
        }

        #endregion
    }
}
