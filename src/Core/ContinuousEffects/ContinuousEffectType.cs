/*
 * The two kinds of timed effect an IGameEffect reports as its EffectType.
 */
namespace Core.ContinuousEffects
{
    public enum ContinuousEffectType
    {
        Speed,
        Shield
    }
}
