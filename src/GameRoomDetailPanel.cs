/*
 * Shows one multiplayer match in a detail panel. The panel holds the match name, a status line
 * about time, laps, manual start or connection trouble, the shared curriculum and the leaderboard.
 * Its buttons start a match that waits for a manual start, go back, or jump to the rematch.
 * Represent runs Clear before UpdateDetails, so every render starts from reset text and button
 * state. After that, each RefreshedMatches event from the MatchManager looks the represented match
 * up again by id and redraws it, while Show and Hide swap this panel with the shared version text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Channel.Lobby;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a view on a GameRoom, i.e., a multiplayer match.
/// </summary>
public class GameRoomDetailPanel : MonoBehaviour
{
    #region Editor fields
    [SerializeField]
    private CurriculumMenu curriculumMenu;

    [SerializeField]
    private Leaderboard leaderboard;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text matchRemainderLabelText;

    [SerializeField]
    private Text matchRemainderText;

    [SerializeField]
    private Text curriculumText;

    [SerializeField]
    private Button matchStartButton;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button nextMatchButton;

    [SerializeField]
    private GameObject versionText;

    /// <summary>
    /// Turned into an RGBA hex code inside the rich-text color tag around the mission name.
    /// </summary>
    [SerializeField]
    private Color missionTextColor;

    /// <summary>
    /// Start button caption that Clear puts back.
    /// </summary>
    [SerializeField]
    private string startMatchPhase;

    /// <summary>
    /// Start button caption after a click; it stays until the next Clear because UpdateDetails
    /// never rewrites the button text.
    /// </summary>
    [SerializeField]
    private string startingMatchPhrase;

    /// <summary>
    /// Used both for the in-progress start button text and for the curriculum line while match info
    /// is still being gathered.
    /// </summary>
    [SerializeField]
    private Color buttonTextInProgressColor;
    #endregion

    private MatchManager matchManager;

    /// <summary>
    /// Null before any Represent call and after Clear; the handlers check it before use.
    /// </summary>
    private MatchState representedMatch;

    private Text startButtonText;

    #region Methods
    private void Awake()
    {
        matchManager = FindObjectOfType<MatchManager>();
        // Redraws only while a match is represented, using the manager's latest state for that id
        // rather than the object first passed to Represent.
        matchManager.RefreshedMatches += (
            (IEnumerable<MatchState> matches) =>
            {
                if (representedMatch != null)
                {
                    representedMatch = matchManager.DescribeMatch(representedMatch.MatchId);
                    // If the manager no longer describes the match, the field becomes null and the
                    // last drawn details stay on screen.
                    if (representedMatch != null)
                    {
                        UpdateDetails(representedMatch);
                    }
                }
            }
        );

        startButtonText = matchStartButton.GetComponentInChildren<Text>();
        // A click marks the button as starting and disables it; only Clear re-enables it.
        matchStartButton.onClick.AddListener(() => {
            if (representedMatch != null)
            {
                matchManager.StartMatch(representedMatch.MatchId);
                startButtonText.text = startingMatchPhrase;
                startButtonText.color = buttonTextInProgressColor;
                matchStartButton.interactable = false;
            }
        }
        );

        backButton.onClick.AddListener(Hide);
    }

    public void Represent(int matchId)
    {
        Clear();

        // This local hides the field, which is assigned only after rendering; a null result leaves
        // the panel cleared with no represented match.
        MatchState representedMatch = matchManager.DescribeMatch(matchId);
        if (representedMatch != null)
        {
            UpdateDetails(representedMatch);
        }

        this.representedMatch = representedMatch;
    }

    public void Represent(MatchState match)
    {
        Clear();
        enabled = true;
        UpdateDetails(match);
        representedMatch = match;
    }

    public void Show()
    {
        versionText.SetActive(false);
        gameObject.SetActive(true);
        leaderboard.Clear();
    }

    /// <summary>
    /// Also hides the next match button, so a later Show does not show a stale rematch option
    /// before the next render.
    /// </summary>
    public void Hide()
    {
        leaderboard.Clear();
        gameObject.SetActive(false);
        versionText.SetActive(true);
        nextMatchButton.gameObject.SetActive(false);
    }

    public void Clear()
    {
        representedMatch = null;
        nameText.text = string.Empty;
        matchRemainderText.text = string.Empty;
        curriculumText.text = string.Empty;
        versionText.SetActive(true);
        nextMatchButton.gameObject.SetActive(false);

        startButtonText.text = startMatchPhase;
        startButtonText.color = Color.white;
        matchStartButton.interactable = true;
        matchStartButton.gameObject.SetActive(false);
    }

    public void NextMatchButtonPressed()
    {
        // Moves to the rematch only when the manager can describe it; otherwise the panel stays on
        // the current match.
        if (representedMatch.RematchId.HasValue)
        {
            MatchState nextMatch = matchManager.DescribeMatch(representedMatch.RematchId.Value);
            if (nextMatch != null)
            {
                Represent(nextMatch);
            }
        }
    }

    private void UpdateDetails(MatchState match)
    {
        nameText.text = string.Format(
            "<b><color=#{2}>{0}</color></b> {1}",
            match.Mission,
            match.RoomName,
            ColorUtility.ToHtmlStringRGBA(missionTextColor)
        );

        Recency refreshRecency = matchManager.GetRefreshRecency(match.MatchId);
        // A match whose Time still equals its discovery time is treated as a placeholder whose
        // info has not arrived yet.
        bool placeholderMatch = match.Time == matchManager.GetDiscoveryTime(match.MatchId);
        DateTime? expirationTime = matchManager.GetExpirationTime(match.MatchId);

        // Null when the manager has no expiration time, which makes the expiration phrase empty.
        TimeSpan? matchExpiresIn = (
            expirationTime.HasValue
            ? expirationTime - DateTime.Now
            : null
        );
        // Only the Minutes and Seconds components are shown, so 125 seconds gives "(match expires
        // in 2:05)". Anything under one second, including a time already past, reads as imminent.
        string matchExpirationPhrase = (
            matchExpiresIn.HasValue
            ? (
                matchExpiresIn.Value.TotalSeconds >= 1
                ? string.Format(
                      "(match expires in {0:D1}:{1:D2})",
                      matchExpiresIn.Value.Minutes,
                      matchExpiresIn.Value.Seconds
                  )
                : "(match expiring imminently)"
            )
            : string.Empty
        );

        string remainderLabel, remainderText;
        // The cases are checked in this order, so a stale connection overrides everything else and
        // a placeholder overrides manual start and the clock.
        if (refreshRecency == Recency.Stale)
        {
            remainderLabel = string.Format(
                "<color=orange>Unable to connect ({0} to restore)</color>",
                Application.isWebPlayer ? "refresh" : "relaunch"
            );
            remainderText = string.Empty;
        }
        else if (placeholderMatch)
        {
            remainderLabel = "Gathering match info...";
            remainderText = string.Empty;
        }
        else if (match.AwaitsManualStart)
        {
            remainderLabel = "Awaiting manual start";
            remainderText = matchExpirationPhrase;
        }
        else if (match.SecondsRemaining > 0)
        {
            // A positive SecondsRemaining is a countdown: 90 gives "1:30" followed by the
            // expiration phrase. TrimEnd drops the trailing space when that phrase is empty.
            remainderLabel = "Time remaining:";
            var span = TimeSpan.FromSeconds(match.SecondsRemaining);
            remainderText = string.Format(
                "{0:D1}:{1:D2} {2}",
                span.Minutes,
                span.Seconds,
                matchExpirationPhrase
            ).TrimEnd();
        }
        else if (match.SecondsRemaining < 0)
        {
            // A negative SecondsRemaining counts laps, so -3 shows 3 laps remaining; exactly zero
            // falls through to "Match ended".
            remainderLabel = "Laps remaining:";
            remainderText = string.Format(
                "{0} {1}",
                -1 * match.SecondsRemaining,
                matchExpirationPhrase
            ).TrimEnd();
        }
        else
        {
            remainderLabel = "Match ended";
            remainderText = string.Empty;
        }

        matchRemainderLabelText.text = remainderLabel;
        matchRemainderText.text = remainderText;

        string tallCurriculum, wideCurriculum;
        Color curriculumColor;

        // Two texts are built for each case, a full one with every skill and a short one, and the
        // fitting check below picks between them.
        if (placeholderMatch)
        {
            tallCurriculum = "Curriculum: <i>(to be shown when match info becomes available)</i>";
            wideCurriculum = "Curriculum: <i>not yet available</i>";
            curriculumColor = buttonTextInProgressColor;
        }
        else
        {
            // A null CommonCurriculum means no shared curriculum for the match.
            if (match.CommonCurriculum == null)
            {
                tallCurriculum = wideCurriculum = "Curriculum: individual <i>(each student chooses their own)</i>";
                curriculumColor = Color.white;
            }
            else
            {
                // Keeps the menu's skills whose id appears in the curriculum's SkillIds, in the
                // order SkillsById.Values yields them.
                IEnumerable<Skill> skills = (
                    curriculumMenu.SkillsById.Values.Where(
                        skill => match.CommonCurriculum.SkillIds.Contains(skill.SkillId)
                    )
                );
                var topic = curriculumMenu.TopicsById[match.CommonCurriculum.TopicId];
                var level = curriculumMenu.LevelsById[topic.LevelId];
                var subject = curriculumMenu.SubjectsById[topic.SubjectId];

                tallCurriculum = string.Format(
                    "Curriculum: {0} > {1} > {2} > {3}",
                    subject.Name,
                    level.LevelId,
                    topic.Name,
                    skills.Select(skill => skill.Name).JoinWith("; ")
                );

                wideCurriculum = string.Format(
                    "Curriculum: {0} > {1} > {2} > <i>(multiple skills selected)</i>",
                    subject.Name,
                    level.LevelId,
                    topic.Name
                );

                curriculumColor = Color.green;
            }
        }

        // preferredHeight is measured with the full skill list in the field; that list is kept only
        // while it fits within 28 units.
        curriculumText.text = tallCurriculum;
        curriculumText.text = (
            (curriculumText.preferredHeight > 28)
            ? wideCurriculum
            : tallCurriculum
        );
        curriculumText.color = curriculumColor;

        // The start button is visible only for matches awaiting manual start; the next match
        // button appears only when a rematch id exists.
        matchStartButton.gameObject.SetActive(match.AwaitsManualStart);
        nextMatchButton.gameObject.SetActive(match.RematchId.HasValue);

        // The leaderboard is rebuilt on every render, including each refresh.
        leaderboard.UpdateEntries(match);
    }
    #endregion
}
