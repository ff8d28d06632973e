using System;
using UnityEngine;
using Core.Configurations;

/// <summary>
/// Drives the tank body through its Rigidbody and animates tracks and hull sway. StartSettings must
/// run before Move.
/// </summary>
[Serializable]
public class TankMover
{

    #region privateFields

    [SerializeField, Header("Transform of tank")]
    private Transform _selfTrans;

    [SerializeField, Header("RigidBody of tank")]
    private Rigidbody _selfRB;
    [SerializeField, Header("MAX move speed"), Range(0f, 25f)]
    private float _speedMoveMax;
    [SerializeField, Header("speed of move change"), Range(50000f, 1000000f)]
    private float _speedMove;

    [SerializeField, Header("MAX rotation speed"), Range(0f, 10f)]
    private float _speedRotMax;
    [SerializeField, Header("speed of rotation change"), Range(50000f, 1000000f)]
    private float _speedRot;

    [SerializeField, Header("Center of mass")]
    private Vector3 _centerMass;

    [SerializeField, Header("Trucks")]
    private Truck[] _trucks;
    [SerializeField, Header("Body")]
    private Body _body;

    /// <summary>
    /// Without SerializeField this private field is not stored by Unity. It gets its value only
    /// from StartSettings or Set_rotStopForce.
    /// </summary>
    [Header("Rot stop force"), Range(0, 1f)]
    private float _rotStopForce;

    #endregion

    #region privateFields

    private float _speedMoveMaxAct;
    private float _speedMoveMaxAdd;
    private float _speedMoveAct;
    private float _speedMoveAdd;

    private float _speedRotMaxAct;
    private float _speedRotMaxAdd;
    private float _speedRotAct;
    private float _speedRotAdd;

    private Vector3 _actSpeed;
    private Vector3 _oldSpeed;
    private Vector3 _deltaSpeed;

    bool _isFly;
    int _incrementI;

    float _bufferFloat;

    #endregion

    #region publicMetods

    /// <summary>
    /// Начальный метод, необходимо вызывать при загрузке, при спавне игрока.
    /// </summary>
    /// <param name="selfTransform">Transform у игрока</param>
    /// <param name="selfRB">RigidBody игрока</param>
    /// <param name="visualConfig">Конфиг с данными положений элементов при триггере</param>
    /// <param name="tankModel">Модель танка</param>
    public void StartSettings(Transform selfTransform, Rigidbody selfRB, VisualConfig visualConfig, TankModel tankModel)
    {
        _selfTrans = selfTransform;
        _selfRB = selfRB;
        _speedMoveMax = tankModel.Speed;
        _speedMove = tankModel.Acceleration;
        _speedRotMax = tankModel.RotationSpeed;
        _speedRot = tankModel.AccelerationRotation;
        _rotStopForce = tankModel.RotStopForce;

        _body = new Body();
        _body.StartSettings(_selfTrans.Find("Body"), visualConfig);

        Transform buffer = _selfTrans.Find("CollidersAndDots");
        Transform rightRay = buffer.Find("RightRayDot");
        Transform leftRay = buffer.Find("LeftRayDot");

        // Always four tracks. Slots 2 and 3 are rear tracks that may be absent, and then they
        // still cast ground rays from the shared side dots but skip texture scrolling.
        _trucks = new Truck[4];
        _trucks[0] = new Truck();
        Transform truckRight = _selfTrans.Find("Track_R");
        // Models name the front or only track either Track_R or Track_R_F. If neither exists,
        // GetComponent throws here.
        if (truckRight == null) truckRight = _selfTrans.Find("Track_R_F");
        _trucks[0].StartSettings(rightRay, truckRight.GetComponent<MeshRenderer>(), visualConfig.LenghtOfRayRight, visualConfig.InverseRight, visualConfig.NumOfMaterial);

        _trucks[1] = new Truck();
        Transform truckLeft = _selfTrans.Find("Track_L");
        if (truckLeft == null) truckLeft = _selfTrans.Find("Track_L_F");
        _trucks[1].StartSettings(leftRay, truckLeft.GetComponent<MeshRenderer>(), visualConfig.LenghtOfRayLeft, visualConfig.InverseLeft, visualConfig.NumOfMaterial);


        _trucks[2] = new Truck();
        Transform twoWheelTruckRight = _selfTrans.Find("Track_R_B");
        if (twoWheelTruckRight != null) _trucks[2].StartSettings(rightRay, twoWheelTruckRight.GetComponent<MeshRenderer>(), visualConfig.LenghtOfRayRight, visualConfig.InverseRight, visualConfig.NumOfMaterial);
        else _trucks[2].StartSettings(rightRay, null, 0f, 0f, 0);
        _trucks[3] = new Truck();
        Transform twoWheelTruckLeft = _selfTrans.Find("Track_L_B");
        if (twoWheelTruckLeft != null) _trucks[3].StartSettings(leftRay, twoWheelTruckLeft.GetComponent<MeshRenderer>(), visualConfig.LenghtOfRayLeft, visualConfig.InverseLeft, visualConfig.NumOfMaterial);
        else _trucks[3].StartSettings(leftRay, null, 0f, 0f, 0);
    }

    /// <summary>
    /// Метод, который вызывается на FixedUpdate, служит для перемещения танка и задания движений друзлей и гусениц.
    /// </summary>
    /// <param name="moveVector">Вектор направляют движения</param>
    /// <param name="isMove">Если false - объект загружается, ничего не делаем</param>
    /// <param name="deltaTime">Время между фиксед апдейтами</param>
    /// <param name="tankVars">Бонусные переменные от бустов</param>
    /// <param name="tankConfig">Конфиг танков с данными по их MIN и MAX скоростям, ускорениям и тд</param>
    public void Move(Vector2 moveVector, bool isMove, float deltaTime, TankVariables tankVars, TankConfig tankConfig)
    {

        _actSpeed = _selfTrans.InverseTransformDirection(_selfRB.velocity);
        // Local-space acceleration, for example a forward speed going from 2 to 2.5 over 0.02 s
        // gives 25 on z. deltaTime must be nonzero.
        _deltaSpeed = (_actSpeed - _oldSpeed) / deltaTime;//Изменение скорости в трансформах этого объекта, расчитывается на основе предыдущей позиции
        _oldSpeed = _actSpeed;

        _body.Springs(_deltaSpeed, deltaTime);//Расчет наклонов корпуса
        for (_incrementI = 0; _incrementI < _trucks.Length; _incrementI++)
        {
            _trucks[_incrementI].TruckRot(moveVector, deltaTime);
        }
        // Reapplied every step so a value changed in the inspector takes effect on the next
        // physics tick.
        _selfRB.centerOfMass = _centerMass;

        // Visuals above still update while loading. Only the forces below are skipped.
        if (!isMove) return;
        // The tank counts as grounded if any single track ray hits. The loop breaks on the first
        // grounded one, and _isFly stays true only when all four are in the air.
        for (_incrementI = 0; _incrementI < _trucks.Length; _incrementI++)
        {
            _isFly = _trucks[_incrementI].isFly();
            if (!_isFly) break;
        }
        if (_isFly) return;


        // Negative boosts are ignored, so a bonus can only raise a value before it is clamped to
        // the config range.
        _speedMoveMaxAct = _speedMoveMax + (tankVars.AddSpeedMoveMax < 0 ? 0 : tankVars.AddSpeedMoveMax);
        _speedMoveMaxAct = Mathf.Clamp(_speedMoveMaxAct, tankConfig.MinSpeed, tankConfig.MaxSpeed);

        _speedMoveAct = _speedMove + (tankVars.AddSpeedMove < 0 ? 0 : tankVars.AddSpeedMove);
        _speedMoveAct = Mathf.Clamp(_speedMoveAct, tankConfig.MinAcceleration, tankConfig.MaxAcceleration);


        _bufferFloat = _selfTrans.InverseTransformDirection(_selfRB.velocity).z;
        // Comparing squares checks the absolute speed in both directions. When the limit is
        // exceeded, no force is added at all, including braking.
        if (_bufferFloat * _bufferFloat < _speedMoveMaxAct * _speedMoveMaxAct)//Можем ускоряться
            _selfRB.AddForce(_selfTrans.forward * moveVector.y * (1f - Mathf.Abs(moveVector.x * _rotStopForce)) * _speedMoveAct * deltaTime);


        _speedRotMaxAct = _speedRotMax + (tankVars.AddSpeedRotMax < 0 ? 0 : tankVars.AddSpeedRotMax);
        _speedRotMaxAct = Mathf.Clamp(_speedRotMaxAct, tankConfig.MinRotation, tankConfig.MaxRotation);

        _speedRotAct = _speedRot + (tankVars.AddSpeedRot < 0 ? 0 : tankVars.AddSpeedRot);
        _speedRotAct = Mathf.Clamp(_speedRotAct, tankConfig.MinAccelerationRotation, tankConfig.MaxAccelerationRotation);

        _bufferFloat = _selfTrans.InverseTransformDirection(_selfRB.angularVelocity).y;
        if (_bufferFloat * _bufferFloat < _speedRotMaxAct * _speedRotMaxAct)
            _selfRB.AddTorque(_selfTrans.up * moveVector.x * _speedRotAct * deltaTime);
    }

    /// <summary>
    /// Метод для ускоренного добавления максимальной скорости со стороны
    /// </summary>
    public void Set_speedMoveMaxAct(float value)
    { _speedMoveMaxAct = value; }

    /// <summary>
    /// Метод для ускоренного добавления ускорения со стороны
    /// </summary>
    public void Set_speedMoveAct(float value)
    { _speedMoveAct = value; }

    /// <summary>
    /// Метод для ускоренного добавления максимальной скорости поворота со стороны
    /// </summary>
    public void Set_speedRotMaxAct(float value)
    { _speedRotMaxAct = value; }

    /// <summary>
    /// Метод для ускоренного добавления ускорения поворота со стороны
    /// </summary>
    public void Set_speedRotAct(float value)
    { _speedRotAct = value; }

    public void Set_rotStopForce(float value)
    { _rotStopForce = value; }

    #endregion privateMetods

    #region privateClasses

    [Serializable]
    public class Truck
    {

        [SerializeField, Header("Offset of ray")]
        private Transform _originOfRayTrans;

        [SerializeField, Header("Lenght of ray"), Range(0.1f, 2f)]
        private float _lenghtOfRay;

        [SerializeField, Header("Truck MeshRenderer")]
        private MeshRenderer _meshRenderer;

        [SerializeField, Header("Direction of truck"), Range(-1f, 1f)]
        private float _inverse;
        [SerializeField, Header("Num of material"), Range(0f, 1f)]
        private int _numOfMaterial;

        Ray _ray;
        /// <summary>
        /// A zero ray length makes isFly report airborne for that track.
        /// </summary>
        public void StartSettings(Transform originOfRayTrans, MeshRenderer meshRenderer, float lenghtOfRay, float inverse, int numOfMat)
        {
            _originOfRayTrans = originOfRayTrans;
            _meshRenderer = meshRenderer;
            _lenghtOfRay = lenghtOfRay;
            _inverse = inverse;
            _numOfMaterial = numOfMat;
        }

        /// <summary>
        /// Метод для перемещения гусениц
        /// </summary>
        public void TruckRot(Vector2 moveVector, float deltaTime)
        {
            if (_meshRenderer != null)
            {
                // The texture offset accumulates each step. Forward motion and turning scroll the
                // sides oppositely through _inverse (+1 or -1).
                moveVector.y = _meshRenderer.materials[_numOfMaterial].GetTextureOffset("_ColorTexture").y - (moveVector.x * _inverse - moveVector.y) * deltaTime;
                // Tracks scroll only along V.
                moveVector.x = 0;

                // Each materials access returns a per-renderer instance array, so all four maps
                // get the same offset to stay aligned.
                _meshRenderer.materials[_numOfMaterial].SetTextureOffset("_ColorTexture", moveVector);
                _meshRenderer.materials[_numOfMaterial].SetTextureOffset("_BlendTex", moveVector);
                _meshRenderer.materials[_numOfMaterial].SetTextureOffset("_BumpMap", moveVector);
                _meshRenderer.materials[_numOfMaterial].SetTextureOffset("_BlendBump", moveVector);
            }
        }


        /// <summary>
        /// Метод для проверки левитации танка. Испускает луч. 
        /// </summary>
        /// <returns> true -  является левитирующим, false  - не является</returns>
        public bool isFly()
        {
            _ray.origin = _originOfRayTrans.position;
            _ray.direction = -_originOfRayTrans.up;
            // Layer mask 9 is binary 1001, which means layers 0 and 3 count as ground.
            return !Physics.Raycast(_ray, _lenghtOfRay, 8 + 1);
        }

    }

    [Serializable]
    public class Body
    {
        [SerializeField, Header("Body transform")]
        private Transform _bodyTransform;
        [SerializeField, Header("Lenght of springs")]
        private Vector3 _lenghOfSprings;
        [SerializeField, Header("Power of springs")]
        private float _powerOfSprings;

        private Vector3 _startPosition;//Локальная позиция Корпуса относительно центра масс

        /// <summary>
        /// Начальный метод, необходимо вызывать при загрузке, при спавне игрока.
        /// </summary>
        /// <param name="bodyTransform">Transform корпуса</param>
        /// <param name="config">Конфиг с силой и длиной пружин по осям</param>
        public void StartSettings(Transform bodyTransform, VisualConfig config)
        {
            _bodyTransform = bodyTransform;
            _startPosition = _bodyTransform.localPosition;
            _lenghOfSprings = new Vector3(config.LenghOfSpringsX, config.LenghOfSpringsY, config.LenghOfSpringsZ);
            _powerOfSprings = config.PowerOfSprings;
        }
        /// <summary>
        /// Метод для добавления в корпус эффекта его движений по инерции
        /// </summary>
        /// <param name="deltaSpeed">Изменение скорости относительно предыдущего обновления </param>
        /// <param name="deltaTime">Разница между кадрами</param>
        public void Springs(Vector3 deltaSpeed, float deltaTime)
        {
            // The hull shifts opposite to acceleration, scaled per axis by spring length, so
            // braking tips it forward.
            deltaSpeed.x = -deltaSpeed.x * _lenghOfSprings.x;
            deltaSpeed.y = -deltaSpeed.y * _lenghOfSprings.y;
            deltaSpeed.z = -deltaSpeed.z * _lenghOfSprings.z;//Силы, с которыми объект будет перемещаться для того, чтоы создать эффект инерционности
            _bodyTransform.localPosition += deltaSpeed;

            deltaTime *= _powerOfSprings;
            // This then eases it back to the rest position at a rate of powerOfSprings * deltaTime
            // per step.
            _bodyTransform.localPosition = Vector3.Lerp(_bodyTransform.localPosition, _startPosition, deltaTime);

        }

    }

    #endregion privateClasses

}
