/*
 * Abstract description of an aspect: its name and the ordered names of its tags.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public abstract class CProcessAspectDesc
	{
		public CProcessAspectDesc ()
		{
		}

		public abstract string AspectName {get;}

		public abstract int		TagCount {get;}
		public abstract string	GetTagName (int index);
	}
}
