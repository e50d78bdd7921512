/*
 * Holds one skill record, linked to a subtopic by SubTopicId, with a sort level, notes and status.
 * Each constructor sets numbers it is not given to 0 and strings it is not given to empty.
 */
using System;

public class Skill
{
    public Skill()
    {
        SkillId = 0;
        SubTopicId = 0;
        Name = string.Empty;
        SortLevel = 0;
        Notes = string.Empty;
        Status = string.Empty;
    }

    /// <summary>
    /// The parameters have the same names as the properties, so each assignment needs this.;
    /// without it, the parameter would be assigned to itself.
    /// </summary>
    public Skill(int SkillId, int SubTopicId, string Name)
    {
        this.SkillId = SkillId;
        this.SubTopicId = SubTopicId;
        this.Name = Name;
        SortLevel = 0;
        Notes = string.Empty;
        Status = string.Empty;
    }

    public Skill(int SkillId, int SubTopicId, string Name, int SortLevel)
    {
        this.SkillId = SkillId;
        this.SubTopicId = SubTopicId;
        this.Name = Name;
        this.SortLevel = SortLevel;
        Notes = string.Empty;
        Status = string.Empty;
    }

    public Skill(int SkillId, int SubTopicId, string Name, int SortLevel, string Notes, string Status)
    {
        this.SkillId = SkillId;
        this.SubTopicId = SubTopicId;
        this.Name = Name;
        this.SortLevel = SortLevel;
        this.Notes = Notes;
        this.Status = Status;
    }

    public int SkillId { get; set; }
    public int SubTopicId { get; set; }
    public string Name { get; set; }
    public int SortLevel { get; set; }
    public string Notes { get; set; }
    public string Status { get; set; }

    /// <summary>
    /// Example: id 5, name Fractions, sort 2 and an empty status give "id: 5, name: Fractions,
    /// sort: 2, status: ". SubTopicId and Notes are left out.
    /// </summary>
    public override string ToString()
    {
        return String.Format("id: {0}, name: {1}, sort: {2}, status: {3}", SkillId, Name, SortLevel, Status);
    }
}
