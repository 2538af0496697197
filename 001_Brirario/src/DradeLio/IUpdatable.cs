namespace DradeLio
{
    /// <summary>
    /// Receives a regular update from the scheduler.
    /// </summary>
    public interface IUpdatable
    {
        /// <summary>
        /// dt is in seconds. AppRunner always passes 0.033.
        /// </summary>
        void Update(float dt);
    }
}
