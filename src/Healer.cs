/*
 * A pickup that restores _addingHealth to a tank and is refused while the tank's armor is at its
 * maximum.
 */
using UnityEngine;
using Core.PowerUps;

public class Healer : BaseRaceBonus {
		[SerializeField]private byte _addingHealth = 20;

		protected override bool Validate(TankMain tank){
				return !Mathf.Approximately (tank.GetArmor (), tank.GetMaxArmor ());
		}

		public override void Pickup(TankMain tank){
				base.Pickup (tank);
				tank.Health (_addingHealth);
		}
}
