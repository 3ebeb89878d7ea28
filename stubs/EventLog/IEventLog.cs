// Stand-in for the maker's LANTAVIA.Libraries.EventLog (not available): only the members that ProcessModel calls.
using System;

namespace LANTAVIA.Libraries.EventLog
{
	/// <summary>
	/// What CTraceLog writes to: one entry with its level ("Info", "Debug", "Warning", "Error").
	/// </summary>
	public interface IEventLog
	{
		void WriteEntry(string level, string text);
	}
}
