/*
 * Boosts a tank's movement while active. Enter turns on every booster object from TankVisual and
 * raises the TankGameModel speed variables; Exit turns the boosters off and subtracts the same
 * amounts.
 */
using Core.Tank;
using UnityEngine;

namespace Core.ContinuousEffects.Effects
{
    public class SpeedEffect : AbstractEffect
    {
        public SpeedEffect(Transform target, float executionTime, object data) : base(target, executionTime, data)
        {
        }

        public override ContinuousEffectType EffectType
        {
            get
            {
                return ContinuousEffectType.Speed;
            }
        }

        public override void Enter()
        {
            // Targets without TankVisual are skipped in both Enter and Exit, which keeps the
            // additions and subtractions balanced.
            if (!_target.GetComponent<TankVisual>()) return;

            GameObject[] boosters = _target.GetComponent<TankVisual>().Boosters;

            for (int i = 0; i < boosters.Length; i++)
            {
                boosters[i].SetActive(true);
            }

            // Exit removes exactly these amounts. AddEffect rejects a second Speed effect on the
            // same target, so the boost does not stack.
            _target.GetComponent<TankGameModel>().Variables.AddSpeedMove += 50000;
            _target.GetComponent<TankGameModel>().Variables.AddSpeedMoveMax += 5;

        }

        public override void Execute()
        {
            base.Execute();
        }

        public override void Exit()
        {
            if (!_target.GetComponent<TankVisual>()) return;

            GameObject[] boosters = _target.GetComponent<TankVisual>().Boosters;

            for (int i = 0; i < boosters.Length; i++)
            {
                boosters[i].SetActive(false);
            }

            _target.GetComponent<TankGameModel>().Variables.AddSpeedMove -= 50000;
            _target.GetComponent<TankGameModel>().Variables.AddSpeedMoveMax -= 5;
        }
    }
}
