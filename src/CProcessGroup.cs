namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Group of blocks read from the model, linked to its child groups in a navigation tree.
	/// </summary>
	public class CProcessGroup : IProcessObject
	{
		private string				m_Id		= string.Empty;
		private string				m_Name		= string.Empty;
		private string				m_Type		= string.Empty;
		private bool				m_IsRoot	= false;
		/// <summary>
		/// Holds the mirror's block objects, not copies of them.
		/// </summary>
		private CProcessBlockList	m_Blocks	= new CProcessBlockList();
		private CProcessGroupList	m_Childs	= new CProcessGroupList();
		private CProcessGroup		m_Parent	= null;
		/// <summary>
		/// Child ids as read by Create; MakeNavigationTree resolves them into m_Childs.
		/// </summary>
		private string[]			m_ChildIds	= new string [0];

		public CProcessGroup ()
		{
		}

		/// <summary>
		/// Copies id, name, type and root flag; the clone starts with no blocks and no children.
		/// </summary>
		protected CProcessGroup (CProcessGroup group)
		{
			m_Id		= group.m_Id;
			m_Name		= group.m_Name;
			m_Type		= group.m_Type;
			m_IsRoot	= group.m_IsRoot;
		}

		protected virtual LANTAVIA.Libraries.EventLog.IEventLog EventLog
		{
			get {return (null);}
		}

		/// <summary>
		/// Reads the group from the model's group description. Blocks not found in blocks are
		/// logged and skipped; only a failed Open or allocation makes the result false.
		/// </summary>
		public virtual bool Create (CProcessModelBase modelBase, string groupId, CProcessBlockList blocks)
		{
			CProcessGroupDesc	desc	= modelBase.CreateGroupDesc ();
			if (!desc.Open (groupId))
				return (false);

			m_Id		= desc.GroupID;
			m_Name		= desc.GroupName;
			m_Type		= desc.GroupType;
			m_IsRoot	= desc.IsRoot;

			int		cnt		= desc.BlockCount;
			bool	bStatus	= m_Blocks.Alloc (cnt);

			for (int i=0; bStatus && i<cnt; i++)
			{
				CProcessKey	key		= new CProcessKey (groupId, desc.GetBlockName (i), desc.GetBlockId (i));
				string		type	= desc.GetBlockType (i);
				int			pos		= blocks.Find (key, type);

				if (pos == -1)
				{
					LANTAVIA.Libraries.EventLog.CTraceLog.TraceErrorCC (EventLog, "Block {0} ({1}) of group {2} not found", key.ToString(), type, groupId);
					continue;
				}

				m_Blocks.Add (blocks[pos]);
			}

			m_ChildIds	= new string [desc.GroupCount];
			for (int i=0; i<m_ChildIds.Length; i++)
				m_ChildIds[i]	= desc.GetGroupID (i);

			desc.Close ();

			return (bStatus);
		}

		public virtual bool Init (CProcessModelBase modelBase)
		{
			return (true);
		}

		/// <summary>
		/// Links the child groups of the given type from groups, and below them their own
		/// children. A missing child is logged and makes the result false; the others are linked.
		/// </summary>
		public virtual bool MakeNavigationTree (CProcessModelBase modelBase, CProcessGroupList groups, string type, CProcessGroup parent)
		{
			m_Parent	= parent;

			if (!m_Childs.Alloc (m_ChildIds.Length))
				return (false);

			bool	bStatus	= true;

			for (int i=0; i<m_ChildIds.Length; i++)
			{
				int		pos	= groups.FindById (m_ChildIds[i], type);

				if (pos == -1)
				{
					LANTAVIA.Libraries.EventLog.CTraceLog.TraceErrorCC (EventLog, "Child group {0} ({1}) of group {2} not found", m_ChildIds[i], type, m_Id);
					bStatus	= false;
					continue;
				}

				CProcessGroup	child	= groups[pos];
				m_Childs.Add (child);
				bStatus	&= child.MakeNavigationTree (modelBase, groups, type, this);
			}

			return (bStatus);
		}

		/// <summary>
		/// Registers on every block of the group; true when at least one block took it.
		/// </summary>
		public virtual bool Register (string aspect, CProcessBlock.eRegType regType, CProcessTrigger trigger)
		{
			bool	bStatus	= false;

			for (int i=0; i<m_Blocks.Count; i++)
			{
				CProcessBlock	block	= m_Blocks[i];

				if (block != null && block.Register (aspect, regType, trigger))
					bStatus	= true;
			}

			return (bStatus);
		}

		public virtual bool Deregister (string aspect, CProcessBlock.eRegType regType, CProcessTrigger trigger)
		{
			bool	bStatus	= false;

			for (int i=0; i<m_Blocks.Count; i++)
			{
				CProcessBlock	block	= m_Blocks[i];

				if (block != null && block.Deregister (aspect, regType, trigger))
					bStatus	= true;
			}

			return (bStatus);
		}

		/// <summary>
		/// Adds the aspect's tags of the group's blocks, and of the child groups when withChilds,
		/// to tagList, which the caller allocates. Returns the count added.
		/// </summary>
		public virtual int BuildTagList (string aspect, bool withChilds, CProcessTagList tagList)
		{
			int		cnt	= 0;

			for (int i=0; i<m_Blocks.Count; i++)
			{
				CProcessBlock	block	= m_Blocks[i];

				if (block != null)
					cnt += block.BuildTagList (aspect, tagList);
			}

			if (withChilds)
				for (int i=0; i<m_Childs.Count; i++)
					cnt += m_Childs[i].BuildTagList (aspect, true, tagList);

			return (cnt);
		}

		public bool IsRoot
		{
			get {return (m_IsRoot);}
		}

		public string Type
		{
			get {return (m_Type);}
		}

		public string Name
		{
			get {return (m_Name);}
		}

		public string Id
		{
			get {return (m_Id);}
		}

		public CProcessBlockList Blocks
		{
			get {return (m_Blocks);}
		}

		public CProcessGroupList Childs
		{
			get {return (m_Childs);}
		}

		public CProcessGroup Parent
		{
			get {return (m_Parent);}
		}

		public virtual IProcessObject Clone ()
		{
			return (new CProcessGroup (this));
		}
	}
}
