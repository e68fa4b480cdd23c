/// <summary>
/// Behaviours an AI-controlled unit can use, stored as integers.
/// </summary>
public enum IABehavior : int
{
    AttackPlayerOnly = 0,
    Jeep = 1,
}
