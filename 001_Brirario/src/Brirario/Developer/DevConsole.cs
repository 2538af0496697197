/*
 * Forwards console text to the DevTool service when one is bound; otherwise the text is silently
 * dropped.
 */
using DradeLio;

namespace Brirario.Developer
{
    /// <summary>
    /// The dev console
    /// </summary>
    public static class DevConsole
    {
        public static void WriteLine(string text)
        {
            if (ServiceLocator.HasContract<DevTool>())
                ServiceLocator.Find<DevTool>().WriteLine(text);
        } 
    }
}
