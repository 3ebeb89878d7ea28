namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// The owner of an order (a block or a group) and the callback that hears of its completion. A
	/// client with a callback is asynchronous.
	/// </summary>
	public class CProcessOrderClient
	{
		public delegate void CallbackDelegate(CProcessOrder order);

		private IProcessObject m_Owner = null;
		private CallbackDelegate m_Callback = null;

		public CProcessOrderClient(IProcessObject owner, CallbackDelegate callback)
		{
			m_Owner = owner;
			m_Callback = callback;
		}

		public IProcessObject Owner
		{
			get { return m_Owner; }
		}

		public bool IsAsynchron
		{
			get { return m_Callback != null; }
		}

		public bool IsSynchron
		{
			get { return !IsAsynchron; }
		}

		internal void Callback(CProcessOrder order)
		{
			if (m_Callback != null)
				m_Callback(order);
		}
	}
}
