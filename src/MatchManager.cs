/*
 * Tracks network matches for three missions. A discovery object per mission reports added, removed
 * and kept match ids. Each added match that fits an expected description, or whose origin is
 * already tracked, gets a MatchConnection, and that connection's summaries replace the match's
 * MatchState. Connections wait in a per-mission queue until that mission's ConnectionConfig is
 * built from defaults plus a downloaded XML file. Origin and rematch links are found by room,
 * mission and location, and a finishing match creates a short-lived expectation for its rematch.
 * Descriptions are written back to the player profile in Awake and whenever an expectation is
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Channel;
using Channel.Lobby;
using UnityEngine;
using UnityEngine.Networking;


public class MatchManager : MonoBehaviour
{
  /// <summary>
  /// Inspector-set intervals: how often connected matches are asked for summaries, how often
  /// discovery refreshes, and how young a summary must be to count as fresh in GetRefreshRecency.
  /// </summary>
  [SerializeField] float secondsPerMatchRefresh, secondsPerDiscoveryRefresh, secondsFresh;

  PlayerProfile profile;
  Dictionary<Mission, ConnectionConfig> configurationByMission;
  Dictionary<Mission, string> missionNameByMission;
  Dictionary<Mission, Queue<Action>> pendingConnectionsByMission;
  Dictionary<int, MatchState> matchStateById;
  Dictionary<int, MatchConnection> connectionsByMatchId;
  Dictionary<Mission, MissionMatchDiscovery> matchDiscoveryByMission;
  Dictionary<int, GameRoom> gameRoomsByMatchId;
  Dictionary<int, DateTime> discoveryTimeByMatchId;
  Dictionary<int, MatchDescription> descriptionsByMatchId;
  /// <summary>
  /// Keyed by the description object itself and filled by ExpectMatch. When a discovered match
  /// consumes an expectation, its entry moves to expirationTimeByMatchId.
  /// </summary>
  Dictionary<MatchDescription, DateTime> expirationTimeByExpectation;
  Dictionary<int, DateTime> expirationTimeByMatchId;
  List<MatchDescription> expectedMatchDescriptions;
  /// <summary>
  /// The first list holds ids of finished or finishing matches whose rematch has not yet been
  /// linked. FindRelations uses it to link a rematch by room and mission alone. The second list
  /// holds ids that connect on the next discovery refresh that keeps them.
  /// </summary>
  List<int> originIdsAwaitingRematchDiscovery, rematchIdsAwaitingConnection;
  Timer matchRefreshTimer;
  DateTime lastNetworkResetTime;

  public event RefreshedMatchesEventHandler RefreshedMatches;

  // MonoBehaviour Lifecycle

  void Awake()
  {
    // The scene must already contain these components, because Awake reads the profile immediately
    // below.
    var gameService = FindObjectOfType<GameService>();
    var timeProvider = FindObjectOfType<TimeProvider>();
    profile = FindObjectOfType<PlayerProfile>();

    configurationByMission = new Dictionary<Mission, ConnectionConfig>(3);
    pendingConnectionsByMission = new Dictionary<Mission, Queue<Action>>(3);
    matchStateById = new Dictionary<int, MatchState>();
    connectionsByMatchId = new Dictionary<int, MatchConnection>();
    gameRoomsByMatchId = new Dictionary<int, GameRoom>();
    discoveryTimeByMatchId = new Dictionary<int, DateTime>();
    descriptionsByMatchId = new Dictionary<int, MatchDescription>();
    expirationTimeByExpectation = new Dictionary<MatchDescription, DateTime>();
    expirationTimeByMatchId = new Dictionary<int, DateTime>();
    // Only saved descriptions dated within the last 24 hours are restored as expectations. For
    // example, one dated 30 hours ago is dropped, and one with no date is dropped too.
    expectedMatchDescriptions = new List<MatchDescription>(
      profile.RelevantMatchDescriptions.Where(match => match.Date != null && (DateTime.Now - match.Date.Value).TotalDays < 1.0)
    );
    originIdsAwaitingRematchDiscovery = new List<int>();
    rematchIdsAwaitingConnection = new List<int>();
    lastNetworkResetTime = DateTime.Now;

    // Writes the filtered set straight back, so descriptions that were dropped here are also
    // removed from the saved profile.
    SaveDescriptions();

    missionNameByMission = new Dictionary<Mission, string>() {
      { Mission.TowerStorm, "Desert Dunes Client" },
      { Mission.Meltdown, "Arctic Excavation Client" },
      { Mission.Velocity, "Space Arena Client" }
    };

    matchDiscoveryByMission = new Dictionary<Mission, MissionMatchDiscovery>();

    foreach (var mission in new Mission[] { Mission.TowerStorm, Mission.Meltdown, Mission.Velocity })
    {
      var matchDiscovery = new MissionMatchDiscovery(mission, gameService, timeProvider, secondsPerDiscoveryRefresh);
      // The handler captures the loop's own matchDiscovery variable, so each mission's event is
      // routed with its own discovery object.
      matchDiscovery.MatchesChanged += (refreshTime, matchIdsAdded, matchIdsRemoved, matchIdsMaintained) =>
      {
        OnMatchDiscoveryRefreshed(matchDiscovery, refreshTime, matchIdsAdded, matchIdsRemoved, matchIdsMaintained);
      };
      matchDiscoveryByMission[mission] = matchDiscovery;
    }

    matchRefreshTimer = new Timer(timeProvider, secondsPerMatchRefresh, 0.0f);
    // Re-arming the timer inside its Stopped handler makes it a repeating poll: every connection
    // requests a summary, and then the countdown restarts.
    matchRefreshTimer.Stopped += (sender, e) =>
    {
      foreach (var connection in connectionsByMatchId.Values)
        connection.RefreshMatchSummary();
      matchRefreshTimer.StartOver(0.0f);
    };

    // Each call creates that mission's pending-connection queue before any discovery result can
    // arrive, so early ConnectMatch calls are queued rather than logged as failures.
    RequestMissionConfiguration(Mission.TowerStorm, "towerstorm");
    RequestMissionConfiguration(Mission.Meltdown, "meltdown");
    RequestMissionConfiguration(Mission.Velocity, "velocity");
  }

  void Start()
  {
    // The timer is only started here, after every Awake has run, so the first poll happens after
    // setup.
    matchRefreshTimer.Start();
  }

  void OnApplicationFocus(bool hasFocus)
  {
    if (hasFocus)
      lastNetworkResetTime = DateTime.Now;
  }

  void OnApplicationPause(bool pauseStatus)
  {
    // A false pauseStatus means the app is resuming, so every connection is told to reconnect as
    // well as restarting the grace period.
    if (pauseStatus == false)
    {
      lastNetworkResetTime = DateTime.Now;
      foreach (var connection in connectionsByMatchId.Values)
        connection.Reconnect();
    }
  }

  // Public Methods

  public GameRoom DescribeRoom(int matchId)
  {
    return gameRoomsByMatchId.TryGetValue(matchId, out GameRoom gameRoom) ? gameRoom : null;
  }

  public MatchState DescribeMatch(int matchId)
  {
    return matchStateById.TryGetValue(matchId, out MatchState matchState) ? matchState : null;
  }

  public void ExpectMatch(MatchDescription description, MatchExpectationReason reason)
  {
    expectedMatchDescriptions.Add(description);
    // Automatic-rematch expectations last 2 minutes and all other reasons last 15. Dictionary.Add
    // throws if an equal description is already expected.
    expirationTimeByExpectation.Add(description, DateTime.Now + TimeSpan.FromMinutes(reason == MatchExpectationReason.AutomaticRematch ? 2.0 : 15.0));
    SaveDescriptions();
  }

  void SaveDescriptions()
  {
    // Union removes descriptions that compare equal, so an expectation that is also an active
    // match's description is stored once.
    profile.RelevantMatchDescriptions = descriptionsByMatchId.Values.Union(expectedMatchDescriptions);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Has three outcomes. It connects now if the mission's configuration exists, defers the call
  /// into the mission's queue while the configuration download is pending, and otherwise only logs.
  /// A second connection for the same id throws from Dictionary.Add.
  /// </summary>
  void ConnectMatch(int matchId, IPEndPoint location, Mission mission)
  {
    if (configurationByMission.TryGetValue(mission, out ConnectionConfig configuration))
    {
      // The callback captures matchId, location and mission, so each summary can be turned into a
      // full MatchState without looking anything up again.
      var connection = new MatchConnection(matchId, location, missionNameByMission[mission], configuration, refreshMessage =>
        OnMatchStateRefreshed(matchId, refreshMessage, location, mission)
      );
      connectionsByMatchId.Add(matchId, connection);
    }

    else if (pendingConnectionsByMission.TryGetValue(mission, out Queue<Action> queue))
      queue.Enqueue(() => ConnectMatch(matchId, location, mission));

    else
      Debug.LogErrorFormat(
        "Failed to add {0} connection for match {1} ({2}).\nConfiguration for {0} connections is unavailable and that mission's connection queue has been removed.",
        mission, matchId, location
      );
  }

  void OnMatchDiscoveryRefreshed(MissionMatchDiscovery matchDiscovery, DateTime refreshTime,
    IEnumerable<int> matchIdsAdded, IEnumerable<int> matchIdsRemoved, IEnumerable<int> matchIdsMaintained)
  {
    foreach (var matchId in matchIdsAdded)
    {
      var match = matchDiscovery.DescribeMatch(matchId);
      // These Add calls throw if discovery reports an id as added that is still in these
      // dictionaries.
      matchStateById.Add(matchId, match);
      var gameRoom = matchDiscovery.DescribeRoom(matchId);
      gameRoomsByMatchId.Add(matchId, gameRoom);
      discoveryTimeByMatchId.Add(matchId, refreshTime);

      FindRelations(match);

      // Picks the expectation that fits this match most precisely. GroupBy keeps list order, so
      // ties go to the earliest added. For example, precisions [0, 2, 1, 2] drop the 0 group and
      // yield the first description scoring 2.
      var description = expectedMatchDescriptions.GroupBy(
        description => description.Precision(match)
      ).Where(
        precisionGrouping => precisionGrouping.Key > 0
      ).OrderByDescending(
        precisionGrouping => precisionGrouping.Key
      ).SelectMany(
        precisionGrouping => precisionGrouping
      ).FirstOrDefault();

      // Because && binds tighter than ||, a match qualifies either by consuming an expectation or
      // by having a known origin that already has a description.
      var isOriginFrontier = description != null || match.OriginId != null && descriptionsByMatchId.ContainsKey(match.OriginId.Value);
      var addressParsed = IPAddress.TryParse(gameRoom.externalAddress, out IPAddress address);

      if (addressParsed && isOriginFrontier)
      {
        // A match that qualified through its origin gets a fresh description. An expected
        // description is reused and updated in place, so the profile keeps the same object.
        var remainingDescription = description ?? new MatchDescription();
        remainingDescription.Redescribe(match);
        descriptionsByMatchId.Add(matchId, remainingDescription);

        if (description != null)
        {
          // The expectation's deadline carries over to the match. OnMatchStateRefreshed and
          // StartMatch clear it later.
          if (expirationTimeByExpectation.TryGetValue(description, out DateTime expirationTime))
          {
            expirationTimeByMatchId.Add(matchId, expirationTime);
            expirationTimeByExpectation.Remove(description);
          }
          expectedMatchDescriptions.Remove(description);
        }

        // Matches that parse but do not qualify are still recorded in the state dictionaries. They
        // just get no connection, and they log nothing.
        ConnectMatch(matchId, new IPEndPoint(address, gameRoom.port), matchDiscovery.Mission);
      }
      else if (!addressParsed)
        Debug.LogErrorFormat(
          "Failed to parse match IP address; skipping connection.\n[Match ID] {0}\n[Address] {1}\n[Port] {2}",
          matchId, gameRoom.externalAddress, gameRoom.port
        );
    }

    foreach (var matchId in matchIdsRemoved)
    {
      // Update match state
      var oldMatchState = matchStateById[matchId];
      // The state is kept for display rather than removed. It is rebuilt with activity None while
      // room, mission, players, teams and the origin and rematch links are carried over.
      matchStateById[matchId] = new MatchState(
        matchId, refreshTime, oldMatchState.Location,
        oldMatchState.RoomName, oldMatchState.Mission, oldMatchState.CommonCurriculum, MatchActivity.None,
        oldMatchState.Players, oldMatchState.Teams, false, 0, oldMatchState.OriginId,
        oldMatchState.RematchId, oldMatchState.RematchLocation
      );

      // Remove discovery-dependent data
      gameRoomsByMatchId.Remove(matchId);
      rematchIdsAwaitingConnection.Remove(matchId);

      // Expect an automatic rematch
      if (connectionsByMatchId.Remove(matchId) && oldMatchState.RematchLocation == null && oldMatchState.SecondsRemaining < 10.0f)
      {
        var rematchDescription = new MatchDescription { Mission = oldMatchState.Mission, RoomName = oldMatchState.RoomName };
        ExpectMatch(rematchDescription, MatchExpectationReason.AutomaticRematch);
        // Listing the origin lets FindRelations link the next match with the same room and
        // mission, even without a location.
        originIdsAwaitingRematchDiscovery.Add(matchId);
      }
    }

    foreach (var matchId in matchIdsMaintained)
    {
      gameRoomsByMatchId[matchId] = matchDiscovery.DescribeRoom(matchId);

      // Remove returns true only if the id was waiting, so each waiting match connects once, using
      // its last known location.
      if (matchStateById.TryGetValue(matchId, out MatchState matchState) && rematchIdsAwaitingConnection.Remove(matchId))
        ConnectMatch(matchId, matchState.Location, matchState.Mission);
    }

    if (RefreshedMatches != null)
      RefreshedMatches(matchStateById.Values);
  }

  void OnMatchStateRefreshed(int matchId, MatchSummaryMessage refreshMessage, IPEndPoint location, Mission mission)
  {
    int? originId, rematchId;
    if (matchStateById.TryGetValue(matchId, out MatchState oldMatchState))
    {
      originId = oldMatchState.OriginId;
      rematchId = oldMatchState.RematchId;
    }
    else
      originId = rematchId = null;

    // Relation ids are copied from the previous state, so links found by FindRelations survive
    // each summary replacement.
    var newMatchState = new MatchState(refreshMessage, DateTime.Now, location, mission, originId, rematchId);
    matchStateById[matchId] = newMatchState;

    FindRelations(newMatchState);

    // The expiration only applies while the match is Waiting with no players. Any other activity
    // or any player clears it for good.
    if (expirationTimeByMatchId.ContainsKey(matchId))
      if (newMatchState.Activity != MatchActivity.Waiting || newMatchState.Players.Count() > 0)
        expirationTimeByMatchId.Remove(matchId);

    if (descriptionsByMatchId.TryGetValue(newMatchState.MatchId, out MatchDescription activeMatchDescription))
      activeMatchDescription.Redescribe(newMatchState);

    if (RefreshedMatches != null)
      RefreshedMatches(matchStateById.Values);
  }

  /// <summary>
  /// Links a match to its origin and its rematch in both directions, and updates the affected
  /// descriptions. It returns true if either link was made.
  /// </summary>
  bool FindRelations(MatchState match)
  {
    // Find discovered origin
    var origin = match.OriginId != null ? null : matchStateById.Values.FirstOrDefault(m =>
      m.RoomName == match.RoomName && m.Mission == match.Mission &&
      (m.AwaitsRematchDiscovery && m.RematchLocation.Equals(match.Location) ||
      !m.AwaitsRematchDiscovery && originIdsAwaitingRematchDiscovery.Contains(m.MatchId) && match.MatchId != m.MatchId)
    );

    if (origin != null)
    {
      origin.RematchId = match.MatchId;
      match.OriginId = origin.MatchId;

      // Once linked, the origin stops matching later rematch candidates by room and mission.
      originIdsAwaitingRematchDiscovery.Remove(origin.MatchId);

      if (descriptionsByMatchId.TryGetValue(origin.MatchId, out MatchDescription originMatchDescription))
        originMatchDescription.Redescribe(origin);
    }

    // Find discovered rematch
    var rematch = match.AwaitsRematchDiscovery ? null : matchStateById.Values.FirstOrDefault(m =>
      m.OriginId == null && m.Location.Equals(match.RematchLocation) && m.RoomName == match.RoomName && m.Mission == match.Mission
    );

    if (rematch != null)
    {
      match.RematchId = rematch.MatchId;
      rematch.OriginId = match.MatchId;

      originIdsAwaitingRematchDiscovery.Remove(match.MatchId);

      if (descriptionsByMatchId.TryGetValue(rematch.MatchId, out MatchDescription rematchMatchDescription))
        rematchMatchDescription.Redescribe(rematch);
    }
    else if (match.AwaitsRematchDiscovery && !originIdsAwaitingRematchDiscovery.Contains(match.MatchId))
    {
      var rematchDescription = new MatchDescription { Mission = match.Mission, Location = match.RematchLocation, RoomName = match.RoomName };
      ExpectMatch(rematchDescription, MatchExpectationReason.AutomaticRematch);
      originIdsAwaitingRematchDiscovery.Add(match.MatchId);
    }

    var matchUpdated = origin != null || rematch != null;
    if (matchUpdated && descriptionsByMatchId.TryGetValue(match.MatchId, out MatchDescription matchMatchDescription))
      matchMatchDescription.Redescribe(match);

    return matchUpdated;
  }

  public DateTime GetDiscoveryTime(int matchId)
  {
    // Unknown ids return DateTime.MaxValue, which is later than any real discovery time.
    return discoveryTimeByMatchId.TryGetValue(matchId, out DateTime discoveryTime) ? discoveryTime : DateTime.MaxValue;
  }

  public DateTime? GetExpirationTime(int matchId)
  {
    return expirationTimeByMatchId.TryGetValue(matchId, out DateTime expirationTime) ? expirationTime : (DateTime?)null;
  }

  /// <summary>
  /// Returns Fresh when the last summary is younger than secondsFresh. Otherwise it returns Stale
  /// only if the last focus or resume was more than secondsFresh ago. With secondsFresh 5 and a
  /// summary 8 seconds old, a reset 60 seconds ago gives Stale and one 2 seconds ago gives Unknown.
  /// </summary>
  public Recency GetRefreshRecency(int matchId)
  {
    if (connectionsByMatchId.TryGetValue(matchId, out MatchConnection connection))
    {
      var networkResetAge = DateTime.Now - lastNetworkResetTime;

      return secondsFresh > connection.TimeSinceLastSummary.TotalSeconds ?
               Recency.Fresh :
             networkResetAge.TotalSeconds > secondsFresh ?
               Recency.Stale :
             Recency.Unknown;
    }
    else
      return Recency.Unknown;
  }

  public void StartMatch(int matchId)
  {
    if (connectionsByMatchId.TryGetValue(matchId, out MatchConnection connection))
    {
      connection.StartMatch();
      // Starting the match ends its expiration countdown, so GetExpirationTime returns null
      // afterwards.
      expirationTimeByMatchId.Remove(matchId);
    }
  }

  public int StaleConnectionCount
  {
    get
    {
      // Only connected matches are counted. Removed or unconnected matches are never Stale,
      // because GetRefreshRecency returns Unknown for them.
      return connectionsByMatchId.Values.Count(c => GetRefreshRecency(c.MatchId) == Recency.Stale);
    }
  }

  public IEnumerable<MatchState> AllMatches { get { return matchStateById.Values; } }

  public IEnumerable<MatchState> RelevantMatches { get
  {
    // These are the states with a tracked description: expected matches that were found, and
    // matches whose origin was already tracked.
    return matchStateById.Values.Where(state => descriptionsByMatchId.ContainsKey(state.MatchId));
  } }

  // Private Methods

  void RequestMissionConfiguration(Mission mission, string urlId)
  {
    // These defaults are used as they are if the download fails. The doubled values scale whatever
    // the library defaults are.
    var configuration = new ConnectionConfig();
    configuration.MaxSentMessageQueueSize = 256;
    configuration.MaxCombinedReliableMessageCount *= 2;
    configuration.PingTimeout = 2000;
    configuration.DisconnectTimeout = 30 * 1000;
    configuration.ResendTimeout *= 2;
    configuration.NetworkDropThreshold = (byte)25;
    configuration.WebSocketReceiveBufferMaxSize = (ushort)32768;
    configuration.AddChannel(QosType.Reliable);
    configuration.AddChannel(QosType.Unreliable);
    configuration.AddChannel(QosType.StateUpdate);
    configuration.AddChannel(QosType.ReliableFragmented);

    // Add throws if the same mission is requested twice.
    pendingConnectionsByMission.Add(mission, new Queue<Action>(16));

    Action createPendingConnections = () =>
    {
      // The queue is removed before draining. Configuration is stored before this runs, so
      // ConnectMatch calls made during the drain connect directly instead of re-queuing.
      if (pendingConnectionsByMission.TryGetValue(mission, out Queue<Action> queue))
      {
        pendingConnectionsByMission.Remove(mission);
        while (queue.Count > 0)
          queue.Dequeue()();
      }
      else
        Debug.LogWarningFormat("Unexpectedly missing pending connection queue for {0}.", mission);
    };

    string requirementsUrl = string.Format("https://dev.gameportal.example/requirements/{0}.xml", urlId);
    // Both the success and the failure callback store the configuration and drain the queue, so a
    // mission's deferred connections are created whichever way the request ends.
    this.RequestXml(new WWW(requirementsUrl), requirementsXml =>
    {
      XElement value;
      uint uValue;
      float fValue;
      ushort usValue;
      byte bValue;

      // Each setting reads the first element with that name anywhere in the document. A missing
      // element or a value that fails to parse leaves the default, and a number too large for its
      // type fails to parse.
      value = requirementsXml.Descendants("AckDelay").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.AckDelay = uValue;

      value = requirementsXml.Descendants("AcksType").FirstOrDefault();
      // Enum.IsDefined only accepts an exact, case-sensitive member name here, so numeric or
      // differently cased values are ignored.
      if ((value != null) && Enum.IsDefined(typeof(ConnectionAcksType), value.Value))
        configuration.AcksType = (ConnectionAcksType)Enum.Parse(typeof(ConnectionAcksType), value.Value);

      value = requirementsXml.Descendants("AllCostTimeout").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.AllCostTimeout = uValue;

      value = requirementsXml.Descendants("BandwidthPeakFactor").FirstOrDefault();
      // float.TryParse uses the current culture, so the decimal separator the file needs depends
      // on the device's settings.
      if ((value != null) && float.TryParse(value.Value, out fValue))
        configuration.BandwidthPeakFactor = fValue;

      value = requirementsXml.Descendants("ConnectTimeout").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.ConnectTimeout = uValue;

      value = requirementsXml.Descendants("DisconnectTimeout").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.DisconnectTimeout = uValue;

      value = requirementsXml.Descendants("FragmentSize").FirstOrDefault();
      if ((value != null) && ushort.TryParse(value.Value, out usValue))
        configuration.FragmentSize = usValue;

      value = requirementsXml.Descendants("InitialBandwidth").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.InitialBandwidth = uValue;

      value = requirementsXml.Descendants("MaxCombinedReliableMessageCount").FirstOrDefault();
      if ((value != null) && ushort.TryParse(value.Value, out usValue))
        configuration.MaxCombinedReliableMessageCount = usValue;

      value = requirementsXml.Descendants("MaxCombinedReliableMessageSize").FirstOrDefault();
      if ((value != null) && ushort.TryParse(value.Value, out usValue))
        configuration.MaxCombinedReliableMessageSize = usValue;

      value = requirementsXml.Descendants("MaxConnectionAttempt").FirstOrDefault();
      if ((value != null) && byte.TryParse(value.Value, out bValue))
        configuration.MaxConnectionAttempt = bValue;

      value = requirementsXml.Descendants("MaxSentMessageQueueSize").FirstOrDefault();
      if ((value != null) && ushort.TryParse(value.Value, out usValue))
        configuration.MaxSentMessageQueueSize = usValue;

      value = requirementsXml.Descendants("MinUpdateTimeout").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.MinUpdateTimeout = uValue;

      value = requirementsXml.Descendants("NetworkDropThreshold").FirstOrDefault();
      if ((value != null) && byte.TryParse(value.Value, out bValue))
        configuration.NetworkDropThreshold = bValue;

      value = requirementsXml.Descendants("OverflowDropThreshold").FirstOrDefault();
      if ((value != null) && byte.TryParse(value.Value, out bValue))
        configuration.OverflowDropThreshold = bValue;

      value = requirementsXml.Descendants("PacketSize").FirstOrDefault();
      if ((value != null) && ushort.TryParse(value.Value, out usValue))
        configuration.PacketSize = usValue;

      value = requirementsXml.Descendants("PingTimeout").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.PingTimeout = uValue;

      value = requirementsXml.Descendants("ResendTimeout").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.ResendTimeout = uValue;

      value = requirementsXml.Descendants("SendDelay").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.SendDelay = uValue;

      value = requirementsXml.Descendants("SSLCAFilePath").FirstOrDefault();
      // Empty path elements are ignored, which leaves the library's default path.
      if ((value != null) && string.IsNullOrEmpty(value.Value) == false)
        configuration.SSLCAFilePath = value.Value;

      value = requirementsXml.Descendants("SSLCertFilePath").FirstOrDefault();
      if ((value != null) && string.IsNullOrEmpty(value.Value) == false)
        configuration.SSLCertFilePath = value.Value;

      value = requirementsXml.Descendants("SSLPrivateKeyFilePath").FirstOrDefault();
      if ((value != null) && string.IsNullOrEmpty(value.Value) == false)
        configuration.SSLPrivateKeyFilePath = value.Value;

      value = requirementsXml.Descendants("UdpSocketReceiveBufferMaxSize").FirstOrDefault();
      if ((value != null) && uint.TryParse(value.Value, out uValue))
        configuration.UdpSocketReceiveBufferMaxSize = uValue;

      value = requirementsXml.Descendants("UsePlatformSpecificProtocols").FirstOrDefault();
      if ((value != null) && bool.TryParse(value.Value, out bool bbValue))
        configuration.UsePlatformSpecificProtocols = bbValue;

      value = requirementsXml.Descendants("WebSocketReceiveBufferMaxSize").FirstOrDefault();
      if ((value != null) && ushort.TryParse(value.Value, out usValue))
        configuration.WebSocketReceiveBufferMaxSize = usValue;

      // Add throws if this mission already has a configuration.
      configurationByMission.Add(mission, configuration);
      createPendingConnections();
    }, exception =>
    {
      Debug.LogErrorFormat(
        "Failed to retrieve network configuration for {0}. Continuing with likely wrong configuration.\n[URL] {1}\n[Exception] {2}",
        mission, requirementsUrl, exception
      );
      configurationByMission.Add(mission, configuration);
      createPendingConnections();
    });
  }
}
