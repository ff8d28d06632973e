/*
 * Aims a tank's tower and cannon at a target and fires shells. StartSettings must run first: it
 * finds the Body/Tower and Body/Tower/Cannon children and copies limits, speeds and the shell
 * prefab from the config. Each Guidance call eases the tower's yaw and the cannon's pitch toward
 * the target within their borders and pulls the cannon back from recoil. Unless a shot is still
 * cooling down, Shoot pushes the cannon back, plays a sound and starts a coroutine on TankMain
 * that spawns a shell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Configurations;


[Serializable]
public class TankShooter
{
    #region privateFields

    [SerializeField, Header("Tank main script")]
    private TankMain _tankMain;

    private Vector3 _bufferVector3;

    [SerializeField, Header("Tower")]
    private Tower _tower = new Tower();

    [SerializeField, Header("Cannon")]
    private Cannon _cannon = new Cannon();
    #endregion

    #region publicMetods

    /// <summary>
    /// Начальный метод, необходимо вызывать при загрузке, при спавне игрока.
    /// </summary>
    /// <param name="selfTransform">Transform игрока</param>
    /// <param name="tankMain">Ссылка на скрипт игрока</param>
    /// <param name="cannonConfig">Конфиг данных игрока относительно вращений орудия и башни</param>
    public void StartSettings(Transform selfTransform, TankMain tankMain, CannonConfig cannonConfig)
    {
        _tankMain = tankMain;
        _tower.StartSettings(selfTransform.Find("Body").Find("Tower"), cannonConfig);
        _cannon.StartSettings(selfTransform.Find("Body").Find("Tower").Find("Cannon"), cannonConfig);
    }

    /// <summary>
    /// Метод для наведения башни и орудия, должен вызываться в FixedUpdate
    /// </summary>
    /// <param name="targetTrans">Цель, куда смотреть</param>
    /// <param name="deltaTime">Дельта-время</param>
    public void Guidance(Transform targetTrans, float deltaTime)
    {
        _tower.Guidance(targetTrans, deltaTime);
        _cannon.Guidance(targetTrans, deltaTime);
    }

    /// <summary>
    /// Метод для выстрела, производит только самый выстрел, проигрывает анимацию, создает снаряд
    /// </summary>
    public void Shoot()
    {
        _cannon.Shoot(_tankMain);
    }


    #endregion privateMetods

    #region privateClass

    [Serializable]
    public class Tower
    {
        [SerializeField, Header("Tower transform")]
        private Transform _trans;

        [SerializeField, Header("Left border angle")]
        private float _lBorder;
        [SerializeField, Header("Right border angle")]
        private float _rBorder;

        [SerializeField, Header("Speed of tower")]
        private float _speed;

        Vector3 _bufferVector3;

        public void StartSettings(Transform towerTransform, CannonConfig cannonConfig)
        {
            _trans = towerTransform;
            _lBorder = cannonConfig.LBorderTower;
            _rBorder = cannonConfig.RBorderTower;
            _speed = cannonConfig.SpeedTower;
        }
        /// <summary>
        /// Метод для наведения башни
        /// </summary>
        /// <param name="targetTrans">Цель, куда смотреть</param>
        /// <param name="deltaTime">Дельта-время</param>
        public void Guidance(Transform targetTrans, float deltaTime)
        {

            // LookAt turns the transform straight at the target only so the wanted yaw can be
            // read. The saved angles are the start of the blend, and the final assignment
            // overwrites the look.
            _bufferVector3 = _trans.localEulerAngles;
            _trans.LookAt(targetTrans);

            _bufferVector3.x = 0;
            // deltaTime * _speed is the blend fraction for each step. With a speed of 5 and a 0.02
            // s step, the tower covers a tenth of the remaining angle per call and slows as it
            // closes in; a product of 1 or more snaps straight to the target.
            _bufferVector3.y = Mathf.LerpAngle(_bufferVector3.y, _trans.localEulerAngles.y, deltaTime * _speed);
            // Angles above 180 are made negative before clamping, so 350 becomes -10, which
            // borders of -45 and 45 keep; clamping 350 itself would snap to the right border.
            if (_bufferVector3.y > 180) _bufferVector3.y -= 360;
            _bufferVector3.y = Mathf.Clamp(_bufferVector3.y, _lBorder, _rBorder);
            _bufferVector3.z = 0;


            _trans.localEulerAngles = _bufferVector3;
        }
    }

    [Serializable]
    public class Cannon
    {
        [SerializeField, Header("Cannon transform")]
        private Transform _trans;

        [SerializeField, Header("Up border angle")]
        private float _upBorder;
        [SerializeField, Header("Down border angle")]
        private float _downBorder;

        [SerializeField, Header("Speed of cannon")]
        private float _speed;

        [SerializeField, Header("Backforce")]
        private float _backForce;
        [SerializeField, Header("Backforce speed")]
        private float _backForceSpeed;

        [SerializeField, Header("Shoot point")]
        private Transform _shootPointTrans;
        [SerializeField, Header("Shoot rate")]
        private float _shootRate;
        [SerializeField, Header("Depart thing")]
        private GameObject _departThing;

        private Vector3 _startPosition;
        private Vector3 _bufferVector3;

        private System.Collections.IEnumerator _shootEnum;


        public void StartSettings(Transform cannonTrans, CannonConfig cannonConfig)
        {
            _trans = cannonTrans;
            _shootPointTrans = _trans.Find("ShootPoint");

            _startPosition = _trans.localPosition;

            _upBorder = cannonConfig.UpBorderCannon;
            _downBorder = cannonConfig.DownBorderCannon;
            _speed = cannonConfig.SpeedCannon;
            _backForce = cannonConfig.BackForce;
            _backForceSpeed = cannonConfig.BackForceSpeed;
            _shootRate = cannonConfig.ShootRate;
            _departThing = Resources.Load<GameObject>(cannonConfig.DepartName); 
        }
        /// <summary>
        /// Метод для наведения орудия
        /// </summary>
        /// <param name="targetTrans">Цель, куда смотреть</param>
        /// <param name="deltaTime">Дельта-время</param>
        public void Guidance(Transform targetTrans, float deltaTime)
        {

            _bufferVector3 = _trans.localEulerAngles;
            _trans.LookAt(targetTrans);

            _bufferVector3.x = Mathf.LerpAngle(_bufferVector3.x, _trans.localEulerAngles.x, deltaTime * _speed);
            if (_bufferVector3.x > 180) _bufferVector3.x -= 360;
            // The same wrap as the tower's, applied to pitch. Unity's positive x rotation tilts
            // the cannon down, and the clamp takes _upBorder as its minimum.
            _bufferVector3.x = Mathf.Clamp(_bufferVector3.x, _upBorder, _downBorder);
            _bufferVector3.y = 0;
            _bufferVector3.z = 0;

            _trans.localEulerAngles = _bufferVector3;

            // Recoil recovery: Shoot moves the cannon back by _backForce, and each call here pulls
            // it toward the local position saved in StartSettings by the fraction deltaTime *
            // _backForceSpeed.
            _trans.localPosition = Vector3.Lerp(_trans.localPosition, _startPosition, deltaTime * _backForceSpeed);
        }

        /// <summary>
        /// Метод для выстрела, производит только самый выстрел, проигрывает анимацию, создает снаряд
        /// </summary>
        public void Shoot(TankMain tankMain)
        {
            // _shootEnum serves as the cooldown flag. It is set here and cleared when ShootEnum
            // finishes, so calls within _shootRate seconds of a shot do nothing, with no recoil or
            // sound.
            if (_shootEnum != null) return;
            _shootEnum = ShootEnum(tankMain);
            tankMain.StartCoroutine(_shootEnum);


            _trans.position -= _trans.forward * _backForce;
            tankMain.PlayAudioShoot();
        }

        private System.Collections.IEnumerator ShootEnum(TankMain tankMain)
        {
            // The shell spawns before the first yield, so it appears during the Shoot call itself,
            // with tankMain set as its shooter.
            GameObject bullet = UnityEngine.Object.Instantiate(_departThing, _shootPointTrans.position, _shootPointTrans.rotation);
            bullet.GetComponent<Bullet>().SetShooter(tankMain);
            yield return new WaitForSeconds(_shootRate);
            _shootEnum = null;
        }
    }
    #endregion privateClass
}
