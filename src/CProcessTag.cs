using System;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.EventLog;

namespace LANTAVIA.Libraries.ProcessModel
{
	#region CProcessTag internal names
	//
	[Serializable]
	public class CProcessTag : IProcessObject
	{
		/// <summary>
		/// Mode values index m_cMode, so the order here must stay aligned with that table: 0 "?", 1
		/// "r", 2 "w", 3 "rw".
		/// </summary>
		public enum eMode
		{ ptmUndefined, ptmReadable, ptmWriteable, ptmReadWrite };
		public enum eSetCondition
		{ svUnchanged, svViolate };
		/// <summary>
		/// Shared fallback tolerance used when no global data is attached; the same instance serves
		/// every tag, so it must not be modified.
		/// </summary>
		public static readonly CValueInterval cInterval = new CValueInterval(double.MinValue);
		public static IProcessTransId cInvTransID = CProcessTransId.cInvalid;
		public static IProcessTransId cMinTransID = CProcessTransId.cMinValue;
		public static IProcessTransId cMaxTransID = CProcessTransId.cMaxValue;
		/// <summary>
		/// Indexed by eMode in ModeString and ParseMode; the trailing "wr" has no enum value of its
		/// own and ParseMode maps it to ptmReadWrite.
		/// </summary>
		public static readonly string[] m_cMode = { "?", "r", "w", "rw", "wr" };

        #region Get state of CProcessTag instance
        //
        // state of CProcessTag instance
		internal enum eState
		{
			/// <summary>
			/// These values are bit positions in m_State, and CProcessTagState is built from the
			/// same mask, so renumbering changes the state seen by every reader of it.
			/// </summary>
			ptRegister = 0, ptReadable = 1, ptWriteable = 2, ptTrigger = 3,
			ptUnstable = 4, ptCnsChanged = 5, ptCnsWritten = 6, ptRsvChanged = 7,
			ptReadError = 8, ptSynchronize = 9, ptTypeOverdefined = 10,
			//	state dependency
			ptEmpty = 11, ptValueNotAssigned = 12, ptOutOfRange = 13, ptTypeViolated = 14,
			/// <summary>
			/// ptEmpty and ptInvalidValue are refreshed only when the State getter is read; in
			/// between they can be stale.
			/// </summary>
			ptInvalidValue = 15
		}
        //
        //
        #endregion
        //
        #region Members of CProcessTag instance
        //
        //
        private IProcessMirrorGlobalData m_GlobalData = null;       // global data provided by the process mirror
		private string m_Unit = string.Empty;                       // measurement unit
                                                                    //
        protected string m_Name = string.Empty;                     // internal unique tag name
        /// <summary>
        /// A tag counts as readable or writeable only through the ptReadable and ptWriteable bits
        /// here; no separate mode field is kept.
        /// </summary>
        protected CBitmask m_State = new CBitmask();                // process tag state mask
        protected TypeCode m_DataType = TypeCode.Empty;	            // assigned data type
        protected CProcessValue m_Value = CProcessValue.Empty;      // internal current value
		protected CProcessRange m_Range = new CProcessRange();      // current allowed value range
		protected string m_Text = string.Empty;                     // complex data type information
		protected IProcessTransId m_TransId = CProcessTransId.cInvalid; // process server id
		protected CProcessTagErrorCode m_ErrorCode = CProcessTagErrorCode.SuccessCode;
		/// <summary>
		/// m_CurRefs counts every registration, with or without a trigger; m_TriggerRefs counts
		/// only those that pass a trigger. Register and Deregister must stay paired for both.
		/// </summary>
		private ushort m_CurRefs = 0;                               // tag references in processing cycle
		private ushort m_TriggerRefs = 0;                           // trigger references of tag
		private CProcessTriggerList m_TriggerList = new CProcessTriggerList();
		//
		private CProcessDependList m_DependList = null;             // list of dependents
		protected string m_Address = string.Empty;                  // server i/o address
        //
        //
        #endregion
        //
        #region Constructors of CProcessTag instance
        //
        //
        private CProcessTag()
        {
            // set dummy state
            m_State.Set((int)eState.ptValueNotAssigned);
        }
        //
        //
        public CProcessTag(string name) // empty tag
		{
			// This overload keeps the data type TypeCode.Empty and the value CProcessValue.Empty
			// until Init(CProcessTagDesc) assigns a type.
			m_Name = name;
			// set dummy state
			m_State.Set((int)eState.ptValueNotAssigned);
			// read access only
			Mode = eMode.ptmReadable;
		}   // eo public CProcessTag (name)
		//
		// 
		public CProcessTag(string name, TypeCode type)
		{
			//
			m_Name = name;
			m_DataType = type;
			m_Value = new CProcessValue(type);
			// set dummy state
			m_State.Set((int)eState.ptValueNotAssigned);
			// read access only
			Mode = eMode.ptmReadable;
		}   // eo public CProcessTag (name, type)
		//
		//
		public CProcessTag(string name, TypeCode type, IProcessMirrorGlobalData globalData)
		{
			//
			m_Name = name;
			m_DataType = type;
			m_Value = new CProcessValue(type);
			// set dummy state
			m_State.Set((int)eState.ptValueNotAssigned);
			//
			m_GlobalData = globalData;
			// read access only
			Mode = eMode.ptmReadable;
		}   // eo public CProcessTag (name, type, global)
		//
		//
		public CProcessTag(string name, IProcessTransId transId)
		{
			m_Name = name;
			m_TransId = transId;
			// set dummy state
			m_State.Set((int)eState.ptValueNotAssigned);
			// read access only
			Mode = eMode.ptmReadable;
		}   // eo public CProcessTag (name, transid)
		//
		//
		public CProcessTag(string name, TypeCode type, IProcessTransId transId)
		{
			m_Name = name;
			m_TransId = transId;
			m_DataType = type;
			m_Value = new CProcessValue(type);
			// set dummy state
			m_State.Set((int)eState.ptValueNotAssigned);
			// read access only
			Mode = eMode.ptmReadable;
		}   // eo public CProcessTag (name, type, transid)

		/// <summary>
		/// The value and range are deep-copied, but global data is shared. State bits other than
		/// access mode are not copied, and references, triggers and dependents start empty.
		/// </summary>
		public CProcessTag(CProcessTag tag)		// clone CProcessTag
		{
			m_Name = tag.m_Name;
			m_Text = tag.Text;
			m_Unit = tag.Unit;
			m_DataType = tag.m_DataType;
			m_Value = tag.m_Value.Clone();
			m_Range = tag.m_Range.Clone();
			Mode = tag.Mode;
			m_Address = tag.m_Address;
			m_TransId = tag.m_TransId;
			m_GlobalData = tag.m_GlobalData;	// share general process mirror preferences
		}	// eo public CProcessTag (CProcessTag)
        //
        #endregion
        //
        #region Private methods of CProcessTag instance
        //
        //
        private void NotifyDependChange()
		{
			if (m_DependList != null)
			{
				m_DependList.NotifyChange();
			}
		}	// eo private void NotifyDependChange ()
		//
		//
		private void CheckOutOfRange()
		{
			// The range tolerance widens the bounds; without global data the shared fallback
			// interval is used.
			bool outOfRange = !m_Range.IsBetween(m_Value, RangeTolerance);
			m_State.Set((int)eState.ptOutOfRange, outOfRange);
		}	// eo CheckOutOfRange
		//
		//
		private void CheckTypeViolated ()
		{
		    bool violated = !(m_DataType == m_Value.DataType);
		    m_State.Set((int)eState.ptTypeViolated, violated);
		}	// eo CheckTypeViolated ()
		//
		//
		private void CheckValueUnassigned()
		{
		}	// eo CheckValueUnassigned
		//
        //
        #endregion
        //
        #region Tag constructor helper methods
        //
        //
        // CProcessTagData
        private bool SetStartValue(string startValue)
		{
		    // An empty start string only counts as a value for string tags; for other types it
		    // leaves the value unassigned instead of logging a conversion error.
		    if ((m_Value.DataType != TypeCode.String) && (startValue == string.Empty))
		    {
		        return false;
		    }
		    bool failed = (m_Value.SetConvertValue((object)startValue) == CVariantValue.eConvertValue.Failed);
			if (failed)
			{
				CTraceLog.TraceErrorCC(EventLog, "{0}: default value {1} could not be converted to data type {2}",
					m_Name, startValue, m_Value.DataType);
			}
		    // A failed conversion marks the value unassigned; a successful one clears that mark.
		    m_State.Set((int)eState.ptValueNotAssigned, failed);
		    // type violation indication
		    bool typeMatches = (m_Value.DataType == m_DataType);
		    m_State.Set((int)eState.ptTypeViolated, !typeMatches);
		    //
		    return !failed;
		}	// eo SetStartValue
		//
		//
		// CProcessTagDesc
		protected void SetAddress(string address)
		{
			m_Address = address;
		}
        //
        //
        #endregion
        //
        #region Access and configuration of CProcessTag attributes
        //
        //
        protected eMode Mode
		{
			get
			{
				// Read-write is tested first, because ptmReadable would also hold when both bits
				// are set.
				if (IsReadWriteable) return eMode.ptmReadWrite;
				// When neither bit is set the result is ptmUndefined.
				if (!IsReadable) return IsWriteable ? eMode.ptmWriteable : eMode.ptmUndefined;
				return eMode.ptmReadable;
			}
			set
			{
				// Setting ptmUndefined clears both bits; this setter never reports an error.
				m_State.Set((int)eState.ptReadable, (value == eMode.ptmReadable) || (value == eMode.ptmReadWrite));
				m_State.Set((int)eState.ptWriteable, (value == eMode.ptmWriteable) || (value == eMode.ptmReadWrite));
			}
		}	// eo Mode
		//
		//
		protected bool ParseRange(string range, string separator)
		{
			// The type is passed so the bounds parse as the tag's data type; if the parsed range
			// is empty the method returns false, but the empty range is still stored.
			m_Range = CProcessRange.Parse(range, separator, m_DataType);
			CheckOutOfRange();
			return !(m_Range.IsEmpty);
		}
		//
		//
		protected virtual IEventLog EventLog
		{ get { return null; } }
		//
		//
		internal IProcessMirrorGlobalData GlobalData
		{
			set
			{
				m_GlobalData = value;
			}
		}	// eo GlobalData
		//
		//
		// parse client access mode
		internal static eMode ParseMode(string mode)
		{
			// distinguished names
			mode = mode.ToLower();
			// The loop compares after lower-casing, so "RW" and "rw" give the same result. Unknown
			// text, including an empty string, gives ptmUndefined.
			for (int i = 0; i < m_cMode.Length; i++)
			{
				if (mode == m_cMode[i])
				{
                    // Only the last entry "wr" lies outside the enum; all earlier indices cast
                    // straight to eMode.
                    if (i < (m_cMode.Length-1))
                    {   // read and write
					    return (eMode)i;
                    }
                    else
                    {   // write and read
                        return eMode.ptmReadWrite;
                    }
				}   // eo if equal
			}
			return eMode.ptmUndefined;
		}   // eo ParseMode
		//
		//
		// datatype of the tag contained value
		internal TypeCode ValueDataType
		{
			get { return m_Value.DataType; }
		}
		//
		//
        //
        #endregion
        //
        #region Overwrite tag current time stamped value
        //
        //
        internal bool SetValue(CProcessValue prcValue, CValueInterval tolerance, CVariantValue.eOverwrite overWrite,
            bool notifyChange, CProcessRecorder recorder)
        {
            // This is the identity check as CProcessValue defines ==, so values that compare as
            // equal return early without touching the state.
            if (m_Value == prcValue)
            {   // nothing to change
                return false;
            }
            // value attributes equivalence
            bool equalType = m_DataType == prcValue.DataType;
            // Tolerance applies only to floating types; with integral or string types any
            // difference counts as a change.
            bool showTolerance = (tolerance != null) && CVariantValue.IsFloatingType(m_DataType);
            // modifiable data type accept overwrite without change and touch
            if (equalType)
            {
                if (showTolerance && m_Value.CompareInterval(prcValue, tolerance) == CVariantValue.eCompare.eq)
                {
                    // this different value is not enough different for overwriting
                    return false;
                }
                // With the same type the incoming value is adopted as it is, so the caller's
                // overwrite mode is replaced.
                overWrite = CVariantValue.eOverwrite.CastTouch;
            }
            else
            {
                // TypeCast means a value of another type is refused outright.
                if (overWrite == CVariantValue.eOverwrite.TypeCast)
                {
                    return false;
                }
                if (overWrite == CVariantValue.eOverwrite.Empty)
                {
                    // In Empty mode a foreign type may fill only an empty tag, and only with a
                    // non-empty value; otherwise nothing changes.
                    if ((!m_Value.IsEmpty) || prcValue.IsEmpty)
                    {   // no overwrite or useless amendment
                        return false;
                    }
                    // empty value can be overwritten by different data type
                    overWrite = CVariantValue.eOverwrite.CastTouch;
                }
            }
            //
            bool recorded = false;
            if (overWrite == CVariantValue.eOverwrite.CastTouch)
            {   // no data conversion
                // The recorder receives the incoming value before it is adopted, with false
                // meaning no conversion took place.
                if (recorder != null)
				{	// hard to copy the whole array without knowing the tag type
					recorded = recorder.RecordValue(this, prcValue, false);
				}
				// Cloned so the caller's later edits do not alias into the tag.
				m_Value = prcValue.Clone();
                //
            }
            else if (overWrite == CVariantValue.eOverwrite.Overwrite)
            {   // data conversion could fail
                // test new value convertable
                CProcessValue oldValue = m_Value.Clone();
                // Converted into a fresh value of the tag's own type; on failure m_Value is left
                // untouched.
                CProcessValue newValue = new CProcessValue(m_DataType);
                if (newValue.SetConvertValue(prcValue) == CVariantValue.eConvertValue.Failed)
                {
                    return false;
                }
                // The tolerance check runs after conversion, so the compared values have the same
                // type.
                if (showTolerance && m_Value.CompareInterval(newValue, tolerance) == CVariantValue.eCompare.eq)
                {   // this different value is not enough different for overwriting
                    return false;
                }
                // set to newly compatible modifiable value
                m_Value = newValue;
				if (recorder != null)
				{
					// On this path the recorder gets the old value with true, whereas the
					// CastTouch path passes the new one with false.
					recorded = recorder.RecordValue(this, oldValue, true);
				}
            }
            //
            if (notifyChange)
            {
                // A consumer change is marked pending for the next write; a write still marked
                // done is cancelled so the write is picked up again.
                m_State.Set((int)eState.ptCnsChanged);
                m_State.Reset((int)eState.ptCnsWritten);
            }
            // ptSynchronize stays set until NotifyRecorded clears it.
            m_State.Set((int)eState.ptSynchronize, recorded);
            m_State.Reset((int)eState.ptValueNotAssigned);
            //
            CheckTypeViolated();
            CheckOutOfRange();
            // ptValueNotAssigned is cleared here even when a foreign type was cast in;
            // ptTypeViolated then reports that mismatch.
            return true;
        }
        //
        //
        internal bool SetValue(CProcessValue prcValue, bool notifyChange, CProcessRecorder recorder)
        {   // overwrite different value of the same data type
            // Empty overwrite mode: a value of another type is taken only if the tag is currently
            // empty.
            return SetValue(prcValue, this.ValueTolerance, CVariantValue.eOverwrite.Empty, notifyChange, recorder);
        }
        //
        //
        internal bool SetValue(object objValue, bool notifyChange, CProcessRecorder recorder)
        {   // overwrite arbitrary value with the forced data type of the tag
            CProcessValue prcValue = new CProcessValue(objValue);
            return SetValue(prcValue, this.ValueTolerance, CVariantValue.eOverwrite.Empty, notifyChange, recorder);
        }
        //
        //
        internal bool SetValue(CProcessTag tag, CProcessRecorder recorder)
		{	// only between tag of the same type
            // Compares the runtime classes of the values, not their TypeCode, so two CProcessValue
            // values of different data types still pass.
            if (m_Value.GetType () != tag.m_Value.GetType ())
            {
           		return false;
			}
			return SetValue(tag.m_Value, true, recorder);
		}	// SetTag
		//
		//
        //
        #endregion
        //
        #region Overwrite tag allowed value range
        //
        //
        internal void SetRange(CProcessRange range)
		{
			m_Range = range;
			CheckOutOfRange();
		}
		//
		//
        //
        #endregion
        //
        #region Overwrite tag current value with limited range
        //
        //
        internal eSetCondition SetValueInRange(CProcessValue prcValue, eSetCondition cond, CProcessRecorder recorder)
        {
			if (m_Value == prcValue)
			{	// nothing to change
			    return eSetCondition.svUnchanged;
			}
            // verify prospecting value is in valid range
            bool between = m_Range.IsBetween(prcValue, RangeTolerance);
            // In svUnchanged mode an out-of-range value is refused, but the flag is refreshed for
            // the current value.
            if ((!between) && (cond == eSetCondition.svUnchanged))
            {
                CheckOutOfRange();
                return eSetCondition.svUnchanged;
            }
            // adopt value
            eSetCondition check = cond;
            // In svViolate mode an out-of-range value is stored and ptOutOfRange is then set. The
            // result is svViolate whenever a change happened, even when the value is within range.
            if (!SetValue(prcValue, true, recorder))
            {
                check = eSetCondition.svUnchanged;
            }
            else
            {
                check = eSetCondition.svViolate;
            }
            //
            CheckOutOfRange();
            return check;
        }
		//
        //
        //
        #endregion
        //
        #region Set measurement unit
        //
		//
        internal void SetUnit(string unit)
		{
			m_Unit = unit;
		}	// eo SetUnit
        //
        //
        #endregion
        //
        #region Notification forwarding methods
        //
        //
        internal void NotifyRecorded()
		{
			m_State.Reset((int)eState.ptSynchronize);
		}	// eo NotifyRecorded
		//
		//
		internal CValueInterval ValueTolerance
		{
			// Global tolerances take precedence; otherwise the shared cInterval is returned.
			get { return (m_GlobalData != null) ? m_GlobalData.ValueTolerance : cInterval; }
		}	// eo ValueTolerance
		//
		//
		internal CValueInterval RangeTolerance
		{
			get { return (m_GlobalData != null) ? m_GlobalData.RangeTolerance : cInterval; }
		}	// eo RangeTolerance
        //
        //
        #endregion
        //
        //
        internal void SetMaxValue(CProcessValue prcValue)
        {
            m_Value.Max(prcValue);
        }   // SetMaxValue
        //
        //
        #region Coordinate tags trigger and processing driver order
        //
        //
        internal virtual void Register(CProcessTrigger trigger, bool isRegister)
		{	// do not conclude trigger activation as readable or writeable
			// Each call counts one reference, even with a null trigger; Deregister must be called
			// once for each call.
			m_CurRefs++;
			if (trigger == null)
			{
				return;
			}
			m_TriggerRefs++;
			// Only selective registrations land in m_TriggerList; the others only raise
			// m_TriggerRefs, which Read uses to raise a trigger.
			if (!isRegister)
			{	// not select trigger
				return;
			}
			m_TriggerList.Add(trigger);
		}	// eo Register
		//
		//
		internal virtual bool Deregister(CProcessTrigger trigger, bool isDeregister)
		{
			// Guards the unsigned counter against wrapping below zero on an unmatched Deregister.
			if (m_CurRefs == 0)
			{
				return false;
			}
			m_CurRefs--;
			if (trigger == null)
			{
				return true;
			}
			// m_TriggerRefs has no such guard, so a non-null trigger without a matching Register
			// would wrap it to 65535.
			m_TriggerRefs--;
			if (!isDeregister)
			{	// trigger is not selectively registered
				return true;
			}
			if (!m_TriggerList.Delete(trigger))
			{	// it should exist within selective registration
				CTraceLog.TraceError("Tag Trigger '{0}' was not registered", trigger.Aspect);
			}
			return true;
		}	// eo Deregister
        //
        //
        #endregion
        //
        #region Processing driver reading, writing and tag triggering procedures
        //
        //
        internal virtual bool NotifyChange(CProcessOrder order)
        {
            // activation mark for read order
            m_State.Set((int)eState.ptRegister, !(m_CurRefs==0));
            // Untracked tags are never put into a read order.
            if (m_CurRefs == 0)
            {
                return false;
            }
            return order.AddTag(this, false);
        }   // eo NotifyChange
        //
        //
        internal virtual bool NotifyTriggered()
		{
			bool result = m_State.IsSet((int)eState.ptTrigger);
			m_State.Reset((int)eState.ptTrigger);
			return result;
		}	// eo NotifyTriggered
		//
		//
		internal virtual bool Read(CProcessOrder readOrder, CProcessRecorder recorder)
        {   // returns true if trigger must be triggered
			int pos = readOrder.Find(this);
			if (pos == -1)
			{
				return false;
			}
			IProcessTransId tId = readOrder.GetTransId(pos);
			// A suspended transaction is skipped without clearing the read error, and the tag is
			// not updated.
			if (tId.Suspend)
			{
				return false;
			}
			// read only when necessary
			bool isUnstable = m_State.IsSet((int)eState.ptCnsChanged);
			bool srvChanged = m_State.IsSet((int)eState.ptRsvChanged);
			bool cnsWritten = m_State.IsSet((int)eState.ptCnsWritten);
			// the latest demand for reading is discharged
			m_State.Reset((int)eState.ptReadError);
			if (readOrder.IsCyclic)
			{
				// In a cyclic read a value the consumer changed but has not yet written is not
				// overwritten by the server value; otherwise the pending write would be lost.
				if (isUnstable && !cnsWritten && !srvChanged)
				{
					return false;
				}
			}
			// write rejection is prevented by rejecting and not writing into unstable tag
			CProcessValue prcValue = readOrder.GetProcessValue(pos);
			// assemble advanced value
			CProcessValue newValue = m_Value.Clone();
			// The reply is converted into a copy of the current value, so a bad reply leaves the
			// tag as it was.
			if (newValue.SetConvertValue(prcValue) == CVariantValue.eConvertValue.Failed)
			{	// invalid reply from process driver, mark reading error
				m_State.Set((int)eState.ptReadError);
				return false;
			}
            // read value of equivalence type is tolerant to between no value equal and change
			CVariantValue.eCompare change = m_Value.CompareInterval(newValue, ValueTolerance);
			bool isChanged = change != CVariantValue.eCompare.eq;
			if (!isChanged)
			{
				// An equal value still counts as news after a server-resolved change or a
				// completed write, so dependents are notified to confirm it.
				if (!srvChanged && !cnsWritten)
				{	// no change from server
					return false;
				}
			}
			if (isChanged)
			{
				bool recorded = false;
				// Cyclic reads are not passed to the recorder, so ptSynchronize stays false on
				// that path.
				if (!readOrder.IsCyclic)	// independent reading cycle record
				{
					if (recorder != null)
					{
						// still supported valid value
						recorded = recorder.RecordValue(this, newValue, false);
					}
				}
				m_Value = newValue;
				m_State.Set((int)eState.ptSynchronize, recorded);
				m_State.Reset((int)eState.ptValueNotAssigned);
				CheckTypeViolated();
				CheckOutOfRange();
			}
			//
			m_State.Reset((int)eState.ptCnsWritten);
			if (isChanged || cnsWritten)
			{
				readOrder.IncChanged();
				// notify depends for tag change
				NotifyDependChange();
			}
			// Any trigger reference raises ptTrigger, even a non-selective one; Trigger() then
			// queues only the registered list.
			if (m_TriggerRefs > 0)
			{
				readOrder.IncTrigger();
				m_State.Set((int)eState.ptTrigger);
				return true;
			}
			return false;
		}	// eo Read
		//
        //
        internal virtual bool PickUpWrite(CProcessOrder order, bool forced)
        {
			// A synchronous order forces writing past the access check, but not past the change
			// check below unless the caller set forced.
			bool forceWrite = order.IsSyncRegistered ? true : forced;
			if (!(forceWrite || IsWriteable))
			{	// not permitted writing to readonly
				return false;
			}
			CheckValueUnassigned();
            // dispose write on unstable value
            bool changed = m_State.IsSet((int)eState.ptCnsChanged);
			if(!(changed || forced))
			{	// no necessary write on stable value
				return false;
			}
			// The change moves from pending to written, so the next Read accepts the server value.
			m_State.Reset((int)eState.ptCnsChanged);
			m_State.Set((int)eState.ptCnsWritten);
            return order.AddTag(this, forceWrite);
        }   // eo PickUpWrite
        //
        //
        internal virtual bool ResolveDepend(bool forced, CProcessRecorder recorder)
        {
			// receive new depends values
			CProcessValue newValue = CProcessValue.Empty;
			CProcessRange newRange = new CProcessRange();
			string newUnit = string.Empty;
			// The base ResolveDepend returns false, so plain tags stop here; derived tags supply
			// the values.
			if (!ResolveDepend(ref newValue, ref newRange, ref newUnit))
			{
				return false;
			}
			// set real value checking recorder
			bool recorded = false;
			if (!newValue.IsEmpty)
			{
				// Despite its name, recorded holds whether SetValue changed the value, not whether
				// the recorder stored it.
				recorded = SetValue(newValue, false, recorder);
			}
			// An empty resolved range or unit means no change, so existing settings are kept.
			if (!newRange.IsEmpty && !newRange.Compare(m_Range))
			{
				SetRange(newRange);
			}
			if ((newUnit != string.Empty) && (newUnit != this.Unit))
			{
				SetUnit(newUnit);
			}
			return recorded;
		}	// eo virtual void ResolveDepend
		//
		//
		internal virtual bool PickUpResolved(CProcessOrder writeOrder)
		{
			// The ptRsvChanged bit is only read here and in Read; this method does not clear it.
			if (!m_State.IsSet((int)eState.ptRsvChanged) || !this.IsWriteable)
			{
				return false;
			}
			m_State.Reset((int)eState.ptUnstable);
			return writeOrder.AddTag(this, false);
		}	// eo PickUpResolved
		//
		//
        #endregion
        //
        //
        #region Operation failure treatment
        //
        //
        public CProcessTagErrorCode ErrorCode { get { return m_ErrorCode; } set { m_ErrorCode = value; } }
		//
		public string ErrorText { get { return m_ErrorCode.ErrorText; } set { m_ErrorCode.ErrorText = value; } }
		//
		public void ClearError ()
		{
			m_ErrorCode.Clear ();
		}	// eo ClearError
		//
        //
        #endregion
        //
        #region Common identification and state of the object
        //
        //
        // optional proprietary trasaction identifier
        public static bool IsDynTransId { get { return false; } }
		//
		public bool IsValidTransId { get { return m_TransId != cInvTransID; } }
		//
		//
		public bool IsAcquired { get { return m_State.IsSet ((int)eState.ptRegister) || (m_CurRefs > 0); } }
		//
		//
		public bool IsTrigger { get { return m_State.IsSet ((int)eState.ptTrigger); } }
		//
		//
		public bool IsReadOnly { get { return IsReadable && !IsWriteable; } }
		//
		//
		public bool IsWriteOnly { get { return !IsReadable && IsWriteable; } }
		//
		//
		public bool IsReadWriteable { get { return m_State.IsSet ((int)eState.ptReadable) && m_State.IsSet ((int)eState.ptWriteable); } }
		//
        #endregion
        //
        #region Properties of tag definition delivered
        //
        //
        // by lexical analysis
        public string Address { get { return m_Address; } }
		//
		//
		// by interpretator
		public string ModeString { get { return m_cMode[(int)Mode]; } }
		//
		//
		// by specificator
		public string Unit { get { return m_Unit; } set { SetUnit(value); } }
		//
		//
		// by specificator
		public string Text { get { return m_Text; } }
		//
		//
		// by specificator
		public IProcessTransId TransId { get { return m_TransId; } set { m_TransId = value; } }
		//
		//
        //
        #endregion
        //
        #region Read access to value and type of the tag
        //
        //
		// set unassigned
		public void SetNull()
		{
			// Clears the unassigned flag, so a null value counts as assigned; emptiness then shows
			// through ptEmpty in State.
			m_State.Reset((int)eState.ptValueNotAssigned);
			m_Value.SetNull();
		}	// eo SetNull
		//
		//
        // by C-preprocessor
        // value type
        public TypeCode DataType { get { return m_DataType; } }
		//
        // current value
        public CProcessValue Value { get { return m_Value.Clone(); } set { SetValue(value, true, null); } }
		//
		//
		public bool SetValue(CProcessValue prcValue, bool notifyChange)
		{
			return SetValue(prcValue, notifyChange, null);
		}
		//
		public bool SetValue(object objValue, bool notifyChange)
		{
			return SetValue(objValue, notifyChange, null);
		}
		//
		public bool SetValue(CProcessTag tag)
		{
			return SetValue(tag, null);
		}
		//
        // different accesses keep the physical side constant,
        // however, CVariantValue should be overwritten to see the change
        public bool GetValue(ref object objValue)
		{
			// A failed conversion returns false; objValue is then left as GetConvertValue set it.
			return m_Value.GetConvertValue(ref objValue) != CVariantValue.eConvertValue.Failed;
		}	// eo GetValue
		//
        //
		public CProcessValue GetValue(string client, IProcessHistory history)
		{	// only for virtual tag override
			if (history == null)
			{	// default by C-preprocessor
				return m_Value.Clone();
			}
			return history.GetValue(client, this);
		}	// eo GetValue
		//
		//
		public eSetCondition SetValueInRange(CProcessValue prcValue, eSetCondition cond)
		{
			return SetValueInRange(prcValue, cond, null);
		}
		//
		public eSetCondition SetValueInRange(CProcessValue prcValue)
		{
			return SetValueInRange(prcValue, eSetCondition.svUnchanged, null);
		}
		//
        //
        //
        #endregion
        //
        #region Range definition and value range checking
        //
        //
        // value range
        public CProcessRange Range { get { return m_Range; } set { SetRange(value); } }
		//
		//
		// check passed value between range
		public bool CheckRange(CProcessValue prcValue, CValueInterval interval)
		{
			return m_Range.IsBetween(prcValue, interval);
		}
		//
		public bool CheckRange(CProcessValue prcValue)
		{
			return CheckRange(prcValue, RangeTolerance);
		}   // eo CheckRange
        //
        //
        #endregion
        //

        #region Tag state, dependents and initialization
        public CProcessTagState State
		{
			get
			{	// extend state mask with actual state
				// The getter writes into m_State, so reading State changes the tag's mask.
				m_State.Set((int)eState.ptEmpty, m_Value.IsEmpty);
				m_State.Set((int)eState.ptInvalidValue, !m_Value.IsValid);
				//
				return new CProcessTagState(m_State);
			}
		}	// eo State
		//
		public bool AddControlDepend(CProcessDepend depend)
		{
			if (m_DependList == null)
			{
				m_DependList = new CProcessDependList();
			}
			// Dependents are created lazily; the return value is whatever the list's Add reports.
			return m_DependList.Add(depend);
		}	// eo AddControlDepend
		//
		public CProcessDepend GetControlDepend(string key)
		{
			if (m_DependList == null)
			{
				// The shared null object is returned instead of null, so callers need no null
				// check.
				return CNullDepend.Exemplar;
			}
			return m_DependList[key];
		}	// eo GetControlDepend
		//
		//
		public virtual bool ResolveDepend(ref CProcessValue newValue, ref CProcessRange newRange, ref string newUnit)
		{
			return false;
		}
		//
		//
		//
		public virtual bool Init(CProcessTagDesc tagDesc)
		{
			//
			SetAddress(tagDesc.TagAddress);
			// The data type is set before the start value is converted, because SetStartValue
			// converts into m_Value.
			Mode = tagDesc.TagMode;
			// value data type
			this.m_DataType = tagDesc.TagDataType;
			m_Value = new CProcessValue(m_DataType);
			// cleared start value
			SetStartValue(tagDesc.StartValue);
			// tag precision slenderising epsilon in general
			m_Value.Precision = tagDesc.Precision;
			// no default range and unit -> via tag definition
            return true;
		}	// eo Init (desc)
		//
		//
		public virtual bool Init(CProcessTagData tagData)
		{
			if (tagData == null)
			{
				return false;
			}
			//
			m_Text = tagData.Text;
			//
			SetStartValue(tagData.StartValue);
			
			//
			// get allowed value range
			string range = tagData.Range;
			// The range is parsed with the tag's current data type, so Init(CProcessTagDesc) must
			// run first.
			ParseRange(range, CProcessRange.cSeparator);    // cfg follows rtb ".."
			// surely within range
			if (m_Range.IsEmpty)
			{
				CTraceLog.TraceErrorCC(EventLog, "{0}: invalid range {1}", m_Name, m_Range.ToString());
			}
			else
			{
				// In svViolate mode an out-of-range start value is kept and only flagged.
				CProcessValue value = new CProcessValue(m_Value);
				SetValueInRange(value, eSetCondition.svViolate, null);
			}
			// measurement unit
			m_Unit = tagData.Unit;
			return true;
		}	// eo Init (data)
		//
		//
		// changes synchronization
		public virtual void Synchronize(CProcessTag tag)
		{
			// change in measurement unit
			m_Unit = tag.Unit;
			//
			m_DataType = tag.m_DataType;
			// State bits are not synchronized apart from access mode, so flags such as
			// out-of-range can disagree with the new value until the next check.
			m_Value = tag.m_Value.Clone();
			// change in value range
			m_Range = tag.m_Range.Clone();
			// change in access mode
			Mode = tag.Mode;
		}   // Synchronize
		//
        //
        //
        #endregion
        //
        #region Tag object polymorphical virtual methods and properties
        //
        //
        public virtual bool ConfirmOrder(CProcessOrder order, int pos)
		{
			return true;
		}	// eo ConfirmOrder
		//
		//
		public virtual void OrderCompleted(CProcessOrder order, int pos)
		{
		}	// eo OrderCompleted
		//
		//
		public virtual void ResponseOrder(CProcessOrder order, int pos)
		{
		}	// eo ResponseOrder
		//
		//
		public virtual void Trigger(CProcessKey blockKey, CProcessTriggerOrder order)
		{
			//
			if (!m_State.IsSet((int)eState.ptTrigger))
			{
				// Triggers are queued only after a read that set ptTrigger; NotifyTriggered clears
				// that bit.
				return;
			}
			if (m_TriggerList.Count == 0)
			{
				return;
			}
			order.AddList(m_TriggerList, blockKey);
		}	// eo Trigger
		//
		//
		public virtual bool IsReadable { get { return m_State.IsSet ((int)eState.ptReadable); } }
		//
		//
		public virtual bool IsWriteable { get { return m_State.IsSet ((int)eState.ptWriteable); } }
		//
		//
		public virtual string Name { get { return m_Name; } }
		//
		//
		public virtual IProcessObject Clone()
		{
			return new CProcessTag(this);
		}	// eo Clone
		//
		//
        #endregion
    }	// eo public Class CProcessTag : IProcessObject
	#endregion
}	// eo namespace LANTAVIA.Libraries.ProcessModel
