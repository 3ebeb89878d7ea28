using System.Collections;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Collects the triggers of an acquisition cycle, each with the key of its block. The caller
	/// hands it to DoWork and reads the entries afterwards.
	/// </summary>
	public class CProcessTriggerOrder
	{
		private ArrayList m_Triggers = new ArrayList();
		private ArrayList m_BlockKeys = new ArrayList();

		public CProcessTriggerOrder()
		{
		}

		public void AddList(CProcessTriggerList triggerList, CProcessKey blockKey)
		{
			for (int i = 0; i < triggerList.Count; i++)
			{
				m_Triggers.Add(triggerList[i]);
				m_BlockKeys.Add(blockKey);
			}
		}

		public int Count
		{
			get { return m_Triggers.Count; }
		}

		public CProcessTrigger GetTrigger(int index)
		{
			return (CProcessTrigger)m_Triggers[index];
		}

		public CProcessKey GetBlockKey(int index)
		{
			return (CProcessKey)m_BlockKeys[index];
		}
	}
}
