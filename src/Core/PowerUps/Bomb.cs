/*
 * A one-shot mine: the first collider whose parents hold an IDamageable takes _damage, an
 * explosion is spawned and removed after _explLifeTime seconds, and the bomb destroys itself.
 */
using UnityEngine;

namespace Core.PowerUps {
		public class Bomb : MonoBehaviour {
				[SerializeField]private GameObject _explPref;
				[SerializeField]private float _damage = 40f;
				[SerializeField]private float _explLifeTime = 3f;

				private void OnTriggerEnter(Collider c){
						IDamageable damageable = c.GetComponentInParent<IDamageable> ();
						if (damageable == null) { return; }
						Destroy (Instantiate<GameObject> (_explPref, transform.position, transform.rotation), _explLifeTime);
						if (damageable != null) {
								damageable.Damage (_damage);
						}
						// Deactivating at once stops it reacting again before the deferred Destroy
						// runs.
						gameObject.SetActive (false);
						Destroy (gameObject);
				}
		}
}
