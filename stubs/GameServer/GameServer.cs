// Stand-in of the game's backend server (the real one can't be had here): in-memory, plain HTTP/1.1, listening on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public sealed class GameServer : IDisposable
    {
        sealed class Player
        {
            public string username, fullname, avatarUrl;
            public readonly Dictionary<int, int> best = new Dictionary<int, int>();
        }

        sealed class Request
        {
            public string method, path;
            public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] body = new byte[0];
        }

        sealed class Answer
        {
            public int status;
            public string contentType = "application/json";
            public byte[] body;
            public string note;
        }

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly string configFile;
        readonly int requestedPort;
        readonly object gate = new object();
        readonly List<Player> players = new List<Player>();                  // in the order they became known
        readonly Dictionary<string, string> pushKeys = new Dictionary<string, string>();
        readonly Dictionary<(string, string), string> userData = new Dictionary<(string, string), string>();
        TcpListener listener;

        public int Port { get; private set; }

        public GameServer(string dataFile, string configFile, int port = 0)
        {
            this.configFile = configFile;
            requestedPort = port;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(dataFile)))
            {
                foreach (JsonElement p in doc.RootElement.GetProperty("players").EnumerateArray())
                {
                    var player = new Player { username = p.GetProperty("username").GetString(), fullname = p.GetProperty("fullname").GetString() };
                    foreach (JsonProperty score in p.GetProperty("best").EnumerateObject())
                        player.best[int.Parse(score.Name, CultureInfo.InvariantCulture)] = score.Value.GetInt32();
                    players.Add(player);
                }
            }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener l = listener;
            Task.Run(() => AcceptLoop(l));
        }

        public void Dispose()
        {
            if (listener != null) listener.Stop();
            listener = null;
        }

        public string PushKey(string username)
        {
            lock (gate) return pushKeys.TryGetValue(username ?? "", out string key) ? key : null;
        }

        public int? BestScore(string username, int mode)
        {
            lock (gate)
            {
                Player p = players.FirstOrDefault(x => x.username == username);
                return p != null && p.best.TryGetValue(mode, out int s) ? s : (int?)null;
            }
        }

        public string UserData(string username, string key)
        {
            lock (gate) return userData.TryGetValue((username ?? "", key ?? ""), out string v) ? v : null;
        }

        // ---- connection handling ----

        void AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient client;
                try { client = l.AcceptTcpClient(); }
                catch (Exception) { return; }           // stopped
                Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    Request req = ReadRequest(stream);
                    if (req == null) return;
                    Answer a;
                    try { a = Handle(req); }
                    catch (Exception e) { a = Json(500, new { error = e.Message }); }
                    string reason = a.status == 200 ? "OK" : a.status == 400 ? "Bad Request" : a.status == 404 ? "Not Found" : "Internal Server Error";
                    string head = "HTTP/1.1 " + a.status + " " + reason + "\r\nContent-Type: " + a.contentType +
                                  "\r\nContent-Length: " + a.body.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] h = Encoding.ASCII.GetBytes(head);
                    stream.Write(h, 0, h.Length);
                    stream.Write(a.body, 0, a.body.Length);
                    stream.Flush();
                    Console.WriteLine("[server] " + req.method + " " + req.path + " -> " + a.status + (a.note != null ? " (" + a.note + ")" : ""));
                }
                catch (IOException) { }
                catch (SocketException) { }
            }
        }

        static Request ReadRequest(NetworkStream stream)
        {
            var buf = new List<byte>();
            var chunk = new byte[8192];
            int headerEnd = -1;
            while (headerEnd < 0)
            {
                int n = stream.Read(chunk, 0, chunk.Length);
                if (n <= 0) return null;
                buf.AddRange(chunk.Take(n));
                headerEnd = IndexOf(buf.ToArray(), Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
            }
            byte[] all = buf.ToArray();
            string[] lines = Encoding.ASCII.GetString(all, 0, headerEnd).Split("\r\n");
            string[] first = lines[0].Split(' ');
            if (first.Length < 2) return null;
            var req = new Request { method = first[0] };
            string target = first[1];
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                req.path = new Uri(target).AbsolutePath;       // absolute form (proxy request): the host is ignored
            else
            {
                int q = target.IndexOf('?');
                req.path = q >= 0 ? target.Substring(0, q) : target;
            }
            foreach (string line in lines.Skip(1))
            {
                int c = line.IndexOf(':');
                if (c > 0) req.headers[line.Substring(0, c).Trim()] = line.Substring(c + 1).Trim();
            }
            int length = req.headers.TryGetValue("Content-Length", out string cl) ? int.Parse(cl, CultureInfo.InvariantCulture) : 0;
            var body = new MemoryStream();
            body.Write(all, headerEnd + 4, all.Length - headerEnd - 4);
            while (body.Length < length)
            {
                int n = stream.Read(chunk, 0, chunk.Length);
                if (n <= 0) break;
                body.Write(chunk, 0, n);
            }
            req.body = body.ToArray();
            if (req.body.Length > length) Array.Resize(ref req.body, length);
            return req;
        }

        // ---- routing ----

        Answer Handle(Request req)
        {
            if (req.method == "GET" && IsPicturePath(req.path))
                return new Answer { status = 200, contentType = "image/png", body = new UnityEngine.Texture2D(128, 128).EncodeToPNG() };
            if (req.method != "POST") return NotFound();
            if (req.path == "/cgi-bin/env.cgi") return Upload(req);

            Dictionary<string, string> f = Form(req);
            string Field(string name) => f.TryGetValue(name, out string v) ? v : "";
            int Mode() => int.TryParse(Field("game_mode"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int m) ? m : 0;

            switch (req.path)
            {
                case "/api/game_base_config": return ConfigAnswer("base");
                case "/api/game_ads_config": return ConfigAnswer("ads");
                case "/api/submit_score": return SubmitScore(Field("username"), Field("fullname"), Field("avatar_url"), Field("best_score"), Mode(), Field("competitors"));
                case "/api/get_rank": return GetRank(Field("username"), Mode());
                case "/api/get_my_competitor": return GetCompetitors(Field("username"), Mode(), Field("score"));
                case "/api/save_user_data":
                    if (Field("username") == "") return Json(200, new { status = "1" });
                    lock (gate) userData[(Field("username"), Field("key"))] = Field("value");
                    return Json(200, new { status = "0" });
                case "/api/get_user_data":
                    string value = UserData(Field("username"), Field("key"));
                    return value == null ? Json(200, new { data = new { } }) : Json(200, new { data = new { value } });
                case "/api/submit_key_push":
                    lock (gate) pushKeys[Field("username")] = Field("new_key");
                    return Json(200, new { status = "0" });
                default: return NotFound();
            }
        }

        static bool IsPicturePath(string path)
        {
            string[] parts = path.Split('/');
            return parts.Length == 3 && parts[0] == "" && parts[1] != "" && parts[2] == "picture";
        }

        Answer ConfigAnswer(string which)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(configFile)))
            {
                string config = JsonSerializer.Serialize(doc.RootElement.GetProperty(which), JsonOut);
                return Json(200, new { data = new { config } });
            }
        }

        Answer SubmitScore(string username, string fullname, string avatarUrl, string bestScore, int mode, string competitors)
        {
            int count = 0;
            try { using (JsonDocument d = JsonDocument.Parse(competitors)) if (d.RootElement.ValueKind == JsonValueKind.Array) count = d.RootElement.GetArrayLength(); }
            catch (JsonException) { }
            if (username == "" || !int.TryParse(bestScore, NumberStyles.Integer, CultureInfo.InvariantCulture, out int score))
                return Note(Json(200, new { status = "1" }), "competitors: " + count);
            lock (gate)
            {
                Player p = players.FirstOrDefault(x => x.username == username);
                if (p == null) players.Add(p = new Player { username = username });
                if (fullname != "") p.fullname = fullname;
                if (avatarUrl != "") p.avatarUrl = avatarUrl;
                if (!p.best.TryGetValue(mode, out int old) || score > old) p.best[mode] = score;
            }
            return Note(Json(200, new { status = "0" }), "competitors: " + count);
        }

        // Players with a score in the mode, best first; ties keep the order they became known. Call under the lock.
        List<Player> Ranked(int mode)
        {
            return players.Where(p => p.best.ContainsKey(mode)).OrderByDescending(p => p.best[mode]).ToList();
        }

        static object Item(Player p, int rank, int mode)
        {
            return new { username = p.username, fullname = p.fullname ?? "", rank, best_score = p.best[mode] };
        }

        Answer GetRank(string username, int mode)
        {
            lock (gate)
            {
                List<Player> ranked = Ranked(mode);
                object[] all = ranked.Take(10).Select((p, i) => Item(p, i + 1, mode)).ToArray();
                int mine = username == "" ? -1 : ranked.FindIndex(p => p.username == username);
                if (mine < 0) return Json(200, new { data = new { all } });
                var my = new { rank = mine + 1, best_score = ranked[mine].best[mode] };
                return Json(200, new { data = new { my, all } });
            }
        }

        Answer GetCompetitors(string username, int mode, string scoreText)
        {
            double score = double.TryParse(scoreText, NumberStyles.Float, CultureInfo.InvariantCulture, out double s) ? s : 0;
            lock (gate)
            {
                List<Player> ranked = Ranked(mode);
                object[] items = ranked.Select((p, i) => (p, rank: i + 1))
                    .Where(x => x.p.best[mode] > score && x.p.username != username)
                    .Reverse().Take(5).Select(x => Item(x.p, x.rank, mode)).ToArray();
                return Json(200, new { data = items });
            }
        }

        static Answer Upload(Request req)
        {
            Dictionary<string, byte[]> parts = Multipart(req);
            if (parts == null || !parts.TryGetValue("frameCount", out byte[] frames) || !parts.TryGetValue("fileUpload", out byte[] file))
                return Json(400, new { status = "error", message = "frameCount and fileUpload are needed" });
            return Json(200, new { status = "success", frameCount = Encoding.UTF8.GetString(frames), bytes = file.Length });
        }

        // ---- bodies ----

        static Dictionary<string, string> Form(Request req)
        {
            var fields = new Dictionary<string, string>();
            string type = req.headers.TryGetValue("Content-Type", out string t) ? t : "";
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var part in Multipart(req) ?? new Dictionary<string, byte[]>())
                    fields[part.Key] = Encoding.UTF8.GetString(part.Value);
                return fields;
            }
            foreach (string pair in Encoding.UTF8.GetString(req.body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq >= 0 ? pair.Substring(0, eq) : pair, value = eq >= 0 ? pair.Substring(eq + 1) : "";
                fields[Unescape(name)] = Unescape(value);
            }
            return fields;
        }

        static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        // name -> content of each part; null when the body is not multipart.
        static Dictionary<string, byte[]> Multipart(Request req)
        {
            string type = req.headers.TryGetValue("Content-Type", out string t) ? t : "";
            if (!type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) return null;
            string boundary = type.Split(';').Select(x => x.Trim())
                .Where(x => x.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Substring("boundary=".Length).Trim('"')).FirstOrDefault();
            if (string.IsNullOrEmpty(boundary)) return null;

            var parts = new Dictionary<string, byte[]>();
            byte[] body = req.body, delimiter = Encoding.ASCII.GetBytes("--" + boundary), crlf2 = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;   // closing delimiter
                int headEnd = IndexOf(body, crlf2, start);
                if (headEnd < 0) break;
                int next = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), headEnd + 4);
                if (next < 0) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                string name = null;
                foreach (string line in head.Split("\r\n"))
                {
                    if (!line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) continue;
                    foreach (string param in line.Split(';').Select(x => x.Trim()))
                        if (param.StartsWith("name=", StringComparison.OrdinalIgnoreCase)) name = param.Substring(5).Trim('"');
                }
                if (name != null) parts[name] = body.Skip(headEnd + 4).Take(next - headEnd - 4).ToArray();
                pos = next + 2;
            }
            return parts;
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        // ---- answers ----

        static Answer Json(int status, object value)
        {
            return new Answer { status = status, body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, JsonOut)) };
        }

        static Answer Note(Answer a, string note) { a.note = note; return a; }

        static Answer NotFound() { return Json(404, new { error = "not found" }); }
    }
}
