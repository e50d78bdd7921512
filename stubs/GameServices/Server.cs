// Stand-in for the online game service (POST /pdata.aspx) and the content server (crossdomain.xml, requirements, curriculum), on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace GameServices
{
    public sealed class Server
    {
        static readonly string[] ContentPaths = {
            "/crossdomain.xml", "/requirements/teachers.xml", "/requirements/towerstorm.xml",
            "/requirements/meltdown.xml", "/requirements/velocity.xml", "/curriculum/curriculum.xml" };

        internal readonly object Gate = new object();
        readonly TextWriter log;
        readonly List<Room> rooms = new List<Room>();
        string[][] accounts;
        string content;
        HttpListener http;
        System.Threading.Timer clock;
        int nextRoomId = 1;

        public Server(TextWriter log = null) { this.log = log ?? Console.Out; }

        public int Port { get; private set; }

        // Port 0 picks a free one (see Port). contentDir null: the content folder beside the program.
        public void Start(int port, string contentDir = null)
        {
            content = contentDir ?? Path.Combine(AppContext.BaseDirectory, "content");
            // Accounts: "user|password|profile id|first|last|e-mail|game name|gender|profile type".
            accounts = File.ReadAllLines(Path.Combine(content, "accounts.txt"))
                .Where(line => line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                .Select(line => line.Split('|')).ToArray();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            Task.Run(Serve);
            clock = new System.Threading.Timer(_ => { lock (Gate) foreach (var room in rooms.ToArray()) room.Tick(DateTime.Now); }, null, 250, 250);
            Log($"listening on http://127.0.0.1:{port}/");
        }

        public void Stop()
        {
            clock?.Dispose();
            try { http?.Close(); } catch (ObjectDisposedException) { }
            lock (Gate) foreach (var room in rooms) room.Close();
        }

        // The ids of the rooms with that name (an automatic rematch keeps the name), oldest first.
        public int[] RoomIds(string name)
        {
            lock (Gate) return rooms.Where(room => room.Name == name).Select(room => room.Id).ToArray();
        }

        // The students: join <room id> <name> [team] | leave <room id> <name> | score <room id> <name> <points> | end <room id>.
        // Returns the line it printed.
        public string Command(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return string.Empty;
            lock (Gate)
            {
                Room room = words.Length > 1 && int.TryParse(words[1], out int id) ? rooms.Find(r => r.Id == id) : null;
                if (room == null && words.Length > 1 && words[0] is "join" or "leave" or "score" or "end")
                    return Log($"no room {words[1]}");
                switch (words[0])
                {
                    case "join" when words.Length is 3 or 4: return room.Join(words[2], words.Length == 4 ? words[3] : null);
                    case "leave" when words.Length == 3: return room.Leave(words[2]);
                    case "score" when words.Length == 4 && int.TryParse(words[3], out int points): return room.Score(words[2], points);
                    case "end" when words.Length == 2: return room.End();
                }
                return Log("commands: join <room id> <name> [team] | leave <room id> <name> | score <room id> <name> <points> | end <room id>");
            }
        }

        internal string Log(string line)
        {
            lock (log) { log.WriteLine(line); log.Flush(); }
            return line;
        }

        // Opens a room (the 14 CreateGameRoom fields) on the next free port from 28000; called under Gate.
        internal Room Open(Mission mission, string[] settings, Room origin)
        {
            for (int port = 28000; ; port++)
            {
                if (rooms.Any(r => r.Port == port)) continue;
                var listener = new TcpListener(IPAddress.Loopback, port);
                try { listener.Start(); }
                catch (SocketException) { continue; }
                var room = new Room(this, nextRoomId++, mission, settings, listener, origin);
                rooms.Add(room);
                return room;
            }
        }

        async Task Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = await http.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath, type = "text/xml", body;
            int status = 200;
            if (request.HttpMethod == "POST" && path == "/pdata.aspx")
            {
                type = "text/plain";
                try { using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = Pdata(reader.ReadToEnd()); }
                catch (Exception e) { (status, body) = (500, Log("pdata.aspx: " + e.Message)); }
            }
            else if (request.HttpMethod == "GET" && ContentPaths.Contains(path) && File.Exists(content + path))
                body = File.ReadAllText(content + path);
            else
            {
                Log($"{request.HttpMethod} {path}: 404");
                (status, type, body) = (404, "text/plain", "Not Found");
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = type + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            try { context.Response.OutputStream.Write(bytes, 0, bytes.Length); context.Response.Close(); }
            catch (Exception) { }
        }

        // Form field o = "<game id>|<command as 3 digits>|<content>"; answers "o=@|…" or "o=$|<error code>".
        string Pdata(string body)
        {
            string[] parts = HttpUtility.ParseQueryString(body)["o"]?.Split('|', 3) ?? new string[0];
            if (parts.Length < 3 || !int.TryParse(parts[1], out int command)) return "o=$|200";
            string gameId = parts[0], text = parts[2];
            Mission? mission = GameService.GameDetails.Where(d => d.Value.GameId == gameId).Select(d => (Mission?)d.Key).FirstOrDefault();
            switch ((GameServiceCommand)command)
            {
                case GameServiceCommand.ValidatePlayer:
                {
                    string[] credentials = text.Split('|');
                    string[] account = Account(credentials[0]);
                    if (account == null || credentials.Length < 2 || account[1] != credentials[1])
                    {
                        Log($"ValidatePlayer {credentials[0]}: {(account == null ? "450 unknown user" : "451 wrong password")}");
                        return account == null ? "o=$|450" : "o=$|451";
                    }
                    Log($"ValidatePlayer {credentials[0]}: signed in (profile type {account[8]})");
                    // 0 o=@, 1 profile id, 2 first, 3 last, 4 e-mail, 5 game name, 6 game unsaved, 8 gender, 23 profile type.
                    var fields = new string[24];
                    (fields[0], fields[1], fields[2], fields[3], fields[4], fields[5], fields[6], fields[8], fields[23]) =
                        ("o=@", account[2], account[3], account[4], account[5], account[6], "False", account[7], account[8]);
                    return string.Join("|", fields);
                }
                case GameServiceCommand.SendPassword:
                {
                    string[] account = Account(text);
                    string answer = account == null ? "o=$|450" : account[5].Length == 0 ? "o=$|1030" : "o=@";
                    Log($"SendPassword {text}: {(account == null ? "450 unknown user" : account[5].Length == 0 ? "1030 no e-mail" : "sent to " + account[5])}");
                    return answer;
                }
                case GameServiceCommand.CreateGameRoom:
                {
                    if (mission == null)
                    {
                        Log($"CreateGameRoom: unknown game id '{gameId}': 422");
                        return "o=$|422";
                    }
                    string[] settings = text.Split('|');
                    if (settings.Length != 14 || !new[] { 2, 6, 8, 10, 11, 12 }.All(i => int.TryParse(settings[i], out _))
                        || !settings[13].Split(',').All(skill => int.TryParse(skill, out _)))
                    {
                        Log($"CreateGameRoom: bad content '{text}': 300");
                        return "o=$|300";
                    }
                    lock (Gate)
                    {
                        Room room = Open(mission.Value, settings, null);
                        return $"o=@|127.0.0.1|{room.Id}|{room.Port}";
                    }
                }
                case GameServiceCommand.SelectSomeGameServers:
                {
                    if (mission == null) return "o=$|422";
                    lock (Gate)
                    {
                        var listed = rooms.Where(room => room.Mission == mission && room.Listed(DateTime.Now)).ToList();
                        return string.Join("|", new[] { "o=@", listed.Count.ToString() }.Concat(listed.SelectMany(room => room.Row())));
                    }
                }
                default:
                    return "o=$|420";
            }
        }

        string[] Account(string userName) =>
            accounts.FirstOrDefault(account => string.Equals(account[0], userName.Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
