/*
 * A destructible prop: damage lowers its health and, once health reaches zero or below, spawns an
 * optional destruction effect and deactivates the object.
 */
using UnityEngine;

namespace Core.RaceObjects
{
    public class BaseObject : MonoBehaviour, IDamageable
    {
        [SerializeField] private GameObject _destructionEffect;
        [SerializeField] private float _health;
        
        public void Damage(float damageTaken)
        {
            _health -= damageTaken;
            if (_health <= 0)
            {
                CreateDestructionEffect();
                Destroy(0);
            }
        }

        public void Destroy(float lifeTime)
        {
            gameObject.SetActive(false);
        }

        private void CreateDestructionEffect()
        {
            // A missing effect prefab still lets the object be deactivated.
            if(_destructionEffect == null) return;
            
            Instantiate(_destructionEffect, transform.position, transform.rotation);
        }
    }
}
