/// <summary>
/// Both members are negative, so the default value 0 names neither.
/// </summary>
public enum ReportSection
{
    Information = -1,
    Statistics = -4,
}
