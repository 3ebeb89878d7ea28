using System.Collections;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// List of triggers, found by reference.
	/// </summary>
	public class CProcessTriggerList
	{
		private ArrayList m_Triggers = new ArrayList();

		public CProcessTriggerList()
		{
		}

		public int Count
		{
			get { return m_Triggers.Count; }
		}

		public CProcessTrigger this[int index]
		{
			get { return (CProcessTrigger)m_Triggers[index]; }
		}

		public void Add(CProcessTrigger trigger)
		{
			m_Triggers.Add(trigger);
		}

		/// <summary>
		/// Removes one entry of the trigger; false when it was not in the list.
		/// </summary>
		public bool Delete(CProcessTrigger trigger)
		{
			int pos = m_Triggers.IndexOf(trigger);
			if (pos == -1)
				return false;
			m_Triggers.RemoveAt(pos);
			return true;
		}
	}
}
