/*
 * Logging contract with one method per severity, from Fatal down to Debug, each taking a format
 * string and its arguments.
 */
namespace Brirario.Logging
{
    public interface ILog
    {
        void Fatal(string format, params object[] values);

        void Error(string format, params object[] values);

        void Warn(string format, params object[] values);

        void Info(string format, params object[] values);

        void Debug(string format, params object[] values);
    }
}
