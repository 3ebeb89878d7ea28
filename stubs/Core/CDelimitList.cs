// Stand-in for the maker's LANTAVIA.Libraries.Core (not available): only the members that ProcessModel calls.
using System;
using System.Collections.Generic;

namespace LANTAVIA.Libraries.Core
{
	/// <summary>
	/// A list of texts that converts to one string joined by a delimiter.
	/// </summary>
	public class CDelimitList
	{
		private string m_Delimiter;
		private List<string> m_Items = new List<string>();

		public CDelimitList() : this(",")
		{
		}

		public CDelimitList(string delimiter)
		{
			m_Delimiter = delimiter;
		}

		public void Add(string item)
		{
			m_Items.Add(item);
		}

		public static explicit operator string(CDelimitList list)
		{
			if (list == null)
				return null;
			return string.Join(list.m_Delimiter, list.m_Items);
		}
	}
}
