/*
 * A homing rocket that stays idle until StartFly arms it, optionally with an AimLookAt target.
 * Each LateUpdate it moves forward _speed units per second. With a target it also spins its body,
 * keeps the target marker shown and steers; after _pursuiteTime it aims one unit above the target
 * along the target's up axis. A raycast over the next step's length detects a hit, which damages a
 * tank, hides the marker, spawns an explosion and destroys the rocket.
 */
using UnityEngine;

public class Rocket : MonoBehaviour {
		[SerializeField]private GameObject _explPref;
		private Transform _selfTransform;
		[SerializeField]private Transform _bodyTransform;
		private Transform _targetTransform;
		private AimLookAt _targetAim;
		private bool _fly;
		private float _timer;
		private float _deltaTime;
		[SerializeField]private float _damage = 50f;
		[SerializeField]private float _pursuiteTime = 2f;
		[SerializeField]private float _speed = 50f;
		[SerializeField]private float _rotationSpeed = 50f;
		[SerializeField]private float _rotationBodySpeed = 500f;
		[SerializeField]private Vector3 _rotationAxis = Vector3.forward;
		[SerializeField]private float _explLifeTime = 5f;
		/// <summary>
		/// Euler (-90, 0, 0) points forward straight up, so a targeted rocket turns upward until
		/// pursuit starts.
		/// </summary>
		private Vector3 _newAngle = Vector3.right * -90f;
		private RaycastHit _hit = default(RaycastHit);

		public void StartFly(AimLookAt targetAim){
				_selfTransform = transform;
				_timer = Time.time;
				_fly = true;
				if (targetAim != null) {
						_targetTransform = targetAim.transform;
				} else {
						_targetTransform = null;
				}
				_targetAim = targetAim;
		}

		private void LateUpdate () {
				if (!_fly) { return; }
				_deltaTime = Time.deltaTime;
				if (_targetTransform != null) {
						if (Time.time - _timer > _pursuiteTime) {
								Vector3 oldAngle = _selfTransform.eulerAngles;
								// LookAt only computes the aim angle. The old rotation is restored
								// so that the turn happens gradually through the Lerp.
								_selfTransform.LookAt (_targetTransform.position + _targetTransform.up);
								_newAngle = _selfTransform.eulerAngles;
								_selfTransform.eulerAngles = oldAngle;
								// The turn rate grows by one per second of pursuit. Lerp clamps
								// its factor at 1, so with the default 50 and a 0.02 s frame the
								// aim angle is reached at once.
								_rotationSpeed += _deltaTime;
						}
						_targetAim.IsShow (true, true, 15f);
						_bodyTransform.rotation *= Quaternion.Euler (_rotationAxis * _rotationBodySpeed * _deltaTime);
						_selfTransform.position += _selfTransform.forward * _speed * _deltaTime;
						_selfTransform.rotation = Quaternion.Lerp (_selfTransform.rotation, Quaternion.Euler (_newAngle), _rotationSpeed * _deltaTime);
				} else {
						_selfTransform.position += _selfTransform.forward * _speed * _deltaTime;
				}
				int layerMask = 1024;
				layerMask = ~layerMask;
				if (Physics.Raycast (_selfTransform.position, _selfTransform.forward, out _hit, _speed * _deltaTime, layerMask, QueryTriggerInteraction.Ignore)) {
						TankMain tank = _hit.transform.GetComponentInParent<TankMain> ();
						if (tank) {
								tank.Damage (_damage);
						}
						if (_targetAim != null) {
								_targetAim.IsShow (false, false, 5f);
						}
						Destroy (Instantiate<GameObject> (_explPref, _hit.point, _selfTransform.rotation), _explLifeTime);
						Destroy (gameObject);
				}
		}
}
