using Unity;
using UnityEngine.Networking;

/// <summary>
/// Defines a server message description of a match.
/// </summary>
public class MatchSummaryMessage : MessageBase
{
	/// <summary>
	/// Gets the ID of the match.
	/// </summary>
	public string matchId;

	/// <summary>
	/// Gets the name of the match.
	/// </summary>
	public string roomName;

	/// <summary>
	/// Gets the curriculum supporting this match, or empty if the match is not for a curriculum.
	/// </summary>
	public string matchCurriculum;

	/// <summary>
	/// Gets the current phase of the match, which indicates if the match is being played,
	/// just ended, or is not yet being played.
	/// </summary>
	public string phase;

	/// <summary>
	/// Gets the time left in the match until it ends. This <see cref="secondsRemaining"/>
	/// should be counted down every local second until <c>0</c>. Once <c>0</c>, the
	/// <see cref="phase"/>, should be shown as <c>"Over"</c> until a new match state is received.
	/// Once the new match state is received, indicate the match <see cref="MatchActivity.None"/>.
	/// </summary>
	public int secondsRemaining;

	/// <summary>
	/// Gets or sets whether the match requires the player who created it ("one") to explicitly
	/// ready up to start.
	/// </summary>
	public bool awaitsManualStart;

	/// <summary>
	/// Gets the names of the players known to be in this match.
	/// </summary>
	public string[] playerNames;

	/// <summary>
	/// Gets the current connection states of the known players in this match.
	/// </summary>
	public bool[] playerConnectionStates;

	/// <summary>
	/// Gets the scores of the known players in this match.
	/// </summary>
	public int[] playerScores;

	/// <summary>
	/// Gets the team IDs of the known players in this match.
	/// </summary>
	public string[] playerTeams;

	/// <summary>
	/// Gets the team names that the players in this match are broken up into, if any.
	/// </summary>
	public string[] teamNames;

	/// <summary>
	/// Gets the scores of the teams in this match.
	/// </summary>
	public int[] teamScores;
	
	/// <summary>
	/// Gets the IP address of the server running the match that this one was rematched
	/// from, if this is a rematch.
	/// </summary>
	public string rematchIpAddress;

	/// <summary>
	/// Gets the port of the server running the match that this one was rematched
	/// from, if this is a rematch.
	/// </summary>
	public int rematchPort;

	/// <summary>
	/// Field order here must match Deserialize exactly, because the reader consumes values by
	/// position with no tags.
	/// </summary>
	public override void Serialize(NetworkWriter writer)
	{
		// Match ID, room name, curriculum name, and phase text
		writer.Write(matchId);
		writer.Write(roomName);
		writer.Write(matchCurriculum);
		writer.Write(phase);

		// Seconds remaining and if match will be manually started
		writer.WritePackedUInt32((uint)secondsRemaining);
		writer.Write(awaitsManualStart);

		// Arrays of names, connection states, and scores for players and teams
		GeneratedNetworkCode._WriteArrayString_None(writer, playerNames);
		GeneratedNetworkCode._WriteArrayBoolean_None(writer, playerConnectionStates);
		GeneratedNetworkCode._WriteArrayInt32_None(writer, playerScores);
		GeneratedNetworkCode._WriteArrayString_None(writer, playerTeams);
		GeneratedNetworkCode._WriteArrayString_None(writer, teamNames);
		GeneratedNetworkCode._WriteArrayInt32_None(writer, teamScores);

		// IP address and port of the server running the match the re-match is from
		writer.Write(rematchIpAddress);
		// A port of 0 is sent when there is no rematch, and MatchState treats any value of 0 or
		// less as no rematch.
		writer.WritePackedUInt32((uint)rematchPort);
	}
	
	/// <summary>
	/// Reads in the same order Serialize writes. Adding a field means changing both methods in
	/// step.
	/// </summary>
	public override void Deserialize(NetworkReader reader)
	{
		// Match ID, room name, curriculum name, and phase text
		matchId = reader.ReadString();
		roomName = reader.ReadString();
		matchCurriculum = reader.ReadString();
		phase = reader.ReadString();

		// Seconds remaining and if match will be manually started
		secondsRemaining = (int)reader.ReadPackedUInt32();
		awaitsManualStart = reader.ReadBoolean();

		// Arrays of names, connection states, and scores for players and teams
		playerNames = GeneratedNetworkCode._ReadArrayString_None(reader);
		playerConnectionStates = GeneratedNetworkCode._ReadArrayBoolean_None(reader);
		playerScores = GeneratedNetworkCode._ReadArrayInt32_None(reader);
		playerTeams = GeneratedNetworkCode._ReadArrayString_None(reader);
		teamNames = GeneratedNetworkCode._ReadArrayString_None(reader);
		teamScores = GeneratedNetworkCode._ReadArrayInt32_None(reader);

		// IP address and port of the server running the match the re-match is from
		rematchIpAddress = reader.ReadString();
		rematchPort = (int)reader.ReadPackedUInt32();
	}
}
