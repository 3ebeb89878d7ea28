using System;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Transaction ids placed by mirror id, from zero up to the highest id.
	/// </summary>
	public class CProcessTransIdArray
	{
		private IProcessTransId[] m_TransIds = null;

		public CProcessTransIdArray(IProcessTransId maxTransId)
		{
			m_TransIds = new IProcessTransId[maxTransId.MirrorId + 1];
		}

		/// <summary>
		/// Ids that are not valid or lie past the highest id are left out.
		/// </summary>
		public void AddList(CProcessTransIdList transIds)
		{
			for (int i = 0; i < transIds.Count; i++)
			{
				IProcessTransId transId = transIds[i];
				if (transId.IsValid && transId.MirrorId < m_TransIds.Length)
					m_TransIds[transId.MirrorId] = transId;
			}
		}

		/// <summary>
		/// The id with this mirror id, or the invalid id where there is none.
		/// </summary>
		public IProcessTransId this[int mirrorId]
		{
			get
			{
				if (mirrorId < 0 || mirrorId >= m_TransIds.Length || m_TransIds[mirrorId] == null)
					return CProcessTransId.cInvalid;
				return m_TransIds[mirrorId];
			}
		}
	}
}
