/*
 * Shows the target's bubble object while the effect lasts and hides it on Exit.
 */
using UnityEngine;
using Core.Tank;

namespace Core.ContinuousEffects.Effects
{
    public class ShieldEffect : AbstractEffect
    {
        private GameObject shield;

        public ShieldEffect(Transform target, float executionTime, object data) : base(target, executionTime, data)
        {
        }

        public override ContinuousEffectType EffectType
        {
            get
            {
                return ContinuousEffectType.Shield;
            }
        }

        public override void Enter()
        {
            // The bubble is looked up from TankVisual on the first Enter and cached for Exit.
            if (shield == null)
            {
                shield = _target.GetComponent<TankVisual>().Bubble;
            }

            // If TankVisual has no bubble assigned, Enter and Exit do nothing.
            if (shield != null)
                 shield.SetActive(true);
        }

        public override void Execute()
        {
            base.Execute();
        }

        public override void Exit()
        {
            if (shield != null)
                shield.SetActive(false);
        }
    }
}
