namespace DradeLio
{
    /// <summary>
    /// Receives an update from the scheduler before the regular updates.
    /// </summary>
    public interface IFixedUpdatable
    {
        /// <summary>
        /// This runs before Update in each tick. dt is the same as for Update, not a fixed step.
        /// </summary>
        void FixedUpdate(float dt);
    }
}
