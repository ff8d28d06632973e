/*
 * Loads per-tank JSON configurations from Resources and serves them by tank index. Each file
 * deserializes into a TankDataStorage holding camera, visual, cannon and tank sections. Their
 * setters are private, so a private-setter contract resolver is needed for Json.NET to fill them.
 * TankConfig also carries per-level dictionaries that its getters read with a default of zero.
 * TankModel and TankVariables are plain containers for tank values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Configurations
{
    public class ConfigController : SingletonMonoBehaviour<ConfigController>
    {
        private const string TANK_CONFIG_NAME = "TankStorage{0}";
        private const int TANKS_COUNT = 3;

        /// <summary>
        /// Without this resolver, Json.NET would not write the private setters and every property
        /// would keep its default.
        /// </summary>
        JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new JsonNet.PrivateSettersContractResolvers.PrivateSetterContractResolver()

        };

        private Dictionary<int, TankDataStorage> _tankConfigs = new Dictionary<int, TankDataStorage>();

        /// <summary>
        /// Configs are loaded once, when OnAwake runs, after the base implementation.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();
            LoadTankConfigs();
        }

        void LoadTankConfigs()
        {
            // Tank indices run from 0 to TANKS_COUNT - 1; for i = 1 the path is
            // "Configs/TankStorage1".
            for (int i = 0; i < TANKS_COUNT; i++)
            {
                string path = string.Format("Configs/" + TANK_CONFIG_NAME, i);
                TextAsset asset = Resources.Load<TextAsset>(path);

                // A missing asset is logged and skipped, so that index gets no entry and GetConfig
                // returns null for it.
                if (asset == null)
                {
                    Debug.LogError("can't find res:" + path);
                    continue;
                }

                TankDataStorage content = JsonConvert.DeserializeObject<TankDataStorage>(asset.text, _jsonSettings);

                // Keys come from the loop counter, so within one load Add never meets a duplicate.
                _tankConfigs.Add(i, content);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for any index that was never loaded, including any
        /// outside 0 to 2.
        /// </summary>
        public TankDataStorage GetConfig(int tankID)
        {
            TankDataStorage result = null;
            _tankConfigs.TryGetValue(tankID, out result);
            return result;
        }
    }
}

namespace Core.Configurations
{
    /// <summary>
    /// Root of one tank's JSON file; each section is set through its private setter by the resolver
    /// configured in ConfigController.
    /// </summary>
    public class TankDataStorage
    {
        public CameraConfig cameraData { get; private set; }
        public VisualConfig visualData { get; private set; }
        public CannonConfig cannonData { get; private set; }
        public TankConfig tankData { get; private set; }
    }

    /// <summary>
    /// Plain data for one tank's cannon section; every property is set only by deserialization.
    /// </summary>
    public class CannonConfig
    {
        public float LBorderTower { get; private set; }
        public float RBorderTower { get; private set; }
        public float SpeedTower { get; private set; }

        public float UpBorderCannon { get; private set; }
        public float DownBorderCannon { get; private set; }
        public float SpeedCannon { get; private set; }

        public float BackForce { get; private set; }
        public float BackForceSpeed { get; private set; }

        public float ShootRate { get; private set; }
        public string DepartName { get; private set; }
    }

    /// <summary>
    /// Camera offsets are stored as separate X, Y and Z floats for position and rotation rather
    /// than as vectors.
    /// </summary>
    public class CameraConfig
    {
        public float Speed { get; private set; }
        public float SpeedOfChangeHeight { get; private set; }

        public float OffSetPosX { get; private set; }
        public float OffSetPosY { get; private set; }
        public float OffSetPosZ { get; private set; }

        public float OffSetRotX { get; private set; }
        public float OffSetRotY { get; private set; }
        public float OffSetRotZ { get; private set; }

        public float DeltaHeight { get; private set; }
    }

    public class VisualConfig
    {
        public float LenghtOfRayRight { get; private set; }
        public float InverseRight { get; private set; }

        public float LenghtOfRayLeft { get; private set; }
        public float InverseLeft { get; private set; }

        public int NumOfMaterial { get; private set; }

        public float LenghOfSpringsX { get; private set; }
        public float LenghOfSpringsY { get; private set; }
        public float LenghOfSpringsZ { get; private set; }
        public float PowerOfSprings { get; private set; }
    }

    /// <summary>
    /// Holds min and max bounds for six stats plus per-level dictionaries for the same stats. The
    /// dictionaries are private fields that JsonProperty exposes to the deserializer.
    /// </summary>
    public class TankConfig
    {
        public float MaxSpeed { get; private set; }
        public float MinSpeed { get; private set; }

        public float MaxRotation { get; private set; }
        public float MinRotation { get; private set; }

        public float MaxArmor { get; private set; }
        public float MinArmor { get; private set; }

        public float MaxAcceleration { get; private set; }
        public float MinAcceleration { get; private set; }

        public float MaxRotStopForce { get; private set; }
        public float MinRotStopForce { get; private set; }

        public float MaxAccelerationRotation { get; private set; }
        public float MinAccelerationRotation { get; private set; }

        /// <summary>
        /// Keys are level numbers; JSON object keys such as "1" are converted to int during
        /// deserialization.
        /// </summary>
        [JsonProperty]
        Dictionary<int, float> _speed;
        [JsonProperty]
        Dictionary<int, float> _speedRotation;
        [JsonProperty]
        Dictionary<int, float> _armor;

        [JsonProperty]
        Dictionary<int, float> _acceleration;
        [JsonProperty]
        Dictionary<int, float> _rotStopForce;
        [JsonProperty]
        Dictionary<int, float> _accelerationRotation;

        public float GetSpeed(int level)
        {
            return GetValue(level, _speed);
        }

        public float GetSpeedRotation(int level)
        {
            return GetValue(level, _speedRotation);
        }

        public float GetArmor(int level)
        {
            return GetValue(level, _armor);
        }

        public float GetAcceleration(int level)
        {
            return GetValue(level, _acceleration);
        }

        public float GetRotStopForce(int level)
        {
            return GetValue(level, _rotStopForce);
        }

        public float GetAccelerationRotation(int level)
        {
            return GetValue(level, _accelerationRotation);
        }


        /// <summary>
        /// Returns 0 when the level is missing. Example: with _speed {1: 10, 2: 12}, GetSpeed(2)
        /// returns 12 and GetSpeed(3) returns 0.
        /// </summary>
        float GetValue(int key, Dictionary<int, float> dic)
        {
            float value = 0f;
            dic.TryGetValue(key, out value);
            return value;
        }
    }

    /// <summary>
    /// Immutable snapshot holding a current value with its max and min for each of the six tank
    /// stats; every field is set once in the constructor.
    /// </summary>
    public class TankModel
    {
        public readonly float Speed;
        public readonly float MaxSpeed;
        public readonly float MinSpeed;

        public readonly float RotationSpeed;
        public readonly float MaxRotationSpeed;
        public readonly float MinRotationSpeed;

        public readonly float Armor;
        public readonly float MaxArmor;
        public readonly float MinArmor;

        public readonly float Acceleration;
        public readonly float MaxAcceleration;
        public readonly float MinAcceleration;

        public readonly float RotStopForce;
        public readonly float MaxRotStopForce;
        public readonly float MinRotStopForce;

        public readonly float AccelerationRotation;
        public readonly float MaxAccelerationRotation;
        public readonly float MinAccelerationRotation;

        /// <summary>
        /// Arguments come in value, max, min triples per stat, in the same order as the fields.
        /// </summary>
        public TankModel(   float speed, float maxSpeed, float minSpeed,
                            float rotationSpeed, float maxRotationSpeed, float minRotationSpeed,
                            float armor, float maxArmor, float minArmor,
                            float acceleration, float maxAcceleration, float minAcceleration,
                            float rotStopForce, float maxRotStopForce, float minRotStopForce,
                            float accelerationRotation, float maxAccelerationRotation, float minAccelerationRotation)
        {
            Speed = speed;
            MaxSpeed = maxSpeed;
            MinSpeed = minSpeed;

            RotationSpeed = rotationSpeed;
            MaxRotationSpeed = maxRotationSpeed;
            MinRotationSpeed = minRotationSpeed;

            Armor = armor;
            MaxArmor = maxArmor;
            MinArmor = minArmor;

            Acceleration = acceleration;
            MaxAcceleration = maxAcceleration;
            MinAcceleration = minAcceleration;

            RotStopForce = rotStopForce;
            MaxRotStopForce = maxRotStopForce;
            MinRotStopForce = minRotStopForce;

            AccelerationRotation = accelerationRotation;
            MaxAccelerationRotation = maxAccelerationRotation;
            MinAccelerationRotation = minAccelerationRotation;
        }
    }

    /// <summary>
    /// Additive adjustments to movement and rotation speed. SpeedEffect raises AddSpeedMove and
    /// AddSpeedMoveMax on Enter and lowers them by the same amounts on Exit. Serializable lets
    /// Unity store it in a serialized field.
    /// </summary>
    [System.Serializable]
    public class TankVariables
    {
        public float AddSpeedMoveMax;
        public float AddSpeedMove;

        public float AddSpeedRotMax;
        public float AddSpeedRot;
    }
}
