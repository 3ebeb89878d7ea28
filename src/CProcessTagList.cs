/*
 * Keeps an array of process tags that can be searched by name or by transaction identifier, with
 * the way identifiers are compared chosen by an eCompare value that indexes a table of comparison
 * delegates. It can also rebuild a CProcessOrder from its tags, copy changes from another list
 * element by element, combine all tag states into one mask and fill itself from a
 * CProcessObjectList.
 */
using System;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.EventLog;

namespace LANTAVIA.Libraries.ProcessModel
{
	#region CProcessTagList Class internal names
	//
	[Serializable]
	public class CProcessTagList : CProcessObjectArray
	{
		//
		// CProcessTagList accomodates tags surfaced by TransId comparison
		internal delegate bool CompareDelegate(IProcessTransId transId1, IProcessTransId transId2);

		/// <summary>
		/// The entries must stay in the same order as the eCompare members, because Find casts the
		/// enum value to an int to index this table: cmpMirrorId is 0 and picks IsEqualMirrorId,
		/// cmpServerKey is 1 and picks IsEqualServerKey.
		/// </summary>
		internal static CProcessTagList.CompareDelegate[] m_CompTable = {
			new CProcessTagList.CompareDelegate(IsEqualMirrorId),
			new CProcessTagList.CompareDelegate(IsEqualServerKey),
			new CProcessTagList.CompareDelegate(IsEqual)
		};
		//
		public enum eCompare
		{
			/// <summary>
			/// Adding or reordering members here means m_CompTable has to change in step with it.
			/// </summary>
			cmpMirrorId, cmpServerKey, cmpEqual
		};
		//
		//
		const char cLineFeed = '\r';
        #region Constructors of CProcessTagList instance
        //
        //
        //
		public CProcessTagList()
		{
		}	// eo public CProcessTagList ()
        //
        //
        #endregion
        //
        #region Generic access to the CProcessTagList instance
        //
        //
        //
        private CProcessTag ToProcessTag(IProcessObject prcObject)
		{
			try
			{	// prcObject is assigned except possible cast exception
				if (prcObject != null)
				{
					// The as operator gives null for an element that is not a CProcessTag, so
					// callers get null both for a null slot and for a foreign object.
					return prcObject as CProcessTag;
				}
			}
			catch (System.Exception)
			{
			}
			return null;
		}	// eo ToProcessTag
        //
        //
		public CProcessTag this [int index]
		{
			get { return ToProcessTag(base[index]); }
		}	// eo public CProcessTag []
        //
        #endregion
        //
        #region Identifier comparison methods
        //
        //
        internal static bool IsEqual(IProcessTransId transId1, IProcessTransId transId2)
		{
			return transId1.Equals(transId2);
		}	// eo IsEqual
		//
		//
		internal static bool IsEqualMirrorId(IProcessTransId transId1, IProcessTransId transId2)
		{
			return transId1.MirrorId == transId2.MirrorId;
		}	// eo IsEqualMirrorId
		//
		//
		internal static bool IsEqualServerKey(IProcessTransId transId1, IProcessTransId transId2)
		{
			return transId1.ServerKey == transId2.ServerKey;
		}	// eo IsEqualServerKey
		//
		//
        internal int Find(IProcessTransId transId, eCompare compare)
		{	// supports default specialisation by transID
			// cmpEqual skips the table and goes to Find(transId), which calls transId.Equals on
			// each tag, just as IsEqual does.
			if (compare == eCompare.cmpEqual)
			{	// use default reference identification algorithm
				return Find(transId);
			}
			// find by defined parameter
			for (int i = 0; i < Count; i++)
			{
				CProcessTag item = this[i];
				// The searched identifier is passed first and the element's identifier second, and
				// the first match wins.
				if (m_CompTable[(int)compare](transId, item.TransId))
				{
					return i;
				}
			}
			return -1;
		}   // eo Find
		//
        //
        //
        #endregion
        //
        #region Postprocessing of tag array members
        //
        //
        //
        internal virtual int BuildOrder(CProcessOrder order)
		{
			// A null order is left alone and reported as zero tags added.
			if (order == null)
			{
				return 0;
			}
			// Clearing first means the order only holds tags from this list, and SetReady runs
			// only after every tag has been offered.
			order.Clear();
			int count = 0;
			for (int i = 0; i < Count; i++)
			{
				CProcessTag tag = ToProcessTag(base[i]);
				if (tag != null)
				{
					if( order.AddTag(tag, false))
					{
						// Only tags that AddTag accepts are counted, so with five tags of which
						// two are refused, the result is 3.
						count++;
					}
				}
			}
			// commit existence of ordered area
			order.SetReady();
			return count;
		}	// eo BuildOrder
		//
		//
		public bool Synchronize(CProcessTagList tagList)
		{
			// Lists of different length return false without updating any tag, and otherwise tags
			// are paired by position, not by name or identifier.
			if (this.Count != tagList.Count)
			{
				return false;
			}
			// detect change on objects and update tag
			for (int i = 0; i < tagList.Count; i++)
			{
				this[i].Synchronize(tagList[i]);
			}
			return true;
		}	// eo Synchronize
		//
		//
		public string TagStringList()
		{
			CDelimitList TagList = new CDelimitList();
			for (int i = 0; i < this.Count; i++)
			{
				// The tag names go into the list in array order.
				TagList.Add(this[i].Name);
			}
			return (string)TagList;
		}	// eo TagStringList
		//
        //
        //
        #endregion
        //
        #region Tag array references to some member
        //
        //
        //
        public CProcessTag GetTag(string name)
		{
			// Returns null both for an unknown name and, through the indexer, for a match that is
			// not a tag.
			int found = Find(name);
			if (found == -1)
			{
				return null;
			}
			return this[found];
		}   // eo GetTag
		//
		//
		// by reference array
		public CProcessTag GetRefTag(int index)
		{
			// Reads through the reference array rather than the main one, and a non-tag object
			// comes back as null.
			return ToProcessTag(GetRefObject(index));
		}	// eo GetRefTag
		//
        //
        public int Find(IProcessTransId transId)
		{
			for (int i = 0; i < Count; i++)
			{
				CProcessTag tag = this[i];
				if (transId.Equals(tag.TransId))
				{
					return i;
				}
			}
			return -1;
		}   // eo Find
        //
        //
        #endregion
        //
        #region Tag array summed up state contained
        //
        //
        public CProcessTagState State
        {
		    get
		    {
		        // The mask starts as a fresh state, and each tag's state is then merged into it
		        // with LogicOperate.
		        CProcessTagState mask = new CProcessTagState();
		        for (int i = 0; i < Count; i++)
		        {
		            CProcessTag tag = this[i];
		            mask.LogicOperate(tag.State);
		        }
		        return mask;
		    }
        }   // State
        //
        //
        #endregion
        //
        //
        #region Tag array filling
        // precondition
        public int FromList(CProcessObjectList objectList)
		{
			int count = objectList.Count;
			// If Alloc fails, nothing is added and 0 is returned.
			if (!Alloc(count, false))// unnecessary new tag by FillArray
			{
			    return 0;
			}
			// get tags from process items
			for (int i = 0; i < count; i++)
			{
				// Items that are not tags are skipped, so the result is this array's Count, which
				// can be less than the input count.
				CProcessTag tag = objectList[i] as CProcessTag;
				if (tag != null)
				{
					Add(tag);
				}
			}
			return Count;
		}
        #endregion

    }	// eo public Class CProcessTagList	: CProcessObjectArray
	#endregion
}
