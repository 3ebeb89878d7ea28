/*
 * Describes one group of blocks, read after Open(groupId) succeeds: the group's own identity, its
 * subgroups, and an indexed list of blocks with id, name and type. FillBlockTable walks that block
 * list and registers each acceptable block in a block table. The key is built from the group id,
 * block name and block id.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
    public abstract class CProcessGroupDesc
    {
        public CProcessGroupDesc()
		{
        }

        public static bool CheckBlock(string groupId, string blockName, string blockType)
        {
            // Only empty strings are rejected; a null name or type is not equal to the empty
            // string and passes. The group id is not inspected.
            if (blockName == string.Empty || blockType == string.Empty)
            {
                return false;
            }
              
            return true;
        }

        public bool FillBlockTable(CProcessBlockDef blockDef, CProcessBlockTable blockTable)
        {
            string groupId = this.GroupID;
            for (int i = 0; i < this.BlockCount; i++)
            {
                string szBlockName = this.GetBlockName(i);
                string szBlockId = this.GetBlockId(i);
                string szBlockType = this.GetBlockType(i);

                if (!CProcessGroupDesc.CheckBlock(groupId, szBlockName, szBlockType))
                {
                    continue;
                }

                // Blocks that fail the check are skipped and do not change the return value.
                blockTable.AddBlockInfo(new CProcessKey(groupId, szBlockName, szBlockId), szBlockType);
            }

            return true;
        } // End of Method: FillBlockTable

        public abstract bool Open(string groupId);

        public virtual void Close()
        {
        }

        public abstract string GroupType
        {
            get;
        }

        public abstract bool IsRoot
        {
            get;
        }

        public abstract string GroupID
        {
            get;
        }

        public abstract string GroupName
        {
            get;
        }

        public abstract int GroupCount
        {
            get;
        }

        public abstract string GetGroupID(int index);
        public abstract string GetGroupName(int index);

        public abstract int BlockCount
        {
            get;
        }

        public abstract string GetBlockId(int index);

        public abstract string GetBlockName(int index);

        public abstract string GetBlockType(int index);
    }
}
