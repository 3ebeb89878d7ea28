// Stand-in for the maker's LANTAVIA.Libraries.IpcNet (not available): only the members that ProcessModel calls.
using System;
using System.Threading;

namespace LANTAVIA.Libraries.IpcNet
{
	/// <summary>
	/// A background thread of a server that waits until Kill ends it.
	/// </summary>
	public class CTransASRThread : CBlockedThread
	{
		private ManualResetEvent m_KillEvent = null;

		public CTransASRThread()
		{
		}

		public bool StartWaitThread(CTransServer server)
		{
			if (m_Thread != null && m_Thread.IsAlive)
				return false;
			ManualResetEvent killEvent = new ManualResetEvent(false);
			m_KillEvent = killEvent;
			m_Thread = new Thread(delegate() { killEvent.WaitOne(); });
			m_Thread.IsBackground = true;
			m_Thread.Start();
			return true;
		}

		public void Kill()
		{
			Thread thread = m_Thread;
			if (thread == null)
				return;
			m_KillEvent.Set();
			if (thread != Thread.CurrentThread)
				thread.Join();
			m_Thread = null;
		}
	}
}
