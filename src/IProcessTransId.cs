/*
 * Identifies a transaction entry by mirror id and server id or key. It also carries validity
 * checks, a suspend flag and cloning.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public interface IProcessTransId
	{
		int MirrorId { get; }
		int ServerId { get; set; }
		string ServerKey { get; set; }
		bool IsUnique { get; }
		bool IsEqual ( IProcessTransId transId );
		bool IsDefined { get; }
		bool IsValid { get; }
		bool Suspend { get; set; }

		string ToString ();
		
		IProcessTransId Clone ();
	}
}
