/*
 * Shows one team's name and score on a colored background; the leaderboard sets these directly
 * through the properties. Awake blanks the row, and Clear resets only the two labels.
 */
namespace Channel.Lobby
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Displays a single team's current standing within a match.
    /// </summary>
    /// <seealso cref="Channel.Lobby.Leaderboard"/>
    public class LeaderboardTeamEntry : MonoBehaviour
    {
        [SerializeField]
        private Text teamNameText;

        [SerializeField]
        private Text scoreText;

        [SerializeField]
        private Image backgroundImage;

        public string TeamName
        {
            get { return this.teamNameText.text; }
            set { this.teamNameText.text = value; }
        }

        public int Score
        {
            get
            {
                int score;
                // A blank label, as left by Clear, reads as a score of 0.
                return int.TryParse(this.scoreText.text, out score) ? score : 0;
            }
            set { this.scoreText.text = value.ToString(); }
        }

        public Color TextColor
        {
            get { return this.teamNameText.color; }
            set
            {
                // Both labels share one text color; the getter reads it from the name label.
                this.teamNameText.color = value;
                this.scoreText.color = value;
            }
        }

        public Color BackgroundColor
        {
            get { return this.backgroundImage.color; }
            set { this.backgroundImage.color = value; }
        }

        private void Awake()
        {
            this.Clear();
        }

        /// <summary>
        /// Clear the UI to its default state.
        /// </summary>
        public void Clear()
        {
            // The background color is kept, so a cleared row still shows its last team color.
            this.teamNameText.text = string.Empty;
            this.scoreText.text = string.Empty;
        }
    }
}
