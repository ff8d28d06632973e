/*
 * Moves a camera after a target: StartSettings copies speeds and offsets from a CameraConfig, and
 * each Pursuite call places and aims the camera. An upward cast from the target, over the offset
 * height, lowers the camera by the delta height when it hits something outside the target.
 */
using Core.Configurations;
using UnityEngine;

[System.Serializable]
public class TankCamera
{
	[Header("Speed of camera")][Range(0f, 15f)]
	[SerializeField]
	private float _speed;
	
	[Header("Speed of camera for change height")][Range(0f, 15f)]
	private float _speedOfChangeHeight;
	
	[Header("Transform of target")]
	[SerializeField]
	private Transform _targetTrans;
	
	[Header("Transform of camera")]
	[SerializeField]
	private Transform _selfTrans;

	[Header("OffSet position of camera")]
	[SerializeField]
	private Vector3 _offSetPos;

	[Header("OffSet rotation of camera")]
	[SerializeField]
	private Vector3 _offSetRot;

	[Header("Delta height of camera")]
	[SerializeField] 
	private float _deltaHeight = 2;

	private float _newDist;
	private RaycastHit[] _raycastHits;
	
	public void StartSettings(Transform targetTransform, Transform cameraTransform, CameraConfig config)
	{
		_targetTrans = targetTransform;
		_selfTrans = cameraTransform;

		_speed = config.Speed;
		_speedOfChangeHeight = config.SpeedOfChangeHeight;
		_offSetPos = new Vector3(config.OffSetPosX, config.OffSetPosY, config.OffSetPosZ);
		_offSetRot = new Vector3(config.OffSetRotX, config.OffSetRotY, config.OffSetRotZ);
		_deltaHeight = config.DeltaHeight;
	}

	public void Pursuite(float deltaTime)
	{
		_raycastHits = Physics.RaycastAll(_targetTrans.position, Vector3.up, _offSetPos.y, ~0, QueryTriggerInteraction.Ignore);

		var target = 0f;
		for (var i = 0; i < _raycastHits.Length; i++)
		{
			// A hit is skipped only when its root is the target transform itself.
			if (_raycastHits[i].transform.root != _targetTrans)
			{
				target = _deltaHeight;
				break;
			}
		}
		
		// Eases toward 0 or _deltaHeight. With a speed of 5 and a deltaTime of 0.02, each call
		// closes 10% of the gap.
		_newDist = Mathf.Lerp(_newDist, target, deltaTime * _speedOfChangeHeight);
		deltaTime *= _speed;

		_selfTrans.LookAt(_targetTrans.position);

		_selfTrans.localEulerAngles += _offSetRot;
		// TransformVector makes the offset follow the target's rotation and scale.
		_selfTrans.position = Vector3.Lerp(_selfTrans.position, _targetTrans.position + _targetTrans.TransformVector(_offSetPos) - Vector3.up * _newDist, deltaTime);
	}
}
