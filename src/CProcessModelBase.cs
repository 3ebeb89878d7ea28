namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Model database a mirror is built from: its group table, block definitions and descriptions.
	/// </summary>
	public abstract class CProcessModelBase
	{
		public CProcessModelBase ()
		{
		}

		public abstract bool	IsOpen {get;}
		public abstract string	Name {get;}

		public abstract CProcessGroupTable GetGroupTable ();

		/// <summary>
		/// The default definition uses the block type itself as the description name.
		/// </summary>
		public virtual CProcessBlockDef GetBlockDefinition ()
		{
			return (new CDefaultBlockDef ());
		}

		public abstract CProcessBlockDesc	CreateBlockDesc ();
		public abstract CProcessBlockData	CreateBlockData ();
		public abstract CProcessGroupDesc	CreateGroupDesc ();

		/// <summary>
		/// Returns an empty block table of the model's kind; CreateBlockTable fills it.
		/// </summary>
		protected abstract CProcessBlockTable CreateEmptyBlockTable ();

		/// <summary>
		/// Makes a new block table and fills it with the blocks of every group in groupTable. The
		/// table is saved, not left open; the caller opens it to read the blocks.
		/// </summary>
		public CProcessBlockTable CreateBlockTable (CProcessGroupTable groupTable)
		{
			CProcessBlockTable	blockTable	= CreateEmptyBlockTable ();

			blockTable.New ();
			groupTable.FillBlockTable (CreateGroupDesc (), GetBlockDefinition (), blockTable);
			blockTable.Save ();

			return (blockTable);
		}
	}
}
