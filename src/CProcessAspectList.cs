/*
 * Object array of aspects whose public indexer returns each entry as CProcessAspect, or null for
 * an empty slot or an entry of another type.
 */
using System;

namespace LANTAVIA.Libraries.ProcessModel
{
	public class CProcessAspectList : CProcessObjectArray
	{
		public CProcessAspectList()
		{
		}

		private CProcessAspect ToProcessAspect (IProcessObject prcObject)
		{
			try
			{
				if (prcObject == null)
					return (null);
				else
					return (prcObject as CProcessAspect);
			}
			catch (Exception)
			{
				return (null);
			}
		}

		public new CProcessAspect this [int index]
		{
			get {return (ToProcessAspect (base[index]));}
		}
	}
}
