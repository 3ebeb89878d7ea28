// Stand-in for the maker's LANTAVIA.Libraries.EventLog (not available): only the members that ProcessModel calls.
using System;
using System.Diagnostics;

namespace LANTAVIA.Libraries.EventLog
{
	/// <summary>
	/// Formats a text and writes it with its level to a log, or to System.Diagnostics.Trace when
	/// the log is null.
	/// </summary>
	public class CTraceLog
	{
		public static void TraceCC(IEventLog log, string format, params object[] args)
		{
			Write(log, "Info", Format(format, args));
		}

		public static void TraceDebugCC(IEventLog log, string format, params object[] args)
		{
			Write(log, "Debug", Format(format, args));
		}

		public static void TraceWarningCC(IEventLog log, string format, params object[] args)
		{
			Write(log, "Warning", Format(format, args));
		}

		public static void TraceErrorCC(IEventLog log, string format, params object[] args)
		{
			Write(log, "Error", Format(format, args));
		}

		public static void TraceErrorExceptionCC(IEventLog log, Exception ex)
		{
			Write(log, "Error", ex == null ? string.Empty : ex.ToString());
		}

		public static void TraceError(string format, params object[] args)
		{
			Write(null, "Error", Format(format, args));
		}

		private static string Format(string format, object[] args)
		{
			if (args == null || args.Length == 0)
				return format;
			return string.Format(format, args);
		}

		private static void Write(IEventLog log, string level, string text)
		{
			if (log != null)
				log.WriteEntry(level, text);
			else
				Trace.WriteLine(level + ": " + text);
		}
	}
}
