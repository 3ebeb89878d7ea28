// Stand-in for the maker's LANTAVIA.Libraries.IpcNet (not available): only the members that ProcessModel calls.
using System;
using System.Threading;

namespace LANTAVIA.Libraries.IpcNet
{
	/// <summary>
	/// Owner of a worker thread.
	/// </summary>
	public class CBlockedThread
	{
		protected Thread m_Thread = null;

		/// <summary>
		/// True when called on the thread of the given object.
		/// </summary>
		public static bool IsCurrent(CBlockedThread thread)
		{
			return thread != null && thread.m_Thread != null && thread.m_Thread == Thread.CurrentThread;
		}
	}
}
