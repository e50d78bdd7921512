/*
 * Builds the app's whole UI scene in code. It makes the prefab roots first, then a GameController
 * object tagged "GameController" that carries the script components, then a Canvas of panels, and
 * last the links between them. Helpers create each UI object as a RectTransform under a parent.
 * Set writes serialized fields by name through reflection, so a misspelt or renamed field fails at
 * build time. Build order carries dependencies: the modal panel exists before the sign-in panel
 * stores it, and the curriculum line made for the create panel is then handed to the curriculum
 * menu.
 */
using System;
using System.Linq;
using System.Reflection;
using Channel.Lobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene file's part, as code: every GameObject, component, serialized value and listener that
/// the Unity scene would hold. Use it as <c>Player.LoadScene(Scene.Build)</c>.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Three parallel arrays indexed by team: index 0 is "Blue", with Color (0.2, 0.4, 1) and code
    /// "#3366FFFF". The Leaderboard receives the names and Color values, and MatchButton the names
    /// and hex codes, so editing one array needs the matching edit in the others.
    /// </summary>
    static readonly string[] TeamNames = { "Blue", "Red", "Green", "Yellow" };
    static readonly Color[] TeamColors = {
        new Color(0.2f, 0.4f, 1f), new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.7f, 0.3f), new Color(0.95f, 0.85f, 0.2f) };
    /// <summary>
    /// The same four colors as RRGGBBAA hex: 0.2 × 255 = 51 = 0x33 and 0.4 × 255 = 102 = 0x66, so
    /// Blue (0.2, 0.4, 1) becomes 33 66 FF with alpha FF.
    /// </summary>
    static readonly string[] TeamColorCodes = { "#3366FFFF", "#E63333FF", "#33B34DFF", "#F2D933FF" };

    /// <summary>
    /// Passed to Player.LoadScene as the scene. It returns nothing; what it makes is linked only
    /// through parents and the fields it sets.
    /// </summary>
    public static void Build()
    {
        // Prefabs first: they are assets the scene's fields point at.
        GameObject matchButtonPrefab = MatchButtonPrefab();
        // Both curriculum prefabs share one shape from CurriculumToggle and differ only in their
        // root's name. CurriculumToggle does not call Player.Prefab itself, unlike the other two
        // prefab builders, so the call happens here.
        GameObject radioButtonPrefab = Player.Prefab(CurriculumToggle("CurriculumRadioButton"));
        GameObject curriculumTogglePrefab = Player.Prefab(CurriculumToggle("CurriculumToggle"));
        GameObject createRoomTogglePrefab = CreateRoomTogglePrefab();

        // The GameController and its components, in the order DESIGN.md lists them.
        var controller = new GameObject("GameController") { tag = "GameController" };
        controller.AddComponent<TimeProvider>();
        controller.AddComponent<PlayerProfile>();
        controller.AddComponent<GameService>();
        controller.AddComponent<BrowserIntermediary>();
        var matchManager = controller.AddComponent<MatchManager>();
        // Set reaches MatchManager's fields by name, so these strings must match its field
        // declarations exactly. secondsFresh below is twice the 3-second discovery interval.
        Set(matchManager, "secondsPerMatchRefresh", 2f);
        Set(matchManager, "secondsPerDiscoveryRefresh", 3f);
        // Longer than a refresh interval, so one late summary does not make a match stale.
        Set(matchManager, "secondsFresh", 6f);
        var fullScreenManager = controller.AddComponent<FullScreenManager>();
        var curriculumMenu = controller.AddComponent<CurriculumMenu>();
        // Still gets Awake (it loads the curriculum); StartupMenu enables it for the curriculum screen.
        curriculumMenu.enabled = false;
        var startupMenu = controller.AddComponent<StartupMenu>();
        controller.AddComponent<TeacherFeatures>();

        // Created without Make, so the canvas is a root object; the panels below become its
        // children in the order they are built.
        Transform canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;

        // The label starts empty. The same GameObject also goes to the detail panel and
        // StartupMenu, and VersionText gets a format with one slot, {0}.
        var versionText = Label("VersionText", canvas, string.Empty);
        Set(versionText.gameObject.AddComponent<VersionText>(), "versionFormat", "Version {0}");

        // FullScreenManager only hides this button (at sign-in); the scripts offer it no callback.
        Set(fullScreenManager, "fullScreenButton", Button("FullScreen", canvas, "Full screen", null).gameObject);
        // Built before the sign-in panel because BuildSignInPanel stores it in that panel's
        // modalPanel field.
        ModalPanel modalPanel = BuildModalPanel(canvas);
        SignInPanel signInPanel = BuildSignInPanel(canvas, modalPanel);
        MainMenuPanel mainMenuPanel = BuildMainMenuPanel(canvas, startupMenu, curriculumMenu, matchButtonPrefab, versionText.gameObject);
        // Filled by BuildCreateGameroomPanel through out and then passed on, so the create panel
        // and CurriculumMenu both reference one Text object.
        Text curriculumLine;
        CreateGameroomPanel createPanel = BuildCreateGameroomPanel(canvas, startupMenu, mainMenuPanel, createRoomTogglePrefab, out curriculumLine);
        BuildCurriculumPanel(canvas, startupMenu, curriculumMenu, radioButtonPrefab, curriculumTogglePrefab, curriculumLine);
        // Last sibling, so the dialog draws over the panels (and the console lists it last).
        modalPanel.transform.SetAsLastSibling();

        // signInPanel is assigned directly as a field. The other links go through Set, which
        // throws MissingFieldException if StartupMenu has no field of that name.
        startupMenu.signInPanel = signInPanel;
        Set(startupMenu, "mainMenuPanel", mainMenuPanel);
        Set(startupMenu, "createGameroomPanel", createPanel);
        // Looked up by the child name "CreateGameRoom" given in BuildMainMenuPanel. If that name
        // changes, Find returns null and the GetComponent call on it throws.
        Set(startupMenu, "createNewGameroomButton", mainMenuPanel.transform.Find("CreateGameRoom").GetComponent<Button>());
        Set(startupMenu, "versionText", versionText.gameObject);
    }

    #region Panels

    static SignInPanel BuildSignInPanel(Transform canvas, ModalPanel modalPanel)
    {
        // Created active, unlike the main menu and create panels. Its fields are public and
        // assigned directly rather than through Set.
        var panel = Make("SignInPanel", canvas).AddComponent<SignInPanel>();
        Transform t = panel.transform;
        panel.logoImage = Make("Logo", t).AddComponent<Image>();
        panel.logoImage.sprite = Blank("Logo");
        panel.initializingText = Label("Initializing", t, "Initializing...");
        Label("UserNameLabel", t, "Username:");
        panel.usernameInput = Field("UserName", t);
        // The password label and field sit under PasswordPanel, so deactivating that one object
        // hides both.
        panel.passwordPanelGameObject = Make("PasswordPanel", t);
        Label("PasswordLabel", panel.passwordPanelGameObject.transform, "Password:");
        panel.passwordInput = Field("Password", panel.passwordPanelGameObject.transform);
        panel.passwordInput.contentType = InputField.ContentType.Password;
        panel.rememberMeToggle = Toggle("RememberMe", t, "Remember me on this device");
        // Both buttons call the panel's methods directly; Button skips AddListener only when the
        // action is null.
        panel.signinButton = Button("SignIn", t, "Sign In", panel.SubmitCredentials);
        panel.passwordReminderButton = Button("ForgotPassword", t, "Forgot password", panel.DisplayPasswordReminderDialog);
        // Deactivated here, so the message stays hidden until something activates its GameObject.
        panel.noInternetConnectionGameObject = Label("NoInternet", t, "No internet connection. Trying again...").gameObject;
        panel.noInternetConnectionGameObject.SetActive(false);
        // The form shows once InitializeSigninPanel has filled it in; until then only the logo and
        // "Initializing...".
        foreach (GameObject form in new[] { panel.usernameInput.gameObject, panel.passwordPanelGameObject,
            panel.rememberMeToggle.gameObject, panel.signinButton.gameObject })
        {
            form.SetActive(false);
        }
        panel.modalPanel = modalPanel;
        // Each icon is a separate blank sprite named after its use.
        panel.cautionIcon = Blank("Caution");
        panel.noteIcon = Blank("Note");
        panel.stopIcon = Blank("Stop");

        // Finished edits keep the panel's copy of the credentials current (Return signs in with that
        // copy). Not onValueChanged: that also fires when InitializeSigninPanel fills in the
        // remembered user name, and would then wipe the remembered password before it is filled in.
        panel.usernameInput.onEndEdit.AddListener(text => panel.UpdateCredentials());
        panel.passwordInput.onEndEdit.AddListener(text => panel.UpdateCredentials());
        // A Toggle has no end-edit event, so each flip of Remember me updates the credentials at
        // once.
        panel.rememberMeToggle.onValueChanged.AddListener(on => panel.UpdateCredentials());
        return panel;
    }

    static MainMenuPanel BuildMainMenuPanel(Transform canvas, StartupMenu startupMenu, CurriculumMenu curriculumMenu,
        GameObject matchButtonPrefab, GameObject versionText)
    {
        // Inactive until StartupMenu shows it; its Awake then runs with the whole scene awake.
        var panelObject = Make("MainMenuPanel", canvas, active: false);
        var panel = panelObject.AddComponent<MainMenuPanel>();
        Transform t = panel.transform;
        Label("Heading", t, "Your game rooms");
        // The results label starts empty; the panel gets it together with the Results container
        // and the match button prefab.
        Set(panel, "resultsLabelText", Label("ResultsLabel", t, string.Empty));
        Set(panel, "gameroomResultsPanelGameObject", Make("Results", t));
        Set(panel, "gameroomButtonPrefab", matchButtonPrefab);
        // Build looks this child up again by the name "CreateGameRoom", so the two strings must
        // agree.
        Button("CreateGameRoom", t, "Create new game room", panel.CreateNewGameButtonPressed);
        panel.startupMenu = startupMenu;
        // Made a child of the main menu, so it stays hidden in the hierarchy whenever the main
        // menu is inactive, whatever its own active flag.
        panel.detailPanel = BuildDetailPanel(t, curriculumMenu, versionText);
        return panel;
    }

    static GameRoomDetailPanel BuildDetailPanel(Transform parent, CurriculumMenu curriculumMenu, GameObject versionText)
    {
        // Inactive in the scene: MainMenuPanel's Awake shows and hides it, which wakes the
        // leaderboard entries before they are cleared.
        var panel = Make("GameRoomDetailPanel", parent, active: false).AddComponent<GameRoomDetailPanel>();
        Transform t = panel.transform;
        Set(panel, "curriculumMenu", curriculumMenu);
        Set(panel, "nameText", Label("MatchName", t, string.Empty));
        Set(panel, "matchRemainderLabelText", Label("RemainderLabel", t, string.Empty));
        Set(panel, "matchRemainderText", Label("Remainder", t, string.Empty));
        Set(panel, "curriculumText", Wide(Label("Curriculum", t, string.Empty)));
        // GameRoomDetailPanel wires the start and back buttons itself in Awake.
        Set(panel, "matchStartButton", Button("StartMatch", t, "Start match", null));
        Set(panel, "backButton", Button("Back", t, "Back", null));
        // Unlike start and back, the next-match button is wired here to the panel's method.
        Set(panel, "nextMatchButton", Button("NextMatch", t, "Next match", panel.NextMatchButtonPressed));
        Set(panel, "versionText", versionText);
        Set(panel, "missionTextColor", new Color(1f, 0.6f, 0.1f));
        // "startMatchPhase" is kept as the field is named; Set would throw on any other spelling.
        Set(panel, "startMatchPhase", "Start match");
        Set(panel, "startingMatchPhrase", "Starting...");
        Set(panel, "buttonTextInProgressColor", Color.gray);
        Set(panel, "leaderboard", BuildLeaderboard(t));
        return panel;
    }

    static Leaderboard BuildLeaderboard(Transform parent)
    {
        var leaderboard = Make("Leaderboard", parent).AddComponent<Leaderboard>();
        Transform t = leaderboard.transform;
        // Entries 1 to 8 go under FirstRow and 9 to 16 under SecondRow; for example i = 9 fails i
        // <= 8 and lands in SecondRow. playerEntries keeps that order, so index 0 is Player1.
        GameObject firstRow = Make("FirstRow", t), secondRow = Make("SecondRow", t), teams = Make("Teams", t);
        Set(leaderboard, "playerEntries", Enumerable.Range(1, 16)
            .Select(i => PlayerEntry("Player" + i, (i <= 8 ? firstRow : secondRow).transform)).ToArray());
        // Four team entries, Team1 to Team4, one for each name and color in the team arrays.
        Set(leaderboard, "teamEntries", Enumerable.Range(1, 4).Select(i => TeamEntry("Team" + i, teams.transform)).ToArray());
        // The containers are handed over as objects of their own, apart from the entries inside
        // them.
        Set(leaderboard, "secondRowPlayerPanelGameObject", secondRow);
        Set(leaderboard, "teamPanelGameObject", teams);
        Set(leaderboard, "disconnectedPortraitSprite", Blank("DisconnectedPortrait"));
        Set(leaderboard, "disconnectedSuitSprite", Blank("DisconnectedSuit"));
        Set(leaderboard, "teamNames", TeamNames);
        Set(leaderboard, "teamColors", TeamColors);
        Set(leaderboard, "noTeamColor", new Color(0.3f, 0.3f, 0.35f));
        Set(leaderboard, "disconnectedColor", new Color(0.15f, 0.15f, 0.15f));
        Set(leaderboard, "connectedTextColor", Color.white);
        Set(leaderboard, "disconnectedTextColor", Color.gray);
        return leaderboard;
    }

    static LeaderboardPlayerEntry PlayerEntry(string name, Transform parent)
    {
        // The entry's root carries the background Image. Child names such as "Name" and "Score"
        // repeat across entries, each under its own parent.
        var entryObject = Make(name, parent);
        var background = entryObject.AddComponent<Image>();
        var entry = entryObject.AddComponent<LeaderboardPlayerEntry>();
        Transform t = entry.transform;
        Set(entry, "backgroundImage", background);
        Set(entry, "rankText", Label("Rank", t, string.Empty));
        // Portrait gets no component of its own; GetComponent<RectTransform> finds one only
        // because Make adds it.
        Set(entry, "portraitParent", Make("Portrait", t).GetComponent<RectTransform>());
        Set(entry, "suitImage", Make("Suit", t).AddComponent<Image>());
        Set(entry, "gameNameText", Label("Name", t, string.Empty));
        Set(entry, "scoreText", Label("Score", t, string.Empty));
        return entry;
    }

    static LeaderboardTeamEntry TeamEntry(string name, Transform parent)
    {
        // Same layout as a player entry, reduced to a background, a name and a score.
        var entryObject = Make(name, parent);
        var background = entryObject.AddComponent<Image>();
        var entry = entryObject.AddComponent<LeaderboardTeamEntry>();
        Set(entry, "backgroundImage", background);
        Set(entry, "teamNameText", Label("Name", entry.transform, string.Empty));
        Set(entry, "scoreText", Label("Score", entry.transform, string.Empty));
        return entry;
    }

    static CreateGameroomPanel BuildCreateGameroomPanel(Transform canvas, StartupMenu startupMenu, MainMenuPanel mainMenuPanel,
        GameObject togglePrefab, out Text curriculumLine)
    {
        // Inactive until StartupMenu shows it: its OnEnable fills the toggles for the signed-in profile.
        var panel = Make("CreateGameroomPanel", canvas, active: false).AddComponent<CreateGameroomPanel>();
        Transform t = panel.transform;
        Label("Heading", t, "Create a new game room");
        Set(panel, "createGameroomTogglePrefab", togglePrefab);
        Set(panel, "mainMenuPanel", mainMenuPanel);

        Label("GameTypeLabel", t, "Game:");
        // Group makes each a ToggleGroup that does not let its last toggle be switched off.
        Set(panel, "gameTypeToggleGroup", Group("GameTypes", t));
        Label("GameModeLabel", t, "Mode:");
        Set(panel, "gameModeToggleGroup", Group("GameModes", t));

        Label("MaxPlayersLabel", t, "Maximum players:");
        var maxPlayers = Make("MaxPlayers", t).AddComponent<Dropdown>();
        // Sixteen options, "1" to "16", so option index i stands for i + 1 players; index 0 reads
        // "1".
        maxPlayers.AddOptions(Enumerable.Range(1, 16).Select(n => n.ToString()).ToList());
        // The listener drops the selected index; the panel's method takes no argument.
        maxPlayers.onValueChanged.AddListener(value => panel.SetMaxPlayersDropdown());
        Set(panel, "maxPlayersDropdown", maxPlayers);
        Label("StartThresholdLabel", t, "Start the match:");
        // Gets no options here, unlike the maximum players dropdown.
        var threshold = Make("StartThreshold", t).AddComponent<Dropdown>();
        threshold.onValueChanged.AddListener(value => panel.SetPlayerThresholdDropdown());
        Set(panel, "startThresholdDropdown", threshold);
        // The player counts are chosen with the dropdowns; these groups stay empty, but the panel
        // still reads them.
        Set(panel, "maxPlayersToggleGroup", Group("MaxPlayersToggles", t));
        Set(panel, "playerThresholdToggleGroup", Group("PlayerThresholdToggles", t));

        Set(panel, "durationLabelText", Label("DurationLabel", t, "Duration:"));
        Set(panel, "durationToggleGroup", Group("Durations", t));

        Label("RoomNameLabel", t, "Room name:");
        var roomName = Field("RoomName", t);
        Set(panel, "roomNameFieldPlaceholderText", Placeholder(roomName));
        // The room name and password reach the panel at the end of an edit, not on every
        // keystroke.
        roomName.onEndEdit.AddListener(text => panel.SetRoomName());
        Set(panel, "roomNameInputField", roomName);
        Label("RoomPasswordLabel", t, "Room password:");
        var password = Field("RoomPassword", t);
        password.contentType = InputField.ContentType.Password;
        password.onEndEdit.AddListener(text => panel.SetRoomPassword());
        Set(panel, "passwordInputField", password);
        var showPassword = Button("ShowPassword", t, "Show", panel.PasswordVisibilityButtonPressed);
        // GetComponentInChildren with true also searches inactive children, finding the "Text"
        // label that Button adds under the button.
        Set(panel, "passwordVisibilityButtonText", showPassword.GetComponentInChildren<Text>(true));

        // One line serves both scripts: CurriculumMenu writes the summary, this panel shows it.
        curriculumLine = Wide(Label("CurriculumLine", t, string.Empty));
        Set(panel, "curriculumStatsText", curriculumLine);
        Button("ChooseCurriculum", t, "Choose curriculum", startupMenu.SwitchToCurriculumMenu);

        var create = Button("Create", t, "Create", panel.CreateNewGameRoom);
        Set(panel, "createGameroomButton", create);
        Set(panel, "createGameroomButtonText", create.GetComponentInChildren<Text>(true));
        Set(panel, "cancelButton", Button("Cancel", t, "Cancel", panel.CancelButtonPressed));

        // Three blank icons in the order TowerStorm, Meltdown, Velocity, handed over as one array.
        Set(panel, "appIcons", new[] { Blank("TowerStormIcon"), Blank("MeltdownIcon"), Blank("VelocityIcon") });
        Set(panel, "createRoomPhrase", "Create");
        Set(panel, "creatingRoomPhrase", "Creating...");
        Set(panel, "creatingRoomDelayedPhrase", "Servers busy, trying again shortly...");
        Set(panel, "retryCreateRoomPhrase", "Try again");
        return panel;
    }

    static void BuildCurriculumPanel(Transform canvas, StartupMenu startupMenu, CurriculumMenu menu,
        GameObject radioButtonPrefab, GameObject togglePrefab, Text curriculumLine)
    {
        // CurriculumMenu hides this panel in Awake and shows it while the menu is enabled.
        var panel = Make("CurriculumPanel", canvas);
        Transform t = panel.transform;
        Label("Heading", t, "Choose a curriculum");
        Label("SubjectsLabel", t, "Subject:");
        // Subjects, levels and topics are ToggleGroups that keep one choice on. Skills is a plain
        // object, so toggles placed there are not grouped. The menu receives the GameObjects, not
        // the groups.
        var subjects = Group("Subjects", t).gameObject;
        Label("LevelsLabel", t, "Level:");
        var levels = Group("Levels", t).gameObject;
        Label("TopicsLabel", t, "Topic:");
        var topics = Group("Topics", t).gameObject;
        Label("SkillsLabel", t, "Skills:");
        var skills = Make("Skills", t);
        // Kept so its GameObject can be handed to the menu below.
        var selectAll = Button("SelectAll", t, "Select all", menu.ToggleAllSkills);
        Button("Clear", t, "Clear", menu.ClearAllSelectedCurriculumItems);
        Button("Done", t, "Done", startupMenu.SwitchToCreateGameroomMenu);

        Set(menu, "curriculumPanelGameObject", panel);
        Set(menu, "curriculumRadioButtonPrefab", radioButtonPrefab);
        Set(menu, "curriculumTogglePrefab", togglePrefab);
        Set(menu, "subjectsContentPanelGameObject", subjects);
        Set(menu, "levelsContentPanelGameObject", levels);
        Set(menu, "topicsContentPanelGameObject", topics);
        Set(menu, "skillsContentPanelGameObject", skills);
        Set(menu, "selectAllSkillsButtonGameObject", selectAll.gameObject);
        Set(menu, "curriculumStatsText", curriculumLine);
        // The retry limit is 3. glowColor is a public field, so it is assigned directly.
        Set(menu, "maxCurriculumRequestRetries", 3);
        menu.glowColor = new Color(0.4f, 0.8f, 1f);
    }

    static ModalPanel BuildModalPanel(Transform canvas)
    {
        // The ModalPanel script stays on an active object (ModalPanel.Instance finds it there); only
        // its background, holding the dialog, is shown and hidden.
        var modal = Make("ModalPanel", canvas).AddComponent<ModalPanel>();
        // Created inactive with a half-transparent black Image (alpha 0.5). The whole dialog is
        // its descendant, so one SetActive shows or hides all of it.
        modal.modalPanelObject = Make("ModalBackground", modal.transform, active: false);
        modal.modalPanelObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
        var dialog = Make("Dialog", modal.modalPanelObject.transform);
        dialog.AddComponent<Image>();
        dialog.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 320f);
        modal.modalDialogPanelGameObject = dialog;
        Transform t = dialog.transform;
        modal.iconImage = Make("Icon", t).AddComponent<Image>();
        modal.headingText = Label("Heading", t, string.Empty);
        modal.bodyText = Label("Body", t, string.Empty);
        // Two input fields, each with its own placeholder Text.
        modal.primaryInputField = Field("DialogInput", t);
        modal.primaryInputFieldPlaceholderText = Placeholder(modal.primaryInputField);
        modal.secondaryInputField = Field("DialogInput2", t);
        modal.secondaryInputFieldPlaceholderText = Placeholder(modal.secondaryInputField);
        // Display sets the buttons' listeners and captions each time.
        modal.cancelButton = Button("DialogCancel", t, "Cancel", null);
        modal.cancelButtonCaptionText = modal.cancelButton.GetComponentInChildren<Text>(true);
        modal.defaultButton = Button("DialogOK", t, "OK", null);
        modal.defaultButtonCaptionText = modal.defaultButton.GetComponentInChildren<Text>(true);
        return modal;
    }

    #endregion

    #region Prefabs

    static GameObject MatchButtonPrefab()
    {
        // A root object (null parent) with Image, Button and MatchButton on the same GameObject.
        var root = Make("MatchButton", null);
        var header = root.AddComponent<Image>();
        var button = root.AddComponent<Button>();
        var matchButton = root.AddComponent<MatchButton>();
        button.onClick.AddListener(matchButton.ShowRoomDetails);
        Transform t = root.transform;
        Set(matchButton, "buttonSourceImage", header);
        Set(matchButton, "frameSourceImage", Make("Frame", t).AddComponent<Image>());
        Set(matchButton, "roomNameText", Label("RoomName", t, string.Empty));
        Set(matchButton, "matchStatusText", Label("Status", t, string.Empty));
        Set(matchButton, "timeRemainingText", Label("TimeRemaining", t, string.Empty));
        var players = Make("Players", t);
        Set(matchButton, "playerListPanelGameObject", players);
        Set(matchButton, "playerListText", Label("PlayerList", players.transform, string.Empty));
        // The lock image is handed over twice, as its GameObject and as the Image itself.
        var locked = Make("Protected", t).AddComponent<Image>();
        locked.sprite = Blank("Lock");
        Set(matchButton, "protectedImageGameObject", locked.gameObject);
        Set(matchButton, "protectedRoomImage", locked);
        var unlocked = Make("Unprotected", t).AddComponent<Image>();
        unlocked.sprite = Blank("Unlock");
        Set(matchButton, "unprotectedRoomImage", unlocked);
        // The field names are built from these strings; for example "meltdown" gives
        // "meltdownButtonGraphic" and "meltdownFrameGraphic". A string without matching fields
        // makes Set throw.
        foreach (string mission in new[] { "meltdown", "towerstorm", "velocity" })
        {
            Set(matchButton, mission + "ButtonGraphic", Blank(mission + "Button"));
            Set(matchButton, mission + "FrameGraphic", Blank(mission + "Frame"));
        }
        // 0x80 on each of red, green and blue, with full alpha.
        Set(matchButton, "disconnectedPlayerColorCode", "#808080FF");
        Set(matchButton, "teamNames", TeamNames);
        Set(matchButton, "teamColorCodes", TeamColorCodes);
        return Player.Prefab(root);
    }

    // The curriculum radio button and skill toggle look alike: a Toggle with its label.
    static GameObject CurriculumToggle(string name)
    {
        // A root Toggle with an empty "Label" child; the Checkmark image becomes a further child.
        var toggle = Toggle(name, null, string.Empty);
        Make("Checkmark", toggle.transform).AddComponent<Image>().sprite = Blank("Checkmark");
        return toggle.gameObject;
    }

    static GameObject CreateRoomTogglePrefab()
    {
        var toggle = Toggle("CreateRoomToggle", null, string.Empty);
        // Transparent until CreateGameroomPanel gives a game type option its icon.
        var icon = Make("Icon", toggle.transform).AddComponent<Image>();
        // Alpha 0, so the white icon is invisible until its color changes.
        icon.color = new Color(1f, 1f, 1f, 0f);
        return Player.Prefab(toggle.gameObject);
    }

    #endregion

    #region Helpers

    // A UI object (RectTransform) under `parent`; a root when parent is null.
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        // Adding RectTransform to a new GameObject turns its Transform into a RectTransform, which
        // the UI components added later need.
        var gameObject = new GameObject(name);
        gameObject.AddComponent<RectTransform>();
        if (parent != null)
            gameObject.transform.SetParent(parent, false);
        // Applied after parenting. On an object made with active false, components get no Awake
        // until it is activated, and children added under it are inactive in the hierarchy.
        gameObject.SetActive(active);
        return gameObject;
    }

    static Text Label(string name, Transform parent, string text)
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    // A line across the screen: CurriculumMenu and GameRoomDetailPanel shorten a curriculum that
    // does not fit on one line of it.
    static Text Wide(Text text)
    {
        text.rectTransform.sizeDelta = new Vector2(900f, 30f);
        return text;
    }

    static Button Button(string name, Transform parent, string caption, UnityAction onClick)
    {
        var button = Make(name, parent).AddComponent<Button>();
        // The caption lives in a child named "Text", which callers fetch with
        // GetComponentInChildren.
        Label("Text", button.transform, caption);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle Toggle(string name, Transform parent, string label)
    {
        var toggle = Make(name, parent).AddComponent<Toggle>();
        Label("Label", toggle.transform, label);
        return toggle;
    }

    static InputField Field(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<InputField>();
    }

    // Shown while the field is empty.
    static Text Placeholder(InputField field)
    {
        var placeholder = Label("Placeholder", field.transform, string.Empty);
        field.placeholder = placeholder;
        return placeholder;
    }

    static ToggleGroup Group(string name, Transform parent)
    {
        var group = Make(name, parent).AddComponent<ToggleGroup>();
        // With allowSwitchOff false, clicking the toggle that is on does not turn it off.
        group.allowSwitchOff = false;
        return group;
    }

    // Art is not part of this project: every sprite is a blank placeholder.
    static Sprite Blank(string name)
    {
        // Each call makes a new sprite, so two calls with the same name give two separate objects.
        return new Sprite { name = name };
    }

    // Sets a serialized field, private ones included, as the scene file would.
    static void Set(object component, string field, object value)
    {
        // Looks the field up on the runtime type. GetField with these flags does not return
        // private fields declared only in a base class, so such a name throws below.
        FieldInfo info = component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (info == null)
            throw new MissingFieldException(component.GetType().Name, field);
        // A value whose type does not fit the field makes SetValue throw ArgumentException.
        info.SetValue(component, value);
    }

    #endregion
}
