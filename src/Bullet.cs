/*
 * Base for a shell that fires one or more projectiles. Start spawns one child per depart prefab at
 * the shell's pose, sets up the per-projectile speed and position arrays, plays the start muzzle
 * effect and schedules the whole shell for destruction. Subclasses move the projectiles each
 * physics step and call Bang on impact, after setting _damage.
 */
using System;
using Core.Tank;
using UnityEngine;

public abstract class Bullet : MonoBehaviour
{
	[SerializeField] private GameObject[] _departPrefs;
	[SerializeField] protected Vector3 _gravity;
	[SerializeField] protected float _startSpeed = 0f;
	[SerializeField] private float _lifeTime = 0f;
	[SerializeField] private float _radius = 0f;

	[SerializeField] private Muzzle _startMuzzle;
	[SerializeField] private Muzzle _finishMuzzle;

	protected float _damage;

	private Transform _selfTrans;
	protected Transform[] _departTransforms;
	protected int _layerMask; 
	protected float[] _speed;
	protected Vector3[] _oldPos;
	protected Vector3[] _newPos;

	protected TankMain _shooter;

	/// <summary>
	/// An optional effect prefab and the delay after which its spawned copy is destroyed; a null
	/// prefab makes Spawn do nothing.
	/// </summary>
	[Serializable]
	public class Muzzle
	{
		[SerializeField] private GameObject _explPref;
		[SerializeField] private float _lifeTime = 0f;

		public void Spawn(Vector3 position, Quaternion rotation)
		{
			if (_explPref != null)
				Destroy(Instantiate(_explPref, position, rotation), _lifeTime);
		}
	}
	
	public void SetShooter(TankMain shooter)
	{
		_shooter = shooter;
	}

	private void Start()
	{
		_selfTrans = transform;

		_speed = new float[_departPrefs.Length];
		_oldPos = new Vector3[_departPrefs.Length];
		_newPos = new Vector3[_departPrefs.Length];
		_departTransforms = new Transform[_departPrefs.Length];

		for (int i = 0; i < _departPrefs.Length; i++)
		{
			_departTransforms[i] = Instantiate(_departPrefs[i], _selfTrans.position, _selfTrans.rotation).transform;
			_departTransforms[i].parent = transform;
			// Speed is stored as distance per physics step, e.g. a start speed of 100 with a 0.02
			// s step gives 2 units.
			_speed[i] = _startSpeed * Time.fixedDeltaTime;
			_oldPos[i] = _selfTrans.position;
		}

		_startMuzzle.Spawn(_selfTrans.position, _selfTrans.rotation);
		// Destroying the root also removes the projectiles parented under it.
		Destroy(gameObject, _lifeTime);

		// The final mask keeps every layer except layer 10 for the subclasses' raycasts.
		_layerMask = (1 << 10); 
		_layerMask = ~_layerMask; //(!) иначе даже штука начала из ствола ударяет.
	}

	public void Bang(int numOfBullet, IDamageable target)
	{
		// The subclass loops skip inactive projectiles, so hiding it stops further movement and
		// hits.
		_departTransforms[numOfBullet].gameObject.SetActive(false);
		_finishMuzzle.Spawn(_departTransforms[numOfBullet].position, _departTransforms[numOfBullet].rotation);
		if (target != null)
		{
			target.Damage(_damage);
		}
	}
}
