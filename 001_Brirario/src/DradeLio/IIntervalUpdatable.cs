namespace DradeLio
{
    /// <summary>
    /// Receives an update from the scheduler each time its interval has elapsed.
    /// </summary>
    public interface IIntervalUpdatable
    {
        /// <summary>
        /// dt is the time gathered since the last call, not one tick.
        /// </summary>
        void IntervalUpdate(float dt);
    }
}
