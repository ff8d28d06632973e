/*
 * Moves each active projectile of the shell in straight steps bent by gravity, casting a ray ahead
 * by the previous step's length so a hit anywhere along the coming step is caught. On a hit it
 * moves the projectile to the hit point, picks damage from the shooter's level, updates the
 * player's HUD counters and calls Bang, which hides the projectile.
 */
using Core.Tank;
using UnityEngine;

public class Bullet_0_Stand : Bullet
{
    private float _deltaTime;
    private RaycastHit _hit;
    private Ray _ray = new Ray();

    private void FixedUpdate()
    {
        _deltaTime = Time.fixedDeltaTime;

        for (int i = 0; i < _departTransforms.Length; i++)
        {
            if (!_departTransforms[i].gameObject.activeSelf)
                continue;

            _ray.origin = _departTransforms[i].position;
            _ray.direction = _departTransforms[i].forward;
            // The ray reaches as far as the previous step, skips layer 10 through _layerMask and
            // ignores triggers.
            if (!Physics.Raycast(_ray, out _hit, _speed[i], _layerMask,QueryTriggerInteraction.Ignore))
            {
                _newPos[i] = _departTransforms[i].position + _departTransforms[i].forward * _speed[i] + _gravity * _deltaTime;

                _departTransforms[i].LookAt(_newPos[i]);
                _departTransforms[i].position = _newPos[i];

                // Measuring from the old position folds gravity into the next step's length, so
                // the reach grows as the shell falls, e.g. 2 units forward plus 0.2 down gives
                // about 2.01.
                _speed[i] = Vector3.Distance(_oldPos[i], _newPos[i]);
                _oldPos[i] = _departTransforms[i].position;

                _ray.origin = _departTransforms[i].position;
                _ray.direction = _departTransforms[i].forward;
            }
            else
            {
                // The projectile lands on the hit point, still shifted by one step of gravity,
                // before Bang hides it.
                _newPos[i] = _departTransforms[i].position + _departTransforms[i].forward * _hit.distance + _gravity * _deltaTime;

                _departTransforms[i].LookAt(_newPos[i]);
                _departTransforms[i].position = _newPos[i];

                // Searching the parents lets a hit on any child collider reach the damageable
                // root.
                IDamageable target = _hit.transform.GetComponentInParent<IDamageable>();
                
                if (target != null)
                {
                    // Damage is 20 plus 4 per level for levels 0 to 5, e.g. level 3 gives 32; any
                    // other level gives 0.
                    switch (_shooter.GetDamageLevel())
                    {
                        case 0:
                            _damage = 20f;
                            break;
                        case 1:
                            _damage = 24f;
                            break;
                        case 2:
                            _damage = 28f;
                            break;
                        case 3:
                            _damage = 32f;
                            break;
                        case 4:
                            _damage = 36f;
                            break;
                        case 5:
                            _damage = 40f;
                            break;
                        default:
                            _damage = 0f;
                            break;
                    }
                    
                    
                    if (_shooter.GetOnlineType() == OnlineType.Player)
                    {
                        HUDDecorator.Instance.AddHits();
                        TankMain targetTank = _hit.transform.GetComponentInParent<TankMain>();
                        TankVisual targetVisual = _hit.transform.GetComponentInParent<TankVisual>();
                        // A frag is counted when this hit's damage is at least the target's armor
                        // and its Bubble object is inactive.
                        if (targetTank != null && targetTank.GetArmor() <= _damage && !targetVisual.Bubble.activeSelf)
                        {
                            HUDDecorator.Instance.AddFrags();
                        }
                    }
                }
                // Only the main player's shells count shots and hits in the HUD. The shot is
                // counted after its hit, so the accuracy shown includes it.
                if (_shooter.GetOnlineType() == OnlineType.Player)
                {
                    HUDDecorator.Instance.AddShoots();
                }
                
                // A null target still hides the projectile and plays the finish effect; only the
                // damage is skipped.
                Bang(i, target);
            }
        }
    }
}
