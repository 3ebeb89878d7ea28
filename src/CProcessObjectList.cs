namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Object array whose indexer is public and returns the objects as they are.
	/// </summary>
	public class CProcessObjectList : CProcessObjectArray
	{
		public CProcessObjectList()
		{
		}

		public new IProcessObject this [int index]
		{
			get {return (GetObject (index));}
		}
	}
}
