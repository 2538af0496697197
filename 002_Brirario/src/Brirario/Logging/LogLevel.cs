/*
 * Severity levels, ordered from Off through Fatal to Debug and All.
 */
using Brirario.Utils;

namespace Brirario.Logging
{
    public enum LogLevel
    {
        Off,
        Fatal,
        Error,
        Warn,
        Info,
        Debug,
        All
    }
}
