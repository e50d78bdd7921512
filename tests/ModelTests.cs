/*
 * Checks the app's data formats and helpers directly, without a scene or player loop. Curricula
 * are written and parsed, match descriptions travel as prefs lines and are matched against live
 * states, and match summaries pass through a network writer and reader. Curriculum XML and the
 * extension methods are checked as well. The assembly attribute turns off parallel runs for every
 * test class, which the scene tests need because they share process-wide environment variables and
 * Player's state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The app's data formats: curricula, match descriptions, match summaries, and the extension
// methods the flows rest on.
public class ModelTests
{
	[Fact]
	public void CurriculumWrittenByToStringIsReadBackByParse()
	{
		// The constructor takes pack, subject, level and topic, then the skills, as the assertion
		// shows.
		var curriculum = Curriculum.Parse(new Curriculum(7, 1, 2, 30, 301, 302).ToString());
		Assert.Equal(new[] { 7, 1, 2, 30 }, new[] { curriculum.PackId, curriculum.SubjectId, curriculum.LevelId, curriculum.TopicId });
		Assert.Equal(new[] { 301, 302 }, curriculum.SkillIds);
		// No skills read back as an empty array, not null.
		Assert.Empty(Curriculum.Parse(new Curriculum(7, 1, 2, 30).ToString()).SkillIds);
		// A field that is not a number, or no text at all, throws ArgumentException.
		Assert.Throws<ArgumentException>(() => Curriculum.Parse("[Curriculum: PackId=x]"));
		Assert.Throws<ArgumentException>(() => Curriculum.Parse(null));
	}

	[Fact]
	public void MatchDescriptionReadsBackItsPlayerPrefsLine()
	{
		var description = new MatchDescription
		{
			MatchId = 3, Mission = Mission.Meltdown, Location = new IPEndPoint(IPAddress.Loopback, 28001),
			OriginId = 2, RoomName = "Science 1 of 3"
		};
		Assert.True(MatchDescription.TryParse(description.ToString("PP"), out MatchDescription read));
		Assert.Equal(3, read.MatchId);
		Assert.Equal(Mission.Meltdown, read.Mission);
		Assert.Equal(description.Location, read.Location);
		Assert.Equal(2, read.OriginId);
		// Unset rematch fields come back null.
		Assert.Null(read.RematchId);
		Assert.Null(read.RematchLocation);
		Assert.Equal("Science 1 of 3", read.RoomName);
		// A line with too few fields fails and leaves the out value null.
		Assert.False(MatchDescription.TryParse("3 Meltdown", out read));
		Assert.Null(read);
	}

	[Fact]
	public void PrecisionCountsHitsAndLetsOneMismatchWin()
	{
		var location = new IPEndPoint(IPAddress.Loopback, 28000);
		var state = new MatchState(5, DateTime.UtcNow, location, "Room", Mission.Velocity, null, MatchActivity.Waiting,
			new PlayerState[0], new TeamState[0], false, 60, null, null, null);
		// Precision counts the set fields that match: id, location and name give 3, location alone
		// gives 1.
		Assert.Equal(3, new MatchDescription { MatchId = 5, Location = location, RoomName = "Room" }.Precision(state));
		Assert.Equal(1, new MatchDescription { Location = location }.Precision(state));
		Assert.True(new MatchDescription { Location = location }.Describes(state));
		// One mismatch makes the result -1, however many other fields match.
		Assert.Equal(-1, new MatchDescription { MatchId = 5, Location = location, RoomName = "Other" }.Precision(state));
		// A description with nothing set describes no state.
		Assert.False(new MatchDescription().Describes(state));
	}

	[Fact]
	public void MatchSummaryTravelsAndBecomesAMatchState()
	{
		var summary = new MatchSummaryMessage
		{
			matchId = "9", roomName = "Teams", matchCurriculum = new Curriculum(7, 1, 2, 30, 301).ToString(),
			phase = "Play", secondsRemaining = 42, awaitsManualStart = false,
			playerNames = new[] { "ann", "bob" }, playerConnectionStates = new[] { true, false },
			playerScores = new[] { 5, 3 }, playerTeams = new[] { "Blue", "Red" },
			teamNames = new[] { "Blue", "Red" }, teamScores = new[] { 5, 3 },
			rematchIpAddress = "127.0.0.1", rematchPort = 28002
		};
		// The summary makes a round trip through NetworkWriter and NetworkReader before it is
		// converted.
		var writer = new NetworkWriter();
		summary.Serialize(writer);
		var read = new MatchSummaryMessage();
		read.Deserialize(new NetworkReader(writer.ToArray()));

		var state = new MatchState(read, DateTime.UtcNow, null, Mission.TowerStorm, 8, null);
		// The string id "9" becomes the number 9, and phase "Play" becomes Playing.
		Assert.Equal(9, state.MatchId);
		Assert.Equal("Teams", state.RoomName);
		Assert.Equal(MatchActivity.Playing, state.Activity);
		Assert.Equal(42, state.SecondsRemaining);
		Assert.Equal(30, state.CommonCurriculum.TopicId);
		// The parallel player arrays are combined by index into name, score, connection flag and
		// team.
		Assert.Equal(new[] { "ann:5:Connected:Blue", "bob:3:Disconnected:Red" },
			state.Players.Select(p => $"{p.Name}:{p.Score}:{p.ConnectionState}:{p.TeamName}"));
		Assert.Equal(new[] { "ann" }, state.Teams.First().PlayerNames);
		// Rematch address and port become one endpoint.
		Assert.Equal(new IPEndPoint(IPAddress.Loopback, 28002), state.RematchLocation);

		read.phase = "Over";
		read.rematchPort = 0;
		state = new MatchState(read, DateTime.UtcNow, null, Mission.TowerStorm, null, null);
		// Phase "Over" maps to None, "Lobby" maps to Waiting, and port 0 leaves no rematch
		// location.
		Assert.Equal(MatchActivity.None, state.Activity);
		Assert.Null(state.RematchLocation);
		read.phase = "Lobby";
		Assert.Equal(MatchActivity.Waiting, new MatchState(read, DateTime.UtcNow, null, Mission.TowerStorm, null, null).Activity);
	}

	[Fact]
	public void ParseCurriculaReadsSubjectsLevelsTopicsAndSkills()
	{
		var curricula = CurriculumProvider.ParseCurricula(XDocument.Parse(Curricula("1")),
			out var subjects, out var levels, out var topics, out var skills);
		// Subjects and levels are keyed by their string ids, topics by number.
		Assert.Equal(new[] { "MH", "LIT" }, subjects.Keys);
		Assert.Equal("Number", levels["N1"].Description);
		Assert.Equal(7, topics[30].PackId);
		// Skills hang under subject, level and topic in turn.
		Assert.Equal(new[] { 301, 302 }, curricula[subjects["MH"]][levels["N1"]][topics[30]].Select(skill => skill.SkillId));
		Assert.Equal(3, skills.Count);
	}

	[Fact]
	public void ParseCurriculaKeepsWhatWasReadBeforeABadNumber()
	{
		var curricula = CurriculumProvider.ParseCurricula(XDocument.Parse(Curricula("x")),
			out var subjects, out var levels, out var topics, out var skills);
		// The bad sort level on LIT's level stops reading there: both subjects exist, but only N1
		// and Maths' skills are kept, and LIT has no levels.
		Assert.Equal(new[] { "MH", "LIT" }, subjects.Keys);
		Assert.Equal(new[] { "N1" }, levels.Keys);
		Assert.Equal(new[] { 301, 302 }, skills.Keys);
		Assert.Empty(curricula[subjects["LIT"]]);
	}

	/// <summary>
	/// Only the second subject's level gets the given sort level, so "x" breaks reading after all
	/// of Maths has been read.
	/// </summary>
	static string Curricula(string lastSortLevel) =>
		"<Curricula><Subject subjectId='MH' name='Maths'><Level levelId='N1' name='Number' LevelSortLevel='1'>" +
		"<Topic topicId='30' packId='7' name='Fractions' topicSortLevel='1'><Skill skillId='301' subtopicId='1' name='Halves'/>" +
		"<Skill skillId='302' subtopicId='1' name='Thirds'/></Topic></Level></Subject>" +
		"<Subject subjectId='LIT' name='Literacy'><Level levelId='R1' name='Reading' LevelSortLevel='" + lastSortLevel + "'>" +
		"<Topic topicId='40' packId='8' name='Poems' topicSortLevel='1'><Skill skillId='401' subtopicId='2' name='Rhyme'/>" +
		"</Topic></Level></Subject></Curricula>";

	[Fact]
	public void ExtensionsTheFlowsRestOn()
	{
		Assert.Equal("1, 2, 3", new[] { 1, 2, 3 }.JoinWith(", "));
		Assert.Equal(string.Empty, new int[0].JoinWith(", "));
		// Subarray takes a start and a count: from index 1, two items give {2, 3}, while {1, 2}
		// has only one item from index 1 and throws.
		Assert.Equal(new[] { 2, 3 }, new[] { 1, 2, 3, 4 }.Subarray(1, 2));
		Assert.Throws<ArgumentException>(() => new[] { 1, 2 }.Subarray(1, 2));
		// Split(2) splits at the first space into at most two parts; text without a space stays
		// whole.
		Assert.Equal(new[] { "3", "Science and Maths" }, "3 Science and Maths".Split(2));
		Assert.Equal(new[] { "Room" }, "Room".Split(2));
		Assert.Equal(new[] { "ann", "bob" }, "ann, bob".Split(StringSplitOptions.RemoveEmptyEntries, ", "));
		// Empty entries are dropped, so empty text gives no parts.
		Assert.Empty("".Split(StringSplitOptions.RemoveEmptyEntries, ", "));
	}
}
