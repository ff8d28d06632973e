/*
 * Race pickups that float in place and react when a tank's collider enters their trigger. Start
 * records the resting pose that Update sways around. On entry, a tank found in the collider's
 * parents must pass Validate. Pickup applies the effect only to tanks that are not remote
 * opponents, but the sound and Getting run for every tank, so the pickup vanishes for all of them.
 * Getting spawns the effect, hides the object and, when _rebornTime is positive, re-enables it
 * that many seconds later.
 */
using UnityEngine;

namespace Core.PowerUps {
		public abstract class BaseRaceBonus : MonoBehaviour, IPickupable {
				protected Vector3 _startPosition;
				protected Quaternion _startRotation;
				protected Transform _selfTrans;
				[SerializeField]protected GameObject _pickupEffectPrefab;
				protected AudioSource _audioSource;
				[SerializeField]protected float _rebornTime = 5f;
				[SerializeField]protected float _heightAmplitude = 0.2f;
				[SerializeField]protected float _heightSpeed = 3f;
				[SerializeField]protected float _rotationAmplitude = 180f;
				[SerializeField]protected float _rotationSpeed = 0.5f;

				protected virtual void Start () {
						_audioSource = GetComponent<AudioSource> ();
						_selfTrans = transform;
						_startPosition = _selfTrans.position;
						_startRotation = _selfTrans.rotation;
				}

				protected virtual void OnTriggerEnter(Collider collider){
						TankMain tank = collider.GetComponentInParent<TankMain> ();
						if (tank == null) { return; }
						if (!Validate (tank)) { return; }
						if (tank.GetOnlineType () != OnlineType.Opponent) {
								Pickup (tank);
						}
						if (_audioSource != null) {
								tank.PlayAudio (_audioSource.clip);
						}
						Getting ();
				}

				protected virtual void OnTriggerExit(Collider collider){
						TankMain tank = collider.GetComponentInParent<TankMain> ();
						if (tank == null) { return; }
						if (tank.GetOnlineType () != OnlineType.Opponent) {
								OnExit (tank);
						}
				}

				public virtual void Pickup(TankMain tank){
				}

				protected virtual bool Validate(TankMain tank){
						return true;
				}

				protected virtual void OnExit(TankMain tank){
				}

				protected virtual void Update () {
						// Height swings ±_heightAmplitude around the start point: with the
						// defaults 0.2 and 3 that is ±0.2 units with a period of 2π/3, about 2.1
						// s. The yaw swings ±_rotationAmplitude degrees.
						_selfTrans.position = _startPosition + Vector3.up * Mathf.Sin (Time.time * _heightSpeed) * _heightAmplitude;
						_selfTrans.rotation = _startRotation * Quaternion.Euler (Vector3.up * Mathf.Sin (Time.time * _rotationSpeed) * _rotationAmplitude);
				}

				protected virtual void Getting(){
						CreatePickupEffect ();
						if (_rebornTime > 0f) {
								// Active is looked up by name, so renaming it silently stops the
								// respawn. With _rebornTime at zero or below, nothing here
								// re-enables the object.
								Invoke ("Active", _rebornTime);
						}
						gameObject.SetActive (false);
				}

				private void Active(){
						gameObject.SetActive (true);
				}

				protected void CreatePickupEffect(){
						if (_pickupEffectPrefab == null) { return; }
						GameObject effect = Instantiate<GameObject> (_pickupEffectPrefab);
						effect.transform.position = transform.position;
						effect.transform.rotation = transform.rotation;
				}
		}
}
