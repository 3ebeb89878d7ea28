using System;
using System.Collections;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// List of transaction ids.
	/// </summary>
	public class CProcessTransIdList
	{
		private ArrayList m_TransIds = new ArrayList();

		public CProcessTransIdList()
		{
		}

		public CProcessTransIdList(ArrayList transIds)
		{
			m_TransIds.AddRange(transIds);
		}

		/// <summary>
		/// Takes the first count ids of the array.
		/// </summary>
		public CProcessTransIdList(IProcessTransId[] transIds, int count)
		{
			for (int i = 0; i < count; i++)
				m_TransIds.Add(transIds[i]);
		}

		public int Count
		{
			get { return m_TransIds.Count; }
		}

		public IProcessTransId this[int index]
		{
			get { return (IProcessTransId)m_TransIds[index]; }
		}

		public void Add(IProcessTransId transId)
		{
			m_TransIds.Add(transId);
		}
	}
}
