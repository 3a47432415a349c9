/*
 * Formats a line of time, log type name and message, and appends it to the day's file after
 * creating the log folder; any failure is discarded.
 */
using System;
using System.IO;

namespace ixvatro.disk.common
{
    /// <summary>
    /// 错误日志：每次调用在程序目录下 log\yyyyMMdd.log 中追加一行
    /// </summary>
    public static class LogHelper
    {
        public static void WriteLog(LogType logType, string message)
        {
            //在 catch 块中调用，写日志失败不再抛出异常
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
                Directory.CreateDirectory(folder);
                // Newlines become spaces so each call stays one line; a null message throws here
                // and is swallowed, so nothing is written.
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + logType + "] " + message.Replace(Environment.NewLine, " ");
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
