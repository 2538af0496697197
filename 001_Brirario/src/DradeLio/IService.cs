namespace DradeLio
{
    /// <summary>
    /// A service that can be bound into the service locator.
    /// </summary>
    public interface IService
    {
        /// <summary>
        /// Called once the service has been created and bound.
        /// </summary>
        void Initialize();
    }
}
