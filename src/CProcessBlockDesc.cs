/*
 * Abstract block description opened for one block type. It exposes its tags, aspects and events by
 * index, and tags can also be fetched by name.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public abstract class CProcessBlockDesc
	{
		public CProcessBlockDesc ()
		{
		}

		public abstract bool Open(string blockType);
		public virtual void Close()
		{
		}

		public abstract int TagCount {get;}
		/// <summary>
		/// Every tag is reported readable unless a derived description overrides this.
		/// </summary>
		public virtual CProcessTag.eMode GetTagMode (int index)
		{
			return (CProcessTag.eMode.ptmReadable);
		}
		public abstract string			GetTagName (int index);
		public abstract CProcessTagDesc	GetTagDesc (int index);
		public abstract CProcessTagDesc	GetTagDesc (string name);

		public abstract int					AspectCount {get;}
		public abstract string				GetAspectName (int index);
		public abstract CProcessAspectDesc	GetAspectDesc (int index);

		public abstract int					EventCount {get;}
		public abstract string				GetEventName (int index);
		public abstract CProcessAspectDesc	GetEventDesc (int index);
	}
}
