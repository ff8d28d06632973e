/*
 * Holds inspector-assigned references to a tank's renderers, colliders, bubble object and booster
 * objects, and exposes each through a getter-only property.
 */
using UnityEngine;

namespace Core.Tank
{
	public class TankVisual : MonoBehaviour
	{
		[SerializeField] private Renderer[] _meshes;
		public Renderer[] Meshes { get { return _meshes; } }
		
		[SerializeField] private Collider[] _colliders;
		public Collider[] Colliders { get { return _colliders; } }
		
		[SerializeField] private GameObject _bubble;
		public GameObject Bubble { get { return _bubble; } }
		
		[SerializeField] private GameObject[] _boosters;
		public GameObject[] Boosters { get { return _boosters; } }
		

		/// <summary>
		/// GetComponentsInChildren includes this object's own components and, by default, skips
		/// inactive children.
		/// </summary>
		[ContextMenu("Cache renderers")]
		private void GetAllRenderers()
		{
			_meshes = GetComponentsInChildren<Renderer>();
		}

		[ContextMenu("Cache colliders")]
		private void GetAllColliders()
		{
			_colliders = GetComponentsInChildren<Collider>();
		}
	}
}
