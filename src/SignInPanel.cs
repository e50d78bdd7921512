/*
 * Drives the sign-in screen. On Start it tests the connection and compares the app version with a
 * minimum read from a remote XML document. InitializeSigninPanel then reveals the form and
 * restores saved credentials when remember-me is on. Credentials captured by UpdateCredentials or
 * SubmitCredentials go through GameService.RequestUserAuthentication, and ProcessAuthentication
 * parses the pipe-delimited reply into the shared PlayerProfile. Failures and server error codes
 * go to DisplayErrorDialog, whose dialogs call InitializeSigninPanel again when closed, while
 * SetInteractable(false) keeps every control locked during a pending request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Xml.Linq;

public class SignInPanel : MonoBehaviour {
	// Display while starting game up.
	public Image logoImage;
	public Text initializingText;

	// Initial display.
	public GameObject passwordPanelGameObject;

	// Internet connection error.
	public GameObject noInternetConnectionGameObject;

	/// <summary>
	/// Their text is read only when UpdateCredentials or SubmitCredentials runs;
	/// InitializeSigninPanel writes remembered credentials back into them.
	/// </summary>
	public InputField usernameInput;
	public InputField passwordInput;

	public Toggle rememberMeToggle;
	public Button signinButton;
	public Button passwordReminderButton;

	/// <summary>
	/// Public for the inspector, but Awake replaces it with ModalPanel.Instance(), so every dialog
	/// here goes through that instance.
	/// </summary>
	public ModalPanel modalPanel;

	/// <summary>
	/// stopIcon marks failures the user cannot correct by retyping; cautionIcon marks wrong
	/// credentials, locked accounts and connectivity problems.
	/// </summary>
	public Sprite cautionIcon;
	public Sprite noteIcon;
	public Sprite stopIcon;

	/// <summary>
	/// Clock handed to the reconnection Timer created in DisplayErrorDialog.
	/// </summary>
	private TimeProvider time;

	private PlayerProfile playerProfile;

	private GameService gameService;

	private StartupMenu startupMenu;

	/// <summary>
	/// Cached credentials. Update's Enter handling reads these rather than the input fields, so
	/// Enter only submits once UpdateCredentials or SubmitCredentials has captured them or
	/// InitializeSigninPanel has restored remembered ones; error handling clears them.
	/// </summary>
	private string userName = string.Empty;
	private string passWord = string.Empty;

	private bool rememberMe;

	/// <summary>
	/// Sent with every authentication request from AuthenticateUser.
	/// </summary>
	private string gameId = "YOUR_GAME_ID";

	/// <summary>
	/// Parsed from Application.version in Awake; the System.Version constructor throws for strings
	/// such as "1" or "1.0b", so the build version must be dotted numbers.
	/// </summary>
	private System.Version actualVersion;

	/// <summary>
	/// Set true by ProcessAuthentication once a reply in the success form is parsed, before the
	/// profile-type check; nothing in this class sets it back to false.
	/// </summary>
	public bool SignedIn { get; set; }

	/// <summary>
	/// Looks up the shared services by type when the scene loads.
	/// </summary>
	void Awake() {
		time = FindObjectOfType<TimeProvider>();
		playerProfile = FindObjectOfType<PlayerProfile>();
		gameService = FindObjectOfType<GameService>();
		startupMenu = FindObjectOfType<StartupMenu>();
		actualVersion = new System.Version(Application.version);
		modalPanel = ModalPanel.Instance();
	}

	/// <summary>
	/// Starts the asynchronous connection and version check; its results arrive later through
	/// callbacks and may open a dialog over a form that is already showing.
	/// </summary>
	void Start () {
		ValidateVersion();
	}

	/// <summary>
	/// Switches from the startup display to the form, unlocks every control, restores remembered
	/// credentials and focuses whatever the user still has to fill in. Every error dialog's close
	/// action calls this again, so it must give the same result when repeated.
	/// </summary>
	public void InitializeSigninPanel()
	{
		// Fallback lookup by tag when Awake's FindObjectOfType found no PlayerProfile.
		if (!playerProfile) {
			playerProfile = GameObject.FindWithTag("GameController").GetComponent<PlayerProfile>();
		}

		logoImage.gameObject.SetActive(false);
		initializingText.gameObject.SetActive(false);

		usernameInput.gameObject.SetActive(true);
		passwordPanelGameObject.SetActive(true);

		signinButton.gameObject.SetActive(true);
		rememberMeToggle.gameObject.SetActive(true);

		Text signinButtonText = signinButton.GetComponentInChildren<Text>();
		if (signinButtonText != null) {
			signinButtonText.text = "Sign In";
		}

		SetInteractable(true);

		if (playerProfile == null) {
			Debug.Log ("InitializeSigninPanel - playerProfile is null!!!");
		}

		rememberMe = playerProfile.RememberMeOnThisDevice;

		if (rememberMeToggle != null) {
			rememberMeToggle.isOn = rememberMe;
		}

		// With remember-me off, the fields are left as they are and the cached credentials keep
		// whatever they last held.
		if (rememberMe) {
			userName = playerProfile.LastAuthenticatedUserName;
			passWord = playerProfile.LastAuthenticatedPassword;
			
			if (usernameInput != null) {
				usernameInput.text = userName;
			}

			if (passwordInput != null) {
				passwordInput.text = passWord;
			}
		}

		// Focus follows the cached values. With no username, the username field gets focus. With a
		// username but no password, the password field is focused and activated. With both, the
		// sign-in button is selected so one press submits.
		if (usernameInput != null) {
			if (userName == string.Empty) {
				usernameInput.Select();
			}
			else {
				if (passWord == string.Empty) {
					if (passwordInput != null) {
						passwordInput.Select();
						passwordInput.ActivateInputField();
					}
				}
				else {
					if (signinButton != null) {
						signinButton.Select();
					}
				}
			}
		}
	}

	void Update()
	{
		// Tab alternates focus: from the username field it moves to the password field, and from
		// anywhere else, including the password field, back to the username field.
		if (Input.GetKeyDown(KeyCode.Tab)) {
			if (usernameInput != null && passwordInput != null) {
				if (usernameInput.isFocused) {
					passwordInput.Select();
				}
				else {
					usernameInput.Select();
				}
			}
		}
		else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
			// signinButton.interactable doubles as the in-flight guard, because AuthenticateUser
			// disables it until an error or a rebuild unlocks the form.
			if (signinButton.interactable && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(passWord)) {
				AuthenticateUser(userName, passWord);
			}
		}
	}

	/// <summary>
	/// Re-enables the controls and clears the cached credentials after an error, leaving input text
	/// and visibility untouched so the user can edit and resubmit.
	/// </summary>
	private void ResetSigninPanel()
	{
		if (signinButton != null)
		{
			Text signinButtonText = signinButton.GetComponentInChildren<Text>();
			
			if (signinButtonText != null) {
				signinButtonText.text = "Sign in";
			}

			signinButton.interactable = true;
		}

		userName = string.Empty;
		passWord = string.Empty;
		
		if (usernameInput != null) {
			usernameInput.interactable = true;
		}

		if (passwordInput != null) {
			passwordInput.interactable = true;
		}

		if (passwordReminderButton != null) {
			passwordReminderButton.interactable = true;
		}

		if (rememberMeToggle != null) {
			rememberMeToggle.interactable = true;
		}
	}

	/// <summary>
	/// Locks or unlocks all five controls together; none is checked for null here, so all five
	/// references must be assigned.
	/// </summary>
	private void SetInteractable(bool interactable)
	{
		usernameInput.interactable = interactable;
		passwordInput.interactable = interactable;
		rememberMeToggle.interactable = interactable;
		signinButton.interactable = interactable;
		passwordReminderButton.interactable = interactable;
	}

	/// <summary>
	/// Tests the connection, then downloads the requirements XML and compares its MinimumVersion
	/// with actualVersion. A higher requirement shows a dialog whose close leaves the form locked.
	/// Parse or download failures show dialogs that return to a usable form. A missing connection
	/// goes to the reconnection handling in DisplayErrorDialog.
	/// </summary>
	void ValidateVersion()
	{
		gameService.TestConnection(
			isConnected =>
				{
					if (isConnected) {
						string requirementsUrl = string.Format("https://dev.teachers.example/requirements/{0}.xml", "teachers");

						this.RequestXml(
							new WWW(requirementsUrl),
							requirementsXml =>
								{
									try {
										// Takes the first MinimumVersion element anywhere in the
										// document; if there is none, FirstOrDefault yields null,
										// the Version constructor throws and the catch below
										// reports it.
										Version requiredVersion = new Version(
											requirementsXml.Descendants("MinimumVersion")
												.Select(versionElement => versionElement.Value)
												.FirstOrDefault());

										// Version compares component by component, so a required
										// 1.10 exceeds an actual 1.9 because 10 > 9, which a plain
										// string comparison would get wrong.
										if (requiredVersion > actualVersion) {
											string title = string.Empty;
											string body = string.Empty;
											string defaultButtonCaptionText = "OK";

											title = "Time to update!";
											body = "This version of Teachers is incompatible with our new and improved gamerooms.  Please update Teachers to play.";

											modalPanel.Display(
												stopIcon,
												title,
												body,
												defaultButtonCaptionText,
												() => {
													// Order matters: closing rebuilds the form, which
													// unlocks the controls, and the next call locks them
													// again so an outdated build cannot sign in.
													ErrorDialogDefaultButtonPressed();
													SetInteractable(false);
												});
										}
										else {
											Debug.LogFormat("[{0}] Version {1} is required and met. This is version {2}.", DateTime.Now, requiredVersion, actualVersion);
										}
									}
									catch (Exception exception) {
										string title = "Version data could not be parsed!";
										string body = string.Format("This is version {0}.\nException: {1}", actualVersion, exception);
										string defaultButtonCaptionText = "OK";

										modalPanel.Display(
											stopIcon,
											title,
											body,
											defaultButtonCaptionText,
											ErrorDialogDefaultButtonPressed);

										Debug.LogErrorFormat("Version data could not be parsed. This is version {0}.\nException: {1}", actualVersion, exception);
									}
								},
							exception => {
								string title = "Can't get version data!";
								string body = string.Format("No version data could be retrieved from the server. This is version {0}.\nError: {1}", actualVersion, exception);
								string defaultButtonCaptionText = "OK";

								modalPanel.Display(
									stopIcon,
									title,
									body,
									defaultButtonCaptionText,
									ErrorDialogDefaultButtonPressed);

								Debug.LogErrorFormat("Failed to retrieve requirements XML.\n[URL] {0}.\n[Exception] {1}", requirementsUrl, exception);
							});
				}
				else {
					// A missing connection is routed through the same error path as failed
					// requests, which starts the reconnection polling.
					DisplayErrorDialog("21212");
				}
			});
	}

	/// <summary>
	/// Captures the fields into the cached credentials without submitting; the remember-me choice
	/// is written to the profile at once, before any sign-in succeeds.
	/// </summary>
	public void UpdateCredentials()
	{
		userName = StripCommandArgsFromUsername(usernameInput.text.ToString());
		passWord = passwordInput.text.ToString();
		rememberMe = rememberMeToggle.isOn;
		playerProfile.RememberMeOnThisDevice = rememberMe;
	}

	/// <summary>
	/// Same capture as UpdateCredentials, then submits only when the form is unlocked and both
	/// values are non-empty.
	/// </summary>
	public void SubmitCredentials()
	{
		userName = StripCommandArgsFromUsername(usernameInput.text.ToString());
		passWord = passwordInput.text.ToString();
		rememberMe = rememberMeToggle.isOn;
		playerProfile.RememberMeOnThisDevice = rememberMe;

		if (signinButton.interactable && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(passWord))
		{
			AuthenticateUser(userName, passWord);
		}
	}

	/// <summary>
	/// Strips a -webservice option off the username and records it in PlayerPrefs. For "teacher1
	/// -webservice custom host" it returns "teacher1" and stores "custom" and "host". For "teacher1
	/// -webservice staging" it stores "staging" and deletes the custom URL key. For a plain
	/// "teacher1" both keys are deleted.
	/// </summary>
	private string StripCommandArgsFromUsername(string theUserNameFieldContents) {
		string justTheUserName = theUserNameFieldContents;
		
		// A substring test: text such as "a b -webservice" enters this branch but fails the
		// position check below, so it returns "a" and leaves both preferences as they were.
		if (theUserNameFieldContents.Contains("-webservice")) {
			// Splits on single spaces only, so doubled spaces create empty words and shift the
			// positions checked below.
			string[] words = theUserNameFieldContents.Split(' ');

			justTheUserName = words[0];

			if (words.Length > 2 && words[1] == "-webservice") {
				string serviceToAccess = words[2];

				PlayerPrefs.SetString("TF_SpecifyWebService", serviceToAccess);

				if (serviceToAccess == "custom" && words.Length > 3) {
					PlayerPrefs.SetString("TF_CustomServiceUrl", words[3]);
				}
				else {
					PlayerPrefs.DeleteKey("TF_CustomServiceUrl");
				}
			}
		}
		else {
			PlayerPrefs.DeleteKey("TF_CustomServiceUrl");
			PlayerPrefs.DeleteKey("TF_SpecifyWebService");
		}
		
		return justTheUserName;
	}

	/// <summary>
	/// Sends the request, then shows progress and locks the form; a reply goes to
	/// ProcessAuthentication and a transport error to DisplayErrorDialog.
	/// </summary>
	public void AuthenticateUser(string uname, string pwd)
	{
		gameService.RequestUserAuthentication(
			gameId,
			uname,
			pwd,
			true, // "alwaysSendAnnouncement"
			response =>
				{
					ProcessAuthentication(response);
				},
			error =>
				{
					DisplayErrorDialog(error);
					
					Debug.Log ("Authenticate User Error: " + error);
				});

		// Shows progress while the request is pending; DisplayErrorDialog and
		// InitializeSigninPanel set the caption back.
		Text signinButtonText = signinButton.GetComponentInChildren<Text>();
		if (signinButtonText != null) {
			signinButtonText.text = "Signing in.  Please wait...";
		}

		SetInteractable(false);
	}

	/// <summary>
	/// Parses the pipe-delimited reply. A first field of "o=@" is the success form: it copies the
	/// profile fields, stores the credentials for remember-me and routes by profile type. A first
	/// field of "o=$" carries an error code in field 1. Any other first field is ignored.
	/// </summary>
	public void ProcessAuthentication(string profileData)
	{
		// The success form is indexed up to field 23, so it must carry at least 24 fields or an
		// IndexOutOfRangeException escapes.
		string[] fields = profileData.Split(new char[] { '|' });

		if (fields[0] == "o=@") {
			int profileId;
			
			// TryParse leaves 0 when the field is not an integer, and the profile then gets id 0.
			int.TryParse(fields[1], out profileId);
			playerProfile.AuthenticatedProfileId = profileId;
			
			// These are the cached values captured before the request, not the current field text.
			playerProfile.LastAuthenticatedUserName = userName;
			playerProfile.LastAuthenticatedPassword = passWord;
			
			playerProfile.ProfileId = profileId;
			playerProfile.FirstName = fields[2];
			playerProfile.LastName = fields[3];
			
			playerProfile.EmailAddress = fields[4];
			
			playerProfile.GameName = fields[5];
			
			bool gameUnsaved;
			
			bool.TryParse(fields[6], out gameUnsaved);
			
			playerProfile.Gender = fields[8];

			int profileTypeId = 0;
			
			int.TryParse(fields[23], out profileTypeId);
			
			Debug.Log ("ProfileTypeId: " + profileTypeId.ToString());

			// We're authenticated at this point.
			SignedIn = true;
			
			// Only profile type 3 reaches the main menu; any other type, including 0 from a failed
			// parse, gets a dialog that returns to the form, with SignedIn still true.
			if (profileTypeId == 3) {
				startupMenu.SwitchToMainMenu();
			}
			else { // Tell the user they aren't supposed to be there.
				modalPanel.Display(
					stopIcon,
					"Only for teachers and admins!",
					"The ObroNo Teacher Features app is only for teachers and administrators.  If you are a teacher or an administrator, please contact support@teachers.example for help.",
					"OK",
					NonAuthorizedUserSignedIn);
			}
		}
		else if (fields[0] == "o=$") { // An error occurred.
			DisplayErrorDialog(fields[1]);
		}
	}

	/// <summary>
	/// Locks the sign-in form and opens the modal with an input field; Cancel goes to
	/// PasswordReminderCancelButtonPressed and the default button to
	/// PasswordReminderDefaultButtonPressed.
	/// </summary>
	public void DisplayPasswordReminderDialog()
	{
		SetInteractable(false);

		modalPanel.Display(
			"Forgot password?",
			"Please enter your username in the field below and press 'Send password' to have your password emailed to you.",
			"Username",
			string.Empty,
			"Send password",
			PasswordReminderCancelButtonPressed,
			PasswordReminderDefaultButtonPressed);
	}
	
	/// <summary>
	/// The default button has two roles, told apart by its caption. Before a reply, a press sends
	/// the reminder request. After a reply, the handlers below have renamed it OK, so the next
	/// press closes the dialog and unlocks the form.
	/// </summary>
	public void PasswordReminderDefaultButtonPressed()
	{
		if (modalPanel.defaultButtonCaptionText.text == "OK") {
			modalPanel.Dismiss();
			SetInteractable(true);
		}
		else {
			// Blocks edits and repeat presses while the request is pending.
			modalPanel.primaryInputField.interactable = false;
			modalPanel.defaultButton.interactable = false;

			modalPanel.bodyText.text = "Retrieving password.  Please wait...";

			string reminderGameId = "YOUR_REMINDER_GAME_ID";

			gameService.RequestPasswordReminderEmail(
				reminderGameId,
				modalPanel.primaryInputField.text,
				response =>
				{
					if (response.StartsWith("o=@")) {
						modalPanel.bodyText.text = "Password reminder sent.  Please check your email.";
						
						modalPanel.cancelButton.gameObject.SetActive(false);

						modalPanel.defaultButtonCaptionText.text = "OK";
						modalPanel.defaultButton.interactable = true;
					}
					else if (response.StartsWith("o=$")) {
						// Error replies carry the code in field 1; each known code picks a
						// message, others get a generic one, and the button becomes OK so the next
						// press closes.
						string[] fields = response.Split(new char[] { '|' });

						string activeErrorCode = fields[1];
						
						Debug.Log ("ActiveErrorCode: " + activeErrorCode);
						
						switch (activeErrorCode) {
							case "300":
						modalPanel.bodyText.text = "Unable to verify account.  Check your username and try again.";
								break;
							case "450":
								modalPanel.bodyText.text = "Invalid username.  Check your username and try again.";
								break;
							case "1030":
								modalPanel.bodyText.text = "No email address for this account.  Contact support@teachers.example for help.";
								break;
							default:
							modalPanel.bodyText.text = "An unexpected error occurred.  Contact support@teachers.example for help.";
								break;
						}
						
						modalPanel.cancelButton.gameObject.SetActive(false);
						
						modalPanel.defaultButtonCaptionText.text = "OK";
						modalPanel.defaultButton.interactable = true;
					}
				},
				error => {
					modalPanel.bodyText.text = "Received error: " + error + ".  Contact support@teachers.example for help.";
					
					Debug.Log ("Send password error: " + error);
				});
		}
	}
	
	/// <summary>
	/// Closes the reminder dialog and unlocks the form without rebuilding it, so the typed
	/// credentials stay in place.
	/// </summary>
	public void PasswordReminderCancelButtonPressed()
	{
		modalPanel.Dismiss();
		SetInteractable(true);
	}

	/// <summary>
	/// Maps an error code to a dialog. Codes are matched as exact strings, including "500 Internal
	/// Server Error". Most known codes show a message and reset the form. The connectivity group
	/// starts reconnection polling, and anything else is shown as raw text. Every branch ends by
	/// restoring the button caption.
	/// </summary>
	public void DisplayErrorDialog(string activeErrorCode)
	{
		string defaultButtonCaptionText = "OK";

		switch (activeErrorCode) {
			case "100": // Authenticate User: no data received.
				modalPanel.Display(
					stopIcon,
					"No data received!",
					"No data was received by the service.  Please try again.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "200":	// Authenticate User: Uninitialized stream.
				modalPanel.Display(
					stopIcon,
					"Uninitialized stream!",
					"The data was sent in a format we don't understand.  Please contact support@teachers.example.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "300":	// Authenticate User: Validation failure.
				modalPanel.Display(
					stopIcon,
					"Validation failure!",
					"We are unable to validate the data sent.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "420":	// Authenticate User: Invalid request type.
				modalPanel.Display(
					stopIcon,
					"Invalid request type!",
					"This shouldn't happen.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "421":	// Authenticate User: Invalid authentication token.
				modalPanel.Display(
					stopIcon,
					"Invalid auth token!",
					"This shouldn't happen, please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "422":	// Authenticate User: Invalid distribution.
				modalPanel.Display(
					stopIcon,
					"Invalid distribution!",
					"This shouldn't happen.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "423":	// Authenticate User: Invalid challenge.
				modalPanel.Display(
					stopIcon,
					"Invalid challenge!",
					"This shouldn't happen.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "424":	// Authenticate User: Invalid map CRC.
				modalPanel.Display(
					stopIcon,
					"Invalid map CRC!",
					"This shouldn't happen.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "450": // Authenticate User: Invalid user name.
				modalPanel.Display(
					cautionIcon,
					"Invalid username or password!",
					"The username or password you entered is incorrect.  Please try again.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			// Same title and text as code 450, so the dialog does not tell which of the two was
			// wrong.
			case "451": // Authenticate User: Invalid password.
				modalPanel.Display(
					cautionIcon,
					"Invalid username or password!",
					"The username or password you entered is incorrect.  Please try again.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "452": // Authenticate User: The account is locked.
				modalPanel.Display(
					cautionIcon,
					"This account is locked!",
					"This account has been locked.  Contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "453": // Authenticate User: The account is not authorized for this game.
				modalPanel.Display(
					cautionIcon,
					"Not Authorized!",
					"This account is not authorized to use Teachers.  Contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "500 Internal Server Error":
				modalPanel.Display(
					stopIcon,
					"Internal Server Error: 500!",
					"An unexpected server error occurred.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				break;
			case "888": // Create Game: Player name is already in use.
				modalPanel.Display(
					cautionIcon,
					"Player name already in use!",
					"This player name is already in use.  This shouldn't happen.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				Debug.Log ("This player name is already in use.");
				break;
			case "1000": // Create Game: Player name is already in use.
				modalPanel.Display(
					cautionIcon,
					"Player name already in use!",
					"This player name is already in use.  This shouldn't happen.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				Debug.Log ("This player name is already in use.");
				break;
			case "1001": // Create Game: Game name is already in use.
				modalPanel.Display(
					cautionIcon,
					"Game name already in use!",
					"This game name is already in use.  This shouldn't happen.  Please contact support@teachers.example for help.",
					defaultButtonCaptionText,
					ErrorDialogDefaultButtonPressed);
				
				ResetSigninPanel();
				
				Debug.Log ("This game name is already in use.");
				break;
			// These codes, like the no-connection code from ValidateVersion, show the connection
			// dialog and poll until a test reports a connection.
			case "1010":
			case "1020":
			case "1030":
			case "1100":
			case "9990":
			case "11876":
			case "21212": // Internet connection is required.
				// The timer starts paused with a 1.5-second duration. The handler is on Ticked,
				// which Timer raises every frame while running, so TestConnection is requested
				// each frame. A failed test calls StartOver, which restarts the 1.5-second window
				// and keeps polling going.
				Timer checkInternetConnectionTimer = new Timer(time, 1.5f);
				checkInternetConnectionTimer.Ticked += (sender, e) =>
				{
					gameService.TestConnection(
						isConnected => {
							if (isConnected) {
								noInternetConnectionGameObject.SetActive(false);

								// If the dialog is still open, it is closed and the form rebuilt;
								// if the user already closed it, the form only needs unlocking.
								if (modalPanel.isActiveAndEnabled) {
									modalPanel.Dismiss();
									InitializeSigninPanel();
								}
								else {
									SetInteractable(true);
								}
							}
							else {
								checkInternetConnectionTimer.StartOver();
							}
						});
				};
			
				modalPanel.Display(
					cautionIcon,
					"Internet connection required!",
					"Teachers interacts with realtime, multiplayer games, so you must have an internet connection to create and manage matches.",
					defaultButtonCaptionText,
					() => {
						ErrorDialogDefaultButtonPressed();
						// Runs after ErrorDialogDefaultButtonPressed has unlocked the form: it
						// locks it again while polling is still running and leaves it unlocked
						// once the timer has stopped.
						SetInteractable(!checkInternetConnectionTimer.IsTicking);
					});
				
				noInternetConnectionGameObject.SetActive(true);
				// The constructor leaves the timer paused, so nothing is polled until this call.
				checkInternetConnectionTimer.Start();

				break;
			default:
				// Text from a failed host lookup gets a connection message; any other unknown code
				// is shown verbatim in the body.
				if (activeErrorCode.Contains("Could not resolve host:")) {
					modalPanel.Display(
						cautionIcon,
						"Unable to reach server!",
						"Could not connect to the ObroNo server.  Please check your internet connection and try again.  If this problem persists, please contact support@teachers.example for help.",
						defaultButtonCaptionText,
						ErrorDialogDefaultButtonPressed);
				}
				else {
					modalPanel.Display(
						cautionIcon,
						"An error has occurred!",
						activeErrorCode + ".  This shouldn't happen.  Please contact support@teachers.example for help.",
						defaultButtonCaptionText,
						ErrorDialogDefaultButtonPressed);
				}

				// Clears the cached credentials and unlocks directly; the caption is set after the
				// switch.
				userName = string.Empty;
				passWord = string.Empty;
				
				SetInteractable(true);
				break;
		}
		
		// Runs after every branch, undoing the progress caption set by AuthenticateUser.
		Text signinButtonText = signinButton.GetComponentInChildren<Text>();
		if (signinButtonText != null) {
			signinButtonText.text = "Sign in";
		}
	}

	/// <summary>
	/// Close action for every error dialog: the rebuild restores remembered credentials, focus and
	/// the unlocked state.
	/// </summary>
	public void ErrorDialogDefaultButtonPressed()
	{
		modalPanel.Dismiss();
		InitializeSigninPanel();
	}

	public void ErrorDialogCancelButtonPressed()
	{
		modalPanel.Dismiss();
		InitializeSigninPanel();
	}

	/// <summary>
	/// Close action for the dialog shown to a signed-in user of another profile type; it returns to
	/// the form.
	/// </summary>
	public void NonAuthorizedUserSignedIn()
	{
		modalPanel.Dismiss();
		InitializeSigninPanel();
	}
}
