/*
 * Produces an AI tank's input as a Vector2, with x steering and y driving. GetNewMoving eases x
 * toward the current checkpoint, then overrides the input from three short raycasts that skip the
 * tank's own hierarchy and colliders tagged Track. CheckStuck, CheckTarget and CheckPowerUp are
 * separate checks, and CheckTarget reuses the ray origin left by the last GetNewMoving call.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TankBot
{
	[SerializeField]
	private Transform _originDotTrans;

	private readonly float STUCK_VELOCITY = 0.05f;
	private const float ANGLE_MOD = 20f;
	private const float MAX_STUCK_TIME = 4f;
	private const float POWER_UP_TIME = 6f;
	private const float RAY_LENGHT = 5f;
	private const float SENS = 7.5f;
	
	private float powerUpTimer = 0;

	private bool _leftRay;
	private bool _forwardRay;
	private bool _rightRay;
	private readonly List<string> IGNORED_TAGS = new List<string>()
	{
		"Track"
	};

	private Ray _ray = new Ray();
	private Vector2 _moveVector;
	private float _stuckTime;
	private RaycastHit[] _hits;
	private int _incrementI;
	
	[SerializeField]
	private Transform _targetCheckpoint;

	public Transform GetCheckPoint()
	{
		return _targetCheckpoint;
	}

	public void SetCheckPoint(Transform targetCheckpoint)
	{
		_targetCheckpoint = targetCheckpoint;
	}

	public void StartSettings(Transform startCheckPoint)
	{
		_targetCheckpoint = startCheckPoint;
	}

	public Vector2 GetNewMoving(Transform tankTransform)
	{
		var localPositionOnWorldCheckPoint = tankTransform.InverseTransformPoint(_targetCheckpoint.transform.position);

		// Example: a checkpoint 10 ahead and 10 to the right gives 45°, and 45 / 20 = 2.25, which
		// is clamped to 1. A checkpoint 10° off gives 0.5. Multiplying by the previous y flips the
		// steering while the tank reverses, and gives 0 on the first call.
		var angle = Mathf.Atan2(localPositionOnWorldCheckPoint.x, localPositionOnWorldCheckPoint.z) * Mathf.Rad2Deg / ANGLE_MOD;
		var newXMoving = Mathf.Clamp(angle, -1f, 1f) * _moveVector.y;
		
		_moveVector.x = Mathf.Lerp(_moveVector.x, newXMoving, Time.fixedDeltaTime * SENS);
		_moveVector.y = 1f;

		_originDotTrans = tankTransform;
		
		_ray.origin = _originDotTrans.position + tankTransform.up * 0.2f;

		// CheckRay only ever sets these flags to true, so they have to be cleared on every call.
		_leftRay = false;
		_forwardRay = false;
		_rightRay = false;
		
		CheckRay(_originDotTrans.forward - _originDotTrans.right, ref _leftRay);
		CheckRay(_originDotTrans.forward, ref _forwardRay);
		CheckRay(_originDotTrans.forward + _originDotTrans.right, ref _rightRay);

		// A left hit wins over a right hit and forces x to 1. A forward hit makes y -1, which the
		// next call then uses as its steering sign.
		if (_leftRay)
		{
			_moveVector.x = 1f;
		}
		else if (_rightRay)
		{
			_moveVector.x = -1f;
		}

		if (_forwardRay)
		{
			_moveVector.y = -1f;
		}
		else
		{
			_moveVector.y = 1f;
		}
		
		return _moveVector;
	}

	private void CheckRay(Vector3 direction, ref bool applyThisModification)
	{
		_ray.direction = direction;
		
        _hits = Physics.RaycastAll(_ray, RAY_LENGHT, ~0, QueryTriggerInteraction.Ignore);

        _incrementI = 0;
        
        while (_incrementI < _hits.Length)
        {
            if (_hits[_incrementI].transform.root != _originDotTrans.root && !IGNORED_TAGS.Contains(_hits[_incrementI].collider.tag))
            {
	            applyThisModification = true;
            }

            _incrementI++;
        }
	}

	public bool CheckStuck(Rigidbody rb)
	{
		// A speed below about 0.22 counts as stuck. The method returns true once per 4 s of being
		// stuck, and any movement restarts the timer.
		if(rb.velocity.sqrMagnitude <= STUCK_VELOCITY)
		{
			if(Time.time - _stuckTime > MAX_STUCK_TIME)
			{
				_stuckTime = Time.time;
				return true;
			}
		}
		else
		{
			_stuckTime = Time.time;
		}
		
		return false;
	}

	public bool CheckTarget(float distance, Transform rayOrigin)
	{
		_ray.direction = rayOrigin.forward;
		// Only layer 9 is scanned, up to distance ahead.
		int midLayer = 1 << 9;
		
		_hits = Physics.RaycastAll(_ray, distance, midLayer, QueryTriggerInteraction.Ignore);
		
		_incrementI = 0;
        
		while (_incrementI < _hits.Length)
		{
			if (_hits[_incrementI].transform.root != rayOrigin.root)
			{
				return true;
			}

			_incrementI++;
		}
		
		return false;
	}

	public bool CheckPowerUp()
	{
		// The method rolls at most once per 6 s, and the timer resets even when the roll fails.
		// Random.Range(-10, 10) gives -10 to 9, so 9 of 20 rolls (45%) succeed.
		if(Time.time - powerUpTimer > POWER_UP_TIME)
		{
			powerUpTimer = Time.time;
			if(Random.Range(-10, 10) > 0)
			{ 
				return true;
			}
		}
		
		return false;
	}
}
