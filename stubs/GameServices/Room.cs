// Stand-in for a match (game) server: one room's match on its own 127.0.0.1 port; answers message 410 with a 411 MatchSummaryMessage and starts the match on 412.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace GameServices
{
    sealed class Room
    {
        const double LapSeconds = 60;
        static readonly string[] TeamNames = { "Blue", "Red", "Green", "Yellow" };

        sealed class Player { public string Name, Team; public int Score; public bool Connected; }

        readonly Server server;
        // The 14 CreateGameRoom fields: 0 name, 1 map, 2 duration (minutes; Velocity: laps), 3 password ("-1" none),
        // 4 admin start override, 5 version, 6 max players, 7 web service, 8 start threshold (players; Velocity: seconds
        // after the first joins; "-1" manual), 9 "free"/"team", 10 world (subject), 11 pack, 12 topic, 13 skills ("-1" none).
        readonly string[] settings;
        readonly TcpListener listener;
        readonly List<Player> players = new List<Player>();
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly Room origin;
        Room rematch;
        bool rematchReported;
        string phase = "Lobby";
        DateTime started, ended;
        DateTime? autoStart;

        public Room(Server server, int id, Mission mission, string[] settings, TcpListener listener, Room origin)
        {
            (this.server, Id, Mission, this.settings, this.listener, this.origin) = (server, id, mission, settings, listener, origin);
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            server.Log($"room {Id} '{Name}' ({Mission}) on port {Port}" + (origin != null ? $", the rematch of room {origin.Id}" : ""));
            _ = Accept();
        }

        public int Id { get; }
        public int Port { get; }
        public Mission Mission { get; }
        public string Name => settings[0];
        int Length => int.Parse(settings[2]);
        int MaxPlayers => int.Parse(settings[6]);
        int Threshold => int.Parse(settings[8]);
        bool Teams => settings[9] == "team";
        bool Velocity => Mission == Mission.Velocity;
        int Connected => players.Count(p => p.Connected);

        // Seconds of play left; Velocity reports the laps left, negative.
        double Left(DateTime now) => phase == "Over" ? 0 :
            Math.Max(0, Length * (Velocity ? LapSeconds : 60) - (phase == "Play" ? (now - started).TotalSeconds : 0));

        int SecondsRemaining(DateTime now) =>
            Velocity ? -(int)Math.Ceiling(Left(now) / LapSeconds) : (int)Math.Ceiling(Left(now));

        // An automatic rematch is listed once its origin's summary has told the app where it is (else the app,
        // discovering it first, never connects to it), or 10 seconds after the origin ended.
        public bool Listed(DateTime now) => origin == null || origin.rematchReported || now - origin.ended > TimeSpan.FromSeconds(10);

        // The 19 fields MissionMatchDiscovery reads (the 9th and 10th, unread there: completed state and length).
        public string[] Row()
        {
            var names = players.Where(p => p.Connected).Select(p => p.Name).ToList();
            return new[] {
                Id.ToString(), Name, Teams ? "1" : "0", settings[3] == "-1" ? "0" : "1",
                phase == "Lobby" ? "0" : phase == "Play" ? "1" : "2", "True", names.Count.ToString(), settings[6],
                phase == "Over" ? "1" : "", phase == "Over" ? ((int)(ended - started).TotalSeconds).ToString() : "0",
                settings[2], settings[10], settings[1], settings[12], "-99", "127.0.0.1", "127.0.0.1", Port.ToString(),
                string.Join(",", names) };
        }

        public void Tick(DateTime now)
        {
            if (phase == "Lobby" && autoStart <= now) Begin($"{Threshold} seconds after the first player joined");
            else if (phase == "Play" && Left(now) <= 0) Finish(Velocity ? "laps done" : "time is up");
        }

        public string Join(string name, string team)
        {
            if (phase == "Over") return server.Log($"room {Id} is over: join its rematch, room {rematch.Id}");
            var player = players.Find(p => p.Name == name);
            if (player != null && player.Connected) return server.Log($"room {Id}: {name} is already in");
            if (Connected >= MaxPlayers) return server.Log($"room {Id} is full ({MaxPlayers} players)");
            if (player == null)
            {
                string chosen = !Teams ? "" : team == null ? TeamNames[players.Count % TeamNames.Length]
                    : TeamNames.FirstOrDefault(t => t.Equals(team, StringComparison.OrdinalIgnoreCase));
                if (chosen == null) return server.Log($"no team {team} (Blue, Red, Green, Yellow)");
                players.Add(player = new Player { Name = name, Team = chosen });
            }
            player.Connected = true;
            string line = server.Log($"room {Id}: {name} joined" + (Teams ? $" team {player.Team}" : ""));
            if (phase == "Lobby" && Threshold > 0)
            {
                if (Velocity) autoStart ??= DateTime.Now.AddSeconds(Threshold);
                else if (Connected >= Threshold) Begin($"{Threshold} player(s) joined");
            }
            return line;
        }

        public string Leave(string name)
        {
            var player = players.Find(p => p.Name == name && p.Connected);
            if (player == null) return server.Log($"room {Id}: no {name} here");
            player.Connected = false;
            return server.Log($"room {Id}: {name} left");
        }

        public string Score(string name, int points)
        {
            var player = players.Find(p => p.Name == name);
            if (player == null) return server.Log($"room {Id}: no {name} here");
            player.Score += points;
            return server.Log($"room {Id}: {name} scored {points} ({player.Score} in all)");
        }

        public string End() => phase == "Over" ? server.Log($"room {Id} is already over") : Finish("ended");

        void Begin(string reason)
        {
            (phase, started, autoStart) = ("Play", DateTime.Now, null);
            server.Log($"room {Id} '{Name}' started: {reason}");
        }

        string Finish(string reason)
        {
            if (phase == "Lobby") started = DateTime.Now;
            (phase, ended) = ("Over", DateTime.Now);
            string line = server.Log($"room {Id} '{Name}' over: {reason}");
            rematch = server.Open(Mission, settings, this);
            return line;
        }

        MatchSummaryMessage Summary()
        {
            rematchReported |= rematch != null;
            // The app ranks players and teams in the order the summary lists them: highest score first, ties in join order.
            var ranked = players.OrderByDescending(p => p.Score).ToArray();
            var teams = (Teams ? TeamNames : new string[0])
                .Select(t => (Name: t, Score: players.Where(p => p.Team == t).Sum(p => p.Score))).OrderByDescending(t => t.Score).ToArray();
            return new MatchSummaryMessage
            {
                matchId = Id.ToString(),
                roomName = Name,
                matchCurriculum = int.Parse(settings[12]) > 0
                    ? new Curriculum(int.Parse(settings[11]), int.Parse(settings[10]), 0, int.Parse(settings[12]),
                        settings[13] == "-1" ? new int[0] : settings[13].Split(',').Select(int.Parse).ToArray()).ToString()
                    : "",
                phase = phase,
                secondsRemaining = SecondsRemaining(DateTime.Now),
                awaitsManualStart = phase == "Lobby" && settings[8] == "-1",
                playerNames = ranked.Select(p => p.Name).ToArray(),
                playerConnectionStates = ranked.Select(p => p.Connected).ToArray(),
                playerScores = ranked.Select(p => p.Score).ToArray(),
                playerTeams = ranked.Select(p => p.Team).ToArray(),
                teamNames = teams.Select(t => t.Name).ToArray(),
                teamScores = teams.Select(t => t.Score).ToArray(),
                // Where the automatic rematch of this (ended) match runs, as MatchState.RematchLocation reads it.
                rematchIpAddress = rematch != null ? "127.0.0.1" : "",
                rematchPort = rematch?.Port ?? 0,
            };
        }

        public void Close()
        {
            listener.Stop();
            foreach (var client in clients.ToArray()) client.Close();
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                lock (server.Gate) clients.Add(client);
                _ = Talk(client);
            }
        }

        // Messages framed as NetworkFrame writes them.
        async Task Talk(TcpClient client)
        {
            var stream = client.GetStream();
            try
            {
                while (true)
                {
                    short type = (await NetworkFrame.ReadAsync(stream)).type;
                    byte[] reply = null;
                    lock (server.Gate)
                    {
                        if (type == 412 && phase == "Lobby") Begin("started by the teacher");
                        else if (type == 410) reply = NetworkFrame.Write(411, Summary());
                    }
                    if (reply != null) await stream.WriteAsync(reply);
                }
            }
            catch (Exception) { }
            lock (server.Gate) clients.Remove(client);
            client.Close();
        }
    }
}
