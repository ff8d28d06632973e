/// <summary>
/// Anything that can take damage, given as a float amount to Damage.
/// </summary>
public interface IDamageable
{
    void Damage(float damageTaken);
}
