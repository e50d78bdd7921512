/*
 * Record of pack, subject, level, topic and skill ids whose ToString text can be read back by
 * Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Curriculum
{
	public Curriculum()
	{
		PackId = 0;
		SubjectId = 0;
		LevelId = 0;
		TopicId = 0;
		SkillIds = new int[0];
	}

	public Curriculum(int packId, int subjectId, int levelId, int topicId, params int[] skillIds)
	{
		PackId = packId;
		SubjectId = subjectId;
		LevelId = levelId;
		TopicId = topicId;
		// A null skill array becomes empty.
		SkillIds = (skillIds ?? new int[0]).ToList();
	}

	public int PackId { get; protected set; }

	public int SubjectId { get; protected set; }

	public int LevelId { get; protected set; }

	public int TopicId { get; protected set; }

	public IEnumerable<int> SkillIds { get; protected set; }

	public static Curriculum Parse(string representation)
	{
		string[] substrings = null;
		try
		{
			// Splitting on the fixed pieces of the ToString format leaves only the values, e.g.
			// "[Curriculum: PackId=1, SubjectId=2, LevelId=3, TopicId=4, SkillIds=(5, 6)]" yields
			// "", "1", "2", "3", "4", "5, 6", "".
			substrings = representation.Split(new []{"[Curriculum: PackId=", ", SubjectId=", ", LevelId=", ", TopicId=", ", SkillIds=(", ")]"});
			// This keeps the five values between the leading and trailing empty pieces.
			substrings = substrings.Subarray(1, 5);
			// "SkillIds=()" leaves an empty fifth value, which becomes an empty array.
			return new Curriculum(int.Parse(substrings[0]), int.Parse(substrings[1]), int.Parse(substrings[2]),
				int.Parse(substrings[3]), string.IsNullOrEmpty(substrings[4])
					? new int[0]
					: substrings[4].Split(new[] {", "}).Select(int.Parse).ToArray());
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError(substrings.ToEnumeratedString(representation));
			// Any failure, such as a malformed number, is logged and then rethrown as an
			// ArgumentException that wraps the original.
			throw new ArgumentException("String cannot be parsed into a Curriculum.", "representation", e);
		}
	}

	public override string ToString()
	{
		return string.Format("[Curriculum: PackId={0}, SubjectId={1}, LevelId={2}, TopicId={3}, SkillIds=({4})]",
			PackId, SubjectId, LevelId, TopicId, SkillIds.JoinWith(", "));
	}
}
