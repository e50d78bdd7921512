/// <summary>
/// Implicit values follow the previous member: Meltdown is 1, and Swarm, after GoopGun 2, is 3.
/// </summary>
public enum QuestionSource
{
    Unknown,
    Meltdown,
    TowerStorm = 9,
    Velocity = 10,

    GoopGun = 2,

    Swarm
}
