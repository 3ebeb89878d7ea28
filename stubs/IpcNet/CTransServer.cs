// Stand-in for the maker's LANTAVIA.Libraries.IpcNet (not available): only the members that ProcessModel calls.
using System;

namespace LANTAVIA.Libraries.IpcNet
{
	/// <summary>
	/// Base of a transaction server. A subclass sets itself up in InitASR and StartASR and shuts
	/// down in StopASR; a caller runs them through Start and Stop.
	/// </summary>
	public abstract class CTransServer
	{
		/// <summary>
		/// ssNone (zero) means the base has no state of its own.
		/// </summary>
		public enum eState
		{
			ssNone = 0,
			ssWaitStopped,
			ssWaitRunning,
			ssWaitStopping
		}

		protected virtual eState ASRState
		{
			get { return eState.ssNone; }
		}

		protected virtual bool InitASR()
		{
			return true;
		}

		protected virtual bool StartASR()
		{
			return true;
		}

		protected virtual bool StopASR()
		{
			return true;
		}

		protected virtual bool IsASRTransaction
		{
			get { return false; }
		}

		protected virtual bool CancelTransaction(string transId)
		{
			return false;
		}

		public bool Start()
		{
			return InitASR() && StartASR();
		}

		public bool Stop()
		{
			return StopASR();
		}
	}
}
