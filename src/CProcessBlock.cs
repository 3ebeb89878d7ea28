/*
 * Abstract process block owning a set of tags and named aspects built from a block description.
 * Create builds the tags through the derived CreateTag and then the aspects, and Init loads each
 * tag from its description and from the block data selected by the key. At run time NotifyChange
 * marks the tags an order touches in the tag list's reference array. Those tags are then read
 * cyclically, written, triggered and notified, and any reference makes the block acquired. m_State
 * links ReadTags to Trigger and ResolveDepend to PickUpResolvedTags: the first sets a flag, the
 * second runs only when it is set and clears it.
 */
using System;
using System.Diagnostics;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Block as device process I/Os
	/// </summary>
	public abstract class CProcessBlock : IProcessObject
	{
		protected enum		eState
		{
			pbDoubleDefined,
			pbPrcChanged,
			pbRsvChanged,
		}

		public enum			eRegType
		{
			rtTag,
			rtAspect
		}

		private CProcessTagList			m_Tags	= new CProcessTagList();
		private CProcessAspectList		m_Aspects	= new CProcessAspectList();
		protected CProcessKey			m_Key	= new CProcessKey();
		protected string				m_Type	= string.Empty;
		protected string				m_Text	= string.Empty;
		protected CBitmask				m_State	= new CBitmask();

		protected CProcessBlock()
		{
		}

		protected CProcessBlock (CProcessKey key)
		{
			m_Key = key.Clone();
		}

		protected CProcessBlock(CProcessBlock block)
		{
		}

		/// <summary>
		/// Failures to create a tag, including exceptions from the derived factory, are logged
		/// rather than propagated; a null tag is simply not added.
		/// </summary>
		private bool CreateTag (CProcessTagDesc tagDesc)
		{
			string			tagName		= tagDesc.TagName;
			bool			bStatus		= false;
			CProcessTag		tag			= null;

			try
			{
				tag	= CreateTag (tagName, tagDesc.TagDataType);
				if (tag != null)
					m_Tags.Add (tag);

				bStatus	= true;
			}
			catch (Exception)
			{
				tag			= null;
			}

			if (!bStatus)
				LANTAVIA.Libraries.EventLog.CTraceLog.TraceErrorCC (EventLog, "Error creating tag {0}.{1} ({2})", Name, tagName, m_Type);

			return (true);
		}

		/// <summary>
		/// A null names array yields the block's own tag list; otherwise a new list of the named
		/// tags is built, where unknown names are logged by FindTag and left out.
		/// </summary>
		private CProcessTagList GetListToRegister (string[] names)
		{
			if (names == null)
				return (m_Tags);

			CProcessTagList		list	= new CProcessTagList();

			list.Alloc (names.Length);

			for (int i=0; i<names.Length; i++)
			{
				int		pos	= FindTag (names[i]);
				if (pos != -1)
					list.Add (m_Tags[pos]);
			}

			return (list);
		}

		/// <summary>
		/// Must run after the tags exist, because each aspect picks its tags out of m_Tags by name;
		/// the result is false if allocation or any aspect fails.
		/// </summary>
		protected bool CreateAspects (CProcessBlockDesc blockDesc)
		{
			int		cnt = blockDesc.AspectCount;

			if (cnt == 0)
				return (true);

			bool	bStatus	= true;

			if (bStatus = m_Aspects.Alloc (cnt))
			{
				for (int i=0; i<cnt; i++)
				{
					string				name		= blockDesc.GetAspectName (i);
					CProcessAspect		aspect		= new CProcessAspect (name);;

					bStatus &= aspect.AddTags (m_Type, blockDesc.GetAspectDesc(i), m_Tags);

					m_Aspects.Add (aspect);
				}
			}

			return (bStatus);
		}

		protected CProcessAspect GetAspect (string name, eRegType regType)
		{
			CProcessAspect	aspect	= null;

			if (regType == eRegType.rtAspect)
			{
				int		pos = m_Aspects.Find (name);
				if (pos != -1)
					aspect = m_Aspects[pos];
			}

			return (aspect);
		}

		/// <summary>
		/// Returns true for an acquired block when no tag check is asked for, or when the tag
		/// itself is acquired; otherwise it logs a warning and returns false. For example, an
		/// acquired block with an unacquired tag T logs "Tag Name.T (type) is not acquired". The
		/// cyclic callers ignore the result and carry on.
		/// </summary>
		protected bool CheckAcquired (CProcessTag tag, bool checkTag)
		{
			string	message	= string.Empty;

			if (IsAcquired)
			{
				if (!checkTag)
					return (true);

				if (tag != null && tag.IsAcquired)
					return (true);

				string	tagName	= (tag == null) ? "UNKNOWN" : tag.Name;
				message	= string.Format ("Tag {0}.{1} ({2}) is not acquired", Name, tagName, m_Type); 
			}
			else
				message	= string.Format ("Block {0} ({1}) is not acquired", Name, m_Type); 


			LANTAVIA.Libraries.EventLog.CTraceLog.TraceWarningCC (EventLog, "{0}", message);

			return (false);
		}

		protected bool CheckAcquired (CProcessTag tag)
		{
			return (CheckAcquired (tag, true));
		}

		/// <summary>
		/// Rebuilds the reference array from scratch: tags whose NotifyChange accepts the order are
		/// referenced, and the returned count also decides IsAcquired. If three of five tags
		/// accept, RefCount becomes 3.
		/// </summary>
		internal virtual int NotifyChange (CProcessOrder order)
		{
			m_Tags.ClearRef();

			for (int i=0; i<m_Tags.Count; i++)
				if (m_Tags[i].NotifyChange (order))
					m_Tags.AddRef(i);

			return (m_Tags.RefCount);
		}

		/// <summary>
		/// Works only on the tags referenced by the last NotifyChange and counts those whose
		/// NotifyTriggered returns true.
		/// </summary>
		internal virtual int NotifyTriggered ()
		{
			int		cnt	= 0;

			for (int i=0; i<m_Tags.RefCount; i++)
			{
				CProcessTag	tag	= m_Tags.GetRefTag(i);

				if (tag != null)
				{
					CheckAcquired (tag);
					if (tag.NotifyTriggered())
						cnt++;
				}
			}

			return (cnt);
		}

		protected virtual LANTAVIA.Libraries.EventLog.IEventLog EventLog
		{
			get {return (null);}
		}

		internal IProcessMirrorGlobalData GlobalData
		{
			// Write-only; the same mirror data object goes to every tag.
			set 
			{
				for (int i=0; i<m_Tags.Count; i++)
					m_Tags[i].GlobalData = value;
			}
		}

		internal CProcessTransIdList TransIdList
		{
			get
			{
				CProcessTransIdList	list	= new CProcessTransIdList();

				for (int i=0; i<m_Tags.Count; i++)
					list.Add (m_Tags[i].TransId);

				return (list);
			}
		}

		internal CProcessTag GetTag (IProcessTransId transId, CProcessTagList.eCompare compare)
		{
			int		pos	= m_Tags.Find (transId, compare);

			if (pos == -1)
				return (null);

			return (m_Tags[pos]);
		}

		/// <summary>
		/// A block without tags reports success; otherwise the result says whether at least one
		/// named tag was found. With names "a" and "x" and only "a" present, the trigger goes to
		/// "a", "x" is logged as not found, and true is returned.
		/// </summary>
		internal bool Register (string[] tagNames, CProcessTrigger trigger)
		{
			if (m_Tags.Count == 0)
				return (true);

			CProcessTagList		list	= GetListToRegister (tagNames);

			for (int i=0; i<list.Count; i++)
			{
				CProcessTag	tag	= list[i];
				tag.Register (trigger, true);
			}

			return (list.Count > 0);
		}

		internal bool Register (string tagName, CProcessTrigger trigger)
		{
			string[]	tagNames	= new string [1];
			tagNames[0] = tagName;

			return (Register (tagNames, trigger));
		}

		/// <summary>
		/// rtTag registers on a single tag; rtAspect hands the trigger to the named aspect and
		/// fails only if that aspect does not exist.
		/// </summary>
		internal bool Register (string name, eRegType regType, CProcessTrigger trigger)
		{
			if (regType == eRegType.rtTag)
				return (Register (name, trigger));

			CProcessAspect aspect = GetAspect (name, regType);
			if (aspect == null)
				return (false);

			aspect.Register (trigger);
			return (true);
		}

		/// <summary>
		/// Tags on which the trigger was not registered are only logged; the result follows the
		/// same rule as Register.
		/// </summary>
		internal bool Deregister (string[] tagNames, CProcessTrigger trigger)
		{
			if (m_Tags.Count == 0)
				return (true);

			CProcessTagList		list	= GetListToRegister (tagNames);

			for (int i=0; i<list.Count; i++)
			{
				CProcessTag	tag	= list[i];
				if (!tag.Deregister (trigger, true))
					LANTAVIA.Libraries.EventLog.CTraceLog.TraceWarningCC (EventLog, "Tag {0}.{1} ({2}) was not registered\n", Name, tag.Name, m_Type);
			}

			return (list.Count > 0);
		}

		internal bool Deregister (string tagName, CProcessTrigger trigger)
		{
			string[]	tagNames	= new string [1];
			tagNames[0] = tagName;

			return (Deregister (tagNames, trigger));
		}

		internal bool Deregister (string name, eRegType regType, CProcessTrigger trigger)
		{
			if (regType == eRegType.rtTag)
				return (Deregister (name, trigger));

			CProcessAspect aspect = GetAspect (name, regType);
			if (aspect == null)
				return (false);

			aspect.Deregister (trigger);
			return (true);
		}

		/// <summary>
		/// Counts tags whose dependencies changed and, if any did, sets the flag that lets
		/// PickUpResolvedTags run.
		/// </summary>
		internal int ResolveDepend (bool forced, CProcessRecorder recorder)
		{
			int		cnt = 0;

			for (int i=0; i<m_Tags.Count; i++)
			{
				CProcessTag		tag	= m_Tags[i];

				if (tag.ResolveDepend (forced, recorder))
					cnt++;
			}

			if (cnt > 0)
				m_State.Set ((int)eState.pbRsvChanged);

			return (cnt);
		}

		internal void ClearServerTransId()
		{
			for (int i=0; i<m_Tags.Count; i++)
			{
				CProcessTag tag = m_Tags [i];
				tag.TransId.ServerKey = string.Empty;
			}
		}

		/// <summary>
		/// Runs once per ResolveDepend that changed something. The flag is cleared before the tags
		/// are visited, and the count is of tags whose PickUpResolved accepted the write order.
		/// </summary>
		internal virtual int PickUpResolvedTags (CProcessOrder writeOrder)
		{
			if (!m_State.IsSet ((int)eState.pbRsvChanged))
				return (0);
			m_State.Reset ((int)eState.pbRsvChanged);

			int		cnt	= 0;
			for (int i=0; i<m_Tags.Count; i++)
			{
				CProcessTag		tag = m_Tags[i];

				if (tag.PickUpResolved (writeOrder))
					cnt++;
			}

			return (cnt);
		}

		/// <summary>
		/// Appends to the caller's list rather than replacing it. An empty or unknown aspect name
		/// falls back to all block tags, and null entries are skipped.
		/// </summary>
		internal virtual int BuildTagList (string aspect, CProcessTagList tagList)
		{
			if (tagList == null)
				return (0);

			CProcessTagList		tags = null;

			if (aspect != string.Empty)
			{
				CProcessAspect	asp	= GetAspect (aspect, eRegType.rtAspect);

				if (asp != null)
					tags = asp.TagList;
			}
			if (tags == null)
				tags = m_Tags;

			int		cnt	= 0;
			for (int i=0; i<tags.Count; i++)
			{
				CProcessTag		tag = tags[i];

				if (tag != null)
				{
					tagList.Add (tag);
					cnt++;
				}
			}

			return (cnt);
		}

		/// <summary>
		/// Non-cyclic orders read every tag; cyclic orders read only referenced tags. Any
		/// successful read sets the flag that the next Trigger consumes.
		/// </summary>
		internal virtual int ReadTags (CProcessOrder readOrder, CProcessRecorder recorder)
		{
			int	n	= 0;

			if (!readOrder.IsCyclic)
			{
				for (int i=0; i<m_Tags.Count; i++)
				{
					CProcessTag	tag	= m_Tags[i];

					if (tag != null)
						if (tag.Read (readOrder, recorder))
							n++;
				}
			}
			else
			{
				for (int i=0; i<m_Tags.RefCount; i++)
				{
					CProcessTag		tag	= m_Tags.GetRefTag(i);

					CheckAcquired (tag);

					if (tag != null)
						if (tag.Read (readOrder, recorder))
							n++;
				}
			}

			if (n > 0)
				m_State.Set ((int)eState.pbPrcChanged);

			return (n);
		}

		/// <summary>
		/// The stored type is the description string returned by the definition, not blockType
		/// itself, and Init reopens the description with it. If the tag allocation fails, no tags
		/// are built and key and type stay unset, but aspects are still attempted and false is
		/// returned.
		/// </summary>
		public bool Create (CProcessModelBase modelBase, CProcessKey blockKey, string blockType)
		{
			CProcessBlockDef	blockDef	= modelBase.GetBlockDefinition ();
			if (!blockDef.Open ())
				return (false);

			string				desc		= blockDef.GetBlockDesc (blockType);

			CProcessBlockDesc	blockDesc	= modelBase.CreateBlockDesc ();
			if (!blockDesc.Open (desc))
				return (false);

			int		tagCount	= blockDesc.TagCount;

			bool	bStatus		= m_Tags.Alloc (tagCount, true);

			if (bStatus)
			{
				m_Key	= blockKey;
				m_Type	= desc;

				for (int i=0; i<tagCount; i++)
				{
					CProcessTagDesc	tagDesc		= blockDesc.GetTagDesc (i);
					bStatus &= CreateTag (tagDesc);
				}
			}

			bStatus &= CreateAspects (blockDesc);

			blockDesc.Close ();
			blockDesc	= null;

			return (bStatus);
		}

		public bool Init (CProcessModelBase modelBase)
		{
			CProcessBlockDesc	blockDesc	= modelBase.CreateBlockDesc();
			CProcessBlockData	blockData	= modelBase.CreateBlockData();

			// Because of the short-circuit, the description is not opened when the block data
			// cannot be selected.
			if (!blockData.Select (m_Key) || !blockDesc.Open (m_Type))
				return (false);

			bool	bStatus	= true;

			// Every tag gets its description, looked up by name, before the separate data pass
			// looks each tag up by its Address.
			for (int i=0; i<m_Tags.Count; i++)
			{
				CProcessTag		tag = m_Tags [i];

				CProcessTagDesc	desc	= blockDesc.GetTagDesc (tag.Name);
				bStatus	&= tag.Init (desc);
			}

			for (int i=0; i<m_Tags.Count; i++)
			{
				CProcessTag		tag = m_Tags [i];

				string			address	= tag.Address;
				CProcessTagData	data	= blockData.GetTagData (address, string.Empty);

				bStatus	&= tag.Init (data);
			}

			m_Text	= blockData.Text;

			blockDesc.Close ();
			blockDesc	= null;
			blockData	= null;

			return (bStatus);
		}

		public bool IsAcquired 
		{
			get {return (m_Tags.RefCount != 0);}
		}

		public CProcessKey Key
		{
			get {return (m_Key);}
		}

		public string Type
		{
			get {return (m_Type);}
		}

		public string Text
		{
			get {return (m_Text);}
		}

		public CProcessTagList Tags
		{
			get {return (m_Tags);}
		}

		public CProcessTagList GetAspectTags (string name)
		{
			CProcessAspect	aspect	= GetAspect (name, eRegType.rtAspect);
			if (aspect == null)
				return (new CProcessTagList());
			else
				return (aspect.Tags);
		}

		public string AspectNameList()
		{
			return (m_Aspects.NameList());
		}

		public string[] AspectNameArray()
		{
			return (m_Aspects.NameArray());
		}

		/// <summary>
		/// Returns -1 for an unknown tag and logs it, so lookups through here report missing names.
		/// </summary>
		public int FindTag (string tagName)
		{
			int		pos	= m_Tags.Find (tagName);

			if (pos == -1)
				LANTAVIA.Libraries.EventLog.CTraceLog.TraceErrorCC (EventLog, "Tag {0}.{1} ({2}) not found", Name, tagName, m_Type);

			return (pos);
		}

		public CProcessTag GetTag (string tagName)
		{
			CProcessTag		tag	= m_Tags.GetTag (tagName);

			if (tag == null)
				LANTAVIA.Libraries.EventLog.CTraceLog.TraceErrorCC (EventLog, "Tag {0}.{1} ({2}) not found", Name, tagName, m_Type);

			return (tag);
		}

		public CProcessTag GetTag (IProcessTransId transId)
		{
			return (GetTag (transId, CProcessTagList.eCompare.cmpEqual));
		}

		public virtual int ReadTags (CProcessOrder readOrder)
		{
			return (ReadTags (readOrder, null));
		}

		/// <summary>
		/// Only referenced tags are offered to the write order; the count is of tags that accepted
		/// it.
		/// </summary>
		public virtual int PickUpWriteTags (CProcessOrder order, bool forced)
		{
			int	n	= 0;

			for (int i=0; i<m_Tags.RefCount; i++)
			{
				CProcessTag		tag	= m_Tags.GetRefTag(i);

				CheckAcquired (tag);

				if (tag != null)
					if (tag.PickUpWrite (order, forced))
						n++;
			}

			return (n);
		}

		/// <summary>
		/// Does nothing unless a read changed the block since the last call. The flag is cleared
		/// first, then aspects and referenced tags queue their triggers under this block's key.
		/// </summary>
		public virtual void Trigger (CProcessTriggerOrder order)
		{
			if (!m_State.IsSet ((int)eState.pbPrcChanged))
				return;
			m_State.Reset ((int)eState.pbPrcChanged);

			CProcessKey		blockKey	= Key;

			for (int i=0; i<m_Aspects.Count; i++)
				m_Aspects[i].Trigger (blockKey, order);

			for (int i=0; i<m_Tags.RefCount; i++)
			{
				CProcessTag		tag	= m_Tags.GetRefTag(i);

				CheckAcquired (tag);

				if (tag != null)
					tag.Trigger (blockKey, order);
			}
		}

		public string Name
		{
			get {return (m_Key.Name);}
		}

		/*********************************/
		/**          C L O N E          **/
		/*********************************/

		public abstract IProcessObject Clone();

		/// <summary>
		/// Factory supplied by derived blocks; returning null makes Create skip the tag.
		/// </summary>
		protected abstract CProcessTag CreateTag (string tagName, TypeCode type);
	}
}
