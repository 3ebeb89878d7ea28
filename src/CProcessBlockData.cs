/*
 * Abstract block data source: Select picks a block by key before Text and tag data are read.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public abstract class CProcessBlockData
	{
		public CProcessBlockData ()
		{
		}

		public abstract bool Select (CProcessKey blockKey);
		public virtual void Close()
		{
		}

		public abstract string Text {get;}

		public abstract CProcessTagData GetTagData (string tagAddress, string blockRef);
	}
}
