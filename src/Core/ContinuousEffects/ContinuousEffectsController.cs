/*
 * Keeps a list of timed effects and ticks them every frame. Each Update executes every effect;
 * those that report completion get Exit and a completion event, and are then removed with a
 * removal event. Adding is rejected when the same target already has an effect of that type.
 * Callers can query effects by target instance ID and type.
 */
using System.Collections.Generic;

namespace Core.ContinuousEffects
{
    public class ContinuousEffectsController : SingletonMonoBehaviour<ContinuousEffectsController>
    {
        private List<IGameEffect> _effects = new List<IGameEffect>();

        private List<IGameEffect> _listToRemove = new List<IGameEffect>();

		public System.Action<IGameEffect> OnAddEffect;
        public System.Action<IGameEffect> OnRemoveEffect;
        public System.Action<IGameEffect> OnCompleteEffect;

        /// <summary>
        /// Применяет на обьект эффект
        /// </summary>
        /// <param name="effect"></param>
        public void AddEffect(IGameEffect effect)
        {
            // Duplicates are keyed by effect type and target instance ID; effects without a target
            // all share ID 0.
            if (!IsAlreadyAdded(effect.EffectType, effect.GetInstanceID()))
            {
                effect.Enter();
                _effects.Add(effect);

                RaiseOnAddEffect(effect);
            }
        }

        public void RemoveEffect(IGameEffect effect)
        {
            // Removing directly does not call Exit; only effects that complete during
            // UpdateEffects are exited.
            _effects.Remove(effect);

            RaiseOnRemoveEffect(effect);
        }

        private void UpdateEffects()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                _effects[i].Execute();

                if (_effects[i].IsComplete)
                {
                    _effects[i].Exit();

                    RaiseOnCompleteEffect(_effects[i]);

                    // Completed effects are queued rather than removed here, because removing
                    // inside this index loop would skip the next element.
                    _listToRemove.Add(_effects[i]);
                }
            }

            RemoveCompletedEffects();
        }

        public List<IGameEffect> GetEffects(int instanceID)
        {
            List<IGameEffect> effects = new List<IGameEffect>();

            foreach (IGameEffect eff in _effects)
            {
                if (eff.GetInstanceID() == instanceID)
                {
                    effects.Add(eff);
                }
            }

            return effects;
        }

        /// <summary>
        /// Filters the per-target list; when nothing matches, it returns an empty list rather than
        /// null.
        /// </summary>
        public List<IGameEffect> GetEffects(int instanceID, ContinuousEffectType effectType)
        {
            List<IGameEffect> result = new List<IGameEffect>();

            List<IGameEffect> effects = GetEffects(instanceID);

            result = effects.FindAll((eff) =>
            {
                return eff.EffectType == effectType;
            });

            return result;
        }

        /// <summary>
        /// Вычищает из списка все завершенные эффекты
        /// </summary>
        private void RemoveCompletedEffects()
        {
            if (_listToRemove.Count == 0)
                return;

            // Each removal goes through RemoveEffect, so a completed effect raises
            // OnCompleteEffect inside the loop and OnRemoveEffect here afterwards.
            foreach (IGameEffect eff in _listToRemove)
            {
                RemoveEffect(eff);
            }

            // Cleared so the same effects are not removed again on the next frame.
            _listToRemove.Clear();
        }

        public bool IsAlreadyAdded(ContinuousEffectType effectType, int instanceID)
        {
            return _effects.Exists((eff) =>
            {
                return eff.GetInstanceID() == instanceID && eff.EffectType == effectType;
            });
        }

        private void Update()
        {
            UpdateEffects();
        }
        #region RaiseEvents
        private void RaiseOnAddEffect(IGameEffect effect)
        {
            if (OnAddEffect != null)
            {
                OnAddEffect(effect);
            }
        }

        private void RaiseOnRemoveEffect(IGameEffect effect)
        {
            if (OnRemoveEffect != null)
            {
                OnRemoveEffect(effect);
            }
        }

        private void RaiseOnCompleteEffect(IGameEffect effect)
        {
            if (OnCompleteEffect != null)
            {
                OnCompleteEffect(effect);
            }
        }
        #endregion
    }
}
