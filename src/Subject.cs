/*
 * Holds one subject record with a string id, a numeric world id, a name, notes and a status. The
 * constructors set fields they are not given to 0 or to empty strings.
 */
using System;

public class Subject
{
    public Subject()
    {
        SubjectId = string.Empty;
        WorldId = 0;
        Name = string.Empty;
        Notes = string.Empty;
        Status = string.Empty;
    }

    public Subject(string SubjectId, string Name)
    {
        this.SubjectId = SubjectId;
        WorldId = 0;
        this.Name = Name;
        Notes = string.Empty;
        Status = string.Empty;
    }

    public Subject(string SubjectId, int WorldId, string Name, string Notes, string Status)
    {
        this.SubjectId = SubjectId;
        this.WorldId = WorldId;
        this.Name = Name;
        this.Notes = Notes;
        this.Status = Status;
    }

    public string SubjectId { get; set; }
    public int WorldId { get; set; }
    public string Name { get; set; }
    public string Notes { get; set; }
    public string Status { get; set; }

    /// <summary>
    /// Notes are left out. Example: id "MATH", WorldId 3, name Math and status Active give "id:
    /// MATH, name: Math, worldid: 3, status: Active".
    /// </summary>
    public override string ToString()
    {
        return String.Format("id: {0}, name: {1}, worldid: {2}, status: {3}", SubjectId, Name, WorldId, Status);
    }
}
