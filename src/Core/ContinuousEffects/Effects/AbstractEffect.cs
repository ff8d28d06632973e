/*
 * Base class for timed effects. It stores the target, the remaining time and optional data, counts
 * the time down by the frame delta on each Execute, and reports completion once the time reaches
 * zero or below.
 */
using UnityEngine;

namespace Core.ContinuousEffects.Effects
{
    public abstract class AbstractEffect : IGameEffect
    {
        protected float _executionTime = 0f;
        protected Transform _target = null;

        protected object _effectData = null;

        public abstract ContinuousEffectType EffectType { get; }

        /// <summary>
        /// With no duration, the effect is complete after its first Execute.
        /// </summary>
        protected AbstractEffect(Transform target) : this(target, 0f, null)
        {
        }

        protected AbstractEffect(Transform target, float executionTime) : this(target, executionTime, null)
        {
        }

        protected AbstractEffect(Transform target, float executionTime, object data)
        {
            _target = target;
            _executionTime = executionTime;
            _effectData = data;
        }

        public float ExecutionTime
        {
            get
            {
                return _executionTime;
            }
        }

        public abstract void Enter();

        public abstract void Exit();

        public virtual bool IsComplete
        {
            get
            {
                // Example: a 3-second effect at 60 frames per second completes after about 180
                // Execute calls.
                return _executionTime <= 0;
            }
        }

        public Transform Target
        {
            get
            {
                return _target;
            }
        }

        public object EffectData
        {
            get
            {
                return _effectData;
            }
        }

        public virtual void Execute()
        {
            _executionTime -= Time.deltaTime;
        }

        public int GetInstanceID()
        {
            // ContinuousEffectsController groups effects by their target's instance ID; a missing
            // target maps to 0.
            return Target != null ? Target.GetInstanceID() : 0;
        }
    }
}
