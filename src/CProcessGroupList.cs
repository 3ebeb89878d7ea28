using System;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Object array of groups searchable by id and type.
	/// </summary>
	public class CProcessGroupList : CProcessObjectArray
	{
		public CProcessGroupList ()
		{
		}

		private CProcessGroup ToProcessGroup (IProcessObject prcObject)
		{
			try
			{
				if (prcObject == null)
					return (null);
				else
					return (prcObject as CProcessGroup);
			}
			catch (Exception)
			{
				return (null);
			}
		}

		/// <summary>
		/// Hides the base indexer; entries that are not groups come back as null.
		/// </summary>
		public new CProcessGroup this [int index]
		{
			get {return (ToProcessGroup (base[index]));}
		}

		public int FindById (string id)
		{
			return (FindById (id, string.Empty));
		}

		/// <summary>
		/// First group with the id and the type; an empty type matches any.
		/// </summary>
		public int FindById (string id, string type)
		{
			for (int i=0; i<Count; i++)
			{
				CProcessGroup	group	= this[i];

				if (group != null && group.Id == id && (type == string.Empty || type == group.Type))
					return (i);
			}

			return (-1);
		}

		/// <summary>
		/// First group of the type with the id; an empty id gives the first group of the type.
		/// </summary>
		public int FindByType (string type, string id)
		{
			for (int i=0; i<Count; i++)
			{
				CProcessGroup	group	= this[i];

				if (group != null && group.Type == type && (id == string.Empty || id == group.Id))
					return (i);
			}

			return (-1);
		}
	}
}
