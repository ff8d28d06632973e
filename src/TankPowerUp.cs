/*
 * Holds the behaviour of each power-up as nested serializable classes that act on objects passed
 * in. SpeedPU and ShieldPU switch parts of a TankVisual on and end them with coroutines run on
 * that visual. JumpPU pushes a Rigidbody upward, and BombPU and RocketPU spawn prefabs at set
 * transforms. PUType lists the power-up kinds, with Null at 0.
 */
using Core.Tank;
using System;
using System.Collections;
using UnityEngine;

public class TankPowerUp
{

    [Serializable]
    public class SpeedPU
    {
        [SerializeField]
        private float _length = 2.5f;

        public void SpeedBonusOn(TankVisual visual)
        {
            SetThrustActive(visual, true);

            // Each call starts its own timer and none is cancelled. With the default 2.5 s, calls
            // at 0 s and 2 s turn the boosters off at 2.5 s and again at 4.5 s.
            visual.StartCoroutine(SpeedBonusOff(visual));
        }

        private IEnumerator SpeedBonusOff(TankVisual visual)
        {
            yield return new WaitForSeconds(_length);
            SetThrustActive(visual, false);
        }

        private void SetThrustActive(TankVisual visual, bool state)
        {
            for (int i = 0; i < visual.Boosters.Length; i++)
            {
                visual.Boosters[i].SetActive(state);
            }
        }
    }

    [Serializable]
    public class JumpPU
    {
        [SerializeField]
        private float _jumpForce = 40000f;

        public void Jump(Rigidbody rb)
        {
            // The force uses the default ForceMode.Force, so the velocity gained is the force
            // times the fixed time step, divided by the mass.
            rb.AddForce(Vector3.up * _jumpForce);
        }

    }

    [Serializable]
    public class BombPU
    {
        [SerializeField]
        private GameObject _bombPref;
        [SerializeField]
        private Transform _plantPoint;

        public void Plant()
        {
            UnityEngine.Object.Instantiate(_bombPref, _plantPoint.position, _plantPoint.rotation);
        }

    }

    [Serializable]
    public class ShieldPU
    {
        [SerializeField]
        private float _length = 5f;

        private IEnumerator _shieldOff;

        /// <summary>
        /// A new shield restarts the time, so an earlier one's end cannot cut it short.
        /// </summary>
        public void ShieldOn(TankVisual visual)
        {
            visual.Bubble.SetActive(true);
            // Stopping the stored enumerator cancels the pending switch-off. With a 5 s length,
            // calls at 0 s and 3 s keep the bubble on until 8 s.
            if (_shieldOff != null) visual.StopCoroutine(_shieldOff);
            _shieldOff = ShieldOff(visual);
            visual.StartCoroutine(_shieldOff);
        }

        private IEnumerator ShieldOff(TankVisual visual)
        {
            yield return new WaitForSeconds(_length);
            visual.Bubble.SetActive(false);
        }
    }

    [Serializable]
    public class RocketPU
    {
        [SerializeField]
        private GameObject _rocket;
        [SerializeField]
        private Transform _shootPoint;

        private GameObject _actRocket;
        [SerializeField]
        private float _rocketLifeTime = 10f;

        public void StartRocket(AimLookAt targetAim)
        {
            _actRocket = UnityEngine.Object.Instantiate(_rocket, _shootPoint.position, _shootPoint.rotation);
            _actRocket.GetComponent<Rocket>().StartFly(targetAim);
            // The rocket is destroyed after _rocketLifeTime seconds whatever it does in flight,
            // and _actRocket refers only to the latest one.
            UnityEngine.Object.Destroy(_actRocket, _rocketLifeTime);
        }
    }

    public static class PowerUPWeights
    {
        public static byte[,] _powerUPWeights;


        /// <summary>
        /// Currently returns 0 (Null) for every place, and _powerUPWeights is not read.
        /// </summary>
        public static byte GetSomePowerUp(int place)
        {
            byte powerUp = 0;
            switch (place)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                default:
                    powerUp = 0; // no PU
                    break;
            }
            return powerUp;
        }

    }
}

public enum PUType
{
    Null,
    Speed,
    Jump,
    Bomb,
    Shield,
    Rocket_NumberOne,
    Rocket_Next,
    Rocket_3,
    Rocket_2,
    Rocket_1
}
