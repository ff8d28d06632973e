/*
 * A pickup box that gives the tank a random power-up weighted by its race place. Only tanks
 * passing IsCooldownPickup may take it. Pickup asks TrackManager for the place, draws a type with
 * GetSomePU and hands it to the tank.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.PowerUps;

public class PowerUpGetter : BaseRaceBonus {
		private const byte POWERUPS_NUM = 7;
		private TrackManager _trackManager;

		protected override bool Validate(TankMain tank){
				return tank.IsCooldownPickup ();
		}

		public override void Pickup(TankMain tank){
				base.Pickup (tank);
				_trackManager = FindObjectOfType<TrackManager> ();
				byte powerUp = GetSomePU (_trackManager.GetMyPlace (tank.GetServerID () % 10));
				tank.SetPowerUp ((PUType)powerUp);
		}

		/// <summary>
		/// Rolls 0..99 and walks the cumulative weights, which total 100 for each place.
		/// </summary>
		private byte GetSomePU(int place){
				float sum = 0f;
				// With int bounds the top is excluded, so roll is a whole number from 0 to 99. For
				// example, place 1 with roll 5: the sums run 0, 0, 3, 9, so key 7 is chosen. A
				// zero-weight entry can never win. Each key's chance equals its weight in percent,
				// whatever order the entries are walked in.
				float roll = Random.Range (0, 100);
				foreach (KeyValuePair<int, float> chance in GetChances (place)) {
						sum += chance.Value;
						if (roll < sum) {
								return (byte)chance.Key;
						}
				}
				// Reached when the table is empty, that is for any place outside 1 to 4.
				return 0;
		}

		private Dictionary<int, float> GetChances(int place){
				Dictionary<int, float> chances = new Dictionary<int, float> ();
				switch (place) {
				case 1:
						chances.Add (1, 0f);
						chances.Add (5, 0f);
						chances.Add (6, 3f);
						chances.Add (7, 6f);
						chances.Add (2, 25f);
						chances.Add (3, 33f);
						chances.Add (4, 33f);
						break;
				case 2:
						chances.Add (5, 5f);
						chances.Add (6, 5f);
						chances.Add (7, 10f);
						chances.Add (1, 10f);
						chances.Add (2, 20f);
						chances.Add (3, 25f);
						chances.Add (4, 25f);
						break;
				case 3:
						chances.Add (5, 5f);
						chances.Add (6, 15f);
						chances.Add (7, 15f);
						chances.Add (4, 15f);
						chances.Add (2, 15f);
						chances.Add (3, 15f);
						chances.Add (1, 20f);
						break;
				case 4:
						chances.Add (3, 5f);
						chances.Add (2, 10f);
						chances.Add (4, 10f);
						chances.Add (5, 10f);
						chances.Add (6, 20f);
						chances.Add (7, 20f);
						chances.Add (1, 25f);
						break;
				default:
						Debug.Log ("Something wrong :(");
						break;
				}
				return chances;
		}
}
