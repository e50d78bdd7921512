/*
 * Shows one player's leaderboard row: name, rank, score, suit icon and a portrait stacked from
 * pooled image layers. Configure supplies the colors that UpdatePlayer and Clear read; until it
 * runs they are default Color values, and the Clear called from Awake uses whatever is set then.
 * UpdatePlayer picks text and background from connection state and team, and SetPortrait returns
 * the old layers to the pool before fetching new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Channel.Lobby
{
    /// <summary>
    /// Displays a single player's current standing within a match.
    /// </summary>
    /// <seealso cref="Channel.Lobby.Leaderboard"/>
    public class LeaderboardPlayerEntry : MonoBehaviour
    {
        [SerializeField]
        private Text gameNameText;

        [SerializeField]
        private Text rankText;

        [SerializeField]
        private Text scoreText;

        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private Image suitImage;

        [SerializeField]
        private RectTransform portraitParent;

        /// <summary>
        /// Images now shown as portrait layers, in the order SetPortrait pushed them; Clear and
        /// SetPortrait pop every one back into the pool.
        /// </summary>
        private Stack<Image> portraitImageLayers;

        /// <summary>
        /// Supplies and takes back layer images, using the three callbacks given in Awake.
        /// </summary>
        private Pool<Image> portraitImageLayerPool;

        // Configuration.
        private Color connectedTextColor;
        private Color disconnectedTextColor;
        private Color soloBackgroundColor;
        /// <summary>
        /// Keyed by team name; UpdatePlayer indexes it directly, so a connected player whose team
        /// name is not a key makes the lookup throw.
        /// </summary>
        private Dictionary<string, Color> teamBackgroundColorByName;
        private Color disconnectedBackgroundColor;

        public string GameName
        {
            get { return this.gameNameText.text; }
            set { this.gameNameText.text = value; }
        }

        public int Rank
        {
            get
            {
                int rank;
                // Reads the value back from the label; after Clear the label is empty, so this
                // returns 0.
                return int.TryParse(this.rankText.text, out rank) ? rank : 0;
            }
            set { this.rankText.text = value.ToString(); }
        }

        public int Score
        {
            get
            {
                int score;
                // Same parsing as Rank: a blank label reads as 0.
                return int.TryParse(this.scoreText.text, out score) ? score : 0;
            }
            set { this.scoreText.text = value.ToString(); }
        }

        public Sprite Suit
        {
            get { return this.suitImage.sprite; }
            set
            {
                // Setting a sprite also shows the image that Clear hides; assigning null still
                // enables it.
                this.suitImage.sprite = value;
                this.suitImage.enabled = true;
            }
        }

        public Color TextColor
        {
            get { return this.gameNameText.color; }
            set
            {
                // One color goes to all three labels; the getter reports only the name label's
                // color.
                this.gameNameText.color = value;
                this.rankText.color = value;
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
            // Set up the stack and the object pool storing the entire player portrait, which is comprised of up to four separate piece-based layers.
            this.portraitImageLayers = new Stack<Image>(10);
            // The first callback builds a layer stretched over portraitParent with zero offsets so
            // it fills the parent's rect; the second readies an image for storage by dropping its
            // sprite and hiding it; the third renames it and shows it again.
            this.portraitImageLayerPool = new Pool<Image>(
                () =>
                {
                    var portraitLayer = new GameObject("Portrait Layer").AddComponent<Image>();
                    portraitLayer.transform.SetParent(this.portraitParent, false);
                    portraitLayer.rectTransform.anchorMin = new Vector2(0.0f, 0.0f);
                    portraitLayer.rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
                    portraitLayer.rectTransform.offsetMin = new Vector2(0.0f, 0.0f);
                    portraitLayer.rectTransform.offsetMax = new Vector2(0.0f, 0.0f);
                    return portraitLayer;
                },
                (Image image) =>
                {
                    image.sprite = null;
                    image.name = "Pooled Portrait Layer";
                    image.gameObject.SetActive(false);
                },
                (Image image) =>
                {
                    image.name = "Portrait Layer";
                    image.gameObject.SetActive(true);
                },
                64);

            // Reset the UI to its default state.
            this.Clear();
        }

        /// <summary>
        /// Set up appropriate colors for states of connection or team membership.
        /// </summary>
        public void Configure(
            Color connectedText,
            Color disconnectedText,
            Color soloBackground,
            Dictionary<string, Color> teamBackgrounds,
            Color disconnectedBackground)
        {
            // Only stores the colors; nothing is repainted until the next UpdatePlayer or Clear.
            // The dictionary is held by reference, not copied.
            this.connectedTextColor = connectedText;
            this.disconnectedTextColor = disconnectedText;
            this.soloBackgroundColor = soloBackground;
            this.teamBackgroundColorByName = teamBackgrounds;
            this.disconnectedBackgroundColor = disconnectedBackground;
        }

        /// <summary>
        /// rank is shown as given; Leaderboard passes the 1-based position, so the third listed
        /// player shows 3.
        /// </summary>
        public void UpdatePlayer(PlayerState player, int rank)
        {
            this.GameName = player.Name;
            this.Score = player.Score;
            this.Rank = rank;

            string teamName = player.TeamName;
            Color text;
            Color background;
            if (player.ConnectionState != ConnectionState.Disconnected)
            {
                text = this.connectedTextColor;
                // A null or empty team name means a solo player and uses the solo background.
                background = string.IsNullOrEmpty(teamName) ? this.soloBackgroundColor : this.teamBackgroundColorByName[teamName];
            }
            else
            {
                // Disconnection wins over team membership: a disconnected team player gets the
                // disconnected colors, not the team's.
                text = this.disconnectedTextColor;
                background = this.disconnectedBackgroundColor;
            }

            this.TextColor = text;
            this.BackgroundColor = background;
        }

        /// <summary>
        /// Returns the row to a blank state; Leaderboard uses it for rows with no player.
        /// </summary>
        public void Clear()
        {
            this.gameNameText.text = string.Empty;
            this.rankText.text = string.Empty;
            this.scoreText.text = string.Empty;

            // Blank rows use the disconnected text color and the solo background.
            this.TextColor = this.disconnectedTextColor;
            this.BackgroundColor = this.soloBackgroundColor;

            // Only the suit image is null-checked; the labels and background image must be
            // assigned or this throws.
            if (this.suitImage != null)
            {
                this.suitImage.sprite = null;
                this.suitImage.enabled = false;
            }

            // Popping in a loop returns every layer to the pool and leaves the stack empty for the
            // next SetPortrait.
            while (this.portraitImageLayers.Count > 0)
            {
                this.portraitImageLayerPool.Release(this.portraitImageLayers.Pop());
            }
        }

        /// <summary>
        /// Change the layered image that represents a player's portrait, which is always four piece-based layers.
        /// </summary>
        /// <param name="portraitSpriteLayers">An enumerable collection of up to four portrait piece-based sprite layers.</param>
        public void SetPortrait(IEnumerable<Sprite> portraitSpriteLayers)
        {
            // Before Awake the stack and pool are null, so a call then, or with a null sequence,
            // does nothing.
            if (this.portraitImageLayers != null && this.portraitImageLayerPool != null && portraitSpriteLayers != null)
            {
                try
                {
                    while (this.portraitImageLayers.Count > 0)
                    {
                        this.portraitImageLayerPool.Release(this.portraitImageLayers.Pop());
                    }

                    // One pooled image is pushed per non-null sprite, in enumeration order, so
                    // layers [a, null, b] give two images, a then b.
                    foreach (Sprite portraitSpriteLayer in portraitSpriteLayers)
                    {
                        if (portraitSpriteLayer != null)
                        {
                            Image portraitImageLayer = this.portraitImageLayerPool.Fetch();
                            portraitImageLayer.sprite = portraitSpriteLayer;
                            this.portraitImageLayers.Push(portraitImageLayer);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown while enumerating the caller's sequence,
                    // is logged and swallowed; layers fetched before it stay on screen.
                    Debug.LogErrorFormat("Failed to set portrait.\n{0}", ex);
                }
            }
        }
    }
}
