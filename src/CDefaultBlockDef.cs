/*
 * Minimal block definition: opening always succeeds and each block type serves as its own
 * description string.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public class CDefaultBlockDef : CProcessBlockDef
	{
		public CDefaultBlockDef() : base ()
		{
		}

		public override bool Open ()
		{
			return (true);
		}

		public override string GetBlockDesc (string blockType)
		{
			return (blockType);
		}
	}
}
