/*
 * Calls GameService, MissionMatchDiscovery and MatchManager directly rather than through the
 * console, with every WWW request sent to AppTest's services server. CreateRoom requests a
 * Meltdown room and returns the port taken from the service's answer. The tests then compare that
 * port with what discovery and the manager report.
 */
using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

// The network path: WWW to the game service, the match list, and the match servers.
public class ServiceTests : AppTest
{
	[Fact]
	public void TestConnectionTellsWhetherTheServiceAnswers()
	{
		StartApp();
		var service = Find<GameService>();
		bool? connected = null;
		service.TestConnection(isConnected => connected = isConnected);
		Until(() => connected != null);
		Assert.True(connected);

		// After Stop, the same port refuses connections.
		Services.Stop();
		connected = null;
		service.TestConnection(isConnected => connected = isConnected);
		Until(() => connected != null);
		Assert.False(connected);
		var request = new WWW("https://cache.gamecontent.example/crossdomain.xml");
		Until(() => request.isDone);
		Assert.Equal($"Failed to connect to 127.0.0.1 port {Services.Port}: Connection refused", request.error);
	}

	int CreateRoom(string name, string threshold = "-1")
	{
		string answer = null;
		Find<GameService>().RequestNewGameRoom(GameService.GameDetails[Mission.Meltdown].GameId, RoomRequest(name, threshold),
			response => answer = response, error => answer = error);
		Until(() => answer != null);
		Assert.StartsWith("o=@|127.0.0.1|", answer);
		// The answer's fields are split on "|", and the fourth one is read as the room's port.
		return int.Parse(answer.Split('|')[3]);
	}

	[Fact]
	public void CreatedRoomIsFoundByTheMatchList()
	{
		StartApp();
		int port = CreateRoom("Science");
		int roomId = Services.RoomIds("Science").Single();
		Services.Command($"join {roomId} ann");
		// Two students join before discovery starts.
		Services.Command($"join {roomId} bob");

		var discovery = new MissionMatchDiscovery(Mission.Meltdown, Find<GameService>(), Find<TimeProvider>(), 0.1f);
		int[] added = null;
		discovery.MatchesChanged += (time, matchIdsAdded, removed, maintained) => added = matchIdsAdded.ToArray();
		Until(() => added != null);
		var room = discovery.DescribeRoom(roomId);
		Assert.Equal(new[] { roomId }, added);
		Assert.Equal("Science", room.roomName);
		Assert.Equal(port, room.port);
		// RoomRequest always sends a password, so the room is protected.
		Assert.True(room.passwordProtected);
		Assert.Equal(new[] { "ann", "bob" }, discovery.DescribeMatch(roomId).Players.Select(player => player.Name));
		Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), discovery.DescribeMatch(roomId).Location);
	}

	[Fact]
	public void ExpectedMatchFollowsItsServerThroughStartEndAndRematch()
	{
		StartApp();
		var manager = Find<MatchManager>();
		int port = CreateRoom("History");
		int roomId = Services.RoomIds("History").Single();
		// The expectation holds no match id, so the manager has to match the room by mission, name
		// and location.
		manager.ExpectMatch(new MatchDescription { Mission = Mission.Meltdown, RoomName = "History",
			Location = new IPEndPoint(IPAddress.Loopback, port) }, MatchExpectationReason.CreationRequest);
		Func<MatchState> match = () => manager.RelevantMatches.FirstOrDefault(state => state.MatchId == roomId);
		Until(() => match()?.AwaitsManualStart == true);

		Services.Command($"join {roomId} ann");
		Until(() => match().Players.Any(player => player.Name == "ann" && player.ConnectionState == ConnectionState.Connected));
		manager.StartMatch(roomId);
		Until(() => match().Activity == MatchActivity.Playing);
		Services.Command($"end {roomId}");
		// An ended match reads as None.
		Until(() => match().Activity == MatchActivity.None);

		int rematchId = Services.RoomIds("History").Last();
		Until(() => match().RematchId == rematchId);
		// The rematch is a relevant match of its own whose OriginId points back to the first room.
		Assert.Equal(roomId, manager.RelevantMatches.Single(state => state.MatchId == rematchId).OriginId);
	}
}
