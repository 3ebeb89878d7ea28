/*
 * Read-only view of a tag's state bit mask, filled by CProcessTag.State. Each enum value equals
 * the matching CProcessTag.eState bit position, so every property is a single bit test;
 * LogicOperate ORs another state's bits into this one.
 */
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Class encapsulates the process tag state.
	/// </summary>
	public class CProcessTagState
	{
		/// <summary>
		/// Every bit is set, so every property of Undefined reads true.
		/// </summary>
		public static readonly CProcessTagState Undefined = new CProcessTagState(new CBitmask(uint.MaxValue));

		//--- Flags: each takes its bit position in the tag's own mask (CProcessTag.eState) ---
		public enum eSignal { Changed = (int)CProcessTag.eState.ptCnsChanged }
		public enum eError
		{
			Empty = (int)CProcessTag.eState.ptEmpty,
			OutOfRange = (int)CProcessTag.eState.ptOutOfRange,
			TypeViolation = (int)CProcessTag.eState.ptTypeViolated,
			UndefinedState = (int)CProcessTag.eState.ptInvalidValue
		}
		/// <summary>
		/// CProcessTag.NotifyChange sets this bit while the tag has references.
		/// </summary>
		public enum eProcessState { Acquired = (int)CProcessTag.eState.ptRegister }

		//--- Private members ---------------------------------------------------------
		private CBitmask m_State = null;
		
		//--- Constructors ------------------------------------------------------------
		public CProcessTagState() { m_State = new CBitmask(); }
		internal CProcessTagState(CBitmask state) { m_State = state; }

		//-----------------------------------------------------------------------------
		//--- Public properties
		//-----------------------------------------------------------------------------
		public virtual bool IsChanged { get { return m_State.IsSet((int)eSignal.Changed); } }
		public virtual bool IsEmpty { get { return m_State.IsSet((int)eError.Empty); } }
		public virtual bool IsOutOfRange { get { return m_State.IsSet((int)eError.OutOfRange); } }
		public virtual bool IsTypeViolated { get { return m_State.IsSet((int)eError.TypeViolation); } }
		/// <summary>
		/// Empty is not part of this combined violation check.
		/// </summary>
		public virtual bool IsViolated { get { return m_State.IsSet((int)eError.TypeViolation) || m_State.IsSet((int)eError.OutOfRange) || m_State.IsSet((int)eError.UndefinedState); } }
		public virtual bool IsAcquired { get { return m_State.IsSet((int)eProcessState.Acquired); } }
		//-----------------------------------------------------------------------------
		//--- Public methods
		//-----------------------------------------------------------------------------
		public virtual void LogicOperate(CProcessTagState state) { m_State.Or(state.m_State); }
	}
}
