using System;
using System.Collections;
using LANTAVIA.Libraries.IpcNet;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Transaction server of a process mirror: hands out orders, runs them through the derived
	/// server's ReadProcessOrder and WriteProcessOrder, and queues posted orders.
	/// </summary>
	public abstract class CProcessTransServer : CTransServer, IProcessTransProvider
	{
		private CProcessMirror m_Mirror = null;
		private ArrayList m_PostedOrders = new ArrayList();

		protected CProcessTransServer() : base()
		{
		}

		/// <summary>
		/// The mirror built on this server.
		/// </summary>
		public CProcessMirror Mirror
		{
			get { return m_Mirror; }
			internal set { m_Mirror = value; }
		}

		//----------------------------------------------------------------------------
		// processing, done by the derived server
		protected abstract CProcessOrder.eState ReadProcessOrder(CProcessOrder prcOrder, CProcessOrder.ProcessCallbackDelegate pCallback);
		protected abstract CProcessOrder.eState WriteProcessOrder(CProcessOrder prcOrder, CProcessOrder.ProcessCallbackDelegate pCallback);

		// an asynchronous order goes back to its mirror once it is processed
		private bool ProcessCallback(CProcessOrder order)
		{
			if (order.IsAsynchron)
				return order.ServerCallback(order);
			return true;
		}

		private bool Processed(CProcessOrder order)
		{
			bool succeeded = order.IsSucceeded;
			if (order.IsCompleted)
				ProcessCallback(order);
			return succeeded;
		}

		//----------------------------------------------------------------------------
		// interface IProcessTransProvider
		public abstract IProcessTransId GetTransId(string blockName, string tagAdress, TypeCode type, IProcessTransId transId);
		public abstract CProcessOrder CreateProcessOrder();

		public int ConnectState
		{
			get { return (int)ASRState; }
		}

		public virtual bool StopAcquisition(CProcessOrder order)
		{
			return true;
		}

		public virtual bool StartAcquisition(CProcessOrder order)
		{
			return true;
		}

		public CProcessOrder GetReadOrder(Type type, object[] transArgs)
		{
			CProcessOrder order = CreateProcessOrder();
			order.Read = true;
			order.SetTransArgs(transArgs);
			return order;
		}

		public CProcessOrder GetWriteOrder(Type type, bool readBack, object[] transArgs)
		{
			CProcessOrder order = CreateProcessOrder();
			order.Write = true;
			order.Read = readBack;
			order.SetTransArgs(transArgs);
			return order;
		}

		/// <summary>
		/// A released order is no longer processed, even if it was posted.
		/// </summary>
		public void ReleaseOrder(CProcessOrder order)
		{
			lock (m_PostedOrders)
			{
				m_PostedOrders.Remove(order);
			}
		}

		public bool ReadProcessOrder(CProcessOrder order)
		{
			ReadProcessOrder(order, new CProcessOrder.ProcessCallbackDelegate(this.ProcessCallback));
			return Processed(order);
		}

		public bool WriteProcessOrder(CProcessOrder order)
		{
			WriteProcessOrder(order, new CProcessOrder.ProcessCallbackDelegate(this.ProcessCallback));
			return Processed(order);
		}

		public CProcessOrder.eState CancelOrder(CProcessOrder order)
		{
			order.SetCanceled();
			return order.State;
		}

		/// <summary>
		/// Orders are taken while the server is not stopped.
		/// </summary>
		public virtual bool ConfirmProcessOrder(CProcessOrder order)
		{
			return ASRState != CTransServer.eState.ssWaitStopped;
		}

		public CProcessOrder GetPostedOrder()
		{
			lock (m_PostedOrders)
			{
				if (m_PostedOrders.Count == 0)
					return null;
				CProcessOrder order = (CProcessOrder)m_PostedOrders[0];
				m_PostedOrders.RemoveAt(0);
				return order;
			}
		}

		public bool PostOrder(CProcessOrder order)
		{
			lock (m_PostedOrders)
			{
				m_PostedOrders.Add(order);
			}
			return true;
		}

		public bool IsNestedTransaction
		{
			get { return IsASRTransaction; }
		}

		bool IProcessTransProvider.CancelTransaction(string transId)
		{
			return CancelTransaction(transId);
		}
	}
}
