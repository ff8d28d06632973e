namespace Core.ContinuousEffects
{
    /// <summary>
    /// A timed effect on one target, run by ContinuousEffectsController.
    /// </summary>
    public interface IGameEffect
    {
        ContinuousEffectType EffectType { get; }
        bool IsComplete { get; }
        void Enter();
        void Execute();
        void Exit();
        // The target's instance ID.
        int GetInstanceID();
    }
}
