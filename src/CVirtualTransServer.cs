/*
 * Runs a transaction server against the in-memory CVirtualProcess. InitASR must run before
 * StartASR, because it creates the process that StartASR starts. Read, write and id requests are
 * then forwarded to that process, and StopASR kills it and drops it. m_ASRState tracks the wait
 * state locally and is reported only while the base state is zero.
 */
using System;
using LANTAVIA.Libraries;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.IpcNet;


namespace LANTAVIA.Libraries.ProcessModel
{
	public abstract class CVirtualTransServer : CProcessTransServer
	{
		/// <summary>
		/// Default slot count for the process. Subclasses can change it through MaxVariables.
		/// </summary>
		public const int cMaxVariable = 70000;
		
		private CVirtualProcess m_Process = null;
		private eState m_ASRState = eState.ssWaitStopped;
		
		protected CVirtualTransServer() : base()
		{
		}
		
		protected virtual int MaxVariables { get { return cMaxVariable; } }
		
		//----------------------------------------------------------------------------
		// callbacks from CTransServer
		protected override CTransServer.eState ASRState { get { return base.ASRState == 0 ? m_ASRState : base.ASRState; } }
		
		protected override bool InitASR ()
		{
			m_Process = new CVirtualProcess ( MaxVariables );
			return base.InitASR ();
		}
		
		/// <summary>
		/// If the wait thread fails to start, the state stays as it was and false is returned.
		/// </summary>
		protected override bool StartASR ()
		{
			if ( !m_Process.StartWaitThread ( this ) )
				return false;
			m_ASRState = eState.ssWaitRunning;
			return true;
		}
		
		protected override bool StopASR ()
		{
			m_ASRState = eState.ssWaitStopped;
			m_Process.Kill ();
			m_Process = null;
			return true;
		}
		
		protected override bool IsASRTransaction { get { return CBlockedThread.IsCurrent ( m_Process ); } }
		
		//----------------------------------------------------------------------------
		// callbacks from CProcessTransServer
		protected override CProcessOrder.eState ReadProcessOrder ( CProcessOrder prcOrder, CProcessOrder.ProcessCallbackDelegate pCallback )
		{
			return m_Process.ReadProcessOrder ( prcOrder, pCallback );
		}
		
		protected override CProcessOrder.eState WriteProcessOrder ( CProcessOrder prcOrder, CProcessOrder.ProcessCallbackDelegate pCallback )
		{
			return m_Process.WriteProcessOrder ( prcOrder, pCallback );
		}
		
		/// <summary>
		/// Orders complete at once inside CVirtualProcess, so there is nothing to cancel and
		/// success is reported.
		/// </summary>
		protected override bool CancelTransaction ( string transId )
		{
			return true;
		}
		
		//----------------------------------------------------------------------------
		// interface IProcessTransProvider
		public override bool StopAcquisition ( CProcessOrder prcOrder )
		{
			// A stopped server stays stopped. Otherwise the state moves to stopping before the
			// base handles the order.
			if ( m_ASRState != CTransServer.eState.ssWaitStopped )
				m_ASRState = eState.ssWaitStopping;
			return base.StopAcquisition ( prcOrder );
		}
		
		public override bool StartAcquisition ( CProcessOrder prcOrder )
		{
			// As in StopAcquisition, only a server that is not stopped changes state, here back to
			// running.
			if ( m_ASRState != CTransServer.eState.ssWaitStopped )
				m_ASRState = eState.ssWaitRunning;
			return base.StartAcquisition ( prcOrder );
		}
		
		//----------------------------------------------------------------------------
		public override CProcessOrder CreateProcessOrder ()
		{
			// The capacity is the MirrorId of Mirror.MaxTransId.
			return new CVirtualOrder ( Mirror.MaxTransId.MirrorId );
		}
		
		public override IProcessTransId GetTransId ( string blockName, string tagAdress, System.TypeCode type, IProcessTransId transId )
		{
			return m_Process.GetTransId ( blockName, tagAdress, type );
		}
	}
}
