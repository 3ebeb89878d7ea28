/*
 * The contract a transaction server offers clients. It covers resolving tag addresses to ids;
 * creating, fetching, posting, releasing and cancelling orders; and reading, writing and
 * confirming them. It also covers starting and stopping acquisition, reporting connect state and
 * whether the current transaction is nested.
 */
using System;


namespace LANTAVIA.Libraries.ProcessModel
{
	public interface IProcessTransProvider
	{
		IProcessTransId GetTransId ( string blockName, string tagAdress, System.TypeCode type, IProcessTransId transid );
		int ConnectState { get; }
		bool StopAcquisition ( CProcessOrder order );
		bool StartAcquisition ( CProcessOrder order );
		CProcessOrder CreateProcessOrder ();
		CProcessOrder GetReadOrder ( Type type, Object[] transArgs );
		CProcessOrder GetWriteOrder ( Type type, bool readBack, Object[] transArgs );
		void ReleaseOrder ( CProcessOrder order );
		bool ReadProcessOrder ( CProcessOrder order );
		bool WriteProcessOrder ( CProcessOrder order );
		CProcessOrder.eState CancelOrder ( CProcessOrder order );
		bool ConfirmProcessOrder ( CProcessOrder order );
		CProcessOrder GetPostedOrder ();
		bool PostOrder ( CProcessOrder order );
		bool IsNestedTransaction { get; }
		bool CancelTransaction ( string transId );
	}
}
