/*
 * A race bonus that, when a tank picks it up inside its view cone, raises the tank's speed and top
 * speed for _effectLength seconds and then subtracts exactly what it added, so overlapping pickups
 * stack and each one unwinds its own share.
 */
using System.Collections;

using UnityEngine;

namespace Core.PowerUps
{
    public class SpeedLine : BaseRaceBonus
    {
        /// <summary>
        /// Threshold passed to InFOV.IsInFOV, limited to -1..1 in the inspector.
        /// </summary>
        [SerializeField, Range(-1, 1)] private float _fov;
        [SerializeField] private float _addMaxSpeed = 5;
        [SerializeField] private float _addSpeed = 50000;
        [SerializeField] private float _effectLength = 1;

        public override void Pickup(TankMain tank)
        {
            base.Pickup(tank);
            
            if (InFOV.IsInFOV(transform, tank.transform, _fov))
            {
                tank.GameModel.Variables.AddSpeedMove += _addSpeed;
                tank.GameModel.Variables.AddSpeedMoveMax += _addMaxSpeed;

                StartCoroutine(Deactivate(tank));
            }
        }

        private IEnumerator Deactivate(TankMain tank)
        {
            yield return new WaitForSeconds(_effectLength);
            tank.GameModel.Variables.AddSpeedMove -= _addSpeed;
            tank.GameModel.Variables.AddSpeedMoveMax -= _addMaxSpeed;
        }

        /// <summary>
        /// Empty overrides replace the base class's Update and Getting for this bonus.
        /// </summary>
        protected override void Update() { }

        protected override void Getting() { }
    }
}
