/*
 * Brings up the sign-in screen. Awake gathers the sibling components on this GameObject and the
 * StartupMenu's sign-in panel, logging each one it cannot find, and Start asks the panel to show
 * its form.
 */
using UnityEngine;

public class TeacherFeatures : MonoBehaviour {
	private StartupMenu startupMenu;
	private SignInPanel signinPanel;

	private GameService gameService;
	private PlayerProfile playerProfile;
	private BrowserIntermediary browserIntermediary;

	private string gameId = "YOUR_GAME_ID";

	void Awake() {
		startupMenu = GetComponent<StartupMenu>();
		if (startupMenu == null) {
			Debug.Log ("startupMenu is null!!!");
		}
		// startupMenu is dereferenced even after a null is logged, so a StartupMenu component must
		// be present here.
		signinPanel = startupMenu.signInPanel;
		if (signinPanel == null) {
			Debug.Log ("signinPanel is null!!!");
		}
		gameService = GetComponent<GameService>();
		if (gameService == null) {
			Debug.Log ("gameService is null!!!");
		}
		playerProfile = GetComponent<PlayerProfile>();
		if (playerProfile == null) {
			Debug.Log ("playerProfile is null!!!");
		}
		browserIntermediary = GetComponent<BrowserIntermediary>();
		if (browserIntermediary == null) {
			Debug.Log ("browserIntermediary is null!!!");
		}
		
	}

	/// <summary>
	/// Start runs after the Awake of every active object, so the panel's own lookups are already
	/// done.
	/// </summary>
	void Start () {
		signinPanel.InitializeSigninPanel();
	}
}
