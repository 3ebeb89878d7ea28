/*
 * Base node of a dependency graph in which each node may point to one further node through
 * GetDepend, and a node's value is the value of the last node reached. Resolve walks that chain
 * recursively and marks nodes visited in a per-node bitmask, so a revisit is reported as a cycle;
 * it builds an error trace text on the way back out. Value, ToString and the table code read
 * through Resolve, then check the result's type against this node's allowed types. NotifyChange
 * clears the resolved flag and passes the change on to registered control nodes.
 */
using System;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
    /// <summary>
    /// Zusammenfassung für CProcessDepend.
    /// </summary>
    public class CProcessDepend
    {
        #region Constants

        protected internal enum eError
        {
            pdeNoError,
            pdeUnresolved,
            pdeTerminal,
            pdeCycle
        }

        private enum eState
        {
            pdResolved,
            pdVisited
        }

        /// <summary>
        /// Four messages, one per eError value in enum order.
        /// </summary>
        private static string[] m_ErrorMessages = new string[] { "",
                                                         "Unresolved dependence",
                                                         "GetValue not overwritten",
                                                         "Cyclical dependence found" };

        /// <summary>
        /// Trace markers: the separator between names, the cycle marker before a revisited node,
        /// the terminal marker at a chain end, and the unknown marker after an exception.
        /// </summary>
        private const string cSeparator = " > ";
        private const string cCycle = " >< ";
        private const string cTerminal = "-#";
        private const string cUnkown = "??";

        #endregion

        #region Variables

        /// <summary>
        /// Bits are indexed by eState values. Visited is set only while a walk through this node is
        /// in progress; resolved stays set until NotifyChange.
        /// </summary>
        private CBitmask m_State = new CBitmask();
        private TypeCode[] m_DataTypes = null;
        protected internal eError m_Error = eError.pdeNoError;

        #endregion

        #region Constructors

        protected CProcessDepend()
		{
		}

        protected CProcessDepend(TypeCode dataType)
        {
            m_DataTypes = new TypeCode[] { dataType };
        }

        protected CProcessDepend(TypeCode[] dataTypes)
        {
            m_DataTypes = dataTypes;
        }

        #endregion

        #region private
        private CProcessDepend Resolve(CProcessDepend precDepend,
                                       CProcessDependList dependTrace)
        {
            string errorTrace = string.Empty;

            return Resolve(precDepend, dependTrace, ref errorTrace);
        }
        #endregion

        #region Methods

        protected CProcessDepend Resolve(CProcessDepend precDepend,
                                         CProcessDependList dependTrace,
                                         ref string errorTrace)
        {
            // Re-entering a node still on the current walk means the chain loops, so the node
            // marks itself with the cycle error and returns itself, and callers see an invalid
            // result. Example: A to B to A sets A's error, and after both levels prefix their
            // names the trace reads "A > B >  >< A".
            if (m_State.IsSet((int)eState.pdVisited))
            {
                m_Error = eError.pdeCycle;
                errorTrace = cCycle + Name;

                return this;
            }

            m_State.Set((int)eState.pdResolved);
            m_State.Set((int)eState.pdVisited);
            // Cleared on entry, so a cycle error set by a deeper re-entry into this node stays.
            m_Error = eError.pdeNoError;

            CProcessDepend resolved = this;

            try
            {
                CProcessDepend depend = GetDepend(this);
                if (depend != null)
                {
                    if (depend.IsValid)
                    {
                        resolved = depend.Resolve(this, dependTrace, ref errorTrace);
                        if (!resolved.IsValid)
                        {
                            errorTrace = Name + cSeparator + errorTrace;
                        }
                    }
                    else
                    {
                        // An invalid target ends the walk and becomes the result; the trace names
                        // its value text, or the terminal marker when that text is empty.
                        resolved = depend;

                        string szValue = depend.Value.ToString();
                        if (szValue == string.Empty)
                        {
                            szValue = cTerminal;
                        }

                        errorTrace = Name + cSeparator + szValue;
                    }
                }

                if (dependTrace != null)
                {
                    // Added after the recursive call returns, so the trace lists the deepest node
                    // first and this node last.
                    dependTrace.Add(this);
                }
			}
            catch (System.Exception)
			{
                errorTrace = cUnkown;
                m_Error = eError.pdeUnresolved;
			}

            // Cleared on both the normal and the exception path, so a later walk does not see a
            // false cycle.
            m_State.Reset((int)eState.pdVisited);

            return resolved;
        }

        #endregion

        #region Properties

        protected TypeCode[] DataTypes
        {
            get { return m_DataTypes; }
        }

        #endregion

        #region Virtuals

        protected virtual CProcessDepend GetDepend(CProcessDepend precDepend)
        {
            return null;
        }

        protected virtual CProcessValue GetValue()
        {
            return CProcessValue.Empty;
        }

		protected virtual bool UnpackArgValues(CProcessValue [] argValues)
		{
			return true;
		}

        /// <summary>
        /// Only aspect 0 contributes names in the base class; other aspects add nothing unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual void AddDependName(int aspect, ref string list)
        {
            if (aspect != 0)
            {
                return;
            }

            if (list != string.Empty)
            {
                list = list + cSeparator;
            }

            list = list + Name;
        }

        protected internal virtual bool IsValidType(TypeCode dataType)
        {
            return (m_DataTypes == null 
                    || Array.IndexOf(m_DataTypes, dataType) != -1);
        }

        #endregion

        #region Diagnostics

        public bool IsIndepend
        {
            get { return GetDepend(this) == null; }
        }

        public bool IsConditional
		{
			// With the base GetCondition, which returns the shared invalid node, this is true only
			// for that shared node itself.
			get { return this == GetCondition(null); }
		}

		public void NotifyChange()
        {
            // Resolve sets this flag but does not read it, so the reset is seen through
            // IsResolved; control nodes are notified recursively through their own NotifyChange.
            m_State.Reset((int)eState.pdResolved);

            CProcessDependList controlDepends = ControlDepends;
            if (controlDepends == null)
            {
                return;
            }
            controlDepends.NotifyChange();
        }

        public CProcessDepend Resolve(CProcessDepend precDepend)
		{
            return Resolve(precDepend, null);
        }

        public CProcessDependList ResolvedTrace(CProcessDepend precDepend)
        {
            // Holds the nodes in the order Resolve added them, with the chain end first and this
            // node last; on a cycle the revisited node returns early and is not added again.
            CProcessDependList dependTrace = new CProcessDependList();

            Resolve(precDepend, dependTrace);

            return dependTrace;
        }

        public string ValueIfString
        {
            get
            {
                CProcessValue prcValue = Value;
                if (prcValue.IsString)
                {
                    return prcValue.ToString();
                }
                return string.Empty;
            }
        }

        public CProcessValue Value
        {
            get
            {
                try
                {
                    // The chain is resolved from this node, but the type check uses this node's
                    // allowed types, not those of the node that supplied the value. An invalid
                    // end, a rejected type or an exception each yield the empty value.
                    CProcessDepend resolved = Resolve(this);

                    if (resolved.IsValid)
                    {
                        CProcessValue val = resolved.GetValue();

                        if (IsValidType(val.DataType))
                        {
                            return val;
                        }
                    }
                }
                catch (Exception)
                {
                }

                return CProcessValue.Empty;
            }
        }

		public CProcessValue GetValue(CProcessValue [] argValues)
		{
			// Lets a subclass store the arguments before Value is read; a false return skips
			// evaluation.
			if (!UnpackArgValues(argValues))
			{
				return CProcessValue.Empty;
			}

			return Value;
		}

        public void GetDependNameList(int aspect, ref string list)
        {
            // Same cycle guard as Resolve: the looping node is appended after the cycle marker and
            // the walk stops. Example for aspect 0: A to B with no further link gives "A > B-#".
            if (m_State.IsSet((int)eState.pdVisited))
            {
                list = list + cCycle + Name;
                return;
            }

            AddDependName(aspect, ref list);

            m_State.Set((int)eState.pdVisited);

            try
            {
                CProcessDepend depend = GetDepend(this);
                if (depend != null)
                {
                    depend.GetDependNameList(aspect, ref list);
                }
                else
                {
                    list = list + cTerminal;
                }
			}
            catch (System.Exception)
			{
                list = list + cUnkown;
			}

            m_State.Reset((int)eState.pdVisited);
        }

        #endregion

        #region Attributes

		public bool IsValid
		{
			get { return m_Error == eError.pdeNoError; }
		}

		public virtual string Name
		{
			get { return this.GetType().ToString(); }
		}

		public virtual CProcessValue RawValue
		{
			get { return Value; }
		}

		public virtual bool IsResolved
		{
			get { return m_State.IsSet((int)eState.pdResolved); }
		}

		public virtual CProcessDepend GetCondition(CProcessValue [] condArgs)
		{
			return CInvalidDepend.Exemplar;
		}

		public virtual void AddControlDepend(CProcessDepend depend)
		{
		}

        #endregion

        #region Conversion

        public override string ToString()
        {
            return Value.ToString();
        }

        #endregion

        #region Overridables

        internal virtual CProcessDependList ControlDepends
        {
            get { return null; }
        }
        #endregion

    }
}
