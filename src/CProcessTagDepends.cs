using System;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.EventLog;

namespace LANTAVIA.Libraries.ProcessModel
{
	#region CProcessTagDepend, value, range Dependents internal names
	//
	public class CProcessTagDepend : CProcessDepend
	{
		protected CProcessTag m_ProcessTag = null;
		//
		private CProcessDependList m_Controled = null;	// list of dependent on droupout
		//
		//
		public CProcessTagDepend (CProcessTag tag)
		{
			m_ProcessTag = tag;
			// Registers itself with the tag on creation, so the tag must not be null and each
			// instance is added once.
			m_ProcessTag.AddControlDepend (this);
		}	// eo CProcessTagDepend ()
		//
		//
		// could return null if not subscribed yet
		internal override CProcessDependList ControlDepends { get { return m_Controled; } }
		//
		//
		public override string Name { get { return "[Tag]" + m_ProcessTag.Name; } }
		//
		//
		public override void AddControlDepend (CProcessDepend depend)
		{
			if (m_Controled == null)
			{
				m_Controled = new CProcessDependList ();
			}
			m_Controled.Add (depend);
		}	// eo AddControlDepend
		//
	}	// eo public class CProcessTagDepend : CProcessDepend
	//
	//
	public class CProcessValueDepend : CProcessTagDepend
	{
		public CProcessValueDepend (CProcessTag tag) : base (tag)
		{
		}	// eo CProcessValueDepend
		//
		protected override CProcessValue GetValue ()
		{	// precondition of caller
			// Goes through the Value property, so the dependent gets a copy.
			return m_ProcessTag.Value;
		}	// eo GetValue
		//
		public override string Name
		{ get { return string.Format ("[VALUE]{0} = {1}", m_ProcessTag.Name, m_ProcessTag.Value.ToString ()); } }
	}	// eo public CProcessValueDepend
	//
	//
	public class CProcessRangeDepend : CProcessTagDepend
	{
		protected string m_Separator = CProcessRange.cSeparator;
		//
		public CProcessRangeDepend (CProcessTag tag) : base (tag)
		{
		}	// eo CProcessRangeDepend ()
		//
		//
		public CProcessRangeDepend (CProcessTag tag, string separator) : base (tag)
		{
			m_Separator = separator;
		}	// eo CProcessRangeDepend (<sep>)
		//
		protected override CProcessValue GetValue ()
		{
			CProcessRange range = m_ProcessTag.Range;
			// The range is passed as a string value joined by the separator, ".." unless given
			// otherwise.
			return new CProcessValue (range.ToString (m_Separator), TypeCode.String);
		}	// eo GetValue
		//
		public CProcessRange Range { get { return m_ProcessTag.Range; } }	// eo public CProcessRange Range
		//
	}	// eo public class CProcessRangeDepend
	//
	#endregion
}	// eo namespace LANTAVIA.Libraries.ProcessModel
