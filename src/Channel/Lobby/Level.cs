/*
 * Holds one level's id, band, description, sort value, notes and status as settable properties.
 * Each constructor fills every property, using empty strings and zero for those it does not take,
 * so no property starts null unless a caller passes null.
 */
namespace Channel.Lobby
{
    public class Level
    {
        public Level()
        {
            this.LevelId = string.Empty;
            this.BandId = 0;
            this.Description = string.Empty;
            this.SortLevel = 0;
            this.Notes = string.Empty;
            this.Status = string.Empty;
        }

        public Level(string LevelId, string Description)
        {
            this.LevelId = LevelId;
            this.BandId = 0;
            this.Description = Description;
            this.SortLevel = 0;
            this.Notes = string.Empty;
            this.Status = string.Empty;
        }

        public Level(string LevelId, string Description, int SortLevel)
        {
            this.LevelId = LevelId;
            this.BandId = 0;
            this.Description = Description;
            this.SortLevel = SortLevel;
            this.Notes = string.Empty;
            this.Status = string.Empty;
        }

        /// <summary>
        /// The only constructor that sets BandId, Notes and Status; the other overloads leave
        /// BandId at 0 and both strings empty.
        /// </summary>
        public Level(string LevelId, int BandId, string Description, int SortLevel, string Notes, string Status)
        {
            this.LevelId = LevelId;
            this.BandId = BandId;
            this.Description = Description;
            this.SortLevel = SortLevel;
            this.Notes = Notes;
            this.Status = Status;
        }

        public string LevelId { get; set; }

        public int BandId { get; set; }

        public string Description { get; set; }

        public int SortLevel { get; set; }

        public string Notes { get; set; }

        public string Status { get; set; }

        public override string ToString()
        {
            // BandId and Notes are left out, so two levels differing only in those print the same
            // text.
            return $"id: {this.LevelId}, description: {this.Description}, sort: {this.SortLevel}, status: {this.Status}";
        }
    }
}
