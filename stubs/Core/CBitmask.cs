// Stand-in for the maker's LANTAVIA.Libraries.Core (not available): only the members that ProcessModel calls.
using System;

namespace LANTAVIA.Libraries.Core
{
	/// <summary>
	/// A set of 32 flags held in one uint; bit positions are 0..31.
	/// </summary>
	public class CBitmask
	{
		private uint m_State = 0;

		public CBitmask()
		{
		}

		public CBitmask(uint state)
		{
			m_State = state;
		}

		public void Set(int bit)
		{
			m_State |= (1u << bit);
		}

		public void Set(int bit, bool value)
		{
			if (value)
				Set(bit);
			else
				Reset(bit);
		}

		public void Reset(int bit)
		{
			m_State &= ~(1u << bit);
		}

		public bool IsSet(int bit)
		{
			return (m_State & (1u << bit)) != 0;
		}

		public void Or(CBitmask mask)
		{
			m_State |= mask.m_State;
		}
	}
}
