using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls menu flow at application start
/// </summary>
public class StartupMenu : MonoBehaviour
{
    public SignInPanel signInPanel;

    [SerializeField]
    private MainMenuPanel mainMenuPanel;

    [SerializeField]
    private CreateGameroomPanel createGameroomPanel;

    [SerializeField]
    private Button createNewGameroomButton;

    [SerializeField]
    private GameObject versionText;

    /// <summary>
    /// Whether dataservice session active in this context
    /// </summary>
    public bool SignedIn { get; protected set; }

    private CurriculumMenu curriculumMenu;
    private FullScreenManager fullScreenManager;

    #region Unity callbacks
    void Start()
    {
        fullScreenManager = GetComponent<FullScreenManager>();
        curriculumMenu = GetComponent<CurriculumMenu>();

        SwitchToSignInMenu();
    }
    #endregion

    #region Callback methods (public)
    /// <summary>
    /// Display sign in menu
    /// </summary>
    public void SwitchToSignInMenu()
    {
        mainMenuPanel.gameObject.SetActive(false);
        createGameroomPanel.gameObject.SetActive(false);
        signInPanel.gameObject.SetActive(true);
        curriculumMenu.enabled = false;
        versionText.SetActive(true);
        fullScreenManager.HideButton();
    }

    /// <summary>
    /// Display main menu
    /// </summary>
    public void SwitchToMainMenu()
    {
        createGameroomPanel.gameObject.SetActive(false);
        signInPanel.gameObject.SetActive(false);
        mainMenuPanel.gameObject.SetActive(true);
        createNewGameroomButton.interactable = true;
        curriculumMenu.enabled = false;
        versionText.SetActive(true);
        fullScreenManager.AllowAspectRatioChange = true;
    }

    /// <summary>
    /// Display game creation menu
    /// </summary>
    public void SwitchToCreateGameroomMenu()
    {
        createNewGameroomButton.interactable = false;
        mainMenuPanel.gameObject.SetActive(false);
        signInPanel.gameObject.SetActive(false);

        // Restore currently saved curriculum selection, which will be clobbered if the user navigates to the curriculum
        // menu
        curriculumMenu.GetSavedCurriculumSelection();

        createGameroomPanel.gameObject.SetActive(true);
        curriculumMenu.enabled = false;
        versionText.SetActive(false);
        fullScreenManager.AllowAspectRatioChange = false;
    }

    /// <summary>
    /// Switch to curriculum selection menu
    /// </summary>
    public void SwitchToCurriculumMenu()
    {
        createGameroomPanel.gameObject.SetActive(false);
        // No panel is deactivated here besides the create panel, so the curriculum menu draws by
        // itself while enabled.
        curriculumMenu.enabled = true;
        versionText.SetActive(false);
        fullScreenManager.AllowAspectRatioChange = false;
    }
    // end Callback methods (public)
    #endregion

    #region Callback methods (internal)
    /// <summary>
    /// Show content for individual GameRoom
    /// </summary>
    public void SwitchToDetailPanel(int matchId)
    {
        GameRoomDetailPanel detailPanel = mainMenuPanel.detailPanel;
        // Represent runs before Show; Show only clears the leaderboard, and the following
        // UpdateEntries comes on the next refresh.
        detailPanel.Represent(matchId);
        detailPanel.Show();
        fullScreenManager.AllowAspectRatioChange = true;
    }
    #endregion
}
