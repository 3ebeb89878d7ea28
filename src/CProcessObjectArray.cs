/*
 * Fixed-capacity array of process objects, plus an optional reference array that marks a subset of
 * them. Alloc must run before anything is stored. Add fills the used prefix in order, while SetAt
 * and Replace can write at chosen positions. References are added only for objects the array
 * holds. Typed lists derive from it and expose their own indexers over GetObject or the protected
 * indexer.
 */
using System;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
	[Serializable]
	public class CProcessObjectArray : IObjectAccessor
	{
		private int					m_Count				= 0;
		/// <summary>
		/// Capacity is fixed by Alloc; m_Count marks the used prefix.
		/// </summary>
		private IProcessObject[]	m_Objects			= null;

		private int					m_RefCount			= 0;
		/// <summary>
		/// Optional second array of references to objects in m_Objects, filled in order up to
		/// m_RefCount.
		/// </summary>
		private IProcessObject[]	m_RefObjects		= null;

		public CProcessObjectArray()
		{
		}

		/// <summary>
		/// Copies the capacity and clones each used object; a reference array is created only if
		/// the source has one.
		/// </summary>
		public CProcessObjectArray (CProcessObjectArray list)
		{
			int		maxn	= list.Size;

			if (maxn == 0)
				return;

			Alloc (maxn, list.m_RefObjects != null);

			int		size	= list.m_Count;

			for (int i=0; i<size; i++)
				Add (list[i].Clone());

			if (list.m_RefObjects == null)
				return;

			int		refSize	= list.m_RefCount;;

			for (int i=0; i<refSize; i++)
			{
				// The reference's position in the source gives the clone it refers to here.
				int		pos	= list.FindObject (list.m_RefObjects[i]);

				if (pos != -1)
					AddRef (pos);
			}
		}

		public CProcessObjectArray Clone()
		{
			return (new CProcessObjectArray (this));
		}

		protected int Size
		{
			get 
			{
				if (m_Objects == null)
					return (0);
				else
					return (m_Objects.Length);
			}
		}

		protected int RefSize
		{
			get 
			{
				if (m_RefObjects == null)
					return (0);
				else
					return (m_RefObjects.Length);
			}
		}

		/// <summary>
		/// Empty slots count as invalid, so the indexer returns null for them and its setter cannot
		/// fill them.
		/// </summary>
		protected bool IsValid (int index)
		{
			if (m_Objects == null)
				return (false);
			else
				return (index >= 0 && index < m_Count && m_Objects[index] != null);
		}

		protected bool IsValidRef (int index)
		{
			if (m_RefObjects == null)
				return (false);
			else
				return (index >= 0 && index < m_RefCount && m_RefObjects[index] != null);
		}

		protected IProcessObject GetRefObject (int index)
		{
			if (!IsValidRef (index))
				return (null);
			else
				return (m_RefObjects[index]);
		}

		protected IProcessObject this [int index]
		{
			get 
			{
				if (!IsValid(index))
					return (null);
				else
					return (m_Objects[index]);
			}
			set 
			{
				if (IsValid (index))
					m_Objects[index] = value;
			}
		}

		/// <summary>
		/// Writes beyond the used prefix are allowed within capacity and raise m_Count, which can
		/// leave null holes. For example, writing index 6 when Count is 2 makes Count 7.
		/// </summary>
		protected bool SetAt (int index, IProcessObject prcObject, bool replace)
		{
			if (m_Objects == null || index >= Size)
				return (false);

			if (!replace && m_Objects[index] != null)
				return (false);

			m_Objects[index] = prcObject;
			m_Count = Math.Max (m_Count, index+1);

			return (true);
		}

		protected bool SetAt (int index, IProcessObject prcObject)
		{
			return (SetAt (index, prcObject, false));
		}

		/// <summary>
		/// Discards the contents and builds new arrays of the given size. A size of zero only
		/// resets the count and keeps the existing arrays; an exception, such as from a negative
		/// size, clears the object storage and count.
		/// </summary>
		public bool Alloc (long size, bool useRef)
		{
			try
			{
				m_Count	= 0;

				if (size == 0)
					return (true);

				if (m_Objects != null && size > m_Objects.Length)
				{
					m_Objects		= null;
					m_RefObjects	= null;
				}

				m_Objects		= new IProcessObject	[size];
				m_Objects.Initialize();

				if (m_Objects != null)
				{
					m_RefCount = 0;
					if (useRef)
					{
						m_RefObjects = new IProcessObject [size];
						m_RefObjects.Initialize();
					}
					else
						m_RefObjects = null;
				}

				return (m_Objects != null);
			}
			catch (Exception)
			{
				m_Objects	= null;
				m_Count		= 0;
				return (false);
			}
		}

		public bool Alloc (long size)
		{
			return (Alloc (size, false));
		}

		public void Create (CProcessObjectArray list)
		{
			Alloc (list.Size, false);

			for (int i=0; i<list.Count; i++)
				Add (list[i].Clone());
		}

		public int Count
		{
			get 
			{
				if (m_Objects == null)
					return (0);
				else 
					return (m_Count);
			}
		}

		public int FindObject (IProcessObject prcObject)
		{
			if (m_Objects == null)
				return (-1);

			for (int i=0; i<m_Count; i++)
				if (prcObject == m_Objects[i])
					return (i);

			return (-1);
		}

		/// <summary>
		/// Null objects, and adds past capacity, are dropped silently.
		/// </summary>
		public void Add (IProcessObject prcObject, bool check)
		{
			if (m_Objects == null || prcObject == null)
				return;

			try 
			{
				if (m_Count < Size)
				{
					m_Objects [m_Count++] = prcObject;
				}
			}
			catch (Exception)
			{
			}
		}

		public void Add (IProcessObject prcObject)
		{
			Add (prcObject, false);
		}

		/// <summary>
		/// count of zero means the whole source array; the replaced range must fit into Size.
		/// </summary>
		public bool Replace (CProcessObjectArray array, int pos, int count)
		{
			if (count == 0)
				count = array.Count;

			if (count == 0)
				return (true);

			if (pos + count > Size)
				return (false);

			// Source entries are read through its indexer, so empty source slots arrive as null.
			// With Size 10, Count 4, pos 2 and three source objects, slots 2 to 4 are written and
			// Count becomes 5.
			int i = 0;
			for (i=0; i<count; i++)
				m_Objects[pos+i] = array[i];

			m_Count = Math.Max (m_Count, pos+i);

			return (true);
		}

		public bool Replace (CProcessObjectArray array)
		{
			return (Replace (array, 0, 0));
		}

		public bool IsRef
		{
			get {return (m_RefObjects != null);}
		}

		public void ClearRef ()
		{
			if (m_RefObjects == null)
				return;

			m_RefCount = 0;
			m_RefObjects.Initialize();
		}

		public int RefCount
		{
			get 
			{
				if (m_RefObjects == null)
					return (0);
				else
					return (m_RefCount);
			}
		}

		/// <summary>
		/// Only objects already held in the array can be referenced, and only while reference
		/// capacity remains.
		/// </summary>
		public void AddRef (IProcessObject refObject)
		{
			if (m_RefObjects == null || refObject == null)
				return;

			int		pos = FindObject (refObject);

			if (pos != -1 && m_RefCount < RefSize)
				m_RefObjects [m_RefCount++] = refObject;
		}

		public void AddRef (int index)
		{
			if (m_RefCount < RefSize && IsValid(index))
				m_RefObjects [m_RefCount++] = m_Objects[index];
		}

		/// <summary>
		/// Returns the first match by name; null entries below m_Count are skipped.
		/// </summary>
		public virtual int Find (string name)
		{
			if (m_Objects == null)
				return (-1);

			for (int i=0; i<m_Count; i++)
				if (m_Objects[i] != null && name == m_Objects[i].Name)
					return (i);

			return (-1);
		}

		/// <summary>
		/// Clears the used slots and both counts but keeps capacity; DeleteAll does the same unless
		/// overridden.
		/// </summary>
		public virtual void RemoveAll ()
		{
			for (int i=0; i<m_RefCount; i++)
				m_RefObjects[i] = null;

			for (int i=0; i<m_Count; i++)
				m_Objects[i] = null;

			m_Count = m_RefCount = 0;
		}

		public virtual void DeleteAll ()
		{
			for (int i=0; i<m_RefCount; i++)
				m_RefObjects[i] = null;

			for (int i=0; i<m_Count; i++)
			{
				m_Objects[i] = null;
			}

			m_Count = m_RefCount = 0;
		}

		/// <summary>
		/// Each name is followed by a tab character, including the last one.
		/// </summary>
		public virtual string NameList ()
		{
			string name		= string.Empty;

			for (int i=0; i<Count; i++)
			{
				IProcessObject prcObject = m_Objects[i];
				name += prcObject.Name + '\t';
			}
			return (name);
		}

		public virtual string[] NameArray ()
		{
			string[]	list	= new string [Count];

			for (int i=0; i<Count; i++)
			{
				IProcessObject prcObject = m_Objects[i];
				list[i] = prcObject.Name;
			}
			return (list);
		}

		/// <summary>
		/// Public read access to the protected indexer, with null for invalid positions.
		/// </summary>
		public IProcessObject GetObject (int index)
		{
			return (this[index]);
		}
	}
}
