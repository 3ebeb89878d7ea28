/*
 * Abstract block definition that, once opened, maps a block type to its description string.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public abstract class CProcessBlockDef
	{
		public CProcessBlockDef ()
		{
		}

		public abstract bool Open ();
		public virtual void Close()
		{
		}

		public abstract string GetBlockDesc(string blockType);
	}
}
