/*
 * A named aspect groups a subset of a block's tags and keeps its own list of triggers. AddTags
 * fills the subset from the block's tag list by name. Register and Deregister pass a trigger to
 * every tag in the subset and to the aspect's own list. Trigger queues that list into a trigger
 * order under the block key.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public class CProcessAspect : IProcessObject
	{
		private string					m_Name	= string.Empty;
		private CProcessTagList			m_Tags	= new CProcessTagList ();
		private CProcessTriggerList		m_TriggerList	= new CProcessTriggerList ();


	protected	CProcessAspect () {}

		public CProcessAspect		(string name)
		{
			m_Name			= name;
		}

		/// <summary>
		/// Copies only the name, so the new aspect starts with no tags and no triggers; Clone goes
		/// through here and behaves the same way.
		/// </summary>
		public CProcessAspect		(CProcessAspect aspect)
		{
			m_Name			= aspect.m_Name;
		}

		internal void Replace (string name)
		{
			m_Name			= name;
		}

		internal CProcessTagList TagList
		{
			get {return (m_Tags);}
		}

		/// <summary>
		/// Tags named by the description but absent from tagList are skipped without error; false
		/// comes only from a failed allocation.
		/// </summary>
		internal virtual bool AddTags (string type, CProcessAspectDesc aspectDesc, CProcessTagList tagList)
		{
			int		cnt	= aspectDesc.TagCount;
			if (cnt == 0)
				return (true);

			bool	bStatus	= true;

			if (bStatus = m_Tags.Alloc (cnt))
			{
				for (int i=0; i<cnt; i++)
				{
					string	tagName	= aspectDesc.GetTagName (i);
					int		pos		= tagList.Find (tagName);
					if (pos != -1)
						m_Tags.Add (tagList[pos]);
				}
			}

			return (bStatus);
		}

		public void Trigger (CProcessKey blockKey, CProcessTriggerOrder order, bool forced)
		{
			if (m_TriggerList.Count == 0)
				return;

			// With no tags, or when forced, the whole trigger list is queued; otherwise it is
			// queued once if any tag reports IsTrigger.
			if (m_Tags.Count == 0 || forced)
				order.AddList (m_TriggerList, blockKey);
			else
				for (int i=0; i<m_Tags.Count; i++)
					if (m_Tags[i].IsTrigger)
					{
						order.AddList (m_TriggerList, blockKey);
						break;
					}
		}

		public void Trigger (CProcessKey blockKey, CProcessTriggerOrder order)
		{
			Trigger (blockKey, order, false);
		}

		public CProcessTagList Tags
		{
			get {return (m_Tags);}
		}

		public CProcessTagState State
		{
			get {return (m_Tags.State);}
		}

		public virtual void Register (CProcessTrigger trigger)
		{
			for (int i=0; i<m_Tags.Count; i++)
				m_Tags[i].Register (trigger, false);

			if (trigger != null)
				m_TriggerList.Add (trigger);
		}

		public virtual void Deregister (CProcessTrigger trigger)
		{
			for (int i=0; i<m_Tags.Count; i++)
				m_Tags[i].Deregister (trigger, false);

			if (trigger != null)
				m_TriggerList.Delete (trigger);
		}

		public virtual bool IsUseEvents
		{
			get {return (m_Name == "plant");}
		}

		public string Name
		{
			get {return (m_Name);}
		}

		public virtual IProcessObject Clone()
		{
			return (new CProcessAspect (this));
		}
	}
}
