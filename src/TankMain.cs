/*
 * Runs one racing tank and plays three roles: the local player, a computer-driven bot, or a
 * network opponent mirrored from received datagrams. StartSettings must run first, because it
 * wires the rigidbody, track, HUD, shooter, mover and network singletons, and it clears _isWin so
 * that FixedUpdate starts working. On each physics step FixedUpdate drives the start countdown,
 * the rocket target markers, throttled sending and the per-role input, and then moves the tank.
 * Local tanks turn their state into a TankMaster that is sent as bytes. Shots, deaths, respawns,
 * immortality and power-ups are not sent as commands; each one bumps a byte counter, and a remote
 * copy replays any event whose counter differs from its own.
 */
using System.Collections;
using System.Collections.Generic;
using Core.ContinuousEffects;
using Core.Tank;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class TankMain : MonoBehaviour, IDamageable
{
    #region Variables

    /// <summary>
    /// Floats go over the wire as ints holding two decimal places: 12.345 becomes
    /// RoundToInt(1234.5) = 1234, and the receiver divides back to 12.34.
    /// </summary>
    private const float ACCURACY_VALUE = 100f; // Точность передачи чисел с точкой дробной части
    /// <summary>
    /// FixedUpdate sends a periodic datagram only when more than this many seconds have passed
    /// since the last SendBytes.
    /// </summary>
    private const float TIME_FOR_SEND = 0.1f; // Delay between sending datagram
    /// <summary>
    /// Scales the fixed step into the Lerp factor used by Receiving; at a 0.02 s step the factor is
    /// 0.1, so each step closes 10% of the gap to the received state.
    /// </summary>
    private const float INTERPOLATE_VALUE = 5f; // For opponent position interpolation

    [SerializeField]
    private byte _serverID;
    [SerializeField]
    private byte _tankType;
    [SerializeField]
    private byte _speedLevel;
    [SerializeField]
    private byte _handlingLevel;
    [SerializeField]
    private byte _armorLevel;
    [SerializeField]
    private byte _accelerationLevel;
    [SerializeField]
    private byte _rotStopForceLevel;
    [SerializeField]
    private byte _damageLevel;
    [SerializeField]
    private OnlineType _onlineType;

    [SerializeField]
    private GameObject _destroyedPref;

    [SerializeField]
    private TankVisual _visual;
    [SerializeField]
    private TankGameModel _gameModel;

    [Header("Power Ups")]
    [SerializeField]
    private PUType _powerUpType = PUType.Null;

    // Броня бака
    private float _maxArmor;
    private float _armor;

    // Моментальные параметры бака
    private Transform _targetTrans;
    private Transform _selfTrans;
    private Rigidbody _selfRB;
    private AudioSource _audioSource;

    // Ссылки на скрипты
    private TankShooter _shooter;
    private TankMover _mover;
    private TankCamera _camera;
    private TankBot _bot;
    private TCPConnect _connect;
    private TankManager _tankManager;
    private TrackManager _trackManager;
    private HUDDecorator _HUDDecorator;
    private TankMaster _tankMaster;

    private float some;

    // Моментальное передвижение бака
    private Transform _returnDot;
    private Vector2 _moveVector = Vector2.zero;
    /// <summary>
    /// Event counters, compared by the remote copy: [0] counts destructions, [1] checkpoint returns
    /// and [2] immortality starts. Bytes wrap from 255 to 0, which still works because only
    /// inequality is tested.
    /// </summary>
    private byte[] _actionNum = new byte[3];
    /// <summary>
    /// [0] counts main shots and [1] counts alternate shots.
    /// </summary>
    private byte[] _shootNum = new byte[2];
    /// <summary>
    /// One counter per power-up slot, in the order Speed, Jump, Bomb, Shield, Rocket_NumberOne,
    /// Rocket_Next, Rocket_3, Rocket_2, Rocket_1, which matches Receiving and ActivatePowerUp.
    /// </summary>
    private byte[] _powerUpNum = new byte[9];

    // Буфер для передачи параметров через класс TankMaster
    private Vector3 _bufferVector = new Vector3();

    // Timers
    private float _deltaTime;
    [SerializeField]
    private float _coolDownTime; // Для powerups
    private float _timer;
    private bool _startTimerDone = false;

    // Rockets
    private List<AimLookAt> _fineTargets = new List<AimLookAt>();
    private List<AimLookAt> _aimLookAts;
    [SerializeField]
    private AimLookAt _selfAimLookAt; // to avoid indicate sigth on self
    [SerializeField]
    private AimLookAt _nextAimLookAt; // indicate next tank
    [SerializeField]
    private AimLookAt _firstAimLookAt; // indicate first tank

    // Остановка
    private IEnumerator _stasis;
    // Неуязвимость
    private IEnumerator _immortal;

    private float _powerUpTimer;
    // Button presses kept by Update for the next physics step, and the frame they were last read in.
    private bool _fireDown;
    private bool _powerUpDown;
    private bool _jumpDown;
    private int _inputFrame;
    private float _powerUpCoolDown = .2f;
    /// <summary>
    /// Starts true so FixedUpdate does nothing until StartSettings clears it; it is set true again
    /// when the race is won, which also makes Destroy a no-op.
    /// </summary>
    private bool _isWin = true;

    [SerializeField]
    private bool _isOnline = true;

    #endregion

    #region Accessories

    public TankVisual Visual
    {
        get { return _visual; }
    }

    public TankGameModel GameModel
    {
        get { return _gameModel; }
    }

    #endregion

    public AimLookAt GetAim()
    {
        return _selfAimLookAt;
    }

    public void Start()
    {

    }

    #region Power Ups

    /// <summary>
    /// Returns true at most once per 5 seconds and restarts the window when it does; a call 3 s
    /// after a success returns false and leaves the timestamp unchanged.
    /// </summary>
    public bool IsCooldownPickup()
    {
        if (Time.time - _coolDownTime > 5f)
        {
            _coolDownTime = Time.time;
            return true;
        }

        return false;
    }

    public OnlineType GetOnlineType()
    {
        return _onlineType;
    }

    public void SetPowerUp(PUType powerUpType)
    {
        _powerUpType = powerUpType;
    }

    #endregion

    public float GetArmor()
    {
        return _armor;
    }

    public float GetMaxArmor()
    {
        return _maxArmor;
    }

    public void RestartScene()
    {
        ReturnToCheckPoint(false);
    }

    public void SetServerID(byte serverID)
    {
        _serverID = serverID;
    }

    public byte GetServerID()
    {
        return _serverID;
    }

    public byte GetDamageLevel()
    {
        return _damageLevel;
    }

    /// <summary>
    /// Initialises the tank; it has to run before the first FixedUpdate that matters, since nearly
    /// every reference that FixedUpdate uses is set here. The `_serverID % 10` index selects this
    /// tank's track slot; for example, ID 23 uses slot 3. GameModel.Setup must come before any read
    /// of GameModel.Config. The camera is created only for Player, the bot brain only for Bot, and
    /// Opponent gets neither. Armor starts full at the level's value, and clearing _isWin last is
    /// what enables the per-step logic.
    /// </summary>
    public void StartSettings(byte tankID,
                              byte tankType,
                              OnlineType onlineType,
                              int speedLevel,
                              int handlingLevel,
                              int armorLevel,
                              int accelerationLevel,
                              int rotStopForceLevel,
                              int damageLevel)
    {
        SetServerID(tankID);
        _HUDDecorator = SingletonMonoBehaviour<HUDDecorator>.Instance;

        _audioSource = GetComponent<AudioSource>();

        _selfTrans = transform;
        _selfRB = GetComponent<Rigidbody>();
        _targetTrans = _selfTrans.Find("Target");

        _onlineType = onlineType;

        _trackManager = FindObjectOfType<TrackManager>();
        _returnDot = _trackManager.GetActualCheckPoint(_serverID % 10);

        _selfAimLookAt = _selfTrans.GetComponentInChildren<AimLookAt>();

        _tankType = tankType;
        _speedLevel = (byte)speedLevel;
        _handlingLevel = (byte)handlingLevel;
        _armorLevel = (byte)armorLevel;
        _accelerationLevel = (byte)accelerationLevel;
        _rotStopForceLevel = (byte)rotStopForceLevel;
        _damageLevel = (byte)damageLevel;

        GameModel.Setup(tankType, speedLevel, handlingLevel, armorLevel, accelerationLevel, rotStopForceLevel);

        // Для комп и для игрока
        switch (_onlineType)
        {
            case OnlineType.Player:
                _camera = new TankCamera();
                _camera.StartSettings(transform, GameObject.FindGameObjectWithTag("MainCamera").transform, GameModel.Config.cameraData);

                _HUDDecorator.RestartGUI();

                _HUDDecorator.SetActiveWaitWindow(false);
                break;
            case OnlineType.Opponent:

                break;
            case OnlineType.Bot:
                _bot = new TankBot();
                _bot.StartSettings(_returnDot);
                break;
            default:
                print("Something wrong :(");
                break;
        }

        _shooter = new TankShooter();
        _shooter.StartSettings(_selfTrans, this, GameModel.Config.cannonData);

        _mover = new TankMover();
        _mover.StartSettings(_selfTrans, _selfRB, GameModel.Config.visualData, GameModel.Model);

        _armor = GameModel.Config.tankData.GetArmor(armorLevel);
        _maxArmor = GameModel.Config.tankData.GetArmor(armorLevel);

        _tankMaster = new TankMaster();
        _tankManager = SingletonMonoBehaviour<TankManager>.Instance;

        _connect = SingletonMonoBehaviour<TCPConnect>.Instance;

        _isWin = false;
    }

    public void PlayAudio(AudioClip clip)
    {
        _audioSource.PlayOneShot(clip);
    }

    public void PlayAudioShoot()
    {
        _audioSource.PlayOneShot(_audioSource.clip);
    }

    /// <summary>
    /// Sends the full state immediately and restarts the throttle timer, so event-driven sends from
    /// Shoot, AltShoot and similar calls also delay the next periodic send. With _isOnline false
    /// nothing is sent, and _timer is not updated.
    /// </summary>
    public void SendBytes()
    {
        if (!_isOnline)
        {
            return;
        }

        _timer = Time.time;
        MasterObjectSettings();
        _connect.SendingBytes(_tankMaster.ConvertToBytes(), _serverID);
    }

    /// <summary>
    /// Packs the rigidbody state, the aim target, the move input, all event counters and the tank's
    /// levels into the reusable TankMaster. Euler angles lie between 0 and 360, so rotations travel
    /// as 0 to 36000.
    /// </summary>
    private void MasterObjectSettings()
    {
        _tankMaster.Position_X = Mathf.RoundToInt(_selfRB.position.x * ACCURACY_VALUE);
        _tankMaster.Position_Y = Mathf.RoundToInt(_selfRB.position.y * ACCURACY_VALUE);
        _tankMaster.Position_Z = Mathf.RoundToInt(_selfRB.position.z * ACCURACY_VALUE);
        _tankMaster.Velocity_X = Mathf.RoundToInt(_selfRB.velocity.x * ACCURACY_VALUE);
        _tankMaster.Velocity_Y = Mathf.RoundToInt(_selfRB.velocity.y * ACCURACY_VALUE);
        _tankMaster.Velocity_Z = Mathf.RoundToInt(_selfRB.velocity.z * ACCURACY_VALUE);
        _tankMaster.Rotation_X = Mathf.RoundToInt(_selfRB.rotation.eulerAngles.x * ACCURACY_VALUE);
        _tankMaster.Rotation_Y = Mathf.RoundToInt(_selfRB.rotation.eulerAngles.y * ACCURACY_VALUE);
        _tankMaster.Rotation_Z = Mathf.RoundToInt(_selfRB.rotation.eulerAngles.z * ACCURACY_VALUE);
        _tankMaster.AngularVelocity_X = Mathf.RoundToInt(_selfRB.angularVelocity.x * ACCURACY_VALUE);
        _tankMaster.AngularVelocity_Y = Mathf.RoundToInt(_selfRB.angularVelocity.y * ACCURACY_VALUE);
        _tankMaster.AngularVelocity_Z = Mathf.RoundToInt(_selfRB.angularVelocity.z * ACCURACY_VALUE);
        _tankMaster.TargetPosition_X = Mathf.RoundToInt(_targetTrans.position.x * ACCURACY_VALUE);
        _tankMaster.TargetPosition_Y = Mathf.RoundToInt(_targetTrans.position.y * ACCURACY_VALUE);
        _tankMaster.TargetPosition_Z = Mathf.RoundToInt(_targetTrans.position.z * ACCURACY_VALUE);
        // A negative input wraps when cast to byte, so -0.5 becomes -50 and is stored as 206;
        // Receiving casts back through sbyte to recover -50.
        _tankMaster.MoveVector_X = (byte)Mathf.RoundToInt(_moveVector.x * ACCURACY_VALUE);
        _tankMaster.MoveVector_Y = (byte)Mathf.RoundToInt(_moveVector.y * ACCURACY_VALUE);
        _tankMaster.ActionNum_0 = _actionNum[0];
        _tankMaster.ActionNum_1 = _actionNum[1];
        _tankMaster.ActionNum_2 = _actionNum[2];
        _tankMaster.ShootNum_0 = _shootNum[0];
        _tankMaster.ShootNum_1 = _shootNum[1];
        _tankMaster.PowerUpNum_0 = _powerUpNum[0];
        _tankMaster.PowerUpNum_1 = _powerUpNum[1];
        _tankMaster.PowerUpNum_2 = _powerUpNum[2];
        _tankMaster.PowerUpNum_3 = _powerUpNum[3];
        _tankMaster.PowerUpNum_4 = _powerUpNum[4];
        _tankMaster.PowerUpNum_5 = _powerUpNum[5];
        _tankMaster.PowerUpNum_6 = _powerUpNum[6];
        _tankMaster.PowerUpNum_7 = _powerUpNum[7];
        _tankMaster.PowerUpNum_8 = _powerUpNum[8];
        _tankMaster.TankType = _tankType;
        _tankMaster.SpeedLevel = _speedLevel;
        _tankMaster.HandlingLevel = _handlingLevel;
        _tankMaster.ArmorLevel = _armorLevel;
        _tankMaster.AccelerationLevel = _accelerationLevel;
        _tankMaster.RotStopForceLevel = _rotStopForceLevel;
        _tankMaster.PowerUpType = (byte)_powerUpType;
        _tankMaster.DamageLevel = _damageLevel;
    }

    /// <summary>
    /// Moves the opponent part of the way toward the received position, velocity, rotation, angular
    /// velocity and aim target by the factor deltaTime, instead of snapping to them. It then
    /// replays every event whose counter differs from the local one. Each replayed method bumps the
    /// same local counter, so a single missed shot fires once and the counters match again. If
    /// several events were missed, one replay happens per step until they match.
    /// </summary>
    private void Receiving(TankMaster tankMaster, float deltaTime)
    {// Для оппонентов (получем DataGram и подробно его обрабатываем)

        _bufferVector.x = tankMaster.Position_X;
        _bufferVector.y = tankMaster.Position_Y;
        _bufferVector.z = tankMaster.Position_Z;
        _bufferVector /= ACCURACY_VALUE;
        _selfRB.position = Vector3.Lerp(_selfRB.position, _bufferVector, deltaTime);

        _bufferVector.x = tankMaster.Velocity_X;
        _bufferVector.y = tankMaster.Velocity_Y;
        _bufferVector.z = tankMaster.Velocity_Z;
        _bufferVector /= ACCURACY_VALUE;
        _selfRB.velocity = Vector3.Lerp(_selfRB.velocity, _bufferVector, deltaTime);

        _bufferVector.x = tankMaster.Rotation_X;
        _bufferVector.y = tankMaster.Rotation_Y;
        _bufferVector.z = tankMaster.Rotation_Z;
        _bufferVector /= ACCURACY_VALUE;
        _selfRB.rotation = Quaternion.Lerp(_selfRB.rotation, Quaternion.Euler(_bufferVector), deltaTime);

        _bufferVector.x = tankMaster.AngularVelocity_X;
        _bufferVector.y = tankMaster.AngularVelocity_Y;
        _bufferVector.z = tankMaster.AngularVelocity_Z;
        _bufferVector /= ACCURACY_VALUE;
        _selfRB.angularVelocity = Vector3.Lerp(_selfRB.angularVelocity, _bufferVector, deltaTime);

        _bufferVector.x = tankMaster.TargetPosition_X;
        _bufferVector.y = tankMaster.TargetPosition_Y;
        _bufferVector.z = tankMaster.TargetPosition_Z;
        _bufferVector /= ACCURACY_VALUE;
        _targetTrans.position = Vector3.Lerp(_targetTrans.position, _bufferVector, deltaTime);

        // The bytes are signed: steering left or reversing arrives negative.
        _moveVector.x = (sbyte)tankMaster.MoveVector_X / ACCURACY_VALUE;
        _moveVector.y = (sbyte)tankMaster.MoveVector_Y / ACCURACY_VALUE;

        _tankType = tankMaster.TankType;
        _speedLevel = tankMaster.SpeedLevel;
        _handlingLevel = tankMaster.HandlingLevel;
        _armorLevel = tankMaster.ArmorLevel;
        _accelerationLevel = tankMaster.AccelerationLevel;
        _rotStopForceLevel = tankMaster.RotStopForceLevel;

        // A differing destruction count makes this copy run Destroy, which increments
        // _actionNum[0] to match.
        if (_actionNum[0] != tankMaster.ActionNum_0)
            Destroy(1f);

        if (_actionNum[1] != tankMaster.ActionNum_1)
            ReturnToCheckPoint(true);

        if (_actionNum[2] != tankMaster.ActionNum_2)
        {
            if (_immortal != null)
            {
                StopCoroutine(_immortal);
                _immortal = null;
            }
            // Immortal increments _actionNum[2] before its first yield, so the counter matches as
            // soon as StartCoroutine returns.
            _immortal = Immortal(2f);
            StartCoroutine(_immortal);
        }

        if (_shootNum[0] != tankMaster.ShootNum_0)
            Shoot();

        if (_shootNum[1] != tankMaster.ShootNum_1)
            AltShoot();

        if (_powerUpNum[0] != tankMaster.PowerUpNum_0)
            ActivatePowerUp(PUType.Speed);

        if (_powerUpNum[1] != tankMaster.PowerUpNum_1)
            ActivatePowerUp(PUType.Jump);

        if (_powerUpNum[2] != tankMaster.PowerUpNum_2)
            ActivatePowerUp(PUType.Bomb);

        if (_powerUpNum[3] != tankMaster.PowerUpNum_3)
            ActivatePowerUp(PUType.Shield);

        if (_powerUpNum[4] != tankMaster.PowerUpNum_4)
            ActivatePowerUp(PUType.Rocket_NumberOne);

        if (_powerUpNum[5] != tankMaster.PowerUpNum_5)
            ActivatePowerUp(PUType.Rocket_Next);

        if (_powerUpNum[6] != tankMaster.PowerUpNum_6)
            ActivatePowerUp(PUType.Rocket_3);

        if (_powerUpNum[7] != tankMaster.PowerUpNum_7)
            ActivatePowerUp(PUType.Rocket_2);

        if (_powerUpNum[8] != tankMaster.PowerUpNum_8)
            ActivatePowerUp(PUType.Rocket_1);

        // The held power-up is copied directly rather than replayed, so target markers and the HUD
        // follow the remote tank's current slot.
        _powerUpType = (PUType)tankMaster.PowerUpType;
        _damageLevel = tankMaster.DamageLevel;
    }

    /// <summary>
    /// Picks the closest other tank that passes InFOV.IsInFOV with 0.75 and lies within 75 units.
    /// The old marker is hidden first. If no candidate qualifies, _nextAimLookAt keeps its previous
    /// value, because it is only overwritten when a closer candidate is found.
    /// </summary>
    private void SetNewNextTarget()
    {
        if (_nextAimLookAt != null)
        {
            _nextAimLookAt.IsShow(false, false, 5f);
        }

        _aimLookAts = _tankManager.GetTanks();
        _fineTargets.Clear();

        // Filters the tanks into _fineTargets, which is cleared and refilled on every call.
        for (int i = 0; i < _aimLookAts.Count; i++)
        {
            if (InFOV.IsInFOV(_selfTrans, _aimLookAts[i].transform, 0.75f) && InFOV.IsInDistance(_selfTrans, _aimLookAts[i].transform, 75f))
            {
                _fineTargets.Add(_aimLookAts[i]);
            }
        }

        float minDist = Mathf.Infinity;

        for (int i = 0; i < _fineTargets.Count; i++)
        {
            float pomDist = Vector3.Distance(_selfTrans.position, _fineTargets[i].transform.position);

            // The self check is needed because the manager's list includes this tank, which would
            // otherwise always be the nearest at distance 0.
            if (pomDist < minDist && _fineTargets[i] != _selfAimLookAt)
            {
                minDist = pomDist;
                _nextAimLookAt = _fineTargets[i];
            }
        }
    }

    /// <summary>
    /// Order matters within each step: countdown first, then markers, aim, network send, per-role
    /// control and finally movement. Movement and bot actions are gated on _startTimerDone, so
    /// tanks stay in place during the countdown.
    /// </summary>
    void FixedUpdate()
    {
        if (_isWin) // IF WON
        {
            return;
        }

        // Timer
        _HUDDecorator.SetStartTimerText(_HUDDecorator.GetTimeSinceStartRace(), _onlineType);

        if (!_startTimerDone) // When start timer is done
        {
            // SetStartTimerText returns true while the countdown is still running, so
            // _startTimerDone flips to true on the first step where it reports done.
            _startTimerDone = !_HUDDecorator.SetStartTimerText(_HUDDecorator.GetTimeSinceStartRace(), _onlineType);

            if (_immortal != null)
            {
                StopCoroutine(_immortal);
                _immortal = null;
            }
            // Restarted on every countdown step, including the step where the countdown ends, so
            // the tank stays blinking and immortal for 2 s after the start.
            _immortal = Immortal(2f);
            StartCoroutine(_immortal);
        }

        // A held Rocket_NumberOne keeps a marker on the current leader, and the marker moves when
        // the leader changes. A held Rocket_Next re-selects the nearest visible tank every step.
        // Holding anything else hides and releases both markers.
        if (_powerUpType == PUType.Rocket_NumberOne)
        {
            if (_firstAimLookAt != _trackManager.GetFirstTank())
            {
                if (_firstAimLookAt != null)
                {
                    _firstAimLookAt.IsShow(false, false, 5f);
                }
                _firstAimLookAt = _trackManager.GetFirstTank();
            }

            if (_firstAimLookAt != null)
            {
                _firstAimLookAt.IsShow(true, false, 5f);
            }
        }
        else if (_powerUpType == PUType.Rocket_Next)
        {
            SetNewNextTarget();

            if (_nextAimLookAt != null)
            {
                _nextAimLookAt.IsShow(true, false, 5f);
            }
        }
        else
        {
            if (_nextAimLookAt != null)
            {
                _nextAimLookAt.IsShow(false, false, 5f);
                _nextAimLookAt = null;
            }
            if (_firstAimLookAt != null)
            {
                _firstAimLookAt.IsShow(false, false, 5f);
                _firstAimLookAt = null;
            }
        }

        _deltaTime = Time.fixedDeltaTime;

        _shooter.Guidance(_targetTrans, _deltaTime);

        // Opponents only receive; player and bot tanks send state at most every TIME_FOR_SEND
        // seconds, not counting event-driven sends.
        if (_onlineType != OnlineType.Opponent)
            if (Time.time - _timer > TIME_FOR_SEND)
            {
                SendBytes();
            }

        switch (_onlineType)
        {
            case OnlineType.Player:
                _camera.Pursuite(_deltaTime);
                _HUDDecorator.SetHealthBar(_armor / _maxArmor);
                _HUDDecorator.SetTimeRace(_deltaTime);
                _HUDDecorator.SetNewPowerUp(_powerUpType);

                if (_startTimerDone)
                {
                    InputButtons();
                }
                break;
            case OnlineType.Opponent:
                // Reads the latest datagram stored for this server ID and interpolates toward it
                // with the scaled factor.
                Receiving(_tankManager.Receiving(_serverID), _deltaTime * INTERPOLATE_VALUE);
                break;
            case OnlineType.Bot:
                if (_startTimerDone)
                {
                    _moveVector = _bot.GetNewMoving(_selfTrans);
                }

                // A stuck bot is sent back to its checkpoint, which costs it 10% of its maximum
                // armor.
                if (_bot.CheckStuck(_selfRB) && _startTimerDone)
                {
                    ReturnToCheckPoint(true);
                }

                if (_bot.CheckTarget(15f, _selfTrans) && _startTimerDone)
                {
                    Shoot();
                }

                // The bot uses whatever it holds; with PUType.Null ActivatePowerUp does nothing.
                if (_bot.CheckPowerUp())
                {
                    ActivatePowerUp(_powerUpType);
                }
                break;
            default:
                print("Something wrong :(");
                break;
        }

        if (_startTimerDone)
        {
            // The second argument is true for player and bot tanks and false for opponents.
            _mover.Move(_moveVector, OnlineType.Opponent != _onlineType, _deltaTime, GameModel.Variables, GameModel.Config.tankData);
        }
    }

    private void SetMoveVector(Vector2 newVector)
    {
        _moveVector = newVector;
    }

    /// <summary>
    /// Blocked while the countdown is still running, so a press or bot decision during the
    /// countdown neither fires nor changes the shot counter. A successful shot increments
    /// _shootNum[0] and is sent immediately.
    /// </summary>
    private void Shoot()
    {
        // Timer
        if (_HUDDecorator.SetStartTimerText(_HUDDecorator.GetTimeSinceStartRace(), _onlineType))
        {
            return;
        }

        _shooter.Shoot();
        _shootNum[0]++;
        if (_onlineType != OnlineType.Opponent)
            SendBytes();
    }

    /// <summary>
    /// Unlike Shoot, this does not check the countdown. It counts into _shootNum[1] so that
    /// Receiving replays it as an alternate shot.
    /// </summary>
    private void AltShoot()
    {
        _shooter.Shoot();
        _shootNum[1]++;
        if (_onlineType != OnlineType.Opponent)
            SendBytes();
    }

    /// <summary>
    /// Ignored while the shield bubble is visible. It is also ignored on opponent copies, whose
    /// destruction arrives through _actionNum[0] instead of being computed locally. Reaching 0 or
    /// less destroys the tank for 1 s; for example, 5 armor taking 8 damage gives -3.
    /// </summary>
    public void Damage(float damageTaken)
    {
        if (Visual.Bubble.activeSelf || _onlineType == OnlineType.Opponent)
        {
            return;
        }

        _armor -= damageTaken;

        if (_armor <= 0)
        {
            Destroy(1f);
        }
    }

    /// <summary>
    /// Keeps armor between 0 and the maximum; 90 of 100 healed by 30 becomes 100.
    /// </summary>
    public void Health(float health)
    {
        _armor = Mathf.Clamp(_armor + health, 0, _maxArmor);
    }

    /// <summary>
    /// Removes temporary speed bonuses, refills armor on local tanks, leaves a wreck prefab at the
    /// current pose and restarts stasis for lifeTime seconds. The tank then reappears at its
    /// checkpoint. The counter increment lets remote copies replay the destruction.
    /// </summary>
    public void Destroy(float lifeTime)
    {
        if (_isWin)
        {
            return;
        }

        _gameModel.Variables.AddSpeedMove = 0f;
        _gameModel.Variables.AddSpeedMoveMax = 0f;
        _gameModel.Variables.AddSpeedRot = 0f;
        _gameModel.Variables.AddSpeedRotMax = 0f;

        if (_onlineType != OnlineType.Opponent)
            _armor = _maxArmor;

        Instantiate(_destroyedPref, _selfTrans.position, _selfTrans.rotation);

        if (_stasis != null)
        {
            StopCoroutine(_stasis);
            _stasis = null;
        }
        _stasis = Stasis(lifeTime);
        StartCoroutine(_stasis);

        _actionNum[0]++;
    }

    /// <summary>
    /// Cancels immortality, hides the tank, moves its colliders to layer 10 and disables them, and
    /// freezes physics. The held power-up is set aside, so it cannot be fired and its marker is
    /// hidden during stasis. After the wait, everything is restored to layer 9 and visible. _stasis
    /// is cleared before ReturnToCheckPoint, so the respawn can grant immortality.
    /// </summary>
    IEnumerator Stasis(float stasisTime)
    {

        if (_immortal != null)
        {
            StopCoroutine(_immortal);
            _immortal = null;
        }

        for (int i = 0; i < Visual.Meshes.Length; i++)
        {
            Visual.Meshes[i].enabled = false;
        }
        for (int i = 0; i < Visual.Colliders.Length; i++)
        {
            Visual.Colliders[i].gameObject.layer = 10;
            Visual.Colliders[i].enabled = false;
        }
        _selfRB.isKinematic = true;

        PUType localType = _powerUpType;
        _powerUpType = PUType.Null;
        yield return new WaitForSeconds(stasisTime);

        for (int i = 0; i < Visual.Meshes.Length; i++)
        {
            Visual.Meshes[i].enabled = true;
        }
        for (int i = 0; i < Visual.Colliders.Length; i++)
        {
            Visual.Colliders[i].gameObject.layer = 9;
            Visual.Colliders[i].enabled = true;
        }

        _selfRB.isKinematic = false;
        _powerUpType = localType;
        _stasis = null;
        ReturnToCheckPoint(false);
    }

    /// <summary>
    /// Puts the colliders on layer 10 and toggles mesh visibility every 0.15 s until immortalTime
    /// has passed; 2 s gives about 13 toggles. It then restores layer 9 and visible meshes. When
    /// stopped with StopCoroutine, this final restore does not run. Each shown caller that stops it
    /// either starts a new Immortal or, in Stasis, sets the layers itself.
    /// </summary>
    IEnumerator Immortal(float immortalTime)
    {
        _actionNum[2]++;
        float startTime = Time.time;

        for (int i = 0; i < Visual.Colliders.Length; i++)
        {
            Visual.Colliders[i].gameObject.layer = 10;
        }

        while (Time.time - startTime < immortalTime)
        {
            yield return new WaitForSeconds(.15f);

            for (int i = 0; i < Visual.Meshes.Length; i++)
            {
                Visual.Meshes[i].enabled = !Visual.Meshes[i].enabled;
            }
        }

        for (int i = 0; i < Visual.Colliders.Length; i++)
        {
            Visual.Colliders[i].gameObject.layer = 9;
        }

        for (int i = 0; i < Visual.Meshes.Length; i++)
        {
            Visual.Meshes[i].enabled = true;
        }
    }

    /// <summary>
    /// Teleports to the stored checkpoint with all motion zeroed, may grant respawn immortality,
    /// counts the return, and then applies an optional penalty.
    /// </summary>
    public void ReturnToCheckPoint(bool isDamage)
    {
        _selfRB.velocity = Vector3.zero;
        _selfRB.angularVelocity = Vector3.zero;
        _selfRB.position = _returnDot.position;
        _selfRB.rotation = _returnDot.rotation;

        // Respawn immortality is granted only while armor is above 10% of the maximum and the tank
        // is not in stasis, and opponents never start it locally.
        if (_onlineType != OnlineType.Opponent)
            if (_armor > _maxArmor / 10f && _stasis == null)
            {
                if (_immortal != null)
                {
                    StopCoroutine(_immortal);
                    _immortal = null;
                }
                _immortal = Immortal(2f);
                StartCoroutine(_immortal);
            }
        _actionNum[1]++;

        // The penalty is 10% of maximum armor: with a maximum of 100, 15 armor gains immortality
        // and drops to 5. At exactly 10, no immortality is granted, the 10 damage leaves 0, and
        // Destroy follows unless the shield bubble is up.
        if (isDamage)
        {
            Damage(_maxArmor / 10f);
        }
    }

    /// <summary>
    /// Uses the held power-up once, clears or advances the slot, and bumps that type's counter so
    /// remote copies replay it. Rocket_3 steps to Rocket_2, then Rocket_1, then Null, giving three
    /// small rockets over three activations. Null does nothing and changes no counter.
    /// </summary>
    public void ActivatePowerUp(PUType type)
    {
        switch (type)
        {
            case PUType.Null:
                break;
            case PUType.Speed:
                SingletonMonoBehaviour<ContinuousEffectsController>.Instance.AddEffect(ContinuousEffectsFactory.GetEffect(ContinuousEffectType.Speed, _selfTrans, 2f));
                _powerUpType = PUType.Null;
                _powerUpNum[0]++;
                break;
            case PUType.Jump:
                ImmedEffect(type);
                _powerUpType = PUType.Null;
                _powerUpNum[1]++;
                break;
            case PUType.Bomb:
                ImmedEffect(type);
                _powerUpType = PUType.Null;
                _powerUpNum[2]++;
                break;
            case PUType.Shield:
                SingletonMonoBehaviour<ContinuousEffectsController>.Instance.AddEffect(ContinuousEffectsFactory.GetEffect(ContinuousEffectType.Shield, _selfTrans, 5f));
                _powerUpType = PUType.Null;
                _powerUpNum[3]++;
                break;
            case PUType.Rocket_NumberOne:
                ImmedEffect(type);
                _powerUpType = PUType.Null;
                _powerUpNum[4]++;
                break;
            case PUType.Rocket_Next:
                ImmedEffect(type);
                _powerUpType = PUType.Null;
                _powerUpNum[5]++;
                break;
            case PUType.Rocket_3:
                ImmedEffect(type);
                _powerUpType = PUType.Rocket_2;
                _powerUpNum[6]++;
                break;
            case PUType.Rocket_2:
                ImmedEffect(type);
                _powerUpType = PUType.Rocket_1;
                _powerUpNum[7]++;
                break;
            case PUType.Rocket_1:
                ImmedEffect(type);
                _powerUpType = PUType.Null;
                _powerUpNum[8]++;
                break;
        }
    }

    public Transform GetSelfTransform()
    {
        return _selfTrans;
    }

    /// <summary>
    /// Applies effects that happen at once, unlike the Speed and Shield effects that
    /// ActivatePowerUp hands to the continuous effects controller. Prefabs are loaded from
    /// Resources by path, and spawn points are looked up by child name under the tank.
    /// </summary>
    public void ImmedEffect(PUType type)
    {
        switch (type)
        {
            case PUType.Jump:
                // A single AddForce in the default force mode, applied during the step it is
                // called in.
                _selfRB.AddForce(Vector3.up * 40000f);
                break;
            case PUType.Bomb:
                var bomb = Resources.Load<GameObject>("PowerUps/BombMain");
                var bombPos = _selfTrans.Find("PlantPoint");
                Instantiate(bomb, bombPos.position, bombPos.rotation);
                break;
            case PUType.Rocket_NumberOne:
                var rocketshootpoint = _selfTrans.Find("Body").Find("Tower").Find("Cannon").Find("ShootPoint");
                var rocket = Instantiate(Resources.Load<GameObject>("PowerUps/RocketBig"), rocketshootpoint.position, rocketshootpoint.rotation);
                // The big rocket flies toward whichever tank the track manager currently registers
                // as first, and the leader marker is shown in its alternate state.
                rocket.GetComponent<Rocket>().StartFly(_trackManager.GetFirstTank());
                if (_firstAimLookAt != null)
                {
                    _firstAimLookAt.IsShow(true, true, 15f);
                }
                // This two-argument call resolves to Unity's Object.Destroy and removes the rocket
                // after 10 s; it is not the tank's own Destroy(float).
                Destroy(rocket, 10f);
                // Cleared so that FixedUpdate fetches the leader again if another Rocket_NumberOne
                // is picked up.
                _firstAimLookAt = null;
                break;
            case PUType.Rocket_Next:
                rocketshootpoint = _selfTrans.Find("Body").Find("Tower").Find("Cannon").Find("ShootPoint");
                rocket = Instantiate(Resources.Load<GameObject>("PowerUps/RocketMiddle"), rocketshootpoint.position, rocketshootpoint.rotation);
                if (_nextAimLookAt != null)
                {
                    _nextAimLookAt.IsShow(true, true, 15f);
                }
                // May be null when no tank was selected as next.
                rocket.GetComponent<Rocket>().StartFly(_nextAimLookAt);
                _nextAimLookAt = null;
                Destroy(rocket, 10f);
                break;
            case PUType.Rocket_3:
                rocketshootpoint = _selfTrans.Find("Body").Find("Tower").Find("Cannon").Find("ShootPoint");
                rocket = Instantiate(Resources.Load<GameObject>("PowerUps/RocketSmall"), rocketshootpoint.position, rocketshootpoint.rotation);
                // Small rockets are launched without a target.
                rocket.GetComponent<Rocket>().StartFly(null);
                Destroy(rocket, 10f);
                break;
            case PUType.Rocket_2:
                rocketshootpoint = _selfTrans.Find("Body").Find("Tower").Find("Cannon").Find("ShootPoint");
                rocket = Instantiate(Resources.Load<GameObject>("PowerUps/RocketSmall"), rocketshootpoint.position, rocketshootpoint.rotation);
                rocket.GetComponent<Rocket>().StartFly(null);
                Destroy(rocket, 10f);
                break;
            case PUType.Rocket_1:
                rocketshootpoint = _selfTrans.Find("Body").Find("Tower").Find("Cannon").Find("ShootPoint");
                rocket = Instantiate(Resources.Load<GameObject>("PowerUps/RocketSmall"), rocketshootpoint.position, rocketshootpoint.rotation);
                rocket.GetComponent<Rocket>().StartFly(null);
                Destroy(rocket, 10f);
                break;
        }
    }

    public Rigidbody GetRigidBody()
    {
        return _selfRB;
    }

    /// <summary>
    /// Reacts only to checkpoints in this tank's own slot list. When the round count exceeds 3, the
    /// race is won: per-step logic stops and, for the player, the win menu opens. The return point
    /// then advances, the bot gets its next target, and the HUD shows laps and place. A tank that
    /// is first registers itself as the leader targeted by Rocket_NumberOne.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CheckPoint") && _trackManager.IsMyList(_serverID % 10, other.transform))
        {
            if (_trackManager.GetMyRounds(_serverID % 10) > 3)
            {
                _isWin = true;
                if (_onlineType == OnlineType.Player)
                {
                    // Activate win scene!
                    SingletonMonoBehaviour<MenuManager>.Instance.ShowMenu((int)MenuID.WinWindow);
                }
            }

            // Processing continues after a win, so the final checkpoint still updates the return
            // point and HUD.
            _returnDot = _trackManager.RefreshCheckPoints(_serverID % 10, false);
            if (_onlineType == OnlineType.Bot)
            {
                _bot.SetCheckPoint(_trackManager.RefreshCheckPoints(_serverID % 10, true));
            }
            if (_onlineType == OnlineType.Player)
            {
                _HUDDecorator.SetFinalRounds(_trackManager.GetMyRounds(_serverID % 10));
                _HUDDecorator.SetPlace(_trackManager.GetMyPlace(_serverID % 10));
            }

            if (_trackManager.GetMyPlace(_serverID % 10) == 1)
            {
                _trackManager.SetFirstTank(_selfAimLookAt);
            }
        }
    }

    #region Buttons controller

    /// <summary>
    /// A button press lasts one frame, which may hold no physics step: it is kept here for the
    /// next InputButtons, unless InputButtons has already read it in this frame.
    /// </summary>
    void Update()
    {
        // Update runs after the frame's physics steps, so skipping the frame in which InputButtons
        // already ran keeps a handled press from being stored again and fired twice.
        if (!_startTimerDone || _inputFrame == Time.frameCount) return;
        _fireDown |= Input.GetButtonDown("Fire") || CrossPlatformInputManager.GetButtonDown("Fire");
        _powerUpDown |= Input.GetButtonDown("PowerUp") || CrossPlatformInputManager.GetButtonDown("PowerUp");
        _jumpDown |= Input.GetButtonDown("Jump") || CrossPlatformInputManager.GetButtonDown("Jump");
    }

    /// <summary>
    /// Опрос кнопок
    /// </summary>
    private void InputButtons()
    {
        _inputFrame = Time.frameCount;

        if ((InputType)_HUDDecorator.GetInputType() == InputType.Buttons)
        {
            SetMoveVector(new Vector2(Input.GetAxis("Horizontal") + CrossPlatformInputManager.GetAxis("Horizontal"), 1f));
        }
        else
        {
            SetMoveVector(new Vector2(Mathf.Clamp(Input.acceleration.x, -1f, 1f), 1f));
        }

        if ((_fireDown || Input.GetButtonDown("Fire") || CrossPlatformInputManager.GetButtonDown("Fire")))
        {
            Shoot();
        }

        if ((_powerUpDown || Input.GetButtonDown("PowerUp") || CrossPlatformInputManager.GetButtonDown("PowerUp")) && Time.time - _powerUpTimer > _powerUpCoolDown)
        {
            _powerUpTimer = Time.time;
            ActivatePowerUp(_powerUpType);
        }

        if (_jumpDown || Input.GetButtonDown("Jump") || CrossPlatformInputManager.GetButtonDown("Jump"))
        {
            ReturnToCheckPoint(true);
        }
        // The stored presses are cleared once handled, so each press acts at most once.
        _fireDown = false;
        _powerUpDown = false;
        _jumpDown = false;
    }

    #endregion

    /// <summary>
    /// These setters forward to the mover, except Set_RBWeight, which changes the rigidbody mass
    /// directly.
    /// </summary>
    public void Set_speedMoveMaxAct(float value)
    {
        _mover.Set_speedMoveMaxAct(value);
    }

    public void Set_speedMoveAct(float value)
    {
        _mover.Set_speedMoveAct(value);
    }

    public void Set_speedRotMaxAct(float value)
    {
        _mover.Set_speedRotMaxAct(value);
    }

    public void Set_speedRotAct(float value)
    {
        _mover.Set_speedRotAct(value);
    }

    public void Set_rotStopForce(float value)
    {
        _mover.Set_rotStopForce(value);
    }

    public void Set_RBWeight(float value)
    {
        _selfRB.mass = value;
    }
}
