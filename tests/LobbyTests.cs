/*
 * Drives the signed-in lobby the way a teacher would: console commands go through Player.Execute,
 * and results are read from the text Player.Look renders. Students' joins, scores, departures and
 * match ends are played by Services.Command on the services server. SignIn reaches the main menu,
 * Create fills and sends the create panel, Open clicks a listed match, and RoomId asks the server
 * for the ids it holds under a room name. Create and Open need the main menu's buttons, so every
 * test calls SignIn first.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Channel.Lobby;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The lobby after sign-in, driven through the console as a teacher would; the students act through the
// services stand-in.
public class LobbyTests : AppTest
{
	/// <summary>
	/// Line endings are reduced to \n so that expected text written with \n, such as the
	/// leaderboard rows, can match.
	/// </summary>
	static string Screen => Player.Look().Replace("\r", "");

	// A console command that must succeed (else the console answers with an error instead of the screen).
	static void Do(string command) => Assert.StartsWith("--- screen ---", Player.Execute(command));

	/// <summary>
	/// Checks the screen as it is now, without waiting; text that arrives over the network needs
	/// UntilShown instead.
	/// </summary>
	static void Shows(string text) => Assert.True(Screen.Contains(text), $"Not shown: {text}\n{Screen}");

	static void SignIn(bool rememberMe = false)
	{
		StartApp();
		UntilShown("<Sign In>");
		// RememberMe is clicked before the credentials are typed and the form is sent.
		if (rememberMe)
			Do("click RememberMe");
		Do("type UserName teacher");
		Do("type Password apple");
		Do("click SignIn");
		// The create-room button only appears on the main menu, so its text marks a finished
		// sign-in.
		UntilShown("<Create new game room>");
	}

	// Creates a room with the panel's other choices as they stand; manual start unless told otherwise.
	static void Create(string name, bool manualStart = true, params string[] choices)
	{
		Do("click CreateGameRoom");
		// Extra choices come before the threshold pick because switching game type resets the
		// threshold to option 1, which would undo the manual start.
		foreach (string choice in choices)
			Do(choice);
		if (manualStart)
			Do("pick StartThreshold 0");
		Do("type RoomName " + name);
		Do("type RoomPassword secret");
		Do("click Create");
		UntilShown("Your game rooms");
	}

	// Clicks the listed match whose button starts with that text.
	static void Open(string buttonStart)
	{
		// Listed buttons render as "[n] <text", and the console clicks by that number: for "[7]
		// <Go Awaiting manual start", group 1 is 7. Regex.Escape keeps characters such as "+" in
		// names literal.
		Match button = Regex.Match(Screen, $@"\[(\d+)\] <{Regex.Escape(buttonStart)}");
		Assert.True(button.Success, $"No match '{buttonStart}' listed:\n{Screen}");
		Do("click " + button.Groups[1].Value);
	}

	int RoomId(string name, int index = 0)
	{
		// Index 1 picks the second room the server holds under that name, as with a rematch.
		int[] ids = Services.RoomIds(name);
		Assert.True(ids.Length > index, $"No room '{name}' #{index}");
		return ids[index];
	}

	[Fact]
	public void CreatePanelOffersChoicesThatFollowTypeAndMaxAndRemembersThem()
	{
		SignIn();
		Do("click CreateGameRoom");
		// The defaults are TowerStorm, free for all, 16 players as option 15, threshold option 1
		// of 0-16, and a disabled Create.
		foreach (string shown in new[] { "[x] TowerStorm", "[ ] Meltdown", "[ ] Velocity", "[x] Free for all", "[ ] Team game",
			"MaxPlayers: <16> (option 15 of 0-15)", "StartThreshold: <when the 1st player joins the room> (option 1 of 0-16)",
			"[x] 5 minutes", "[ ] 10 minutes", "[ ] 15 minutes", "[ ] 20 minutes", "<Create> (disabled)" })
			Shows(shown);
		// Each game-type toggle has an Icon image whose sprite must match its game and be fully
		// opaque.
		Image[] icons = Find<CreateGameroomPanel>().transform.Find("GameTypes").GetComponentsInChildren<Toggle>()
			.Select(toggle => toggle.transform.Find("Icon").GetComponent<Image>()).ToArray();
		Assert.Equal(new[] { "TowerStormIcon", "MeltdownIcon", "VelocityIcon" }, icons.Select(icon => icon.sprite?.name));
		Assert.All(icons, icon => Assert.Equal(1f, icon.color.a));

		// MaxPlayers option n means n+1 players, so option 2 gives 3 players and shrinks the
		// threshold range to 0-3.
		Do("pick MaxPlayers 2");
		Do("pick StartThreshold 3");
		Shows("StartThreshold: <when the 3rd player joins the room> (option 3 of 0-3)");
		Do("click Velocity");
		// Velocity counts its threshold in 30-second steps with one more option (0-4 for 3
		// players), and laps replace minutes. Option 3 is the 90 seconds the reopened panel shows.
		Shows("StartThreshold: <30 seconds after the 1st player joins the room> (option 1 of 0-4)");
		Shows("[x] 1 lap");
		Assert.DoesNotContain("minutes", Screen);
		Do("pick StartThreshold 3");
		Do("click 3 laps");
		Do("click Team game");
		Do("type RoomPassword secret");
		// Create has lost its "(disabled)" mark here, since the line ends right after the button.
		Assert.Matches(@"\] <Create>\n", Screen);

		Do("click Cancel");
		Shows("<Create new game room>");
		Player.RunFor(1f);
		// Cancel sends nothing: after a second, no room carries the name that an empty name field
		// would produce.
		Assert.Empty(Services.RoomIds("MsTess's room"));

		Do("click CreateGameRoom");
		// The panel reopens with every choice made before Cancel.
		foreach (string shown in new[] { "[x] Velocity", "[x] Team game", "MaxPlayers: <3>",
			"StartThreshold: <90 seconds after the 1st player joins the room>", "[x] 3 laps" })
			Shows(shown);
		Do("click Meltdown");
		// Switching type resets the threshold to option 1 and the duration to 5 minutes, while the
		// 3-player maximum stays.
		Shows("StartThreshold: <when the 1st player joins the room> (option 1 of 0-3)");
		Shows("[x] 5 minutes");
	}

	[Fact]
	public void CreatedRoomGathersInfoThenAwaitsManualStart()
	{
		SignIn();
		Create("Quiz");
		Assert.Single(Services.RoomIds("Quiz"));
		// A new room is first listed while its info is gathered, then awaiting manual start with
		// an expiry countdown.
		UntilShown("<Quiz Gathering match info...>");
		UntilShown("<Quiz Awaiting manual start (match expires in 1");
		Shows("1 waiting to start");
	}

	[Fact]
	public void CountPrefixCreatesABatchAndAnEmptyNameTheGameNamesRoomWithTheChosenDuration()
	{
		SignIn();
		// A leading count makes three rooms named "Science i of 3"; without manual start each
		// shows the chosen 10:00.
		Create("3 Science", false, "click 10 minutes");
		foreach (string name in new[] { "Science 1 of 3", "Science 2 of 3", "Science 3 of 3" })
			UntilShown($"<{name} Time remaining: 10:00");
		Create("", false, "click Velocity", "click 2 laps");
		// An empty name becomes the game's own room name, and Velocity shows laps left instead of
		// time.
		UntilShown("<MsTess's room Laps remaining: 2");
		// The three Science rooms plus the Velocity room make 4.
		Shows("4 waiting to start");
		Assert.Empty(Services.RoomIds("3 Science"));
		// Form data keeps "&", "+" and "%"; "|", which separates the request's fields, is dropped.
		Create("Q&A + 100%");
		Create("Quiz|Night");
		Assert.Single(Services.RoomIds("Q&A + 100%"));
		Assert.Single(Services.RoomIds("QuizNight"));
	}

	[Fact]
	public void ChosenCurriculumIsShownSentWithTheRoomAndCleared()
	{
		SignIn();
		Do("click CreateGameRoom");
		Do("click ChooseCurriculum");
		Shows("[ ] Math");
		Shows("[ ] Literacy");
		Do("click Math");
		Do("click Grade 3");
		Do("click Multiplication");
		Shows("[ ] Times tables to 5");
		Shows("[ ] Times tables to 10");
		// After Select all, a Deselect all button clears the skills again, and Select all is
		// offered once more.
		Do("click SelectAll");
		Shows("[x] Times tables to 5");
		Shows("[x] Times tables to 10");
		Do("click Deselect all");
		Shows("[ ] Times tables to 5");
		Shows("[ ] Times tables to 10");
		Shows("<Select all>");
		Do("click Times tables to 10");
		Do("click Done");
		// The curriculum line is green while a curriculum is chosen and white when none is.
		Text line = Find<CreateGameroomPanel>().transform.Find("CurriculumLine").GetComponent<Text>();
		Shows("Curriculum: Math > Grade 3 > Multiplication > Times tables to 10\n");
		Assert.Equal(Color.green, line.color);

		Do("click Cancel");
		// The choice survives Cancel, so the next room carries it.
		Create("Times");
		UntilShown("<Times Awaiting manual start");
		Curriculum curriculum = Find<MatchManager>().DescribeMatch(RoomId("Times")).CommonCurriculum;
		// The chosen subject, pack, topic and single skill reach the match's description, and the
		// room gets a world id.
		Assert.Equal((1, 11, 101, "1002"), (curriculum.SubjectId, curriculum.PackId, curriculum.TopicId, string.Join(",", curriculum.SkillIds)));
		Assert.Equal(1, Find<MatchManager>().DescribeRoom(RoomId("Times")).worldId);
		Open("Times");
		Shows("Curriculum: Math > Grade 3 > Multiplication > Times tables to 10\n");
		// On a narrower line the skill list would wrap, so the details give the short form.
		Do("click Back");
		// Narrows the details panel's curriculum field to 400 by 30 before the details are
		// reopened.
		Find<MainMenuPanel>().detailPanel.transform.Find("Curriculum").GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 30f);
		Open("Times");
		Shows("Curriculum: Math > Grade 3 > Multiplication > (multiple skills selected)\n");

		Do("click Back");
		Do("click CreateGameRoom");
		Do("click ChooseCurriculum");
		Shows("[x] Math");
		// Reopening the chooser shows the earlier choice ticked.
		Shows("[x] Times tables to 10");
		// Another subject leaves no level, topic or skills chosen.
		Do("click Literacy");
		Do("click Done");
		Shows("Curriculum: not set (each student chooses their own)");
		Do("click ChooseCurriculum");
		// Clear unticks every entry.
		Do("click Clear");
		Assert.DoesNotContain("[x]", Screen);
		Do("click Done");
		Shows("Curriculum: not set (each student chooses their own)");
		Assert.Equal(Color.white, line.color);
	}

	[Fact]
	public void MatchListCountsAndOrdersOnlyTheTeachersRoomsAndTellsWhenServersStopAnswering()
	{
		SignIn();
		string answer = null;
		// This room is requested straight through GameService rather than the panel, and the list
		// must leave it out.
		Find<GameService>().RequestNewGameRoom(GameService.GameDetails[Mission.Meltdown].GameId, RoomRequest("Other"),
			response => answer = response, error => answer = error);
		Create("3 Quiz", manualStart: false);
		UntilShown("<Quiz 3 of 3 Time remaining");
		// The direct request has been answered by the time the third Quiz room shows.
		Assert.StartsWith("o=@", answer);
		Services.Command($"join {RoomId("Quiz 2 of 3")} ann");
		Services.Command($"join {RoomId("Quiz 3 of 3")} bob");
		Services.Command($"score {RoomId("Quiz 3 of 3")} bob 5");
		// Quiz 2 gets a player and plays; Quiz 3 gets a player, a score and an end, after which a
		// rematch is listed under its name.
		Services.Command($"end {RoomId("Quiz 3 of 3")}");
		// Quiz 1 and the rematch wait, Quiz 2 plays, and Quiz 3 has ended.
		UntilShown("2 waiting to start, 1 playing, and 1 ended");
		UntilShown("<Quiz 3 of 3 Time remaining: 5:00");
		string screen = Screen;
		int[] order = new[] { "<Quiz 1 of 3 Time remaining: 5:00", "<Quiz 3 of 3 Time remaining: 5:00", "<Quiz 2 of 3 Time remaining",
			"<Quiz 3 of 3 Match ended" }.Select(button => screen.IndexOf(button)).ToArray();
		// Waiting matches, in either order, come before the playing one, which comes before the
		// ended one.
		Assert.True(order.All(index => index >= 0) && Math.Max(order[0], order[1]) < order[2] && order[2] < order[3], screen);
		Assert.DoesNotContain("Other", screen);

		Services.Stop();
		// With the server stopped, all four listed matches lose their connection, and the hint
		// counts them.
		UntilShown("Unable to connect to match");
		UntilShown("(relaunch to restore 4 connections)");
	}

	[Fact]
	public void RoomDetailsShowTheLeaderboardWithTeamsAndDisconnectedPlayers()
	{
		SignIn();
		Create("Teams", true, "click Team game");
		UntilShown("<Teams Awaiting manual start");
		int id = RoomId("Teams");
		// Students join in an order other than their scores'; p1 and p2 tie, and keep their join order.
		string[] teams = { "Blue", "Red", "Green", "Yellow" };
		// As teams cycle Blue, Red, Green, Yellow, the totals are Blue 30+60=90, Red 30+70=100,
		// Green 40+80=120 and Yellow 50+90=140, which is the order the team rows must show.
		int[] scores = { 30, 30, 40, 50, 60, 70, 80, 90 };
		for (int i = 0; i < 8; i++)
		{
			Services.Command($"join {id} p{i + 1} {teams[i % 4]}");
			Services.Command($"score {id} p{i + 1} {scores[i]}");
		}
		// p7 leaves but stays on the board in second place, shown as disconnected.
		Services.Command($"leave {id} p7");
		Open("Teams");
		Shows("TowerStorm Teams\nAwaiting manual start");
		Shows("Curriculum: individual (each student chooses their own)");
		// Each row reads rank, name, score; the test waits until the details fill in.
		UntilShown("1\np8\n90\n2\np7\n80\n3\np6\n70\n");
		Shows("7\np1\n30\n8\np2\n30\n");
		Shows("Yellow\n140\nGreen\n120\nRed\n100\nBlue\n90\n");
		var leaderboard = Find<Leaderboard>();
		var entries = leaderboard.GetComponentsInChildren<LeaderboardPlayerEntry>(true);
		var teamEntries = leaderboard.GetComponentsInChildren<LeaderboardTeamEntry>(true);
		// Entry 0 is p8 of Yellow, the top team, and entry 2 is p6 of Red, the third team, so
		// player rows take their team's colour.
		Assert.Equal(teamEntries[0].BackgroundColor, entries[0].BackgroundColor);
		Assert.Equal(teamEntries[2].BackgroundColor, entries[2].BackgroundColor);
		Assert.NotEqual(entries[0].BackgroundColor, entries[2].BackgroundColor);
		Assert.Equal(Color.white, entries[0].TextColor);
		// Entry 1 is the departed p7: gray text on a dark background.
		Assert.Equal(Color.gray, entries[1].TextColor);
		Assert.Equal(new Color(0.15f, 0.15f, 0.15f), entries[1].BackgroundColor);
		// Eight players fit the first row; a ninth turns on SecondRow.
		Assert.False(leaderboard.transform.Find("SecondRow").gameObject.activeSelf);

		Services.Command($"join {id} p9 Blue");
		UntilShown("9\np9\n0\n");
		Assert.True(leaderboard.transform.Find("SecondRow").gameObject.activeSelf);
		Do("click Back");
		// Back closes the details, taking their button and the leaderboard rows with them.
		Assert.DoesNotContain("<Back>", Screen);
		Assert.DoesNotContain("9\np9", Screen);
		Shows("<Teams Awaiting manual start");
	}

	[Fact]
	public void StartSendsTheStartAndTheRoomThenCountsDown()
	{
		SignIn();
		Create("Go");
		UntilShown("<Go Awaiting manual start");
		Open("Go");
		Shows("<Start match>");
		Do("click StartMatch");
		// The button disables itself while the start is sent.
		Shows("<Starting...> (disabled)");
		// "4:" shows that the 5-minute clock has started running down.
		UntilShown("Time remaining:\n4:");
		Assert.DoesNotContain("<Start", Screen);
		Do("click Back");
		UntilShown("<Go Time remaining: 4:");
		Shows("1 playing");
	}

	[Fact]
	public void EndedMatchLeadsToItsRematchWhichIsTheTeachers()
	{
		SignIn();
		Create("Again", manualStart: false);
		UntilShown("<Again Time remaining");
		int id = RoomId("Again");
		Services.Command($"join {id} ann");
		Services.Command($"score {id} ann 5");
		Services.Command($"end {id}");
		UntilShown("<Again Match ended");
		// Opening by "Again Match ended" picks the ended match rather than another row with the
		// same name.
		Open("Again Match ended");
		UntilShown("<Next match>");
		// Next match makes a second room named "Again", and the details switch to it.
		Do("click NextMatch");
		UntilShown("TowerStorm Again\nTime remaining:\n5:00");
		Assert.DoesNotContain("<Next match>", Screen);
		Do("click Back");
		UntilShown("1 waiting to start and 1 ended");
		// The rematch, the second "Again" id, counts among the manager's relevant matches.
		Assert.Contains(Find<MatchManager>().RelevantMatches, match => match.MatchId == RoomId("Again", 1));
	}

	[Fact]
	public void RoomsCreatedBeforeARestartAreStillListed()
	{
		// Remember me fills the form on restart, so a single click signs in again.
		SignIn(rememberMe: true);
		Create("Kept");
		UntilShown("<Kept Awaiting manual start");
		// Quit and Reset end the app, but AppTest's prefs file stays, and the room must be listed
		// again after the new sign-in.
		Player.Quit();

		Player.Reset();
		StartApp();
		UntilShown("<Sign In>");
		Do("click SignIn");
		UntilShown("<Kept Awaiting manual start");
		Shows("1 waiting to start");
	}
}
