namespace DradeLio
{
    /// <summary>
    /// Receives an update from the scheduler after the regular updates.
    /// </summary>
    public interface ILateUpdatable
    {
        /// <summary>
        /// This runs after every Update in the same tick.
        /// </summary>
        void LateUpdate(float dt);
    }
}
