/*
 * Supplies the basic dependency nodes that other process objects link to. Two shared instances
 * stand for "nothing". The null node has no error and yields the empty value. The invalid node
 * carries an unresolved error, so IsValid is false and a Resolve walk that reaches it stops there
 * with an error. Constant nodes end a chain with a fixed value, and property nodes forward
 * resolution to one other node while keeping the nodes to notify when they change.
 */
using System;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel {
    public class CNullDepend : CProcessDepend
    {
        /// <summary>
        /// Singleton
        /// </summary>
        public static CProcessDepend Exemplar
        {
            get
            {
                // Created on first read and reused afterwards, so every list miss in
                // CProcessDependList hands out this same instance.
                if (m_Exemplar == null)
                {
                    m_Exemplar = new CNullDepend();
                }

                return m_Exemplar;
            }
        }
        private static CNullDepend m_Exemplar = null;

        private CNullDepend()
        {
        }

        protected override CProcessValue GetValue()
        {
            return CProcessValue.Empty;
        }
    }

    public class CInvalidDepend : CProcessDepend
    {
        private CInvalidDepend() : base()
        {
            // Setting the error here makes IsValid false for the shared instance, so tables and
            // GetCondition can return it as a not-found marker that Resolve reports as a failure.
            m_Error = CProcessDepend.eError.pdeUnresolved;
        }

        protected override CProcessValue GetValue()
        {
            return CProcessValue.Empty;
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static CProcessDepend Exemplar
        {
            get
            {
                if (m_Exemplar == null)
                {
                    m_Exemplar = new CInvalidDepend();
                }
                return m_Exemplar;
            }
        }
        private static CInvalidDepend m_Exemplar = null;
    }

    public class CIdentDepend : CProcessDepend
    {
        private CIdentDepend() : base()
        {
        }

        /// <summary>
        /// Returning null makes this node a chain end: Resolve stops here, and Value falls back to
        /// the inherited GetValue, which yields the empty value.
        /// </summary>
        protected override CProcessDepend GetDepend(CProcessDepend precDepend)
        {
            return null;
        }
    }

    public class CConstDepend : CProcessDepend
    {
        public CConstDepend(CVariantValue val)
            : base()
        {
            m_Value = new CProcessValue(val);
        }

        public CConstDepend(CProcessValue val)
            : base()
        {
            m_Value = val.Clone();
        }

        public CConstDepend(int val)
            : base()
        {
            // The stored type code is what IsValidType checks when Value is read; this class sets
            // no allowed types, so any code passes.
            m_Value = new CProcessValue(val, TypeCode.Int32);
        }

        public CConstDepend(long val)
            : base()
        {
            m_Value = new CProcessValue(val, TypeCode.Int64);
        }

        public CConstDepend(double val)
            : base()
        {
            m_Value = new CProcessValue(val, TypeCode.Double);
        }

        public CConstDepend(string szValue)
            : base()
        {
            m_Value = new CProcessValue(szValue, TypeCode.String);
        }
            
        protected override CProcessValue GetValue()
        {
            return m_Value;
        }

        public override string Name
        {
            get { return "[C]" + m_Value; }
        }

        private CProcessValue m_Value;
    }

    /// <summary>
    /// Zusammenfassung für CProcessPropDepend.
    /// </summary>
    public class CProcessPropDepend : CProcessDepend
    {
        public CProcessPropDepend(string name, CProcessDepend depend) : base()
        {
            m_Name = name;
            m_Depend = depend;
        }

        protected override CProcessDepend GetDepend(CProcessDepend precDepend)
        {
            // Resolve follows this link, so a property's value is the value at the end of the
            // forwarded chain; a null link makes the property itself the end, with the empty
            // value.
            return m_Depend;
        }

        internal override CProcessDependList ControlDepends
        {
            get { return m_Controled; }
        }

        public override string Name
        {
            get { return "[DD]" + m_Name; }
        }

        public override void AddControlDepend(CProcessDepend depend)
        {
            // The list is created on first registration; until then ControlDepends is null and
            // NotifyChange stops at this node. The list itself drops null and repeated entries.
            if (m_Controled == null)
            {
                m_Controled = new CProcessDependList();
            }
            m_Controled.Add(depend);
        }

        // The name of the property
        private string m_Name = string.Empty;
        private CProcessDependList m_Controled = null;
        private CProcessDepend m_Depend = null;
    }
}
