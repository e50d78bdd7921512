/*
 * Drives the panel where a player sets up and requests a new game room. Each time it is enabled it
 * rebuilds the game type, team mode and duration toggles, and sets the max-players and
 * start-threshold dropdowns from the last choices saved in PlayerProfile. Every UI callback writes
 * its choice twice: once to a private request field and once back to the profile. Picking a game
 * type looks up the map, product key and version, then rebuilds the threshold and duration
 * options, because both depend on the type. CreateNewGameRoom cleans the inputs and may expand a
 * numeric prefix into a batch of rooms; RequestGameRoom joins the fields with "|", sends them
 * through GameService, and on a usable reply registers an expected match with MatchManager.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System.Net;

/// <summary>
/// The request fields below hold the current choices as strings. A field changes only when a UI
/// callback or a Populate method writes it, and CreateNewGameRoom reads them all at send time.
/// </summary>
public class CreateGameroomPanel : MonoBehaviour
{
    //Toggle Prefab
    [SerializeField]
    private GameObject createGameroomTogglePrefab;

    // Create Gameroom Panel references
    [SerializeField]
    private ToggleGroup gameTypeToggleGroup = null;
    [SerializeField]
    private ToggleGroup gameModeToggleGroup = null;
    [SerializeField]
    private ToggleGroup maxPlayersToggleGroup = null;
    [SerializeField]
    private ToggleGroup playerThresholdToggleGroup = null;
    [SerializeField]
    private ToggleGroup durationToggleGroup = null;
    [SerializeField]
    private InputField roomNameInputField = null;
    [SerializeField]
    private InputField passwordInputField = null;
    [SerializeField]
    private Text passwordVisibilityButtonText = null;

    [SerializeField]
    private MainMenuPanel mainMenuPanel = null;
    [SerializeField]
    private Button createGameroomButton = null; // Used for create room button
    [SerializeField]
    private Button cancelButton = null; // Used for cancel button
    [SerializeField]
    private Text createGameroomButtonText = null; // Used for create room button
    [SerializeField]
    private Text roomNameFieldPlaceholderText = null;
    [SerializeField]
    private Text durationLabelText = null;
    [SerializeField]
    private Dropdown maxPlayersDropdown = null;
    [SerializeField]
    private Dropdown startThresholdDropdown = null;
    [SerializeField]
    private Text curriculumStatsText = null;

    /// <summary>
    /// Indexed in step with the room type array in PopulateRoomTypes, so it needs at least three
    /// sprites, in TowerStorm, Meltdown, Velocity order.
    /// </summary>
    [SerializeField]
    private Sprite[] appIcons = null; // Used for add icon images to the toggle group options.

    /// <summary>
    /// Captions for the create button: idle, request in flight, waiting on a busy server, and after
    /// all retries have failed.
    /// </summary>
    [SerializeField]
    private string createRoomPhrase = null; 
    [SerializeField]
    private string creatingRoomPhrase = null;
    [SerializeField]
    private string creatingRoomDelayedPhrase = null;
    [SerializeField]
    private string retryCreateRoomPhrase = null;

    // References to player profile and game service
    private PlayerProfile playerProfile;
    private GameService gameService;

    // For managing game matches.
    private MatchManager matchManager;

    // Used for returning to the startup menu.
    private StartupMenu startupMenu;

    //Variables for sending a request to create a new room
    private Mission mission;
    /// <summary>
    /// These fields are kept as text because RequestGameRoom joins them with "|". Here "-1" is the
    /// value used for an unset password, world, pack, topic or skill list.
    /// </summary>
    private string productKey = string.Empty;
    private string roomName = string.Empty;
    private string mapName = string.Empty;
    private string duration = string.Empty;
    /// <summary>
    /// Starts as "-1", which, like an empty string, keeps the create button disabled in
    /// ToggleControlsInteractableState and SetRoomPassword.
    /// </summary>
    private string password = "-1";
    private string adminStartOverride = string.Empty;
    private string productVersion = string.Empty;
    private string maxPlayers = string.Empty;
    /// <summary>
    /// Rewritten only by SetPlayerThresholdDropdown and by the clamp and manual-start cases in
    /// PopulatePlayerThresholds; otherwise it keeps its previous value.
    /// </summary>
    private string playerThreshold = "1";
    private string webService = string.Empty;
    private string teamMode = "free";
    private string worldId = "-1";
    private string packId = "-1";
    private string topicId = "-1";
    private string skillIds = "-1";

    /// <summary>
    /// Looks up the scene objects once. FindObjectOfType returns the first active object of the
    /// type, or null if there is none, so these objects must exist before this panel wakes, since
    /// later methods use them directly.
    /// </summary>
    private void Awake()
    {
        // Get the player profile and game service.
        playerProfile = FindObjectOfType<PlayerProfile>();
        gameService = FindObjectOfType<GameService>();

        // Get the match manager and startup menu.
        matchManager = FindObjectOfType<MatchManager>();
        startupMenu = FindObjectOfType<StartupMenu>();

        // Set default value
        adminStartOverride = "2";
    }

    // Populate the panel with the different room types and how many players are able to play in a single room before creating it.
    void OnEnable() 
    {
        // Runs on every enable, so the panel is rebuilt from the profile's last requested values
        // each time it is shown.
        roomNameFieldPlaceholderText.text = string.Format("Enter a name here. Default: {0}'s room", playerProfile.GameName);
        // Clears the toggles from the previous showing first, so the Populate calls below do not
        // add a second set.
        DestroyAllGameRoomToggles();
        createGameroomButtonText.text = createRoomPhrase;
        // Selecting a type toggle here runs SetGameType, which sets the map, product key and
        // version and already rebuilds thresholds and durations for that type.
        PopulateRoomTypes();
        PopulateRoomModes();
        // Loads the maxPlayers field, which PopulatePlayerThresholds then copies when it clamps a
        // stored threshold.
        PopulateMaxPlayers();
        PopulatePlayerThresholds();
        PopulateDurations();
        // Green marks a curriculum chosen in the profile. Only this exact "not set" text stays
        // white, so any change to that message in PlayerProfile must be matched here.
        curriculumStatsText.color = (playerProfile.LastCurriculumSet != "Curriculum: not set <i>(each student chooses their own)</i>") ? Color.green : Color.white;
        curriculumStatsText.text = playerProfile.LastCurriculumSet;
        // Re-enables the controls that CreateNewGameRoom or CancelButtonPressed disabled.
        ToggleControlsInteractableState(true);
    }

    // Select Password and RoomName input fields for the shift creating room to qukcly switch back and forth between each other.
    void Update()
    {
        // Input for which field to be selected becomes inactive if either the RoomName or Password Input field become null or empty
        if (Input.GetKeyDown(KeyCode.Tab) && roomNameInputField != null && passwordInputField != null)
        {
            // Tab moves from the room name to the password. From anywhere else, including the
            // password field or no focus at all, it returns to the room name.
            if(roomNameInputField.isFocused)
            {
                passwordInputField.Select();
            }
            else
            {
                roomNameInputField.Select();
            }
        }
    }

    // Destroy all previous toggle buttons.
    private void DestroyAllGameRoomToggles()
    {
        // Removes every active Toggle under this panel, across all groups. Unity's Destroy takes
        // effect at the end of the frame, not immediately.
        foreach (var toggle in GetComponentsInChildren<Toggle>())
        {
            Destroy(toggle.gameObject);
        }
    }

    // Toggle the state of the interactable buttons, inuts, and toggles, which are: the game modes, max player buttons, game modes toggle buttons, game duration toggle buttons, room name, room password input fields, Create Room buttons, and Cancel buttons.
    private void ToggleControlsInteractableState(bool state)
    {
        // Switches the toggles under the type, mode, max-players and duration groups; the two
        // dropdowns keep their current state.
        foreach (var toggle in gameTypeToggleGroup.gameObject.GetComponentsInChildren<Toggle>())
        {
            toggle.interactable = state;
        }
        foreach (var toggle in gameModeToggleGroup.gameObject.GetComponentsInChildren<Toggle>())
        {
            toggle.interactable = state;
        }
        foreach (var toggle in maxPlayersToggleGroup.gameObject.GetComponentsInChildren<Toggle>())
        {
            toggle.interactable = state;
        }
        foreach (var toggle in durationToggleGroup.gameObject.GetComponentsInChildren<Toggle>())
        {
            toggle.interactable = state;
        }
        roomNameInputField.interactable = state;
        passwordInputField.interactable = state;
        if (state)
        {
            // Even when enabling, the create button stays off until a password other than empty or
            // "-1" is set. For example, a fresh panel whose password is still "-1" shows every
            // control active except Create.
            createGameroomButton.interactable = (password == string.Empty || password == "-1") ? false : true;
        }
        else
        {
            createGameroomButton.interactable = false;
        }
        cancelButton.interactable = state;
    }

    //Fill all the toggleObjects with the proper game modes and names
    private void PopulateRoomTypes()
    {
        // These labels double as Mission enum names, because SetGameType parses the label text
        // with Enum.Parse. Their order also picks the matching sprite in appIcons.
        string[] roomTypes = { "TowerStorm", "Meltdown", "Velocity"};

        for (int i = 0; i < roomTypes.GetLength(0); i++)
        {
            // Each type, mode and duration option is a copy of this prefab. The code expects a
            // Toggle on its root and a Text among its children, and for types also a descendant
            // named "Icon" that carries an Image.
            GameObject option = Instantiate(createGameroomTogglePrefab);
            Toggle gameTypeToggle = option.GetComponent<Toggle>();

            // Set up toggle icon.
            Image toggleIcon = gameTypeToggle.FindDescendent("Icon").GetComponent<Image>();
            toggleIcon.sprite = appIcons[i];
            toggleIcon.color = toggleIcon.color.ReplaceAlpha(1);

            // Set up toggle text.
            Text toggleText = option.GetComponentInChildren<Text>();
            toggleText.text = roomTypes[i];

            // The listener is attached before isOn is set below, so the default or remembered
            // selection runs SetGameType just as a click would. The toggle that the group switches
            // off fires with status false, which SetGameType ignores.
            gameTypeToggle.onValueChanged.AddListener(status => {
                SetGameType(gameTypeToggle, status);
            });
            gameTypeToggle.group = gameTypeToggleGroup;
            option.transform.SetParent(gameTypeToggleGroup.gameObject.transform, false);

            // Read inside the loop, so once an earlier iteration selects a toggle and SetGameType
            // stores its label, later iterations compare against that new value. Example: with no
            // stored type, i = 0 turns on TowerStorm and the profile then holds TowerStorm.
            string lastRequestedRoomType = playerProfile.LastRequestedRoomType;
            if (lastRequestedRoomType == string.Empty && i == 0)
            {
                gameTypeToggle.isOn = true;
            }
            if (toggleText.text == lastRequestedRoomType)
            {
                gameTypeToggle.isOn = true;
            }
        }
    }

    /// <summary>
    /// Each label's Text object name carries the value sent to the server, "free" or "team".
    /// SetGameMode reads it, and the stored mode is matched against it.
    /// </summary>
    private void PopulateRoomModes()
    {
        string[,] roomModes = {
            { "Free for all", "free" },
            { "Team game", "team" }
        };

        string lastRequestedRoomMode = playerProfile.LastRequestedRoomMode;
        for (int i = 0; i < roomModes.GetLength(0); i++)
        {
            GameObject option = Instantiate(createGameroomTogglePrefab);
            Toggle gameModeToggle = option.GetComponent<Toggle>();
            Text toggleText = option.GetComponentInChildren<Text>();

            toggleText.text = roomModes[i, 0];
            toggleText.name = roomModes[i, 1];

            gameModeToggle.onValueChanged.AddListener(status => {
                SetGameMode(gameModeToggle, status);
            });
            gameModeToggle.group = gameModeToggleGroup;
            option.transform.SetParent(gameModeToggleGroup.gameObject.transform, false);

            // With no stored mode the first entry, Free for all, is selected. A stored mode that
            // matches a later entry then selects that one, and the group turns the earlier one
            // off.
            if (lastRequestedRoomMode == string.Empty && i == 0)
            {
                gameModeToggle.isOn = true;
            }
            if (toggleText.name == lastRequestedRoomMode)
            {
                gameModeToggle.isOn = true;
            }
        }
    }

    //Set the max players dropdown to the last requested amount.
    private void PopulateMaxPlayers()
    {
        // Expects the profile to hold a whole number. The dropdown index is one less than the
        // count, for example "4" selects index 3.
        maxPlayers = playerProfile.LastRequestedRoomMaxPlayers;
        int maxPlayersInt = int.Parse(maxPlayers);
        maxPlayersDropdown.value = maxPlayersInt - 1;
    }

    //Fill the start threshold dropdown with the proper options based on selected map type and max players.
    private void PopulatePlayerThresholds()
    {
        // Options and index mean different things by type. For Velocity the index counts 30-second
        // steps after the first player joins; for the other types it is the number of players that
        // triggers the start. Index 0 is a manual start in both cases.
        List<string> options;
        string lastRequestedThreshold = string.Empty;
        string roomType = playerProfile.LastRequestedRoomType;
        int thresholdInt = 1;
        int maxPlayersInt = int.Parse(playerProfile.LastRequestedRoomMaxPlayers);

        if (roomType == "Meltdown")
        {
            lastRequestedThreshold = playerProfile.LastRequestedMeltdownPlayerThreshold;
        }
        else if (roomType == "TowerStorm")
        {
            lastRequestedThreshold = playerProfile.LastRequestedTowerStormPlayerThreshold;
        }
        else
        {
            lastRequestedThreshold = playerProfile.LastRequestedVelocityPlayerThreshold;
        }

        // The old entries are cleared first, because this method runs again whenever the type or
        // max players changes.
        startThresholdDropdown.ClearOptions();

        if (playerProfile.LastRequestedRoomType == "Velocity")
        {
            options = new List<string>
                {
                   "when I start it manually",
                   "30 seconds after the 1st player joins the room",
                   "60 seconds after the 1st player joins the room",
                   "90 seconds after the 1st player joins the room",
                   "120 seconds after the 1st player joins the room",
                };
            // Velocity thresholds are in seconds. A stored value below 30 other than -1, such as 0
            // or 1, is raised to 30 and written back to both the profile and the request field.
            thresholdInt = int.Parse(playerProfile.LastRequestedVelocityPlayerThreshold);
            if (thresholdInt < 30 && thresholdInt != -1)
            {
                thresholdInt = 30;
                playerProfile.LastRequestedVelocityPlayerThreshold = "30";
                playerThreshold = "30";
            }
        }
        else
        {
            if (playerProfile.LastRequestedRoomType == "Meltdown")
            {
                thresholdInt = int.Parse(playerProfile.LastRequestedMeltdownPlayerThreshold);
                // A stored player count above the current max is clamped to the max and saved to
                // both the profile and playerThreshold. For example, threshold 6 with max 4
                // becomes 4.
                if (thresholdInt > maxPlayersInt)
                {
                    thresholdInt = maxPlayersInt;
                    playerProfile.LastRequestedMeltdownPlayerThreshold = maxPlayers;
                    playerThreshold = maxPlayers;
                }
            }
            else
            {
                thresholdInt = int.Parse(playerProfile.LastRequestedTowerStormPlayerThreshold);
                if (thresholdInt > maxPlayersInt)
                {
                    thresholdInt = maxPlayersInt;
                    playerProfile.LastRequestedTowerStormPlayerThreshold = maxPlayers;
                    playerThreshold = maxPlayers;
                }
            }
            
            options = new List<string>();

            // Builds one option per possible player, with special suffixes for the first three.
            // With max 4 the list is manual, 1st, 2nd, 3rd and 4th, five entries in all, so index
            // n means n players.
            string endToken = "th";

            options.Add("when I start it manually");

            for (int i = 0; i < maxPlayersInt; ++i)
            {
                if (i == 0)
                {
                    endToken = "st";
                }
                else if (i == 1)
                {
                    endToken = "nd";
                }
                else if (i == 2)
                {
                    endToken = "rd";
                }
                else
                {
                    endToken = "th";
                }
                options.Add($"when the {i+1}{endToken} player joins the room");
            }
        }
        startThresholdDropdown.AddOptions(options);

        // Zero or a negative value means a manual start and is sent as "-1".
        if (thresholdInt <= 0)
        {
            playerThreshold = "-1";
        }
        // Values above 16 are taken as Velocity seconds and turned back into an index: 90 / 30 =
        // 3, the 90-second entry, and 30 gives 1. Values from 1 to 16 are used as the index
        // directly, matching the "nth player" list, and -1 selects manual.
        if (thresholdInt > 16)
        {
            startThresholdDropdown.value = thresholdInt / 30;
        }
        else if (thresholdInt == -1)
        {
            startThresholdDropdown.value = 0;
        }
        else
        {
            startThresholdDropdown.value = thresholdInt;
        }
    }

    // Fill all the toggleObjects with the proper duration amounts and the proper Tower Storm or Meltdown duration language.
    private void PopulateDurations()
    {
        // Rebuilt on every type change, because Velocity counts laps while the other types count
        // minutes.
        foreach (var toggle in durationToggleGroup.gameObject.GetComponentsInChildren<Toggle>())
        {
            Destroy(toggle.gameObject);
        }

        string lastRequestedDuration = string.Empty;
        string roomType = playerProfile.LastRequestedRoomType;
        if (roomType == "Meltdown")
        {
            lastRequestedDuration = playerProfile.LastRequestedMeltdownDuration;
        }
        else if (roomType == "TowerStorm")
        {
            lastRequestedDuration = playerProfile.LastRequestedTowerStormDuration;
        }
        else
        {
            lastRequestedDuration = playerProfile.LastRequestedVelocityDuration;
        }

        // Row 0 holds the value sent to the server and row 1 the label. GetLength(1) is therefore
        // the number of options: three for Velocity, four otherwise.
        string[,] durationTimesAndUnits;
        
        if (roomType == "Velocity")
        {
            durationTimesAndUnits = new string[,] {
                                                    { "1", "2", "3" },
                                                    { "1 lap", "2 laps", "3 laps" }
                                                  };
        }
        else
        {
            durationTimesAndUnits = new string[,] {
                                                    { "5", "10", "15", "20" },
                                                    { "5 minutes", "10 minutes", "15 minutes", "20 minutes" }
                                                  };            
        }

        for (int i = 0; i < durationTimesAndUnits.GetLength(1); i++)
        {
            GameObject option = Instantiate(createGameroomTogglePrefab);
            Toggle durationToggle = option.GetComponent<Toggle>();

            Text toggleText = option.GetComponentInChildren<Text>();
            // The Text object's name carries the value; SetDuration reads it and the stored
            // duration is matched against it. For example, the "10 minutes" toggle is named "10".
            toggleText.name = durationTimesAndUnits[0, i];
            toggleText.text = durationTimesAndUnits[1, i];

            durationToggle.onValueChanged.AddListener(status => {
                SetDuration(durationToggle, status);
            });
            durationToggle.group = durationToggleGroup;
            option.transform.SetParent(durationToggleGroup.gameObject.transform, false);

            // As with modes, the first option is the default and a stored match overrides it.
            // Selecting a toggle runs SetDuration, which writes the value back under the current
            // type.
            if (lastRequestedDuration == string.Empty && i == 0)
            {
                durationToggle.isOn = true;
            }
            if (toggleText.name == lastRequestedDuration)
            {
                durationToggle.isOn = true;
            }
        }
    }

    //Set the name of the room.
    public void SetRoomName()
    {
        // Saves the typed name to the profile and moves focus to the password. CreateNewGameRoom
        // rereads the input field itself, so the roomName set here is replaced at send time.
        if (roomNameInputField == null)
        {
            Debug.Log("roomNameInputField is null!!!");
        }
        else
        {
            roomName = roomNameInputField.text;
            playerProfile.LastRequestedRoomName = roomName;
            passwordInputField.Select();
        }
    }

    //Set the password of the room.
    public void SetRoomPassword()
    {
        // Refreshes the create button whenever the password is set, using the same empty-or-"-1"
        // rule as ToggleControlsInteractableState, then moves focus back to the room name.
        password = passwordInputField.text;
        createGameroomButton.interactable = (password == string.Empty || password == "-1") ? false : true;
        playerProfile.LastRequestedRoomPassword = password;
        roomNameInputField.Select();
    }

    //Set the game type of the room
    public void SetGameType(Toggle changedToggle, bool status)
    {
        // Only the toggle being switched on is handled; the one the group switches off arrives
        // with status false.
        if (changedToggle != null && status)
        {
            Text toggleText = changedToggle.gameObject.GetComponentInChildren<Text>();
            string selectedToggle = toggleText.text;
            // Enum.Parse throws if the label is not a Mission member name, so the labels in
            // PopulateRoomTypes must match the enum.
            mission = (Mission)Enum.Parse(typeof(Mission), selectedToggle);
            // The map, product key and version come from GameService's table for this mission. The
            // map and version go inside the "|" string, while the product key is passed to the
            // request separately.
            GameDescription gameDescription = GameService.GameDetails[mission];

            playerProfile.LastRequestedRoomType = selectedToggle;
            mapName = gameDescription.MapName;
            productKey = gameDescription.GameId;
            productVersion = gameDescription.Version.ToString();

            // Both lists depend on the type, so they are rebuilt only after the profile stores the
            // new type, which they read.
            PopulatePlayerThresholds();
            PopulateDurations();
        }
    }

    public void SetGameMode(Toggle changedToggle, bool status)
    {
        if (changedToggle != null && status)
        {
            Text toggleText = changedToggle.gameObject.GetComponentInChildren<Text>();
            // The mode value comes from the Text object's name, not its visible label.
            teamMode = toggleText.name;

            playerProfile.LastRequestedRoomMode = teamMode;
        }
    }

    //Set the maximum number of players in the game room.
    public void SetMaxPlayers(Toggle changedToggle, bool status)
    {
        if (changedToggle != null && status)
        {
            Text toggleText = changedToggle.gameObject.GetComponentInChildren<Text>();
            // Takes the count from the toggle's label text, which must be a plain number for the
            // int.Parse in PopulatePlayerThresholds.
            maxPlayers = toggleText.text;
            playerProfile.LastRequestedRoomMaxPlayers = maxPlayers;
            PopulatePlayerThresholds();
        }
    }

    //Set the maximum number of players in the game room.
    public void SetMaxPlayersDropdown()
    {
        // Dropdown index 0 means one player, so index 7 gives "8". Thresholds are then rebuilt so
        // their list and clamp follow the new max.
        int value = maxPlayersDropdown.value + 1;
        maxPlayers = value.ToString();
        playerProfile.LastRequestedRoomMaxPlayers = maxPlayers;
        PopulatePlayerThresholds();
    }

    //Set the player threshold needed to in the game room before the game room starts automatically.
    public void SetPlayerThresholdDropdown()
    {
        // Turns the selected index into the stored threshold. For Meltdown and TowerStorm the
        // index is the player count; for Velocity it is multiplied by 30 into seconds, so index 2
        // gives "60". In every type, index 0 stores "-1" for a manual start.
        string roomType = playerProfile.LastRequestedRoomType;
        if (roomType == "Meltdown")
        {
            if (startThresholdDropdown.value == 0)
            {
                playerProfile.LastRequestedMeltdownPlayerThreshold = "-1";
            }
            else
            {
                playerProfile.LastRequestedMeltdownPlayerThreshold = startThresholdDropdown.value.ToString();
            }
            playerThreshold = playerProfile.LastRequestedMeltdownPlayerThreshold;
        }
        else if (roomType == "TowerStorm")
        {
            if (startThresholdDropdown.value == 0)
            {
                playerProfile.LastRequestedTowerStormPlayerThreshold = "-1";
            }
            else
            {
                playerProfile.LastRequestedTowerStormPlayerThreshold = startThresholdDropdown.value.ToString();
            }
            playerThreshold = playerProfile.LastRequestedTowerStormPlayerThreshold;
        }
        else if (roomType == "Velocity")
        {
            if (startThresholdDropdown.value == 0)
            {
                playerProfile.LastRequestedVelocityPlayerThreshold = "-1";
            }
            else
            {
                playerProfile.LastRequestedVelocityPlayerThreshold = (startThresholdDropdown.value * 30).ToString();
            }
            playerThreshold = playerProfile.LastRequestedVelocityPlayerThreshold;
        }
        else
        {
            // An unrecognised type leaves both the profile and playerThreshold unchanged.
            Debug.Log("Threshold dropdown changed, but no preference set!");
        }
    }

    //Set the duration of the game rounds.
    public void SetDuration(Toggle changedToggle, bool status)
    {
        if (changedToggle != null && status)
        {
            Text toggleText = changedToggle.gameObject.GetComponentInChildren<Text>();
            // The value comes from the Text object's name and is filed under the current type. Any
            // type other than Meltdown or TowerStorm is stored as Velocity.
            duration = toggleText.name;
            if (playerProfile.LastRequestedRoomType == "Meltdown")
            {
                playerProfile.LastRequestedMeltdownDuration = duration;
            }
            else if (playerProfile.LastRequestedRoomType == "TowerStorm")
            {
                playerProfile.LastRequestedTowerStormDuration = duration;
            }
            else
            {
                playerProfile.LastRequestedVelocityDuration = duration;
            }
        }
    }

    public void CancelButtonPressed()
    {
        // Disables the controls before leaving; OnEnable turns them back on the next time the
        // panel opens.
        ToggleControlsInteractableState(false);
        startupMenu.SwitchToMainMenu();
    }

    public void PasswordVisibilityButtonPressed()
    {
        string passwordButtonLabel;
        InputField.ContentType passwordContentType;

        // Flips between masked and plain text. The label names the action now available, so a
        // revealed password shows "Hide". ForceLabelUpdate redraws the existing text with the new
        // content type.
        switch (passwordInputField.contentType)
        {
            case InputField.ContentType.Password:
                passwordButtonLabel = "Hide";
                passwordContentType = InputField.ContentType.Standard;
                break;
            default:
                passwordButtonLabel = "Show";
                passwordContentType = InputField.ContentType.Password;
                break;
        }

        passwordVisibilityButtonText.text = passwordButtonLabel;
        passwordInputField.contentType = passwordContentType;
        passwordInputField.ForceLabelUpdate();
    }

    //This is what is called by pushing the create room button.
    public void CreateNewGameRoom() 
    {
        // The controls stay disabled for the whole request. They come back only when every retry
        // has failed or when the panel is enabled again.
        ToggleControlsInteractableState(false);
        createGameroomButtonText.text = creatingRoomPhrase;

        // "|" separates the request's fields, so it is kept out of the room name and the password.
        roomName = roomNameInputField.text.Replace("|", string.Empty).Trim();
        if (roomName == string.Empty) {
            roomName = playerProfile.GameName + "'s room";
        }

        // A password that is empty after stripping "|" is sent as "-1".
        password = password.Replace("|", string.Empty);
        password = (password == string.Empty ? "-1" : password);

        // Subject "MH" maps to world "1" and "LIT" to "4"; any other subject becomes "-1". A pack
        // or topic id of zero or less and an empty skill list are also sent as "-1". Otherwise
        // skills go as a comma-separated list, for example 12,15.
        worldId = playerProfile.SubjectId == "MH" ? "1" : playerProfile.SubjectId == "LIT" ? "4" : "-1";
        packId = playerProfile.PackId > 0 ? playerProfile.PackId.ToString() : "-1";
        topicId = playerProfile.TopicId > 0 ? playerProfile.TopicId.ToString() : "-1";
        skillIds = playerProfile.SkillIds.Length == 0 ? "-1" : playerProfile.SkillIds.JoinWith(",");

        // The target environment from GameService travels inside the request string.
        webService = gameService.TargetEnvironment;

        // Batch prefix: a leading number with a max value of 10
        // if the batch prefix is missing, create a single room
        string[] splitRoomName = roomName.Split(2, StringSplitOptions.None);
        int hashTagValue;
        // A batch needs at least two pieces with a positive whole number first, capped at 10. A
        // prefix of 25 makes 10 rooms, while 0, a negative number or a non-number means one room
        // with the full name.
        int? batchSize = splitRoomName.Length > 1 && int.TryParse(splitRoomName.First(), out hashTagValue) && hashTagValue > 0
                            ? (int?)Mathf.Min(hashTagValue, 10) 
                            : null;

        // Each room, batch or single, gets two retries, so up to three attempts each. Batch names
        // are the remaining pieces joined with spaces plus " i of n", for example "Algebra 2 of
        // 3".
        for (int i = 0; i < (batchSize ?? 1); i++)
        {
            RequestGameRoom(batchSize.HasValue
                                ? $"{splitRoomName.Subarray(1, splitRoomName.Length - 1).JoinWith(" ")} {i + 1} of {batchSize.Value}"
                                : roomName, retriesRemaining: 2);
        }
    }

    /// <summary>
    /// The roomName parameter shadows the field, so each batch entry keeps its own name through
    /// retries. Every other field is read at the time each attempt runs.
    /// </summary>
    private void RequestGameRoom(string roomName, int retriesRemaining)
    {
        // The server reads these fields by position, so adding, removing or reordering an entry
        // changes what every later field means; CreateNewGameRoom keeps "|" out of the room name
        // and the password.
        string gameRoomRequestString = new[] { roomName,
                                               mapName,
                                               duration,
                                               password,
                                               adminStartOverride,
                                               productVersion,
                                               maxPlayers,
                                               webService,
                                               playerThreshold,
                                               teamMode,
                                               worldId,
                                               packId,
                                               topicId,
                                               skillIds
                                             }.JoinWith("|");
        
        // Shared by bad replies and transport errors. While retries remain it logs a warning and
        // resends at once with one fewer. At zero it logs an error, shows the retry caption and
        // unlocks the controls.
        Action<string, string> onFailure = (messageTag, message) => {
            if (retriesRemaining > 0)
            {
                Debug.LogWarningFormat("Request failed to create {0} game room \"{1}\". Retrying now.\n[Retries Remaining] {2}\n[Request] {3}\n[{4}] {5}\n",
                                       mission,
                                       roomName,
                                       retriesRemaining,
                                       gameRoomRequestString,
                                       messageTag,
                                       message);

                RequestGameRoom(roomName, retriesRemaining: retriesRemaining - 1);
            }
            else
            {
                Debug.LogErrorFormat("Request failed to create {0} game room \"{1}\". No retries remain.\n[Request] {2}\n[{3}] {4}\n",
                                     mission,
                                     roomName,
                                     gameRoomRequestString,
                                     messageTag,
                                     message);

                createGameroomButtonText.text = retryCreateRoomPhrase;
                ToggleControlsInteractableState(true);
            }
        };

        gameService.RequestNewGameRoom(productKey, 
                                       gameRoomRequestString, 
                                       response => {
                                           // A busy server is retried after 15 seconds on the same
                                           // retry budget. Example: with 2 retries left, the
                                           // delayed attempt has 1. Once the budget reaches 0, a
                                           // busy reply is a failure like any other.
                                           if (response.Contains("InstanceNotAvailableException") && retriesRemaining > 0)
                                           {
                                               createGameroomButtonText.text = creatingRoomDelayedPhrase;
                                               gameService.AfterSeconds(15.0f, () => RequestGameRoom(roomName, retriesRemaining: retriesRemaining - 1));
                                               return;
                                           }

                                           // A success reply is read by position: index 1 as an IP
                                           // address and index 3 as a port of at least 28000. For
                                           // example, a reply with only three fields, or with port
                                           // 80, counts as a failure.
                                           var components = response.Split('|');
                                           int port;

                                           if (components.Length >= 4
                                               && int.TryParse(components[3], out port) && port >= 28000)
                                           {
                                               IPAddress address;
                                               // An address that does not parse still counts as
                                               // success; the match is then registered with a null
                                               // location.
                                               var location = IPAddress.TryParse(components[1], out address) ? new IPEndPoint(address, port) 
                                                                                                             : null;

                                               var description = new MatchDescription
                                               {
                                                   Mission = mission,
                                                   RoomName = roomName,
                                                   Location = location,
                                               };

                                               // The match is registered before the menu switches.
                                               // On success the panel's controls stay disabled
                                               // until it is next enabled.
                                               matchManager.ExpectMatch(description, MatchExpectationReason.CreationRequest);
                                               startupMenu.SwitchToMainMenu();
                                           }
                                           else
                                           {
                                               // Every non-busy reply that fails the checks above,
                                               // and any busy reply once no retries remain, goes
                                               // through the same retry path.
                                               onFailure("Response", response);
                                           }
                                       },
                                       errorMessage => onFailure("Error", errorMessage));
    }
}
