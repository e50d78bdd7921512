/*
 * Builds a cascading curriculum picker (subject, then level, then topic, then skills) from
 * curriculum XML fetched during Awake, and stores each choice on the PlayerProfile found on the
 * GameController-tagged object. Picking a radio button writes that id to the profile, clears every
 * deeper id and rebuilds the next column. The Populate methods pre-check toggles whose ids match
 * the profile and build the deeper columns themselves, so a saved selection reappears whenever the
 * menu is rebuilt. Skill checkboxes report to SkillSelectionChanged, which rebuilds the profile's
 * SkillIds from the toggles' states. GetSavedCurriculumSelection turns the profile ids back into
 * the summary string stored in LastCurriculumSet.
 */
using Channel.Lobby;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

public class CurriculumMenu : MonoBehaviour
{
    /// <summary>
    /// Display names of the chosen path, reset by GetSavedCurriculumSelection and
    /// ClearAllSelectedCurriculumItems and set by PopulateSkillsMenu. Only
    /// GetSavedCurriculumSelection reads them, to build the summary text.
    /// </summary>
    private string selectedSubjectName = string.Empty;

    private string selectedLevelName = string.Empty;

    private string selectedTopicName = string.Empty;

    /// <summary>
    /// Skill names in their on-screen form. SkillSelectionChanged reads them from the labels, so
    /// slashes carry the extra space added in PopulateSkillsMenu.
    /// </summary>
    private List<string> selectedSkillNames = new List<string>();

    public const string CurriculumUrl = "https://cache.lesson-content.example/curriculum/curriculum.xml";

    /// <summary>
    /// Subject maps to level, level to topic, and topic to skill list; every menu column reads its
    /// entries from here. Awake sets it to an empty map, and a successful parse replaces it.
    /// </summary>
    public Dictionary<Subject, Dictionary<Level, Dictionary<Topic, List<Skill>>>> Curricula { get; set; }

    /// <summary>
    /// These four lookups are filled through the out parameters of
    /// CurriculumProvider.ParseCurricula when the XML is parsed.
    /// </summary>
    public Dictionary<string, Subject> SubjectsById;

    public Dictionary<string, Level> LevelsById;

    public Dictionary<int, Topic> TopicsById;

    public Dictionary<int, Skill> SkillsById;

    public Texture2D ringColor;

    public Color glowColor;

    [SerializeField]
    private GameObject curriculumPanelGameObject;

    [SerializeField]
    private GameObject curriculumRadioButtonPrefab;

    [SerializeField]
    private GameObject curriculumTogglePrefab;

    [SerializeField]
    private GameObject subjectsContentPanelGameObject;

    [SerializeField]
    private GameObject levelsContentPanelGameObject;

    [SerializeField]
    private GameObject topicsContentPanelGameObject;

    [SerializeField]
    private GameObject skillsContentPanelGameObject;

    [SerializeField]
    private GameObject selectAllSkillsButtonGameObject;

    [SerializeField]
    private Text curriculumStatsText;

    /// <summary>
    /// Number of extra attempts after the first failed request, so the XML is requested at most
    /// this value plus one times.
    /// </summary>
    [SerializeField]
    private int maxCurriculumRequestRetries;

    private PlayerProfile playerProfile;

    private TimeProvider time;

    /// <summary>
    /// Set only while ToggleAllSkills flips the skill toggles, so each toggle's change event skips
    /// the recount and one recount runs at the end.
    /// </summary>
    private bool togglingSkillSelection = false;

    private void Awake()
    {
        // Components are fetched before LoadCurriculum starts, because its callbacks use both time
        // and playerProfile.
        GameObject gameController = GameObject.FindWithTag("GameController");
        this.time = gameController.GetComponent<TimeProvider>();
        this.playerProfile = gameController.GetComponent<PlayerProfile>();
        this.Curricula = new Dictionary<Subject, Dictionary<Level, Dictionary<Topic, List<Skill>>>>();
        this.SubjectsById = new Dictionary<string, Subject>();
        this.LevelsById = new Dictionary<string, Level>();
        this.TopicsById = new Dictionary<int, Topic>();
        this.SkillsById = new Dictionary<int, Skill>();
        this.LoadCurriculum(maxCurriculumRequestRetries);
        // The panels are emptied of any children placed ahead of time, and the panel is hidden.
        // For an active object, Unity calls OnEnable right after Awake, and OnEnable shows the
        // panel again.
        this.RemoveExistingSubjects();
        this.RemoveExistingLevels();
        this.RemoveExistingTopics();
        this.RemoveExistingSkills();
        this.curriculumPanelGameObject.SetActive(false);
    }

    /// <summary>
    /// Requests the XML through TimeProvider.RequestXml with a success callback and a failure
    /// callback. A failed request calls this method again with one retry fewer. A parse error is
    /// only logged and is not retried.
    /// </summary>
    private void LoadCurriculum(int remainingRetries)
    {
        this.time.RequestXml(
            new WWW(CurriculumUrl),
            curriculumXml =>
            {
                try
                {
                    this.Curricula = CurriculumProvider.ParseCurricula(curriculumXml, out SubjectsById, out LevelsById, out TopicsById, out SkillsById);
                    // A menu enabled before the XML arrived was built empty, so it is built again.
                    if (this.isActiveAndEnabled)
                    {
                        this.ReadSubjects();
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogErrorFormat("Failed to parse curriculum XML.\n[XML] {0}\n[Exception] {1}", curriculumXml, exception);
                }
            },
            exception =>
            {
                // Worked text: with remainingRetries 2 the message says "2 retries remain", with 1
                // it says "1 retry remains", and with 0 it says "No retries remain".
                string message = string.Format(
                    "Request for curriculum XML failed. {0} {1}.\n[URL] {2}\n[Exception] {3}",
                    remainingRetries > 0 ? remainingRetries.ToString() : "No",
                    remainingRetries == 1 ? "retry remains" : "retries remain",
                    CurriculumUrl,
                    exception);
                // With retries left, the failure is only a warning and the request is made again.
                // At zero it becomes an error and loading stops, leaving Curricula as the empty
                // map from Awake.
                if (remainingRetries > 0)
                {
                    Debug.LogWarning(message);
                    this.LoadCurriculum(remainingRetries - 1);
                }
                else
                {
                    Debug.LogError(message);
                }
            });
    }

    /// <summary>
    /// Walks the profile's SubjectId, LevelId, TopicId and SkillIds down the Curricula tree, and
    /// writes a readable summary into LastCurriculumSet. A miss at any depth marks the selection
    /// invalid, and the fallback text is stored instead.
    /// </summary>
    public void GetSavedCurriculumSelection()
    {
        if (this.Curricula == null)
        {
            Debug.Log("Curricula is null!!!");
            return;
        }

        bool valid = true;

        List<Subject> subjects = Curricula.Keys.ToList();

        // Empty placeholders that are used only if a match is found. Each deeper lookup is reached
        // only after the name check above it passes.
        Subject selectedSubject = new Subject();
        Level selectedLevel = new Level();
        Topic selectedTopic = new Topic();
        List<Skill> selectedSkills = new List<Skill>();

        // Every name is reset, so only a match found below passes the empty checks.
        selectedSubjectName = string.Empty;
        selectedLevelName = string.Empty;
        selectedTopicName = string.Empty;
        selectedSkillNames = new List<string>();

        // loop through all the subjects to find the selected subject id
        foreach (Subject subject in subjects)
        {
            // Every subject is checked without stopping early, so if several subjects share the
            // id, the last one wins. The same holds for levels and topics below.
            if (subject.SubjectId == playerProfile.SubjectId)
            {
                selectedSubject = subject;
                selectedSubjectName = selectedSubject.Name;
            }
        }

        // if we did not find a matched subject then the curriculum is invalid
        if (selectedSubjectName == string.Empty)
        {
            valid = false;
        }
        else
        {
            List<Level> levels = Curricula[selectedSubject].Keys.ToList();

            // find the level
            foreach (Level level in levels)
            {
                if (level.LevelId == playerProfile.LevelId)
                {
                    selectedLevel = level;
                    // The level's LevelId is used as its display name, matching the text on the
                    // level buttons.
                    selectedLevelName = selectedLevel.LevelId;
                }
            }

            // if we did not find a matched level then the curriculum is invalid
            if (selectedLevelName == string.Empty)
            {
                valid = false;
            }
            else
            {
                List<Topic> topics = Curricula[selectedSubject][selectedLevel].Keys.ToList();

                // find the topic
                foreach (Topic topic in topics)
                {
                    if (topic.TopicId == playerProfile.TopicId)
                    {
                        selectedTopic = topic;
                        selectedTopicName = selectedTopic.Name;
                    }
                }

                // if we did not find a matched topic then the curriculum is invalid
                if (selectedTopicName == string.Empty)
                {
                    valid = false;
                }
                else
                {
                    List<Skill> skills = Curricula[selectedSubject][selectedLevel][selectedTopic].ToList();

                    // collect the selected skills and their names
                    foreach (Skill skill in skills)
                    {
                        // Only skills that belong to the chosen topic count. Profile skill ids
                        // found in no skill of this topic are ignored.
                        if (this.playerProfile.SkillIds.Contains(skill.SkillId))
                        {
                            selectedSkills.Add(skill);
                            selectedSkillNames.Add(skill.Name);
                        }
                    }

                    // if we did not find a matched skill then the curriculum is invalid
                    if (selectedSkillNames.Count == 0)
                    {
                        valid = false;
                    }
                }
            }
        }

        if (valid)
        {
            // The names are sorted so the summary does not depend on the order of toggles or
            // skills.
            selectedSkillNames.Sort();
            this.curriculumStatsText.text = "Curriculum: " + this.selectedSubjectName + " > " + this.selectedLevelName + " > " + this.selectedTopicName + " > " + selectedSkillNames.JoinWith("; ");
            // If the full skill list makes the text taller than 28 units, the skill names are
            // replaced by a short note. For example, "Add; Subtract" may fit in the limit while a
            // long list that wraps to a second line does not.
            if (this.curriculumStatsText.preferredHeight > 28)
            {
                this.curriculumStatsText.text = "Curriculum: " + this.selectedSubjectName + " > " + this.selectedLevelName + " > " + this.selectedTopicName + " > <i>(multiple skills selected)</i>";
            }
            this.playerProfile.LastCurriculumSet = this.curriculumStatsText.text;
        }
        else
        {
            this.playerProfile.LastCurriculumSet = "Curriculum: not set <i>(each student chooses their own)</i>";
        }
    }

    /// <summary>
    /// Returns true only when subject and level ids are non-empty, topic and pack ids are positive,
    /// and at least one skill id is present. It reads the profile and changes nothing.
    /// </summary>
    public bool ValidateCurriculumSelection()
    {
        bool valid = true;



        if (this.playerProfile.SubjectId == string.Empty)
        {
            valid = false;
        }



        if (this.playerProfile.LevelId == string.Empty)
        {
            valid = false;
        }



        if (this.playerProfile.TopicId <= 0)
        {
            valid = false;
        }



        if (this.playerProfile.PackId <= 0)
        {
            valid = false;
        }

        if (this.playerProfile.SkillIds.Length == 0)
        {
            valid = false;
        }

        return valid;
    }


    /// <summary>
    /// Rebuilds every column from scratch. The deeper columns are cleared first, and
    /// PopulateSubjectsMenu rebuilds them again for any subject the profile already holds.
    /// </summary>
    public void ReadSubjects()
    {
        if (this.Curricula == null)
        {
            Debug.Log("Curricula is null!!!");
        }

        List<Subject> subjects = this.Curricula.Keys.ToList();

        this.RemoveExistingSkills();
        this.RemoveExistingTopics();
        this.RemoveExistingLevels();
        this.RemoveExistingSubjects();
        this.PopulateSubjectsMenu(subjects);


    }

    /// <summary>
    /// Ignores off events, which a ToggleGroup sends to the button being switched off. It also
    /// ignores reselecting the current subject, so deeper choices survive.
    /// </summary>
    public void SubjectSelected(Subject selectedSubject, bool status)
    {
        if (status && this.playerProfile.SubjectId != selectedSubject.SubjectId)
        {
            // Deeper ids are cleared before ReadLevels, so PopulateLevelsMenu finds no saved level
            // and pre-checks nothing.
            this.playerProfile.SubjectId = selectedSubject.SubjectId;
            this.playerProfile.LevelId = string.Empty;
            this.playerProfile.TopicId = 0;
            this.playerProfile.PackId = 0;
            this.playerProfile.SkillIds = new int[0];
            this.ReadLevels(selectedSubject);
            this.ValidateCurriculumSelection();
        }
    }

    /// <summary>
    /// Clears the skill, topic and level columns and lists this subject's levels. Curricula must
    /// contain the subject, or the lookup throws.
    /// </summary>
    public void ReadLevels(Subject subject)
    {


        List<Level> levels = this.Curricula[subject].Keys.ToList();

        this.RemoveExistingSkills();
        this.RemoveExistingTopics();
        this.RemoveExistingLevels();

        this.PopulateLevelsMenu(subject, levels);


    }

    public void LevelSelected(Subject selectedSubject, Level selectedLevel, bool status)
    {
        // Works like SubjectSelected one level down: it keeps SubjectId and clears the topic, pack
        // and skill ids.
        if (status && this.playerProfile.LevelId != selectedLevel.LevelId)
        {
            this.playerProfile.LevelId = selectedLevel.LevelId;
            this.playerProfile.TopicId = 0;
            this.playerProfile.PackId = 0;
            this.playerProfile.SkillIds = new int[0];
            this.ReadTopics(selectedSubject, selectedLevel);
            this.ValidateCurriculumSelection();
        }
    }

    /// <summary>
    /// Clears the skill and topic columns and lists the topics under this subject and level.
    /// </summary>
    public void ReadTopics(Subject subject, Level level)
    {


        List<Topic> topics = this.Curricula[subject][level].Keys.ToList();

        this.RemoveExistingSkills();
        this.RemoveExistingTopics();

        this.PopulateTopicsMenu(subject, level, topics);
    }


    public void TopicSelected(Subject selectedSubject, Level selectedLevel, Topic selectedTopic, bool status)
    {
        if (status && this.playerProfile.TopicId != selectedTopic.TopicId)
        {
            this.playerProfile.TopicId = selectedTopic.TopicId;
            // The pack id comes from the topic, so choosing a topic sets both ids at once.
            this.playerProfile.PackId = selectedTopic.PackId;
            this.playerProfile.SkillIds = new int[0];
            this.ReadSkills(selectedSubject, selectedLevel, selectedTopic);
            this.ValidateCurriculumSelection();
        }
    }

    /// <summary>
    /// Clears the skill column only and lists this topic's skills.
    /// </summary>
    public void ReadSkills(Subject subject, Level level, Topic topic)
    {


        List<Skill> skills = this.Curricula[subject][level][topic].ToList();

        this.RemoveExistingSkills();

        this.PopulateSkillsMenu(subject, level, topic, skills);


    }

    /// <summary>
    /// Rebuilds SkillIds and selectedSkillNames from the on-screen toggles instead of tracking
    /// single changes, so the profile always matches what is checked.
    /// </summary>
    public void SkillSelectionChanged()
    {
        if (!togglingSkillSelection)
        {

            List<int> SelectedSkillIds = new List<int>();
            this.selectedSkillNames = new List<string>();

            int children = skillsContentPanelGameObject.transform.childCount;
            int childrenActive = 0;
            foreach (Transform child in this.skillsContentPanelGameObject.transform)
            {
                if (child.gameObject.GetComponentInChildren<Toggle>().isOn)
                {
                    childrenActive++;

                    int id = 0;
                    // Each skill toggle's GameObject is named with its SkillId in
                    // PopulateSkillsMenu. A name that does not parse adds id 0.
                    int.TryParse(child.gameObject.name, out id);

                    SelectedSkillIds.Add(id);

                    string name = child.gameObject.GetComponentInChildren<Text>().text;
                    selectedSkillNames.Add(name);
                }
            }

            bool allActive = false;
            // The label reads "Deselect all" only when the panel has children and all are on. For
            // example, 3 of 3 on gives "Deselect all", 2 of 3 gives "Select all", and an empty
            // panel gives "Select all".
            if (childrenActive == children && children > 0)
            {
                allActive = true;
            }
            this.selectAllSkillsButtonGameObject.GetComponentInChildren<Text>().text = allActive ? "Deselect all" : "Select all";



            int[] SelectedSkillIdsArray = SelectedSkillIds.ToArray();
            this.playerProfile.SkillIds = SelectedSkillIdsArray;

            this.ValidateCurriculumSelection();
        }
    }

    /// <summary>
    /// The button's current label chooses the direction: "Deselect all" turns every skill off, and
    /// any other label turns every skill on.
    /// </summary>
    public void ToggleAllSkills()
    {
        togglingSkillSelection = true;
        string buttonText = this.selectAllSkillsButtonGameObject.GetComponentInChildren<Text>().text;

        foreach (Transform child in this.skillsContentPanelGameObject.transform)
        {
            var toggle = child.gameObject.GetComponentInChildren<Toggle>();
            if (buttonText == "Deselect all")
            {
                toggle.isOn = false;
            }
            else
            {
                toggle.isOn = true;
            }

        }

        togglingSkillSelection = false;
        // Called once after the flag is cleared, so the profile and the label are updated a single
        // time for the whole batch.
        SkillSelectionChanged();

    }



    /// <summary>
    /// Turns off every toggle from the skills column up to the subjects column and clears the
    /// matching profile ids, then recomputes the summary from the cleared profile.
    /// </summary>
    public void ClearAllSelectedCurriculumItems()
    {
        ToggleGroup group;

        foreach (Transform child in this.skillsContentPanelGameObject.transform)
        {
            var toggle = child.gameObject.GetComponentInChildren<Toggle>();
            toggle.isOn = false;
        }
        // Turning skills off also fires SkillSelectionChanged for each toggle. The explicit call
        // also covers a panel where nothing changed, and leaves SkillIds empty.
        SkillSelectionChanged();

        // Deal with topics
        group = this.topicsContentPanelGameObject.GetComponent<ToggleGroup>();
        // A ToggleGroup with allowSwitchOff false forbids the last toggle being turned off. It is
        // allowed only while these toggles are cleared, then set back. The off events reach
        // TopicSelected with status false, which does nothing.
        group.allowSwitchOff = true;
        foreach (Transform child in this.topicsContentPanelGameObject.transform)
        {
            var toggle = child.gameObject.GetComponentInChildren<Toggle>();
            toggle.isOn = false;
        }
        this.playerProfile.TopicId = 0;
        group.allowSwitchOff = false;
        // The topic is gone, so its skill column is removed. In the same way, each level below
        // removes topics and each subject removes levels.
        this.RemoveExistingSkills();

        // Deal with levels
        group = this.levelsContentPanelGameObject.GetComponent<ToggleGroup>();
        group.allowSwitchOff = true;
        foreach (Transform child in this.levelsContentPanelGameObject.transform)
        {
            var toggle = child.gameObject.GetComponentInChildren<Toggle>();
            toggle.isOn = false;
        }
        this.playerProfile.LevelId = string.Empty;
        group.allowSwitchOff = false;
        this.RemoveExistingTopics();

        // Deal with subjects
        group = this.subjectsContentPanelGameObject.GetComponent<ToggleGroup>();
        group.allowSwitchOff = true;
        foreach (Transform child in this.subjectsContentPanelGameObject.transform)
        {
            var toggle = child.gameObject.GetComponentInChildren<Toggle>();
            toggle.isOn = false;
        }
        this.playerProfile.SubjectId = string.Empty;
        group.allowSwitchOff = false;
        this.RemoveExistingLevels();


        // wrap up
        this.selectedSubjectName = string.Empty;
        this.selectedLevelName = string.Empty;
        this.selectedTopicName = string.Empty;
        this.selectedSkillNames = new List<string>();
        // Run after the clears so LastCurriculumSet reflects the cleared profile and not the
        // previous path.
        this.GetSavedCurriculumSelection();

    }


    public void ReadItems()
    {
    }


    // *************************************************
    // POPULATE SUBJECT
    // *************************************************
    private void RemoveExistingSubjects()
    {
        // Unity defers Destroy until the end of the frame, so within the same frame these children
        // still appear in loops and counts over this panel.
        foreach (Transform child in this.subjectsContentPanelGameObject.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Creates one radio button per subject, in the Curricula key order, each named after its
    /// SubjectId. The saved subject is checked, and its levels are built straight away.
    /// </summary>
    private void PopulateSubjectsMenu(List<Subject> subjects)
    {
        float largestWidth = 0;
        foreach (Subject subject in subjects)
        {
            GameObject newToggleGameObject = Instantiate(this.curriculumRadioButtonPrefab) as GameObject;
            var mySubject = subject;
            var buttonText = newToggleGameObject.GetComponentInChildren<Text>();

            buttonText.text = subject.Name;

            largestWidth = Mathf.Max(largestWidth, buttonText.preferredWidth / curriculumPanelGameObject.GetComponentInParent<Canvas>().scaleFactor);
            newToggleGameObject.name = subject.SubjectId;
            var theToggle = newToggleGameObject.GetComponent<Toggle>();

            if (!string.IsNullOrEmpty(this.playerProfile.SubjectId) && mySubject.SubjectId == playerProfile.SubjectId)
            {
                // isOn is set before the listener and the group are attached, so pre-checking a
                // saved subject does not call SubjectSelected or clear the profile's deeper ids.
                theToggle.isOn = true;
                this.ReadLevels(mySubject);
            }

            // mySubject is the loop item captured by this lambda, so each button reports its own
            // subject.
            theToggle.onValueChanged.AddListener((bool status) => SubjectSelected(mySubject, status));
            newToggleGameObject.transform.SetParent(this.subjectsContentPanelGameObject.transform, false);
            ToggleGroup toggleGroup = this.subjectsContentPanelGameObject.GetComponent<ToggleGroup>();
            theToggle.group = toggleGroup;
        }

    }

    // *************************************************
    // POPULATE LEVELS
    // *************************************************
    private void RemoveExistingLevels()
    {

        foreach (Transform child in this.levelsContentPanelGameObject.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
    private void PopulateLevelsMenu(Subject subject, List<Level> levels)
    {
        // Levels are sorted by SortLevel, and ties are sorted by LevelId.
        var orderedLevels = levels.OrderBy(level => level.SortLevel).ThenBy(level => level.LevelId);
        float largestWidth = 0;

        foreach (Level level in orderedLevels)
        {
            GameObject newToggleGameObject = Instantiate(this.curriculumRadioButtonPrefab) as GameObject;
            var myLevel = level;
            var buttonText = newToggleGameObject.GetComponentInChildren<Text>();
            buttonText.text = level.LevelId;

            largestWidth = Mathf.Max(largestWidth, buttonText.preferredWidth / curriculumPanelGameObject.GetComponentInParent<Canvas>().scaleFactor);
            newToggleGameObject.name = level.LevelId;

            var theToggle = newToggleGameObject.GetComponent<Toggle>();

            // The saved level is pre-checked before its listener is added, and its topics are
            // built. ReadTopics clears only topics and skills, so the level buttons made so far
            // stay.
            if (!string.IsNullOrEmpty(this.playerProfile.LevelId) && myLevel.LevelId == this.playerProfile.LevelId)
            {
                theToggle.isOn = true;
                this.ReadTopics(subject, myLevel);
            }

            theToggle.onValueChanged.AddListener((bool status) => LevelSelected(subject, myLevel, status));
            newToggleGameObject.transform.SetParent(this.levelsContentPanelGameObject.transform, false);
            ToggleGroup toggleGroup = this.levelsContentPanelGameObject.GetComponent<ToggleGroup>();
            theToggle.group = toggleGroup;
        }



    }


    // *************************************************
    // POPULATE TOPICS
    // *************************************************
    private void RemoveExistingTopics()
    {

        foreach (Transform child in this.topicsContentPanelGameObject.transform)
        {
            Destroy(child.gameObject);
        }
    }
    private void PopulateTopicsMenu(Subject subject, Level level, List<Topic> topics)
    {
        // Topics are sorted by SortLevel, and ties are sorted by Name.
        var orderedTopics = topics.OrderBy(topic => topic.SortLevel).ThenBy(topic => topic.Name);
        float largestWidth = 0;

        foreach (Topic topic in orderedTopics)
        {
            GameObject newToggleGameObject = Instantiate(this.curriculumRadioButtonPrefab) as GameObject;
            var myTopic = topic;
            var buttonText = newToggleGameObject.GetComponentInChildren<Text>();

            buttonText.text = topic.Name;

            largestWidth = Mathf.Max(largestWidth, buttonText.preferredWidth / curriculumPanelGameObject.GetComponentInParent<Canvas>().scaleFactor);
            newToggleGameObject.name = topic.TopicId.ToString();

            var theToggle = newToggleGameObject.GetComponent<Toggle>();

            int myTopicId = this.playerProfile.TopicId;
            // Unlike subjects and levels there is no emptiness check: the topic id is compared
            // directly with the profile's TopicId, which the reset methods set to 0.
            if (myTopic.TopicId == myTopicId)
            {
                theToggle.isOn = true;
                this.ReadSkills(subject, level, myTopic);
            }

            theToggle.onValueChanged.AddListener((bool status) => TopicSelected(subject, level, myTopic, status));
            newToggleGameObject.transform.SetParent(this.topicsContentPanelGameObject.transform, false);
            ToggleGroup toggleGroup = this.topicsContentPanelGameObject.GetComponent<ToggleGroup>();
            theToggle.group = toggleGroup;
        }



    }


    // *************************************************
    // POPULATE SKILLS
    // *************************************************
    private void RemoveExistingSkills()
    {

        foreach (Transform child in this.skillsContentPanelGameObject.transform)
        {
            Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// Creates a checkbox per skill from the non-radio prefab and puts it in no ToggleGroup, so any
    /// number can be on at once. Saved skill ids are pre-checked, and the select-all label is set.
    /// </summary>
    private void PopulateSkillsMenu(Subject subject, Level level, Topic topic, List<Skill> skills)
    {
        var orderedSkills = skills.OrderBy(skill => skill.SortLevel).ThenBy(skill => skill.Name);
        int selectedCount = 0;
        bool anySelected = false;
        float largestWidth = 0;

        foreach (Skill skill in orderedSkills)
        {
            GameObject newToggleGameObject = Instantiate(this.curriculumTogglePrefab) as GameObject;
            var mySkill = skill;
            var buttonText = newToggleGameObject.GetComponentInChildren<Text>();

            // Adds a space after each slash so a long name can wrap there; for example "A/B"
            // becomes "A/ B".
            string skillName = skill.Name.Replace("/", "/ ");

            buttonText.text = skillName;

            largestWidth = Mathf.Max(largestWidth, buttonText.preferredWidth / curriculumPanelGameObject.GetComponentInParent<Canvas>().scaleFactor);
            newToggleGameObject.name = skill.SkillId.ToString();

            var theToggle = newToggleGameObject.GetComponent<Toggle>();
            // Pre-checked before the listener is added, so building the column does not rewrite
            // SkillIds through SkillSelectionChanged.
            foreach (int myskillid in this.playerProfile.SkillIds)
            {
                if (myskillid == mySkill.SkillId)
                {
                    theToggle.isOn = true;
                    selectedCount++;
                }
            }

            theToggle.onValueChanged.AddListener((bool status) => SkillSelectionChanged());
            newToggleGameObject.transform.SetParent(this.skillsContentPanelGameObject.transform, false);
        }
        // The label reads "Deselect all" when the number of checked matches equals the number of
        // skills. For example, 4 of 4 gives "Deselect all", and an empty list also gives it
        // because 0 equals 0.
        if (selectedCount == skills.Count)
        {
            anySelected = true;
        }
        this.selectAllSkillsButtonGameObject.GetComponentInChildren<Text>().text = anySelected ? "Deselect all" : "Select all";


        // These names hold the last populated path.
        this.selectedSubjectName = subject.Name;
        this.selectedLevelName = level.LevelId;
        this.selectedTopicName = topic.Name;
    }

    private void OnEnable()
    {
        // The menu's state lives in the profile, so enabling it rebuilds every column from the
        // saved ids.
        curriculumPanelGameObject.SetActive(true);
        // Loading is asynchronous, so the menu is built only if Curricula is set; it is non-null
        // from Awake onward, so an empty menu is built if the XML has not arrived yet, and built
        // again when it arrives.
        ValidateCurriculumSelection();
        if (this.Curricula != null)
        {
            this.ReadSubjects();
        }
    }

    /// <summary>
    /// Destroys every generated button and hides the panel. OnEnable builds them again from the
    /// profile.
    /// </summary>
    private void OnDisable()
    {
        this.RemoveExistingSkills();
        this.RemoveExistingTopics();
        this.RemoveExistingLevels();
        this.RemoveExistingSubjects();
        curriculumPanelGameObject.SetActive(false);
    }
}
