/// <summary>
/// Holds one topic as a data record: topic, level, subject, source and pack identifiers, a display
/// name, a sort position, notes and a status, all settable. The constructor overloads fill
/// progressively more of these and default the rest to 0 or an empty string, so only a null
/// argument leaves a string null. ToString gives a one-line summary for logging, e.g. "id: 7, name:
/// Fractions, sort: 2, status: , pack: 1".
/// </summary>
public class Topic
{
	public Topic() {
		TopicId = 0;
		LevelId = string.Empty;
		SubjectId = string.Empty;
		SourceId = string.Empty;
		PackId = 0;
		Name = string.Empty;
		SortLevel = 0;
		Notes = string.Empty;
		Status = string.Empty;
	}

	public Topic (int TopicId, string LevelId, string SubjectId, string SourceId, int PackId, string Name) {
		// The parameter names match the property names, so "this." is what makes these lines
		// assign the properties instead of assigning each parameter to itself.
		this.TopicId = TopicId;
		this.LevelId = LevelId;
		this.SubjectId = SubjectId;
		this.SourceId = SourceId;
		this.PackId = PackId;
		this.Name = Name;
		SortLevel = 0;
		Notes = string.Empty;
		Status = string.Empty;
	}
	
	public Topic (int TopicId, string LevelId, string SubjectId, string SourceId, int PackId, string Name, int SortLevel) {
		this.TopicId = TopicId;
		this.LevelId = LevelId;
		this.SubjectId = SubjectId;
		this.SourceId = SourceId;
		this.PackId = PackId;
		this.Name = Name;
		this.SortLevel = SortLevel;
		Notes = string.Empty;
		Status = string.Empty;
	}

	public Topic (int TopicId, string LevelId, string SubjectId, string SourceId, int PackId, string Name, int SortLevel, string Notes, string Status) {
		this.TopicId = TopicId;
		this.LevelId = LevelId;
		this.SubjectId = SubjectId;
		this.SourceId = SourceId;
		this.PackId = PackId;
		this.Name = Name;
		this.SortLevel = SortLevel;
		this.Notes = Notes;
		this.Status = Status;
	}

	public int TopicId { get; set; }
	public string LevelId { get; set; }
	public string SubjectId { get; set; }
	public string SourceId { get; set; }
	public int PackId { get; set; }
	public string Name { get; set; }
	public int SortLevel { get; set; }
	public string Notes { get; set; }
	public string Status { get; set; }
	
	/// <summary>
	/// Leaves out level, subject, source and notes.
	/// </summary>
	public override string ToString()
	{
		return string.Format(
			"id: {0}, name: {1}, sort: {2}, status: {3}, pack: {4}",
			this.TopicId, this.Name, this.SortLevel, this.Status, this.PackId);
	}
}
