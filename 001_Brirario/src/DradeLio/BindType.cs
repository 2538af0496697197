namespace DradeLio
{
    /// <summary>
    /// Defines the binding behavior for a service bound into the service locator
    /// </summary>
    public enum BindType
    {
        /// <summary>
        /// Defines Lazy behavior
        /// </summary>
        Lazy = 0,
        /// <summary>
        /// Defines immediate behavior
        /// </summary>
        Immediate = 1
    }
}
