/*
 * Keeps one process value per mirror id in memory and serves read and write orders from it without
 * external I/O. GetTransId creates an id and seeds its slot. The order methods then copy values
 * between that array and an order's entries, skipping suspended ones.
 */
using System;
using LANTAVIA.Libraries;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.IpcNet;


namespace LANTAVIA.Libraries.ProcessModel
{
	public class CVirtualProcess : CTransASRThread
	{
		private CProcessValue[] m_Values = null;
		
		private CVirtualProcess() : base()
		{
		}
		
		public CVirtualProcess ( int variables ) : base()
		{
			// One extra slot lets mirror ids from 0 up to variables inclusive fit.
			m_Values = new CProcessValue[variables+1];
		}
		
		/// <summary>
		/// Numeric types are seeded with 0.0 and string types with an empty string. Any other type,
		/// an invalid new id or any exception gives the invalid id constant.
		/// </summary>
		internal IProcessTransId GetTransId ( string blockName, string tagAdress, System.TypeCode type )
		{
			try {
				CProcessValue prcValue = CProcessValue.Empty;
				if ( CVariantValue.IsIntegerType ( type ) || CVariantValue.IsFloatingType ( type ) )
					prcValue = new CProcessValue ( 0.0, type );
				else if ( CVariantValue.IsStringType ( type ) )
					prcValue = new CProcessValue ( "", type );
				else
					return CProcessTag.cInvTransID;
				IProcessTransId transId = CProcessTransId.Create ();
				if ( !transId.IsValid )
					return CProcessTag.cInvTransID;
				m_Values[transId.MirrorId] = prcValue;
				return transId;
			} catch {
				return CProcessTag.cInvTransID;
			}
		}
		
		//----------------------------------------------------------------------------
		// internal methods
		internal CProcessOrder.eState ReadProcessOrder ( CProcessOrder prcOrder, CProcessOrder.ProcessCallbackDelegate pCallback )
		{
			// Marks the order processed, copies the stored value into each non-suspended entry and
			// reports success at once.
			prcOrder.SetJustProcessed ();
			for ( int i = 0; i < prcOrder.Count; ++i ) {
				IProcessTransId transId = prcOrder.GetTransId ( i );
				if ( transId.Suspend == false ) {
					CProcessValue prcValue = m_Values[transId.MirrorId];
					prcOrder.SetProcessValue ( i, prcValue );
				}
			}
			prcOrder.SetProcSucceeded ();
			return CProcessOrder.eState.osProcSucceeded;
		}
		
		/// <summary>
		/// Reverse of ReadProcessOrder: the order's values overwrite the stored slots as given.
		/// </summary>
		internal CProcessOrder.eState WriteProcessOrder ( CProcessOrder prcOrder, CProcessOrder.ProcessCallbackDelegate pCallback )
		{
			prcOrder.SetJustProcessed ();
			for ( int i = 0; i < prcOrder.Count; ++i ) {
				IProcessTransId transId = prcOrder.GetTransId ( i );
				if ( transId.Suspend == false ) {
					CProcessValue prcValue = prcOrder.GetProcessValue ( i );
					m_Values[transId.MirrorId] = prcValue;
				}
			}
			prcOrder.SetProcSucceeded ();
			return CProcessOrder.eState.osProcSucceeded;
		}
	}
}
