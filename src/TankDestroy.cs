/*
 * Scatters the object's parts: Start pushes each cached child rigidbody with an explosion force
 * from a point jittered around the object, then destroys the object after _lifeTime seconds. The
 * array is filled through the inspector context menu.
 */
using UnityEngine;

public class TankDestroy : MonoBehaviour
{
    [SerializeField]
    private float _explForce;
    
    [SerializeField]
    private float _explRadius;

    [SerializeField]
    private float _lifeTime;
    
    [SerializeField]
    private Rigidbody[] _rigidBodyes;

    [ContextMenu("Cache rigidbodies")]
    private void GetAllRigidBodies()
    {
        _rigidBodyes = GetComponentsInChildren<Rigidbody>();
    }

    private void Start()
    {
        var myPos = transform.position;
        
        for(int i = 0; i < _rigidBodyes.Length; i++)
        {
            // Integer Random.Range gives -2 to 1 on each axis.
            float randNumX = Random.Range(-2, 2);
            float randNumY = Random.Range(-2, 2);
            float randNumZ = Random.Range(-2, 2);

            _rigidBodyes[i].AddExplosionForce(_explForce, myPos + Vector3.right * randNumX + Vector3.up * randNumY + Vector3.forward * randNumZ, _explRadius);
        }
        
        Destroy(gameObject, _lifeTime);
    }
}
