/*
 * Lists where a developer command can appear: the console, the menu or both.
 */
namespace Brirario.Developer
{
    public enum CommandVisibility
    {
        Console,
        Menu,
        Both
    }
}
