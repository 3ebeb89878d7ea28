using System;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// An order of tags to read from or write to the process. A derived order keeps the ids and
	/// values; this class keeps its kind, its state and its counters.
	/// </summary>
	public abstract class CProcessOrder
	{
		/// <summary>
		/// An order is made ready, submitted to the server, processed, and either succeeds or is
		/// canceled.
		/// </summary>
		public enum eState
		{
			osIdle,
			osReady,
			osSubmitted,
			osJustProcessed,
			osProcSucceeded,
			osCanceled
		}

		/// <summary>
		/// How a server hands a processed asynchronous order back to its mirror.
		/// </summary>
		public delegate bool ServerCallbackDelegate(CProcessOrder order);

		/// <summary>
		/// What a server calls when it has processed an order later than the call that took it.
		/// </summary>
		public delegate bool ProcessCallbackDelegate(CProcessOrder order);

		private eState m_State = eState.osIdle;
		private bool m_Read = false;
		private bool m_Write = false;
		private bool m_Cyclic = false;
		private bool m_SyncAcquired = false;
		private bool m_ClientCalled = false;
		private int m_Changed = 0;
		private int m_Trigger = 0;
		private object[] m_TransArgs = null;
		private CProcessOrderClient m_Client = null;
		private ServerCallbackDelegate m_ServerCallback = null;

		protected CProcessOrder()
		{
		}

		/// <summary>
		/// Copies the kind of the order, its client and its callback; the copy starts idle.
		/// </summary>
		protected CProcessOrder(CProcessOrder order)
		{
			m_Read = order.m_Read;
			m_Write = order.m_Write;
			m_Cyclic = order.m_Cyclic;
			m_SyncAcquired = order.m_SyncAcquired;
			m_TransArgs = order.m_TransArgs;
			m_Client = order.m_Client;
			m_ServerCallback = order.m_ServerCallback;
		}

		//----------------------------------------------------------------------------
		// tags and values, kept by the derived order
		public abstract int Count { get; }
		public abstract IProcessTransId GetTransId(int index);
		public abstract CProcessTransIdList TransIdList { get; }
		protected abstract bool AddTag(CProcessTag tag);
		protected abstract bool AddTagValue(CProcessTag tag, CProcessValue prcValue);
		public abstract bool RemoveTag(CProcessTag tag);
		public abstract void SuspendTag(CProcessTag tag, bool exclude);
		public abstract CProcessValue ReadProcessValue(CProcessTag tag);
		public abstract void WriteProcessValue(CProcessTag tag, CProcessValue prcValue);
		public abstract CProcessValue GetProcessValue(int index);
		public abstract void SetProcessValue(int index, CProcessValue prcValue);
		public abstract CProcessOrder CloneEmpty();
		public abstract CProcessTagErrorCode GetErrorCode(int index);
		public abstract void SetErrorCode(int index, CProcessTagErrorCode error);

		public bool AddTag(CProcessTag tag, bool check)
		{
			return AddTag(tag);
		}

		public bool AddTagValue(CProcessTag tag, CProcessValue prcValue, bool check)
		{
			return AddTagValue(tag, prcValue);
		}

		/// <summary>
		/// The index of the tag's id, compared by content, or -1.
		/// </summary>
		public int Find(CProcessTag tag)
		{
			for (int i = 0; i < Count; i++)
			{
				if (tag.TransId.IsEqual(GetTransId(i)))
					return i;
			}
			return -1;
		}

		public virtual void Clear()
		{
			ClearCounter();
		}

		/// <summary>
		/// Empties the order and resets its kind and state.
		/// </summary>
		public void Init()
		{
			Clear();
			m_State = eState.osIdle;
			m_Read = m_Write = m_Cyclic = m_SyncAcquired = false;
			m_ClientCalled = false;
		}

		//----------------------------------------------------------------------------
		// state
		public eState State
		{
			get { return m_State; }
		}

		/// <summary>
		/// A ready order starts a new round, whose completion calls the client again.
		/// </summary>
		public void SetReady()
		{
			m_State = eState.osReady;
			m_ClientCalled = false;
		}

		public void SetSubmitted()
		{
			m_State = eState.osSubmitted;
		}

		public void SetJustProcessed()
		{
			m_State = eState.osJustProcessed;
		}

		public void SetProcSucceeded()
		{
			m_State = eState.osProcSucceeded;
		}

		internal void SetCanceled()
		{
			m_State = eState.osCanceled;
		}

		/// <summary>
		/// Completes the round: an asynchronous client hears of it once.
		/// </summary>
		public void Done()
		{
			if (m_ClientCalled || m_Client == null || !m_Client.IsAsynchron)
				return;
			m_ClientCalled = true;
			m_Client.Callback(this);
		}

		/// <summary>
		/// Not in flight at the server.
		/// </summary>
		public bool IsNotProcessed
		{
			get { return m_State != eState.osSubmitted && m_State != eState.osJustProcessed; }
		}

		public bool IsProcessable
		{
			get { return m_State == eState.osReady; }
		}

		/// <summary>
		/// Processed by the server and waiting to be completed by the mirror.
		/// </summary>
		public bool IsCompleted
		{
			get { return m_State == eState.osProcSucceeded; }
		}

		public bool IsSucceeded
		{
			get { return m_State == eState.osProcSucceeded; }
		}

		public bool IsCanceled
		{
			get { return m_State == eState.osCanceled; }
		}

		public bool IsAnyFailed
		{
			get
			{
				for (int i = 0; i < Count; i++)
				{
					if (GetErrorCode(i).ErrorText != string.Empty)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// The order was canceled, or left tags out by suspending them.
		/// </summary>
		public bool IsAnyCanceled
		{
			get { return IsCanceled || Suspended > 0; }
		}

		//----------------------------------------------------------------------------
		// kind
		public bool Read
		{
			set { m_Read = value; }
		}

		internal bool Write
		{
			set { m_Write = value; }
		}

		public bool Cyclic
		{
			set { m_Cyclic = value; }
		}

		public bool IsRead
		{
			get { return m_Read; }
		}

		public bool IsWrite
		{
			get { return m_Write; }
		}

		public bool IsCyclic
		{
			get { return m_Cyclic; }
		}

		/// <summary>
		/// Limits the order to the blocks registered for acquisition; read back as IsSyncRegistered.
		/// </summary>
		public bool SyncAcquired
		{
			set { m_SyncAcquired = value; }
		}

		public bool IsSyncRegistered
		{
			get { return m_SyncAcquired; }
		}

		public object[] TransArgs
		{
			get { return m_TransArgs; }
		}

		internal void SetTransArgs(object[] transArgs)
		{
			m_TransArgs = transArgs;
		}

		//----------------------------------------------------------------------------
		// synchronous or asynchronous
		public ServerCallbackDelegate ServerCallback
		{
			get { return m_ServerCallback; }
			set { m_ServerCallback = value; }
		}

		public bool IsSynchron
		{
			get { return m_ServerCallback == null; }
		}

		public bool IsAsynchron
		{
			get { return !IsSynchron; }
		}

		public CProcessOrderClient Client
		{
			get { return m_Client; }
			set { m_Client = value; }
		}

		//----------------------------------------------------------------------------
		// suspended tags, on the order's own copies of the ids
		public void Suspend(int index, bool suspend)
		{
			GetTransId(index).Suspend = suspend;
		}

		public int Suspended
		{
			get
			{
				int count = 0;
				for (int i = 0; i < Count; i++)
				{
					if (GetTransId(i).Suspend)
						count++;
				}
				return count;
			}
		}

		public void ResetSuspended()
		{
			for (int i = 0; i < Count; i++)
				Suspend(i, false);
		}

		//----------------------------------------------------------------------------
		// counters of a read
		public void ClearCounter()
		{
			m_Changed = 0;
			m_Trigger = 0;
		}

		public void IncChanged()
		{
			m_Changed++;
		}

		public void IncTrigger()
		{
			m_Trigger++;
		}

		public int Changed
		{
			get { return m_Changed; }
		}

		public int Trigger
		{
			get { return m_Trigger; }
		}
	}
}
