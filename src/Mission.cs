/// <summary>
/// Match modes with fixed values 0 to 6; Unknown is zero, the default.
/// </summary>
public enum Mission
{
    Unknown = 0,
    Swarm = 1,
    SwarmSmall = 2,
    ObstacleCourse = 3,
    Meltdown = 4,
    TowerStorm = 5,
    Velocity = 6,
}
