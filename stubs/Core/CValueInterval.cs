// Stand-in for the maker's LANTAVIA.Libraries.Core (not available): only the members that ProcessModel calls.
using System;

namespace LANTAVIA.Libraries.Core
{
	/// <summary>
	/// A tolerance: two numbers lie within it when they differ by no more than the width.
	/// A negative width means only exactly equal numbers.
	/// </summary>
	public class CValueInterval
	{
		public static readonly CValueInterval Empty = new CValueInterval(0.0);

		private double m_Width;

		public CValueInterval(double width)
		{
			m_Width = width;
		}

		public double Width
		{
			get { return m_Width; }
		}

		public bool IsWithin(double a, double b)
		{
			return a == b || Math.Abs(a - b) <= m_Width;
		}
	}
}
