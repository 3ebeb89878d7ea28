/*
 * Abstract lookup that returns the group table registered under a name.
 */
using LANTAVIA.Libraries.ProcessModel;

namespace LANTAVIA.Libraries.ProcessModel
{
    public abstract class CProcessGroupTables
    {
        public CProcessGroupTables()
		{
        }

        public abstract CProcessGroupTable GetGroupTable(string name);
    }
}
