/*
 * Builds a tank's stats from its per-tank config: Setup fetches the config by tank ID, then
 * CreateModel turns each upgrade level into a value and passes it, with its max and min bounds, to
 * a new TankModel. Variables is created in Awake, but Config and Model stay null until Setup runs.
 */
using Core.Configurations;
using UnityEngine;

namespace Core.Tank
{
	public class TankGameModel :  MonoBehaviour
	{
		private TankModel _model;
		public TankModel Model => _model;
		
		private TankVariables _variables;
		public TankVariables Variables => _variables;

		private TankDataStorage _config;
		public TankDataStorage Config => _config;
		
		public void Setup(int tankID, int speedLevel, int handlingLevel, int armorLevel, int accelerationLevel,int rotStopForceLevel)
		{
			// The config has to be stored first, because CreateModel reads every value through
			// Config.
			_config = ConfigController.Instance.GetConfig(tankID);
			CreateModel(speedLevel, handlingLevel, armorLevel, accelerationLevel, rotStopForceLevel);
		}

		private void CreateModel(int speedLevel, int handlingLevel, int armorLevel, int accelerationLevel, int rotStopForceLevel)
		{
			// Arguments come in groups of value, max and min, and accelerationLevel picks both the
			// acceleration value and the rotation acceleration value.
			_model = new TankModel(
				Config.tankData.GetSpeed(speedLevel), Config.tankData.MaxSpeed, Config.tankData.MinSpeed,
				Config.tankData.GetSpeedRotation(handlingLevel), Config.tankData.MaxRotation, Config.tankData.MinRotation,
				Config.tankData.GetArmor(armorLevel), Config.tankData.MaxArmor, Config.tankData.MinArmor,
				Config.tankData.GetAcceleration(accelerationLevel), Config.tankData.MaxAcceleration, Config.tankData.MinAcceleration,
				Config.tankData.GetRotStopForce(rotStopForceLevel), Config.tankData.MaxRotStopForce, Config.tankData.MinRotStopForce,
				Config.tankData.GetAccelerationRotation(accelerationLevel), Config.tankData.MaxAccelerationRotation, Config.tankData.MinAccelerationRotation);
		}

		private void Awake()
		{
			_variables = new TankVariables();
		}
	}
}
