/*
 * Registers clients and looks up per-client values for process tags.
 */
using LANTAVIA.Libraries.Core;


namespace LANTAVIA.Libraries.ProcessModel
{
	public interface IProcessHistory
	{
		string Register ( string client );
		void Deregister ();
		CProcessValue GetValue ( string client, CProcessTag tag );
	}
}
