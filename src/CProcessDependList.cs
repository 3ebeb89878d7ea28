/*
 * Holds an ordered set of dependency nodes without nulls or repeats, and forwards change
 * notifications to each member. Both indexers return the shared null node instead of null when the
 * position is out of range or no member has the name, so callers can use the result without a null
 * check.
 */
using System;
using System.Collections;

namespace LANTAVIA.Libraries.ProcessModel {
    public class CProcessDependList
    {
        private ArrayList m_Depends = new ArrayList();

        public CProcessDependList()
		{
		}

        public CProcessDepend this[int index]
        {
            get 
            {
                if (index >= 0 && index < m_Depends.Count)
                {
                    return (CProcessDepend) m_Depends[index];
                }

            return CNullDepend.Exemplar;
        }
		} // End of Property: this

        public CProcessDepend this[string name]
		{
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    CProcessDepend depend = this[i];

                    // Names are compared exactly; when several members share a name, the earliest
                    // added wins.
                    if (name == depend.Name)
                    {
                        return depend;
                    }
                }

            return CNullDepend.Exemplar;
        }
		} // End of Property: this

        public int Count
        {
            get { return m_Depends.Count; }
        }

        public bool Add(CProcessDepend depend)
        {
            // Contains relies on Equals, which CProcessDepend does not override, so repeats are
            // detected by reference.
            if (depend == null || m_Depends.Contains(depend))
            {
                return false;
            }

            m_Depends.Add(depend);

            return true;
        }

        public void NotifyChange()
        {
            IEnumerator anEnum = m_Depends.GetEnumerator();

            anEnum.Reset();
            while (anEnum.MoveNext())
            {
                CProcessDepend depend = (CProcessDepend) anEnum.Current;

                depend.NotifyChange();
            }
        }
    }
}
