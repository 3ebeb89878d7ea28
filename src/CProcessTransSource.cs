namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Base of a process mirror: joins it to the server it is built on.
	/// </summary>
	public abstract class CProcessTransSource
	{
		protected IProcessTransProvider m_Provider = null;

		/// <summary>
		/// The server becomes the provider of this mirror, and this mirror the server's Mirror.
		/// </summary>
		protected CProcessTransSource(CProcessTransServer server)
		{
			m_Provider = server;
			if (server != null)
				server.Mirror = this as CProcessMirror;
		}

		/// <summary>
		/// One acquisition cycle; triggers are collected into triggerOrder.
		/// </summary>
		public abstract bool DoWork(CProcessTriggerOrder triggerOrder);
	}
}
