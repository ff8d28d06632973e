/*
 * Turns every podium transform around its y axis by horizontal mouse drag, easing the shown angle
 * toward a target angle. It restarts the pose, shown at 90 and aiming for 120, whenever
 * TankManager reports a different player tank.
 */
using UnityEngine;

public class TanksRotator : MonoBehaviour
{
	[SerializeField] private Transform[] _podiumTrans;
	[SerializeField] private float _sens;
	[SerializeField] private float _stopSpeed;
	private bool _isFingerDown;
	private Vector3 _newAngle;
	private float _inputDelta;
	private float _targetAngle = 120f;
	private float _targetAngleOld = 90f;
	private bool _isChange;
	private TankManager _tankManager;
	private byte _oldTank;

	private void Start()
	{
		_tankManager = SingletonMonoBehaviour<TankManager>.Instance;
	}

	// Update is called once per frame
	void Update()
	{
		if (_tankManager.GetPlayerTank() != _oldTank)
		{
			_oldTank = _tankManager.GetPlayerTank();
			_targetAngle = 120f;
			_targetAngleOld = 90f;
		}

		if (_isFingerDown)
		{
			// For example, _sens 10, deltaTime 0.02 and a delta of 2 move the target by -0.4
			// degrees; the delta applied was read on the previous frame.
			_targetAngle += _sens * Time.deltaTime * -_inputDelta;
		}

		if (!_isChange)
		{
			_isChange = true;
			_inputDelta = 0;
		}
		else
		{
			_inputDelta = Input.GetAxis("Mouse X");
		}

		_targetAngleOld = Mathf.Lerp(_targetAngleOld, _targetAngle, _stopSpeed * Time.deltaTime);

		_newAngle.x = -90f;
		_newAngle.y = _targetAngleOld;
		_newAngle.z = 0;

		for (int i = 0; i < _podiumTrans.Length; i++)
		{
			_podiumTrans[i].eulerAngles = _newAngle;
		}
	}

	public void OnFingerDown()
	{
		_isFingerDown = true;
		_isChange = false;
	}

	public void OnFingerUp()
	{
		_isFingerDown = false;
	}
}
