/*
 * Lists the player's relevant matches as pooled buttons under a results panel and writes a
 * one-line summary of how many are waiting, playing or ended. UpdateButtons rebuilds both from the
 * MatchManager's matches. It runs on each RefreshedMatches event, on enable, after focus or pause
 * changes, on FilterResults, and when a quarter-second polling timer sees the stale connection
 * count change. Buttons are reused by position, fetched from the pool when more are needed and
 * released from the end when fewer are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Channel.Lobby;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller for the menu UI panel for main menu
/// </summary>
public class MainMenuPanel : MonoBehaviour
{
    public GameRoomDetailPanel detailPanel;
    public StartupMenu startupMenu;

    [SerializeField] private GameObject gameroomResultsPanelGameObject;
    [SerializeField] private Text resultsLabelText;
    [SerializeField] private GameObject gameroomButtonPrefab;

    private MatchManager matchManager;
    private PlayerProfile playerProfile;

    /// <summary>
    /// The pool callbacks keep matchButtons in step: a fetch appends the button and parents it
    /// under the results panel, while a release removes it, detaches it and deactivates it.
    /// </summary>
    private Pool<MatchButton> matchButtonPool;
    private List<MatchButton> matchButtons;

    private Timer statusRefreshTimer;
    /// <summary>
    /// Last stale connection count the timer saw, so buttons are rebuilt only when that count
    /// changes.
    /// </summary>
    private int lastStaleCount;

    #region Unity callbacks
    void Awake()
    {
        matchManager = FindObjectOfType<MatchManager>();
        playerProfile = FindObjectOfType<PlayerProfile>();
        startupMenu = FindObjectOfType<StartupMenu>();
        var timeProvider = FindObjectOfType<TimeProvider>();

        matchButtons = new List<MatchButton>();
        matchButtonPool = new Pool<MatchButton>(
            () => Instantiate(gameroomButtonPrefab).GetComponent<MatchButton>(),
            (releasedMatchButton) => {
                matchButtons.Remove(releasedMatchButton);
                releasedMatchButton.transform.SetParent(null, false);
                releasedMatchButton.gameObject.SetActive(false);
            },
            (fetchedMatchButton) => {
                matchButtons.Add(fetchedMatchButton);
                fetchedMatchButton.transform.SetParent(gameroomResultsPanelGameObject.transform, false);
                fetchedMatchButton.gameObject.SetActive(true);
            },
            64
        );

        matchManager.RefreshedMatches += (
            (IEnumerable<MatchState> matches) => {
                UpdateButtons();
            }
        );

        lastStaleCount = 0;
        statusRefreshTimer = new Timer(timeProvider, 0.25f);
        // Restarting from inside Stopped turns the timer into a poll every 0.25 seconds until
        // OnDisable pauses it.
        statusRefreshTimer.Stopped += (sender, e) => {
            int staleCount = matchManager.StaleConnectionCount;
            if (lastStaleCount != staleCount)
            {
                lastStaleCount = staleCount;
                UpdateButtons();
            }
            statusRefreshTimer.StartOver(0);
        };

        // Show followed by Hide leaves the detail panel inactive, with an empty leaderboard, the
        // version text active and the next match button hidden.
        detailPanel.Show();
        detailPanel.Hide();
    }

    void OnEnable()
    {
        UpdateButtons();
        statusRefreshTimer.StartOver(0);
    }

    void OnDisable()
    {
        statusRefreshTimer.Pause();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // The refresh is handed to AfterFrame rather than run right away.
        this.AfterFrame(UpdateButtons);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        this.AfterFrame(UpdateButtons);
    }

    /// <summary>
    /// Button callback to open CreateGameroomPanel
    /// </summary>
    public void CreateNewGameButtonPressed()
    {
        startupMenu.SwitchToCreateGameroomMenu();
    }
    #endregion

    #region State manipulation
    private void UpdateButtons()
    {
        UpdateButtons(matchManager.AllMatches);
    }

    private void UpdateButtons(IEnumerable<MatchState> matchDetails)
    {
        // A null argument falls back to AllMatches.
        List<MatchState> visibleMatches = (matchDetails ?? matchManager.AllMatches).Where(
            match => {
                // For example, an ended match with no players, or whose top score is 0, is
                // dropped, while an ended match with a top score of 5 stays.
                bool keep = (
                    // Only show matches with player activity,
                    matchManager.RelevantMatches.Any(m => m.RoomName == match.RoomName)

                    // and not expired empty matches
                    && ! (
                        (match.Activity == MatchActivity.None)
                        && (match.Players.Count() == 0 || match.Players.Max(player => player.Score) == 0)
                    )
                );

                return keep;
            }
        ).OrderBy(
            match => {
                // Waiting matches sort first, Playing second, every other activity last.
                switch (match.Activity)
                {
                    case MatchActivity.Waiting: return 1;
                    case MatchActivity.Playing: return 2;
                    default: return 3;
                }
            }
        ).ThenByDescending(
            match => {
                // Within each group the newest come first: waiting matches by discovery time,
                // playing ones by projected end time, so later finishers lead, and others by match
                // Time.
                switch (match.Activity)
                {
                    case MatchActivity.Waiting: return matchManager.GetDiscoveryTime(match.MatchId);
                    case MatchActivity.Playing: return DateTime.Now + TimeSpan.FromSeconds(match.SecondsRemaining);
                    default: return match.Time;
                }
            }
        ).ToList();

        for (int index = 0; index < visibleMatches.Count; index++)
        {
            MatchState match = visibleMatches[index];
            // Buttons already shown are reused by index; a fetched button is appended by the fetch
            // callback, so it lands at this index.
            MatchButton matchButton = (index < matchButtons.Count) ? matchButtons[index] : matchButtonPool.Fetch();
            matchButton.Represent(match);

            GameRoom room = matchManager.DescribeRoom(match.MatchId);
            if (room != null)
            {
                matchButton.SetProtectedState(room.passwordProtected);
            }
        }

        // Release removes the button from matchButtons, so each pass shrinks the list and the loop
        // ends once the counts match.
        while (matchButtons.Count > visibleMatches.Count)
        {
            matchButtonPool.Release(matchButtons.Last());
        }

        var activityCounts = visibleMatches.GroupBy(m => m.Activity).ToDictionary(g => g.Key, g => g.Count());
        int count;

        string waitingPhrase = activityCounts.TryGetValue(MatchActivity.Waiting, out count) ? string.Format("{0} waiting to start", count) : null;
        string playingPhrase = activityCounts.TryGetValue(MatchActivity.Playing, out count) ? string.Format("{0} playing", count) : null;
        string endedPhrase = activityCounts.TryGetValue(MatchActivity.None, out count) ? string.Format("{0} ended", count) : null;

        string results;
        // Two groups combine as follows: Waiting plus None gives "2 waiting to start and 1 ended",
        // and Playing plus None gives "3 playing and 1 ended".
        switch (activityCounts.Count)
        {
            case 0: results = "none";                                                  break;
            case 1: results = waitingPhrase ?? playingPhrase ?? endedPhrase;           break;
            case 2: results = string.Format("{0} and {1}", waitingPhrase ?? playingPhrase, endedPhrase ?? playingPhrase); break;
            default: results = string.Format("{0}, {1}, and {2}", waitingPhrase, playingPhrase, endedPhrase);   break;
        }

        // For example, two stale connections in a standalone build add "(relaunch to restore 2
        // connections)"; a count of one drops the plural s.
        if (matchManager.StaleConnectionCount > 0)
        {
            results += string.Format(
                " <color=lightblue>({0} to restore {1} connection{2})</color>",
                Application.isWebPlayer ? "refresh" : "relaunch",
                matchManager.StaleConnectionCount,
                matchManager.StaleConnectionCount == 1 ? string.Empty : "s"
            );
        }

        resultsLabelText.text = results;
    }

    public void FilterResults()
    {
        UpdateButtons();
    }
    #endregion
}
