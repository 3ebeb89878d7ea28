/*
 * Abstract persistent table of block entries, each a key and a type, created, opened, saved and
 * filled through derived classes.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public abstract class CProcessBlockTable
	{
		public CProcessBlockTable()
		{
		}

		public abstract bool New();
		public abstract bool Open();
		public abstract bool Save();
		public virtual void Close()
		{
		}

		public abstract bool AddBlockInfo (CProcessKey blockKey, string type);

		/// <summary>
		/// Linear scan reading each entry through GetBlockInfo; returns the first index whose key
		/// compares equal, else -1.
		/// </summary>
		public int Find (CProcessKey blockKey)
		{
			for (int i=0; i<BlockCount; i++)
			{
				CProcessKey	key		= new CProcessKey();
				string		type	= string.Empty;
				GetBlockInfo (i, ref key, ref type);
				if (blockKey == key)
					return (i);
			}

			return (-1);
		}

		public abstract int	 BlockCount {get;}
		public abstract void GetBlockInfo (int index, ref CProcessKey blockKey, ref string type);
	}
}
