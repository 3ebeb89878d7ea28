/*
 * Identifies a block by group, name and id, and compares keys by the content of all three. The
 * hash comes from the dotted text form, so keys that compare equal also hash alike. A null key
 * equals only another null.
 */
using System;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Key of a block: its group, name and id. Keys compare by content.
	/// </summary>
	[Serializable]
	public class CProcessKey
	{
		public static readonly CProcessKey cEmptyKey = new CProcessKey();

		private string m_Group = string.Empty;
		private string m_Name = string.Empty;
		private string m_Id = string.Empty;

		public CProcessKey()
		{
		}

		public CProcessKey(string group, string name, string id)
		{
			m_Group = group;
			m_Name = name;
			m_Id = id;
		}

		public string Group
		{
			get { return m_Group; }
		}

		public string Name
		{
			get { return m_Name; }
		}

		public string Id
		{
			get { return m_Id; }
		}

		/// <summary>
		/// A key without a name selects no block.
		/// </summary>
		public bool IsEmpty
		{
			// Only the name counts here, so a key with a group and an id but no name is empty.
			get { return m_Name == string.Empty; }
		}

		public bool IsEmptyId
		{
			get { return m_Id == string.Empty; }
		}

		public bool CompareNameId(CProcessKey key)
		{
			return m_Name == key.m_Name && m_Id == key.m_Id;
		}

		public CProcessKey Clone()
		{
			return new CProcessKey(m_Group, m_Name, m_Id);
		}

		public override string ToString()
		{
			return m_Group + "." + m_Name + "." + m_Id;
		}

		public static bool operator ==(CProcessKey key1, CProcessKey key2)
		{
			// The object casts keep these checks from calling this operator again; two nulls are
			// equal, one null is not.
			if ((object)key1 == null || (object)key2 == null)
				return (object)key1 == (object)key2;
			return key1.m_Group == key2.m_Group && key1.CompareNameId(key2);
		}

		public static bool operator !=(CProcessKey key1, CProcessKey key2)
		{
			return !(key1 == key2);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as CProcessKey);
		}

		public override int GetHashCode()
		{
			// Equal keys have equal text, such as G1.M1.1, so their hashes match.
			return ToString().GetHashCode();
		}
	}
}
