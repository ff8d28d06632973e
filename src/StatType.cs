/// <summary>
/// Garage buttons pass the stat as its int.
/// </summary>
public enum StatType
{
    Control,
    Speed,
    Axeleration,
    Damage,
    Health
}
