using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

/// <summary>
/// Contains various information about a multiplayer game instance.
/// </summary>
public class MatchState
{
	/// <summary>
	/// Create a match state correpsonding to a running instance of the given mission and curriculum.
	/// </summary>
	/// <param name="id">The match ID.</param>
	/// <param name="time">The timestamp for this match state.</param>
	/// <param name="location">The IP address and port of the running instance.</param>
	/// <param name="name">The name of the match room.</param>
	/// <param name="mission">The mission.</param>
	/// <param name="curriculum">The curriculum.</param>
	/// <param name="activity">The <see cref="MatchActivity"/>.</param>
	/// <param name="players">The players active in the match.</param>
	/// <param name="teams">The teams competing in the match.</param>
	/// <param name="awaitsManualStart">Whether the match instance will not start until
	/// a player is ready.</param>
	/// <param name="secondsRemaining">The time left until the match concludes, if active.</param>
	/// <param name="originId">The ID of the match that the match was rematched from, if any.</param>
	/// <param name="rematchId">The ID of the match that was rematched from this one,
	/// if one was found.</param>
	/// <param name="rematchLocation">The IP address and port of the match that was
	/// retrieved last attempted to be rematched from. The other match may no longer
	/// be running.</param>
	public MatchState(int id, DateTime time, IPEndPoint location, string name, Mission mission,
		Curriculum curriculum, MatchActivity activity, IEnumerable<PlayerState> players,
		IEnumerable<TeamState> teams, bool awaitsManualStart, int secondsRemaining,
		int? originId, int? rematchId, IPEndPoint rematchLocation)
	{
		// Collections are stored as given, so a lazy sequence passed in is enumerated again on
		// each read of Players or Teams.
		MatchId = id;
		Time = time;
		Location = location;
		RoomName = name;
		Mission = mission;
		CommonCurriculum = curriculum;
		Activity = activity;
		Players = players;
		Teams = teams;
		AwaitsManualStart = awaitsManualStart;
		SecondsRemaining = secondsRemaining;
		OriginId = originId;
		RematchId = rematchId;
		RematchLocation = rematchLocation;
	}

	/// <summary>
	/// Constructs a match state corresponding to a running instance of the given mission.
	/// </summary>
	/// <param name="summary">The server match message.</param>
	/// <param name="time">The timestamp for this match state.</param>
	/// <param name="location">The IP address and port of the running instance.</param>
	/// <param name="mission">The mission.</param>
	/// <param name="originId">The ID of the match that the match was rematched from, if any.</param>
	/// <param name="rematchId">The ID of the match that was rematched from this one,
	/// if one was found.</param>
	public MatchState(MatchSummaryMessage summary, DateTime time, IPEndPoint location,
		Mission mission, int? originId, int? rematchId)
	{
		// The message carries the ID as text; Convert.ToInt32 throws on non-numeric text and
		// returns 0 for a null string.
		MatchId = Convert.ToInt32(summary.matchId);
		Time = time;
		Location = location;
		RoomName = summary.roomName;
		Mission = mission;
		// An empty or null curriculum string means the match is not run for a curriculum, so the
		// state keeps null rather than parsing.
		CommonCurriculum = !string.IsNullOrEmpty(summary.matchCurriculum)
			? Curriculum.Parse(summary.matchCurriculum) : null;
		// Order matters: a playing phase wins even when secondsRemaining is 0, and only then does
		// "Over" or a zero countdown mean no activity. Any other phase, such as a lobby phase,
		// reads as waiting.
		Activity =
			new[] { "Play", "PlayFinishing" }.Contains(summary.phase) ? MatchActivity.Playing :
			summary.phase == "Over" || summary.secondsRemaining == 0 ? MatchActivity.None :
			MatchActivity.Waiting;
		// The player arrays are parallel and indexed by the name's position, so scores, connection
		// states and teams must each be at least as long as playerNames or the lookup throws.
		// ToList fixes the snapshot so later enumeration does not rerun the projection.
		Players = summary.playerNames.Select((name, index) => new PlayerState(name,
			summary.playerScores[index], summary.playerConnectionStates[index] ?
			ConnectionState.Connected : ConnectionState.Disconnected,
			summary.playerTeams[index]))
			.ToList();
		// Team membership is derived by matching each player's team string to the team name.
		// Players are built first because this query reads them. A team with no matching players
		// gets an empty member list.
		Teams = summary.teamNames.Select((name, index) => new TeamState(name,
			summary.teamScores[index], Players.Where(playerState => playerState.TeamName == name)
			.Select(playerState => playerState.Name))).ToList();
		AwaitsManualStart = summary.awaitsManualStart;
		SecondsRemaining = summary.secondsRemaining;
		OriginId = originId;
		RematchId = rematchId;
		// A rematch endpoint is set only when the port is positive and the address parses;
		// otherwise RematchLocation stays null, so AwaitsRematchDiscovery reads false.
		if (summary.rematchPort > 0 && IPAddress.TryParse(summary.rematchIpAddress,
			out IPAddress rematchIpAddress))
		{
			RematchLocation = new IPEndPoint(rematchIpAddress, summary.rematchPort);
		}
	}

	/// <summary>
	/// Gets the match ID that disambiguates a match from any other hosted on the same
	/// server process allocation.
	/// </summary>
	/// <value>The ID.</value>
	public int MatchId { get; protected set; }

	/// <summary>
	/// Gets the UTC timestamp marking the creation of this match state.
	/// </summary>
	/// <value>The UTC timestamp the match state was created.</value>
	public DateTime Time { get; protected set; }

	/// <summary>
	/// Gets the IP address and port of the server hosting this match.
	/// </summary>
	/// <value>The server hosting the match.</value>
	public IPEndPoint Location { get; protected set; }

	/// <summary>
	/// Gets the name of the match room.
	/// </summary>
	/// <value>The match's name.</value>
	public string RoomName { get; protected set; }

	/// <summary>
	/// Gets the mission that would be or is being played in this match.
	/// </summary>
	/// <value>The mission this match would be or is being played with.</value>
	public Mission Mission { get; protected set; }

	/// <summary>
	/// Gets the curriculum that this match is being run for, or <c>null</c> if not being
	/// run for a curriculum.
	/// </summary>
	/// <value>The common curriculum this match is a part of, or <c>null</c> if not
	/// running for a curriculum.</value>
	public Curriculum CommonCurriculum { get; protected set; }

	/// <summary>
	/// Gets whether the match has activity from waiting for players, the match actually
	/// underway, or none.
	/// </summary>
	/// <value>Whether this match is actively played, if at all, or not.</value>
	public MatchActivity Activity { get; protected set; }

	/// <summary>
	/// Gets the names of the players in the match, along with various metadata.
	/// </summary>
	/// <value>The names of the match's players and metadata.</value>
	public IEnumerable<PlayerState> Players { get; protected set; }

	/// <summary>
	/// Gets the names of the teams in the match, along with various metadata.
	/// </summary>
	/// <value>The names of the match's teams and metadata.</value>
	public IEnumerable<TeamState> Teams { get; protected set; }

	/// <summary>
	/// Gets whether or not a host must still "ready up" before the match itself will
	/// begin.
	/// </summary>
	/// <value>Whether the match waits for the host ("one") player to ready up.</value>
	public bool AwaitsManualStart { get; protected set; }

	/// <summary>
	/// Gets the time left in <see cref="MatchActivity.Playing"/>, rounded down to the
	/// nearest second.
	/// </summary>
	/// <value>The seconds left in the match session.</value>
	public int SecondsRemaining { get; protected set; }

	/// <summary>
	/// Gets the match ID of the match that this one was "rerun" from, or <c>null</c>
	/// if this match was not rerun.
	/// </summary>
	/// <value>The ID of the match this one was rerun from, if any.</value>
	public int? OriginId { get; set; }

	/// <summary>
	/// Gets the match ID of the match that was "rerun" from if one was found, or
	/// <c>null</c> if no re-run match was found or this match was not rerun.
	/// </summary>
	/// <value>The ID of the rerun match, if one was found.</value>
	public int? RematchId { get; set; }

	/// <summary>
	/// Gets the IP address and port of the server believed to have this match rerun,
	/// if one was found.
	/// </summary>
	/// <value>The server running the re-run match.</value>
	public IPEndPoint RematchLocation { get; protected set; }

	/// <summary>
	/// Gets whether a match knows it was rerun from another match but no longer
	/// has a connection to that orginal match.
	/// </summary>
	/// <returns><c>true</c>, if awaits rematch discovery, <c>false</c> otherwise.</returns>
	public bool AwaitsRematchDiscovery => !RematchId.HasValue && RematchLocation != null;
}
