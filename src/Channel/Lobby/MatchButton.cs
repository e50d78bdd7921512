/*
 * Renders one match as a lobby button from a MatchState plus per-match timing data from a
 * MatchManager found in the scene. Represent fills the room name, a rich-text player list colored
 * by team or connection state, a status line and a time line, and picks header and frame sprites
 * by mission. The status is the first matching case in a fixed order: stale refresh, first
 * discovery, manual start, countdown, laps, then ended. ShowRoomDetails opens the detail panel for
 * the stored MatchId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Channel.Lobby
{
    public class MatchButton : MonoBehaviour
    {
        [SerializeField]
        private GameRoom gameRoom;

        [SerializeField]
        private Text playerListText;

        [SerializeField]
        private Text roomNameText;

        [SerializeField]
        private Text matchStatusText;

        [SerializeField]
        private Text timeRemainingText;

        [SerializeField]
        private GameObject playerListPanelGameObject;

        [SerializeField]
        private GameObject protectedImageGameObject;

        [SerializeField]
        private Sprite meltdownButtonGraphic;

        [SerializeField]
        private Sprite meltdownFrameGraphic;

        [SerializeField]
        private Sprite towerstormButtonGraphic;

        [SerializeField]
        private Sprite towerstormFrameGraphic;

        [SerializeField]
        private Sprite velocityButtonGraphic;

        [SerializeField]
        private Sprite velocityFrameGraphic;

        [SerializeField]
        private Image buttonSourceImage;

        [SerializeField]
        private Image frameSourceImage;

        [SerializeField]
        private Image protectedRoomImage;

        [SerializeField]
        private Image unprotectedRoomImage;

        [SerializeField]
        private string disconnectedPlayerColorCode;

        [SerializeField]
        private string[] teamNames;

        [SerializeField]
        private string[] teamColorCodes;

        /// <summary>
        /// Found once in Awake with FindObjectOfType; Represent needs one in the scene, or its
        /// timing calls fail on null.
        /// </summary>
        private MatchManager matchManager;

        /// <summary>
        /// Maps a team name to the color code put inside a rich-text &lt;color=...&gt; tag.
        /// </summary>
        private Dictionary<string, string> hexadecimalColorByTeamName;

        public int MatchId { get; protected set; }

        void Awake()
        {
            this.matchManager = FindObjectOfType<MatchManager>();

            // Pre-store colors per team name in hexadecimal format for rich text coloring.
            int teamCount = Mathf.Min(this.teamNames.Length, this.teamColorCodes.Length);
            // Pairs are taken up to the shorter array, so extra names or codes are ignored; a
            // repeated name makes Add throw.
            this.hexadecimalColorByTeamName = new Dictionary<string, string>(teamCount);
            for (int i = 0; i < teamCount; i++)
            {
                this.hexadecimalColorByTeamName.Add(this.teamNames[i], this.teamColorCodes[i]);
            }
        }

        /// <summary>
        /// Reflect the record of the provided match in this GUI button.
        /// </summary>
        /// <param name="match">The match record to reflect in this GUI button.</param>
        public void Represent(MatchState match)
        {
            this.MatchId = match.MatchId;
            this.roomNameText.text = match.RoomName;
            // Each name is wrapped in a color tag chosen by connection state, then the names are
            // joined with ", ".
            this.playerListText.text = match.Players.Select(
                player =>
                {
                    string playerNameFormat;
                    switch (player.ConnectionState)
                    {
                        case ConnectionState.Connected:
                            // Team colors apply only when the match has teams; then a connected
                            // player's team name must be in the map or the lookup throws.
                            playerNameFormat = match.Teams.Count() == 0
                                ? "{0}" : $"<color={this.hexadecimalColorByTeamName[player.TeamName]}>{{0}}</color>";
                            break;
                        case ConnectionState.Disconnected:
                            playerNameFormat = $"<color={this.disconnectedPlayerColorCode}>{{0}}</color>";
                            break;
                        default:
                            // Any other connection state is shown uncolored.
                            playerNameFormat = "{0}";
                            break;
                    }

                    return string.Format(playerNameFormat, player.Name);
                }).JoinWith(", ");

            // The player list panel is hidden when the match has no players.
            this.playerListPanelGameObject.SetActive(match.Players.Count() > 0);

            // During first discovery, status and time remaining data are unable to be accurately reported to the player.
            bool matchStateRequiresFirstInformationCollection = match.Time == this.matchManager.GetDiscoveryTime(match.MatchId);
            // A missing expiration time makes this difference null, which leaves the suffix empty.
            // For example, 95 seconds left gives "(match expires in 1:35)"; under one second,
            // including a time already past, gives the imminent text.
            var expireDuration = this.matchManager.GetExpirationTime(match.MatchId) - DateTime.Now;
            string refreshExpirationSuffix = expireDuration == null
                ? string.Empty : expireDuration.Value.TotalSeconds >= 1
                    ? $"(match expires in {expireDuration.Value.Minutes:D1}:{expireDuration.Value.Seconds:D2})"
                    : "(match expiring imminently)";

            // Status string determination.
            string statusText;
            string timeRemainingString;
            // A stale refresh outranks every other case, so even a match still being discovered
            // shows the connection warning.
            if (this.matchManager.GetRefreshRecency(match.MatchId) == Recency.Stale)
            {
                statusText = "<color=orange>Unable to connect to match</color>";
                timeRemainingString = refreshExpirationSuffix;
            }
            else if (matchStateRequiresFirstInformationCollection)
            {
                // While the match time still equals its discovery time, no time line is shown.
                statusText = "Gathering match info...";
                timeRemainingString = string.Empty;
            }
            else if (match.AwaitsManualStart)
            {
                statusText = "Awaiting manual start";
                timeRemainingString = refreshExpirationSuffix;
            }
            else if (match.SecondsRemaining > 0)
            {
                // Countdown clock.
                statusText = "Time remaining:";
                // Shows the span's minutes and seconds: 125 seconds reads "2:05"; TrimEnd drops
                // the trailing space when the suffix is empty.
                var timeRemaining = TimeSpan.FromSeconds(match.SecondsRemaining);
                timeRemainingString = $"{timeRemaining.Minutes:D1}:{timeRemaining.Seconds:D2} {refreshExpirationSuffix}".TrimEnd();
            }
            else if (match.SecondsRemaining < 0)
            {
                // Counting down laps.
                statusText = "Laps remaining:";
                // Negative values count laps: -3 shows "3".
                timeRemainingString = $"{-1 * match.SecondsRemaining} {refreshExpirationSuffix}".TrimEnd();
            }
            else
            {
                // Zero seconds remaining means ended, with no expiration suffix.
                statusText = "Match ended";
                timeRemainingString = string.Empty;
            }

            this.matchStatusText.text = statusText;
            this.timeRemainingText.text = timeRemainingString;

            // The graphics representing this match dynamically reflect the mission and status, and will be set to unknown values while first discovery is occurring.
            Sprite headerSprite, frameSprite;
            switch (match.Mission)
            {
                case Mission.TowerStorm:
                    headerSprite = this.towerstormButtonGraphic;
                    frameSprite = this.towerstormFrameGraphic;
                    break;
                case Mission.Meltdown:
                    headerSprite = this.meltdownButtonGraphic;
                    frameSprite = this.meltdownFrameGraphic;
                    break;
                case Mission.Velocity:
                    headerSprite = this.velocityButtonGraphic;
                    frameSprite = this.velocityFrameGraphic;
                    break;
                default:
                    // An unknown or not yet discovered mission clears both sprites.
                    headerSprite = null;
                    frameSprite = null;
                    break;
            }

            this.buttonSourceImage.sprite = headerSprite;
            this.frameSourceImage.sprite = frameSprite;
            // The header is dimmed to half gray whenever SecondsRemaining is zero, whichever
            // status line was chosen above.
            this.buttonSourceImage.color = match.SecondsRemaining == 0 ? new Color(0.5f, 0.5f, 0.5f) : Color.white;
        }

        public void SetProtectedState(bool requiresPassword)
        {
            // Exactly one of the two icons is active at a time.
            this.protectedRoomImage.gameObject.SetActive(requiresPassword);
            this.unprotectedRoomImage.gameObject.SetActive(!requiresPassword);
        }

        public void ShowRoomDetails()
        {
            // Walks up the hierarchy to the enclosing MainMenuPanel and opens the detail view for
            // this button's MatchId; with no such parent the call fails on null.
            this.GetComponentInParent<MainMenuPanel>().startupMenu.SwitchToDetailPanel(this.MatchId);
        }
    }
}
