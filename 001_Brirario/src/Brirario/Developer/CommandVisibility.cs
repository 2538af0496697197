namespace Brirario.Developer
{
    /// <summary>
    /// Enum to determine where a dev command should be written into.
    /// </summary>
    public enum CommandVisibility
    {
        /// <summary>
        /// This is the default for DevProperty.
        /// </summary>
        Console = 0,
        Menu = 1,
        Both = 2
    }
}
