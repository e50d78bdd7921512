/*
 * Builds a nested subject, level, topic and skill lookup from curriculum XML, filling flat id maps
 * alongside. It also picks pixel heights for question and answer areas from the screen size. The
 * layout choice hinges on a height-to-width ratio of 0.65: at or above it, or when not full
 * screen, heights follow Screen.height; otherwise they follow Screen.width.
 * DetermineResolutionProfile names the same split but ignores full-screen state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Channel.Lobby;
using UnityEngine;

public class CurriculumProvider : MonoBehaviour
{
	#region Constants

	private const string QuestionTextureUrlFormat = "https://cache.obrono.example/curriculum/pack_{0}/images/{1}/{2}/{3}/{4}/{5}";
	private const string JournalTextureUrlFormat = "https://cache.obrono.example/curriculum/pack_{0}/journal/{1}";

	#endregion

	#region Fields

	private System.Random random;

	private PlayerProfile playerProfile;

	#endregion

	public static Dictionary<Subject, Dictionary<Level, Dictionary<Topic, List<Skill>>>> ParseCurricula(XDocument xml, out Dictionary<string, Subject> subjectsById, out Dictionary<string, Level> levelsById, out Dictionary<int, Topic> topicsById, out Dictionary<int, Skill> skillsById)
	{
		Dictionary<Subject, Dictionary<Level, Dictionary<Topic, List<Skill>>>> curricula = new Dictionary<Subject, Dictionary<Level, Dictionary<Topic, List<Skill>>>>();
		subjectsById = new Dictionary<string, Subject>();
		levelsById = new Dictionary<string, Level>();
		topicsById = new Dictionary<int, Topic>();
		skillsById = new Dictionary<int, Skill>();
		// Each Skill element is expected to sit inside a topic, inside a level, inside a subject,
		// reached through Parent.
		IEnumerable<XElement> skillItems = from element in xml.Descendants("Skill") select element;
		try
		{
			foreach (XElement skillItem in skillItems)
			{
				XElement subjectElement = skillItem.Parent.Parent.Parent;
				// Subjects, levels and topics are found by scanning existing keys for a matching
				// id, so each is created once and reused by later skills under it.
				IEnumerable<Subject> subjectQuery = from s in curricula.Keys where s.SubjectId == subjectElement.Attribute("subjectId").Value select s;
				Subject subject = subjectQuery.FirstOrDefault();
				if (subject == null)
				{
					subject = new Subject(subjectElement.Attribute("subjectId").Value, subjectElement.Attribute("name").Value);
					curricula.Add(subject, new Dictionary<Level, Dictionary<Topic, List<Skill>>>());
					subjectsById[subject.SubjectId] = subject;
				}
				XElement levelElement = skillItem.Parent.Parent;
				IEnumerable<Level> levelQuery = from l in curricula[subject].Keys where l.LevelId == levelElement.Attribute("levelId").Value select l;
				Level level = levelQuery.FirstOrDefault();
				if (level == null)
				{
					level = new Level(levelElement.Attribute("levelId").Value, levelElement.Attribute("name").Value, int.Parse(levelElement.Attribute("LevelSortLevel").Value));
					curricula[subject].Add(level, new Dictionary<Topic, List<Skill>>());
					levelsById[level.LevelId] = level;
				}
				XElement topicElement = skillItem.Parent;
				IEnumerable<Topic> topicQuery = from t in curricula[subject][level].Keys where t.TopicId == int.Parse(topicElement.Attribute("topicId").Value) select t;
				Topic topic = topicQuery.FirstOrDefault();
				if (topic == null)
				{
					topic = new Topic(int.Parse(topicElement.Attribute("topicId").Value), level.LevelId, subject.SubjectId, "TDv4", int.Parse(topicElement.Attribute("packId").Value), topicElement.Attribute("name").Value,
						int.Parse(topicElement.Attribute("topicSortLevel").Value));
					curricula[subject][level].Add(topic, new List<Skill>());
					topicsById[topic.TopicId] = topic;
				}
				// Every skill element is appended to its topic's list even if its id repeats,
				// while skillsById keeps the last skill with a given id.
				Skill skill = new Skill(int.Parse(skillItem.Attribute("skillId").Value), int.Parse(skillItem.Attribute("subtopicId").Value), skillItem.Attribute("name").Value);
				curricula[subject][level][topic].Add(skill);
				skillsById[skill.SkillId] = skill;
			}
		}
		catch(Exception e)
		{
			// A missing attribute, a bad number or too-shallow nesting stops parsing; the error is
			// logged and the dictionaries built so far are returned, not thrown.
			Debug.LogErrorFormat("Failed to parse curriculum XML.\n[Exception] {0}", e);
		}
		return curricula;
	}

	public int GetQuestionHeight(bool isFullScreen)
	{
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		float heightWidthRatio = (float) screenHeight/screenWidth;
		// Tall screens or windowed mode pick by height, e.g. 1920x1080 windowed falls in the 957
		// to 1096 band and gives 405.
		if(heightWidthRatio >= 0.65 || !isFullScreen)
		{
			return
				screenHeight < 670 ? 264 :
				screenHeight >= 670 && screenHeight < 712 ? 282 :
				screenHeight >= 712 && screenHeight < 957 ? 300 :
				screenHeight >= 957 && screenHeight < 1097 ? 405 :
				screenHeight >= 1097 && screenHeight < 1412 ? 465 : 600;
		}
		// Wide full-screen layouts pick by width: 1920x1080 full screen has a ratio of 0.5625, and
		// width 1920 gives 465.
		return
			screenWidth < 1134 ? 264 :
			screenWidth >= 1134 && screenWidth < 1206 ? 282 :
			screenWidth >= 1206 && screenWidth < 1626 ? 300 :
			screenWidth >= 1626 && screenWidth < 1866 ? 405 :
			screenWidth >= 1866 && screenWidth < 2406 ? 465 : 600;
	}

	public int GetAnswerHeight(bool isFullScreen)
	{
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		float heightWidthRatio = (float) screenHeight/screenWidth;
		if(heightWidthRatio >= 0.65 || !isFullScreen)
		{
			// Each answer height is one third of the question height for the same band, e.g. 405
			// and 135.
			return
				screenHeight < 670 ? 88 :
				screenHeight >= 670 && screenHeight < 712 ? 94 :
				screenHeight >= 712 && screenHeight < 957 ? 100 :
				screenHeight >= 957 && screenHeight < 1097 ? 135 :
				screenHeight >= 1097 && screenHeight < 1412 ? 155 : 200;
		}
		return
			screenWidth < 1134 ? 88 :
				screenWidth >= 1134 && screenWidth < 1206 ? 94 :
					screenWidth >= 1206 && screenWidth < 1626 ? 100 :
						screenWidth >= 1626 && screenWidth < 1866 ? 135 :
							screenWidth >= 1866 && screenWidth < 2406 ? 155 : 200;
	}

	public string DetermineResolutionProfile()
	{
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
		float heightWidthRatio = (float)screenHeight / screenWidth;
		// e.g. 1024x768 (ratio 0.75) gives "Stacked" and 1920x1080 (ratio 0.5625) gives "Side by
		// Side".
		if (heightWidthRatio >= 0.65)
		{
			return "Stacked";
		}
		return "Side by Side";
	}
}
