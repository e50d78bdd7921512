using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Channel.Lobby;
using UnityEngine;

/// <summary>
/// Represents a match discovery service that filters the current matches to
/// these played on a given server mission.
/// </summary>
public class MissionMatchDiscovery : IMatchSource
{
	/// <summary>
	/// Initializes a new instance of the <see cref="MissionMatchDiscovery"/> class.
	/// </summary>
	/// <param name="mission">The mission this match source summarizes.</param>
	/// <param name="service">The GNT&amp;K Server to issue match list requests to.</param>
	/// <param name="time">The time provider for periodic refreshes.</param>
	/// <param name="refreshFrequency">The seconds to wait to refresh the match list.</param>
	public MissionMatchDiscovery(Mission mission, GameService service,
		TimeProvider time, float refreshFrequency)
	{
		Mission = mission;
		gameRoomsByMatchId = new Dictionary<int, GameRoom>();
		discoveryService = service;
		SecondsBetweenRefresh = refreshFrequency;
		// The first refresh comes after refreshFrequency seconds, and each Stopped event triggers a
		// refresh. Later intervals come from SecondsBetweenRefresh.
		refreshTimer = new Timer(time, refreshFrequency, 0f);
		refreshTimer.Stopped += (sender, e) => Refresh();
		refreshTimer.Start();
	}

	/// <summary>
	/// Occurs when matches are discovered, newly closed, or newly running after a
	/// refresh request.
	/// </summary>
	public event MatchesChanged MatchesChanged;

	/// <summary>
	/// Gets the mission this instance retrieves matches for.
	/// </summary>
	/// <value>The mission.</value>
	public Mission Mission { get; protected set; }

	/// <summary>
	/// Gets the IDs of the game room retrieved in the last updated to this match source.
	/// </summary>
	/// <value>The match IDs of the rooms from the lobby's latest update.</value>
	public IEnumerable<int> MatchIds => gameRoomsByMatchId.Keys;

	/// <summary>
	/// Gets or sets the seconds to wait between refreshes.
	/// </summary>
	/// <value>The minimum amount of time in seconds between refreshes.</value>
	public float SecondsBetweenRefresh { get; set; }

	/// <summary>
	/// Gets the time the last refresh request was issued.
	/// </summary>
	/// <value>The timestamp of the last refresh attempt.</value>
	public DateTime LastRefreshTime { get; protected set; }

	/// <summary>
	/// Issue a web request to refresh the set of available match rooms.
	/// </summary>
	public void Refresh()
	{
		// Stop the match list refresh timer until the transaction response
		refreshTimer.Pause();
		// Both the success and the failure callback restart the timer, so polling continues after
		// a bad response or a failed request. Because the timer was paused, only one request is in
		// flight at a time.
		Action restartTimer = () =>
		{
			refreshTimer.Reset(SecondsBetweenRefresh);
			refreshTimer.Start();
		};

		// Issue the transaction request
		discoveryService.RequestGameServers(Mission,
			response =>
			{
				// Interpret the response
				try
				{
					// Parse the response
					List<GameRoom> gameRooms = ParseMatchListResponse(response);
					IEnumerable<int> gameRoomIds = gameRooms.Select(room => room.gameRoomId);
					// The IDs are computed against the old dictionary before it is replaced. For
					// example, old {1,2}, new {2,3} gives initialized {3}, uninitialized {1} and
					// retained {2}. ToArray freezes each result, because MatchIds is a live view
					// of the dictionary keys.
					int[] initializedIds = gameRoomIds.Except(MatchIds).ToArray();
					int[] uninitializedIds = MatchIds.Except(gameRoomIds).ToArray();
					int[] retainedIds = MatchIds.Except(uninitializedIds).ToArray();

					// Update the internal state
					gameRoomsByMatchId = gameRooms.ToDictionary(room => room.gameRoomId);
					// Local time is used here, while MatchState.Time is documented as UTC.
					LastRefreshTime = DateTime.Now;

					// Invoke the event with the update
					if (MatchesChanged != null)
					{
						MatchesChanged(LastRefreshTime, initializedIds, uninitializedIds,
							retainedIds);
					}
				}
				catch (Exception e)
				{
					// Write a warning
					Debug.LogWarningFormat("Failed to parse {0} match list.\n" +
						"[Response] {1}\n[Exception] {2}", Mission, response, e);
				}

				// Restart the match list refresh timer
				restartTimer();
			},
			errorMessage =>
			{
				// Write a warning
				Debug.LogWarningFormat("Request failed for {0} match list.\n[Error] {1}",
					Mission, errorMessage);

				// Restart the match list refresh timer
				restartTimer();
			});
	}

	/// <summary>
	/// Gets the game room with the given match ID, if this match source has it.
	/// </summary>
	/// <returns>The game room with the given match ID, or <c>null</c> if none is known.</returns>
	/// <param name="matchId">The match ID of the given match room.</param>
	public GameRoom DescribeRoom(int matchId)
	{
		GameRoom gameRoom;
		return gameRoomsByMatchId.TryGetValue(matchId, out gameRoom) ? gameRoom : null;
	}

	/// <summary>
	/// Gets the match state corresponding to the given match ID, if any.
	/// </summary>
	/// <returns>The match state of the match with the given ID, or <c>null</c> if none
	/// is known.</returns>
	/// <param name="matchId">The ID of the match to retrieve info on.</param>
	public MatchState DescribeMatch(int matchId)
	{
		GameRoom gameRoom;
		// Yields null both for an unknown ID and for a room whose external address does not parse.
		// Time left is the configured game length, for example 15 minutes gives 900, not the
		// actual remainder.
		return gameRoomsByMatchId.TryGetValue(matchId, out gameRoom) &&
			IPAddress.TryParse(gameRoom.externalAddress, out IPAddress ipAddress) ?
			new MatchState(matchId, LastRefreshTime, new IPEndPoint(ipAddress, gameRoom.port),
				gameRoom.roomName, Mission, null,
				gameRoom.isComplete ? MatchActivity.None : MatchActivity.Waiting,
				gameRoom.clientNames.Split(StringSplitOptions.RemoveEmptyEntries, ", ")
					.Select(name => new PlayerState(name, 0, ConnectionState.Unknown, null)),
				gameRoom.roomType > 0 ?
					new[] { "Blue", "Red", "Green", "Yellow" }
					.Select(name => new TeamState(name, 0, new string[0])) :
					new TeamState[0],
				false, gameRoom.gameLengthInMinutes * 60, null, null, null) :
			null;
	}

	/// <summary>
	/// Retrieve the match rooms from a match list response.
	/// </summary>
	/// <returns>The game rooms listed in the response.</returns>
	/// <param name="responseText">The game room list as a pipe delimited string.</param>
	private List<GameRoom> ParseMatchListResponse(string responseText)
	{
		// If there are no match rooms, do nothing
		List<GameRoom> gameRooms = new List<GameRoom>();
		// The response is a flat pipe-separated list: a marker, a count, then 19 fields per room.
		// Room i starts at index i*19+2; with i=0 the ID is at 2 and the client names at 20. A
		// count larger than the number of fields present throws IndexOutOfRange, which Refresh
		// catches.
		string[] text = responseText.Split('|');
		// Any other marker, or a count that does not parse, yields an empty list, and every known
		// match is then reported as closed.
		if (text[0] == "o=@" && int.TryParse(text[1], out int count))
		{
			// Assume the response is formatted as a particular "table"
			for (int i = 0; i < count; i++)
			{
				// Create a game room
				GameRoom gameRoom = new GameRoom();

				// Parse the properties
				int.TryParse(text[(i + 1) * 19 - 17], out gameRoom.gameRoomId);
				gameRoom.roomName = text[(i + 1) * 19 - 16];
				int.TryParse(text[(i + 1) * 19 - 15], out gameRoom.roomType);
				gameRoom.passwordProtected = text[(i + 1) * 19 - 14] != "0";
				int.TryParse(text[(i + 1) * 19 - 13], out gameRoom.status);
				bool.TryParse(text[(i + 1) * 19 - 12], out gameRoom.dedServer);
				int.TryParse(text[(i + 1) * 19 - 11], out gameRoom.playerCount);
				int.TryParse(text[(i + 1) * 19 - 10], out gameRoom.maxPlayers);
				int.TryParse(text[(i + 1) * 19 - 7], out gameRoom.gameLengthInMinutes);
				gameRoom.worldId = int.Parse(text[(i + 1) * 19 - 6]);
				gameRoom.mission = text[(i + 1) * 19 - 5];
				gameRoom.topicId = int.Parse(text[(i + 1) * 19 - 4]);
				gameRoom.levelId = text[(i + 1) * 19 - 3];
				gameRoom.externalAddress = text[(i + 1) * 19 - 2];
				gameRoom.internalAddress = text[(i + 1) * 19 - 1];
				int.TryParse(text[(i + 1) * 19], out gameRoom.port);
				// Adding a space after each comma lets DescribeMatch split the names on ", ".
				gameRoom.clientNames = text[(i + 1) * 19 + 1].Replace(",", ", ");
				gameRooms.Add(gameRoom);
			}
		}

		// Return the list of game rooms
		return gameRooms;
	}

	/// <summary>
	/// Dictionary of match IDs to the corresponding game room for the current mission.
	/// This helps this object describe the content particularly of game rooms that were
	/// previously going to be started or are running like playing.
	/// </summary>
	private Dictionary<int, GameRoom> gameRoomsByMatchId;

	/// <summary>
	/// A GNT&amp;K Server API client connecting to the host and service to retrieve match
	/// listings.
	/// </summary>
	private GameService discoveryService;

	/// <summary>
	/// A timer preventing excessive spamming of match list requests while still publishing
	/// updates.
	/// </summary>
	private Timer refreshTimer;
}
