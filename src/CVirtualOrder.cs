/*
 * Keeps a fixed-capacity list of transaction ids with their process values, reached by id, index
 * or server key. The two arrays share one slot index, and only the first m_Count slots are live.
 * Error codes are not stored: every index reports success and writes are ignored.
 */
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.IpcNet;


namespace LANTAVIA.Libraries.ProcessModel
{
	public class CVirtualOrder : CProcessOrder
	{
		//************************************************************************
		// globale Variablen

		private int m_Count = 0;
		private IProcessTransId[] m_TransIds = null;
		private CProcessValue[] m_Values = null;
		
		private CVirtualOrder() : base()
		{
		}
		
		public CVirtualOrder ( int tagCount ) : base()
		{
			m_TransIds = new IProcessTransId[tagCount];
			m_Values = new CProcessValue[tagCount];
		}
		
		/// <summary>
		/// Copies only the capacity of order, not its entries, so CloneEmpty yields an empty order
		/// of the same size.
		/// </summary>
		protected CVirtualOrder ( CVirtualOrder order ) : base ( order )
		{
			m_TransIds = new IProcessTransId[order.m_TransIds.Length];
			m_Values = new CProcessValue[order.m_Values.Length];
		}
		
		/// <summary>
		/// Searches the live slots in order using IsEqual. For example, with A, B and C stored, B
		/// gives 1 and an absent id gives -1.
		/// </summary>
		protected int Find ( IProcessTransId transId )
		{
			for ( int i = 0; i < m_Count; ++i ) {
				if ( transId.IsEqual ( m_TransIds[i] ) )
					return i;
			}
			return -1;
		}
		
		protected IProcessTransId TransId ( int index )
		{
			return m_TransIds[index];
		}
		
		protected CProcessValue Value ( int index )
		{
			return m_Values[index];
		}
		
		/// <summary>
		/// A null tag or full arrays return false. A tag whose id is invalid is skipped but still
		/// returns true. Ids are stored via Clone and values as given.
		/// </summary>
		protected override bool AddTag ( CProcessTag tag )
		{
			if ( tag == null || m_Count == m_TransIds.Length )
				return false;
			if ( tag.IsValidTransId ) {
				m_TransIds[m_Count] = tag.TransId.Clone();
				m_Values[m_Count++] = tag.Value;
			}
			return true;
		}
		
		protected override bool AddTagValue ( CProcessTag tag, CProcessValue prcValue )
		{
			// A tag with an invalid id is not stored by AddTag, so there is no entry to set.
			if ( !AddTag ( tag ) || !tag.IsValidTransId )
				return false;
			m_Values[m_Count-1] = prcValue;
			return true;
		}
		
		public int Find ( string serverKey )
		{
			for ( int i = 0; i < this.Count; i++ ) {
				if ( this.GetTransId ( i ).ServerKey == serverKey )
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// The arrays are not cleared. Resetting the count hides the old entries, and the next
		/// AddTag overwrites them.
		/// </summary>
		public override void Clear ()
		{
			base.Clear ();
			m_Count = 0;
		}
		
		//----------------------------------------------------------------------------
		// Properties
		public override int Count { get { return m_Count; } }
		
		/// <summary>
		/// The index is checked against capacity, not Count. An index at or beyond capacity returns
		/// the invalid id constant.
		/// </summary>
		public override IProcessTransId GetTransId ( int index )
		{
			if ( index < m_TransIds.Length )
				return m_TransIds[index];
			return CProcessTag.cInvTransID;
		}
		public override CProcessTransIdList TransIdList { get { return new CProcessTransIdList ( m_TransIds, m_Count ); } }
		
		/// <summary>
		/// Shifts later slots down by one. For example, with A, B and C stored, removing A leaves B
		/// and C with Count 2, while the last slot still holds C.
		/// </summary>
		public override bool RemoveTag ( CProcessTag tag )
		{
			int index = base.Find ( tag );
			if ( index == -1 )
				return false;
			for ( int i = index; i < m_Count-1; i++ ) {
				m_TransIds[i] = m_TransIds[i+1];
				m_Values[i] = m_Values[i+1];
			}
			m_Count--;
			return true;
		}
		
		/// <summary>
		/// Sets the stored id's Suspend flag, which CVirtualProcess checks so that it skips this
		/// entry when reading or writing.
		/// </summary>
		public override void SuspendTag ( CProcessTag tag, bool exclude )
		{
			int index = base.Find ( tag );
			if ( index == -1 )
				return;
			m_TransIds[index].Suspend = exclude;
		}
		
		public override CProcessValue ReadProcessValue ( CProcessTag tag )
		{
			IProcessTransId transId = tag.TransId;
			int index = Find ( transId );
			if ( index == -1 )
				return CProcessValue.Empty;
			return m_Values[index];
		}
		
		public override void WriteProcessValue ( CProcessTag tag, CProcessValue prcValue )
		{
			IProcessTransId transId = tag.TransId;
			int index = Find ( transId );
			if ( index == -1 )
				return;
			m_Values[index] = prcValue.Clone();
		}
		
		public override CProcessValue GetProcessValue ( int index )
		{
			if ( index < m_Values.Length )
				return m_Values[index];
			return CProcessValue.Empty;
		}
		
		public override void SetProcessValue ( int index, CProcessValue prcValue )
		{
			if ( index < m_Values.Length )
				m_Values[index] = prcValue;
		}
		
		//----------------------------------------------------------------------------
		// overrides
		public override CProcessOrder CloneEmpty ()
		{
			return new CVirtualOrder ( this );
		}
		
		public override CProcessTagErrorCode GetErrorCode ( int index )
		{
			return CProcessTagErrorCode.SuccessCode;
		}
		
		public override void SetErrorCode ( int index, CProcessTagErrorCode error )
		{
		}
	}
}
