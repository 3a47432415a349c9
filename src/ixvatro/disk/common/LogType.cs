/*
 * Log categories numbered from zero, with Trace as the default value.
 */
namespace ixvatro.disk.common
{
    public enum LogType
    {
        Trace,
        Warning,
        Error,
        SQL,
        SQLError
    }
}
