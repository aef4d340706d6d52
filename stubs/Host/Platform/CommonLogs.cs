// Stand-in for the host's logging service, with a plain implementation that writes to
// System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace Puzzle.Interfaces.Infrastructure
{
    public interface ICommonLogs
    {
        void Debug(object sender, string message);

        void Debug(string message, int line, string member, string file);

        void Error(object sender, string message);

        void Error(object sender, Exception ex);

        void Error(string message, int line, string member, string file);
    }

    public interface ICommonLogsFactory
    {
        ICommonLogs GetInstance();
    }

    public class TraceCommonLogs : ICommonLogs
    {
        public void Debug(object sender, string message)
        {
            Write("DEBUG", Source(sender), message);
        }

        public void Debug(string message, int line, string member, string file)
        {
            Write("DEBUG", file + "(" + line + ") " + member, message);
        }

        public void Error(object sender, string message)
        {
            Write("ERROR", Source(sender), message);
        }

        public void Error(object sender, Exception ex)
        {
            Write("ERROR", Source(sender), ex.ToString());
        }

        public void Error(string message, int line, string member, string file)
        {
            Write("ERROR", file + "(" + line + ") " + member, message);
        }

        private static string Source(object sender)
        {
            return sender == null ? "" : sender.GetType().Name;
        }

        private static void Write(string level, string source, string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + level + " " + source + ": " + message);
        }
    }

    /// <summary>
    /// Gives one shared TraceCommonLogs.
    /// </summary>
    public class TraceCommonLogsFactory : ICommonLogsFactory
    {
        private readonly ICommonLogs instance = new TraceCommonLogs();

        public ICommonLogs GetInstance()
        {
            return instance;
        }
    }
}
