/*
 * Appends numbered log entries to PasteToWord.log in the application base folder, encoded as
 * Shift-JIS. Warn and Info build the same line and differ only in prefix: prefix, an eight-digit
 * sequence number, date and time, code, then the message.
 */
using System;
using System.IO;
using System.Text;

namespace PasteToWord
{
    public enum Severity
    {
        INFO,
        WARN,
        ERROR,
        EXCEPTION,
    }
    class TinyLog
    {
        /// <summary>
        /// Starts at 0 for each instance and grows by one after each entry is written, so numbering
        /// restarts with every new logger.
        /// </summary>
        internal int LogIndex { get; set; }
        internal string LogFolder { get; } = AppDomain.CurrentDomain.BaseDirectory;
        internal string FileName { get; } = "PasteToWord.log";
        internal void Log(string message)
        {
            // AppendAllText creates the file if it is absent.
            File.AppendAllText(Path.Combine(LogFolder, FileName), message, Encoding.GetEncoding("Shift-JIS"));
        }

        internal void Warn(string message, int code)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("WARN:");
            sb.Append(LogIndex.ToString("D8"));
            sb.Append(",");
            sb.Append(DateTime.Now.ToString("yyyy/MM/dd,HH:mm:ss"));
            sb.Append(",");
            sb.Append(code);
            sb.Append(",");
            sb.Append(message);
            sb.Append(Environment.NewLine);
            Log(sb.ToString());
            LogIndex++;
        }

        internal void Info(string message, int code)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INFO:");
            sb.Append(LogIndex.ToString("D8"));
            sb.Append(",");
            sb.Append(DateTime.Now.ToString("yyyy/MM/dd,HH:mm:ss"));
            sb.Append(",");
            sb.Append(code);
            sb.Append(",");
            sb.Append(message);
            sb.Append(Environment.NewLine);
            Log(sb.ToString());
            LogIndex++;
        }
    }
}
