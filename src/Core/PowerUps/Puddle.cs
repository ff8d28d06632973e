/*
 * A puddle that, on entry, adds its four speed modifiers to the tank's variables and removes them
 * one second later. Getting and Update are empty, so it neither bobs nor disappears and every
 * entry applies again. Overlapping entries stack, and each is undone by its own coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Core.PowerUps {
		public class Puddle : BaseRaceBonus {
				[SerializeField]private float _speedMoveMax;
				[SerializeField]private float _speedMove;
				[SerializeField]private float _speedRotMax;
				[SerializeField]private float _speedRot;

				public override void Pickup(TankMain tank){
						base.Pickup (tank);
						tank.GameModel.Variables.AddSpeedMove += _speedMove;
						tank.GameModel.Variables.AddSpeedMoveMax += _speedMoveMax;
						tank.GameModel.Variables.AddSpeedRot += _speedRot;
						tank.GameModel.Variables.AddSpeedRotMax += _speedRotMax;
						StartCoroutine (PuddleOff (tank));
				}

				/// <summary>
				/// Subtracts exactly what Pickup added, so the net change is zero after the second.
				/// The fields default to zero and have no effect until set in the inspector.
				/// </summary>
				private IEnumerator PuddleOff(TankMain tank){
						yield return new WaitForSeconds (1f);
						tank.GameModel.Variables.AddSpeedMove -= _speedMove;
						tank.GameModel.Variables.AddSpeedMoveMax -= _speedMoveMax;
						tank.GameModel.Variables.AddSpeedRot -= _speedRot;
						tank.GameModel.Variables.AddSpeedRotMax -= _speedRotMax;
				}

				protected override void OnExit(TankMain tank){
						base.OnExit (tank);
				}

				protected override void Update () {
				}

				protected override void Getting(){
				}
		}
}
