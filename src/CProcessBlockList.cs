/*
 * Array of process blocks searched by key, with the key's group and the block type as optional
 * filters. The key searches return positions, on which GetBlock and GetTag build, while the
 * searches by transaction id walk every block. It also tracks the highest transaction id seen and
 * can replace the blocks of one group.
 */
using System;

namespace LANTAVIA.Libraries.ProcessModel
{
	public class CProcessBlockList : CProcessObjectArray
	{
		private IProcessTransId		m_MaxTransId	= CProcessTag.cInvTransID;

		public CProcessBlockList ()
		{
		}

		private CProcessBlock ToProcessBlock (IProcessObject prcObject)
		{
			try
			{
				return (prcObject as CProcessBlock);
			}
			catch (Exception)
			{
				return (null);
			}
		}

		public new CProcessBlock this[int index]
		{
			get {return (ToProcessBlock (GetObject (index)));}
		}

		/// <summary>
		/// Searches positions pos1 to pos2 minus one. An exact group match wins at once; otherwise
		/// the first match whose group is empty is returned, else -1. Keys without id compare by
		/// name only. Empty slots are skipped.
		/// </summary>
		protected int Find (int pos1, int pos2, CProcessKey key)
		{
			if (key.IsEmpty)
				return (-1);

			bool		withoutId	= key.IsEmptyId;
			int			lastPos		= -1;

			for (int i=pos1; i<pos2; i++)
			{
				CProcessBlock	block	= this[i];

				if (block != null && (withoutId ? (key.Name == block.Key.Name) : key.CompareNameId (block.Key)))
				{
					string	group	= block.Key.Group;
					if (key.Group == group)
						return (i);
					else if (group == string.Empty && lastPos == -1)
						lastPos	= i;
				}
			}

			return (lastPos);
		}

		/// <summary>
		/// Steps from one key match to the next, so later matches are still tried when the type
		/// differs. With matches at 2 and 6 and the wanted type only at 6, the first call returns
		/// 2, the type check fails, and the search resumes at 3 and returns 6.
		/// </summary>
		protected int Find (int pos1, int pos2, CProcessKey key, string type)
		{
			if (key.IsEmpty)
				return (-1);

			for (int i=pos1; i<pos2; i++)
			{
				i	= Find (i, pos2, key);
				if (i == -1)
					return (-1);

				CProcessBlock	block	= this[i];

				if (type == string.Empty || type == block.Type)
					return (i);
			}
			
			return (-1);
		}

		protected int Find (int pos, CProcessKey key)
		{
			return (Find (pos, Count, key, string.Empty));
		}

		/// <summary>
		/// Blocks are searched in order, and the first block that owns a matching tag wins.
		/// </summary>
		internal CProcessTag FindTag (IProcessTransId transId, CProcessTagList.eCompare compare)
		{
			for (int i=0; i<Count; i++)
			{
				CProcessTag	tag	= (this[i] == null) ? null : this[i].GetTag (transId, compare);

				if (tag != null)
					return (tag);
			}

			return (null);
		}

		internal IProcessTransId MaxTransId
		{
			get {return (m_MaxTransId);}
			// Only ever raised: a value replaces the current one only when its MirrorId is
			// greater.
			set 
			{
				if (value.MirrorId > m_MaxTransId.MirrorId)
					m_MaxTransId = value;
			}
		}

		internal CProcessTag GetTag (IProcessTransId transId, CProcessTagList.eCompare compare)
		{
			return (FindTag (transId, compare));
		}

		/// <summary>
		/// Key strings are concatenated with no separator.
		/// </summary>
		public string NameList (bool acquired)
		{
			string	name		= string.Empty;

			for (int i=0; i<Count; i++)
			{
				CProcessBlock	block	= this[i];
				if (block == null || (acquired && !block.IsAcquired))
					continue;

				CProcessKey	key	= block.Key;
				name += key.ToString();
			}

			return (name);
		}

		/// <summary>
		/// Blocks skipped as not acquired, and empty slots, leave null entries in the array.
		/// </summary>
		public string[] NameArray (bool acquired)
		{
			string[]	list	= new string [Count];

			for (int i=0; i<Count; i++)
			{
				CProcessBlock	block	= this[i];
				if (block == null || (acquired && !block.IsAcquired))
					continue;

				CProcessKey	key	= block.Key;
				list[i]	= key.ToString();
			}

			return (list);
		}

		public int Find (CProcessKey key, string type)
		{
			return (Find (0, Count, key, type));
		}

		public int Find (CProcessKey key)
		{
			return (Find (key, string.Empty));
		}

		/// <summary>
		/// Searches from pos to the end, then wraps to the start up to pos. For example, with Count
		/// 8 and pos 5, positions 5 to 7 come before 0 to 4.
		/// </summary>
		public int FindRound (int pos, CProcessKey key, string type)
		{
			int	n	= Find (pos, Count, key, type);

			if (n != -1)
				return (n);

			return (Find (0, pos, key, type));
		}

		private int FindRound (int pos, CProcessKey key)
		{
			return (FindRound (pos, key, string.Empty));
		}

		/// <summary>
		/// Uses the key without a type filter, so the group rules of Find decide which block is
		/// returned.
		/// </summary>
		public CProcessBlock GetBlock (CProcessKey blockKey)
		{
			int		pos = Find (blockKey);

			if (pos == -1)
				return (null);

			return (this[pos]);
		}

		public CProcessBlock GetRefBlock (int index)
		{
			return (ToProcessBlock (GetRefObject (index)));
		}

		public CProcessTag GetTag (CProcessKey blockKey, string tagName)
		{
			int		pos = Find (blockKey);

			if (pos == -1)
				return (null);

			return (this[pos].GetTag (tagName));
		}

		public CProcessTag GetTag (IProcessTransId transId)
		{
			return (FindTag (transId, CProcessTagList.eCompare.cmpEqual));
		}

		public bool Replace (CProcessBlockList blocks, int pos, int count)
		{
			return (base.Replace (blocks, pos, count));
		}

		public bool Replace (CProcessBlockList blocks)
		{
			return (Replace (blocks, 0, 0));
		}

		/// <summary>
		/// Entries whose key group equals group are overwritten in turn by the given blocks; once
		/// those run out, further such entries are cleared. True means every given block was used.
		/// </summary>
		public bool Replace (string group, CProcessBlockList blocks)
		{
			int		n	= 0;

			for (int i=0; i<Count; i++)
			{
				if (this[i] != null && this[i].Key.Group != group)
					continue;

				if (n < blocks.Count)
					base[i] = blocks[n++];
				else
					base[i] = null;
			}

			return (n == blocks.Count);
		}

		public void CheckDoubleDefined ()
		{
			for (int i=0; i<Count; i++)
			{
				if (this[i] == null)
					continue;
				CProcessKey	key		= this[i].Key;
				string		type	= this[i].Type;
				for (int pos=i+1; pos<Count;)
				{
					int	n	= Find (pos, key);

					if (n == -1)
						break;

					CProcessBlock	block	= this[n];
					if (type == block.Type)
						break;	// multiple defined

					pos = n+1;
				}
			}
		}

		public override void DeleteAll()
		{
		}
	}
}
