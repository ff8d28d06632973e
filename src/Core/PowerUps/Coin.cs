/*
 * A coin pickup that adds _coinValue to the HUD coin count, only for the local player's tank; bots
 * also pass the base class's opponent check, so they are filtered out here.
 */
using UnityEngine;

namespace Core.PowerUps {
		public class Coin : BaseRaceBonus {
				[SerializeField]private int _coinValue = 1;

				public override void Pickup(TankMain tank){
						base.Pickup (tank);
						if (tank.GetOnlineType () == OnlineType.Player) {
								SingletonMonoBehaviour<HUDDecorator>.Instance.AddCoins (_coinValue);
						}
				}

				protected override void Update () {
						_selfTrans.position = _startPosition + Vector3.up * Mathf.Sin (Time.time * _heightSpeed) * _heightAmplitude;
						// Spins continuously instead of swaying: the angle grows by _rotationSpeed
						// × _rotationAmplitude degrees per second, which is 90 with the defaults.
						_selfTrans.rotation = _startRotation * Quaternion.Euler (Vector3.up * Time.time * _rotationSpeed * _rotationAmplitude);
				}
		}
}
