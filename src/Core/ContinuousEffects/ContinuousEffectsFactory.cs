/*
 * Maps an effect type to a new SpeedEffect or ShieldEffect bound to a target, a duration and
 * optional data.
 */
using Core.ContinuousEffects.Effects;
using UnityEngine;

namespace Core.ContinuousEffects
{
    public class ContinuousEffectsFactory
    {
        public static IGameEffect GetEffect(ContinuousEffectType effect, Transform target, float time)
        {
            // Shorthand that passes null as the effect data.
            return GetEffect(effect, target, time, null);
        }

        public static IGameEffect GetEffect(ContinuousEffectType effect, Transform target, float time, object data)
        {
            IGameEffect result = null;

            switch (effect)
            {
                case ContinuousEffectType.Speed:
                    result = new SpeedEffect(target, time, data);
                    break;
                case ContinuousEffectType.Shield:
                    result = new ShieldEffect(target, time, data);
                    break;
                // Any other effect type returns null.
                default:
                    break;
            }

            return result;
        }
    }
}
