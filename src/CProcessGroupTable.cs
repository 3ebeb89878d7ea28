/*
 * Names a table of groups and drives block-table filling across them. Each group id is opened
 * through one shared group descriptor, its blocks are added, and the descriptor is closed before
 * the next group.
 */
using LANTAVIA.Libraries.ProcessModel;

namespace LANTAVIA.Libraries.ProcessModel
{
    public abstract class CProcessGroupTable
    {
        protected string m_Name = string.Empty;

        public CProcessGroupTable(string name)
		{
            m_Name = name;
        } // End of Constructor: CProcessGroupTable

		private CProcessGroupTable()
		{
		}

        public string Name
        {
            get { return m_Name; }
        }

        public abstract bool Open();

        public virtual void Close()
        {
        }

        public virtual bool FillBlockTable(CProcessGroupDesc groupDesc, 
                                           CProcessBlockDef blockDef,
                                           CProcessBlockTable blockTable)
        {
            int count = GroupCount;

            // False only when the table lists no groups; groups whose Open fails are skipped
            // silently, and Close is called only after a successful Open.
            if (count == 0)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                string groupId = GetGroupId(i);

                if (groupDesc.Open(groupId))
                {
                    groupDesc.FillBlockTable(blockDef, blockTable);
                    groupDesc.Close();
                }

            }

            return true;
        } // End of Method: FillBlockTable

        public abstract int GroupCount
        {
            get;
        }

        public abstract string GetGroupId(int index);
        public abstract string GetGroupName(int index);
        public abstract string GetGroupType(int index);
    }
}
