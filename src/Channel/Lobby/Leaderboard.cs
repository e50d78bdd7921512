/*
 * Drives a set of player rows and team rows from a MatchState. Awake hands each player row its
 * colors, then UpdateEntries fills rows in the order match.Players and match.Teams enumerate,
 * numbering players 1, 2, 3 by that order, and blanks rows left over. The second player row
 * appears only above eight players, and the team panel only when the match has teams.
 */
namespace Channel.Lobby
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Describes player and team ranking within a match.
    /// </summary>
    public class Leaderboard : MonoBehaviour
    {
        [SerializeField]
        private LeaderboardPlayerEntry[] playerEntries;

        [SerializeField]
        private LeaderboardTeamEntry[] teamEntries;

        [SerializeField]
        private Sprite disconnectedPortraitSprite;

        [SerializeField]
        private Sprite disconnectedSuitSprite;

        [SerializeField]
        private GameObject secondRowPlayerPanelGameObject;

        [SerializeField]
        private GameObject teamPanelGameObject;

        [SerializeField]
        private string[] teamNames;

        [SerializeField]
        private Color[] teamColors;

        [SerializeField]
        private Color noTeamColor;

        [SerializeField]
        private Color disconnectedColor;

        [SerializeField]
        private Color connectedTextColor;

        [SerializeField]
        private Color disconnectedTextColor;

        private void Awake()
        {
            // Configure entries.
            foreach (LeaderboardPlayerEntry entry in this.playerEntries)
            {
                // ToDictionary runs once per row, so each row gets its own equal map built from
                // the first four teamNames and teamColors; both arrays need at least four items
                // and four distinct names, or this throws.
                entry.Configure(
                    this.connectedTextColor,
                    this.disconnectedTextColor,
                    this.noTeamColor,
                    Enumerable.Range(0, 4)
                        .ToDictionary(i => this.teamNames[i], i => this.teamColors[i]),
                    this.disconnectedColor);
            }
        }

        /// <summary>
        /// Refresh all player and team entries in this leaderboard.
        /// </summary>
        /// <param name="match">An updated match instance from which to base the leaderboard.</param>
        public void UpdateEntries(MatchState match)
        {
            // Nine or more players turn on the second row; with exactly eight it stays hidden.
            this.secondRowPlayerPanelGameObject.SetActive(match.Players.Count() > 8);

            bool anyTeams = match.Teams.Count() > 0;
            this.teamPanelGameObject.SetActive(anyTeams);

            // Refresh player entries.
            for (int i = 0; i < this.playerEntries.Length; i++)
            {
                var entry = this.playerEntries[i];
                // Players beyond the number of rows are not shown; rows beyond the number of
                // players are blanked.
                if (i < match.Players.Count())
                {
                    entry.UpdatePlayer(match.Players.ElementAt(i), i + 1);
                }
                else
                {
                    entry.Clear();
                }
            }

            // Refresh team entries.
            if (anyTeams)
            {
                // With no teams this block is skipped, so team rows keep their old text behind the
                // hidden panel. Otherwise there must be no more teams than team rows, and each
                // team's name must be found in teamNames, because both serve as indexes here.
                for (int i = 0; i < match.Teams.Count(); i++)
                {
                    var teamEntry = this.teamEntries[i];
                    var team = match.Teams.ElementAt(i);
                    teamEntry.TeamName = team.Name;
                    teamEntry.Score = team.Score;
                    teamEntry.BackgroundColor = this.teamColors[this.teamNames.IndexOf(team.Name)];
                }
                // Team entries past the current team count are cleared, like the player slots.
                for (int i = match.Teams.Count(); i < this.teamEntries.Length; i++)
                {
                    this.teamEntries[i].Clear();
                }
            }
        }

        /// <summary>
        /// Clear the personalization of this leaderboard.
        /// </summary>
        public void Clear()
        {
            // Rows are blanked but both panels keep their current active state.
            foreach (LeaderboardPlayerEntry entry in this.playerEntries)
            {
                entry.Clear();
            }

            foreach (LeaderboardTeamEntry entry in this.teamEntries)
            {
                entry.Clear();
            }
        }
    }
}
