/*
 * Holds a set of min..max pairs of process values of one data type and tests whether a value falls
 * into any of them. All pairs live in one array: the first half holds the minimums and the second
 * half the maximums, so pair i sits at i and at i + Count. The static Parse methods build a range
 * from text such as 0..10,20..30 and fill the pairs through SetMin and SetMax. ToString writes the
 * pairs back in the same form. IsBetween walks every pair, using tolerance intervals for numbers
 * and per-character coverage for strings.
 */
using System;
using System.Text;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Class encapsulates a range of process values.
	/// </summary>
	[Serializable]
	public class CProcessRange
	{
		/// <summary>
		/// cDotDot and cSeparator are both the default bound separator, used by the Parse and
		/// ToString overloads that take none.
		/// </summary>
		public const string cDotDot =  "..";
		public const string cLine = "-";
		public const string cSeparator = "..";
		/// <summary>
		/// Returned by ToString when there is no pair to print.
		/// </summary>
		public const string cEmptyString = "?..?";

		//----------------------------------------------------------------------------
		// Private member
		//----------------------------------------------------------------------------
		private CProcessValue[] m_MinMax = null;

		//----------------------------------------------------------------------------
		// Constructors
		//----------------------------------------------------------------------------
		public CProcessRange() { Create(1); }						
		/// <summary>
		/// A typed range starts as one pair spanning the type's MinValue..MaxValue; TypeCode.Empty
		/// leaves the pair as empty values.
		/// </summary>
		public CProcessRange(TypeCode type) { Create(1, type); }
		public CProcessRange(CProcessValue min, CProcessValue max) { Create(1); SetRange(min, max); }
		public CProcessRange(int count, TypeCode type) { Create(count, type); }
		/// <summary>
		/// Without a type, every pair defaults to the Double MinValue..MaxValue span.
		/// </summary>
		public CProcessRange(int count) { Create(count, TypeCode.Double); }
		public CProcessRange(CProcessRange range)
		{
			// A source with no pairs leaves m_MinMax null, so the copy also has Count 0 and
			// reports IsEmpty.
			int count = range.Count;
			if (count == 0) return;

			// The data type is taken from the source's first minimum, and every slot is then
			// overwritten with Clone() of the matching source slot.
			Create(count, range.Min.DataType);
			
			for (int i=0; i<m_MinMax.Length; i++) m_MinMax[i] = range.m_MinMax[i].Clone();
		}
		public CProcessRange Clone() { return new CProcessRange(this); }

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private int Length
		{
			// Raw slot count, which is twice Count.
			get { return m_MinMax != null ? m_MinMax.Length : 0; }
		}

		private bool IsValidItem(int pos)
		{
			if (m_MinMax == null) return false;
			// False for positions past the array or for slots never filled.
			return pos < m_MinMax.Length && (object)m_MinMax[pos] != null;
		}

		private CProcessValue[] Alloc(int count)
		{
			// Two slots per pair; Create fills every slot through Init straight after allocation.
			CProcessValue[] minMax = new CProcessValue[count * 2];

			minMax.Initialize();
			return minMax;
		}

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private bool Create(int count)
		{
			if (Count != count) m_MinMax = null;

			m_MinMax = Alloc(count);
			// Every pair starts as Empty..Empty, so a range built by Create alone reports IsEmpty
			// until bounds are set.
			Init(CProcessValue.Empty, CProcessValue.Empty); 
			return true;
		}

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private bool Create(int count, TypeCode type)
		{
			if (!Create(count)) return false;
			
			// Type Empty keeps the empty pairs; any other type writes the type's
			// MinValue..MaxValue into every pair, e.g. two pairs of Int32 give two copies of the
			// full Int32 span.
			if (type != TypeCode.Empty) 
			{
				CProcessValue min = new CProcessValue(CProcessValue.MinValue(type));
				CProcessValue max = new CProcessValue(CProcessValue.MaxValue(type));

				Init(min, max);
			}

			return true;
		}

		//----------------------------------------------------------------------------
		// Private member
		//----------------------------------------------------------------------------
		private TypeCode DataType
		{
			// The type of the first minimum stands for the whole range; it is Empty when there are
			// no pairs.
			get { return Length > 0 ? m_MinMax[0].DataType : TypeCode.Empty; }
		}

		//----------------------------------------------------------------------------
		// Private member
		//----------------------------------------------------------------------------
		private void RemoveEmpties()
		{
			int		count = Count;
			int		valid = 0;
			int		i;

			for (i=0; i<count; i++)
			{
				// A pair counts as valid only when both its minimum and its maximum are non-empty.
				if (!m_MinMax[i].IsEmpty && !m_MinMax[i+count].IsEmpty) valid++;
			}
			if (valid == count) return;

			// With no valid pair, the range ends up with zero pairs.
			if (valid == 0) { m_MinMax = null; return; }

			// Compacts the valid pairs in order into a smaller array with the same halves layout,
			// e.g. 3 pairs with pair 1 empty become [min0, min2, max0, max2].
			CProcessValue[] minMax = Alloc(valid);
			int				j = 0;

			for (i=0, j=0; i<count; i++)
			{
				if (!m_MinMax[i].IsEmpty && !m_MinMax[i+count].IsEmpty)
				{
					minMax[j] = m_MinMax[i];
					minMax[j+valid] = m_MinMax[i+count];
					j++;
				}
			}
			m_MinMax = minMax;
		}

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private CProcessValue GetItem(int pos)
		{
			// Hands out Clone() of the slot rather than the stored object; a missing slot reads as
			// Double 0.0.
			return IsValidItem(pos) ? m_MinMax[pos].Clone() : new CProcessValue(0.0, TypeCode.Double);
		}

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private void SetItem(int pos, CProcessValue item)
		{
			// Positions past the array are ignored without error.
			if (pos < Length) m_MinMax[pos] = item.Clone();
		}

		//----------------------------------------------------------------------------
		// Private methods
		//----------------------------------------------------------------------------
		private bool IsBetween(int pos, CProcessValue prcValue, CValueInterval interval, ref string refString)
		{
			// The tested value is first converted to the range's type; an Invalid conversion fails
			// the test for this pair.
			CProcessValue val = new CProcessValue(DataType);

			if (val.SetConvertValue(prcValue) == CVariantValue.eConvertValue.Invalid) return false;

			CProcessValue min = GetMin(pos);
			CProcessValue max = GetMax(pos);

			// Strings are tested per character: each character lying between the first character
			// of min and the first character of max is copied into refString at its position, and
			// the public IsBetween shares refString across pairs. The value matches once every
			// position is filled, e.g. ranges a..z,0..9 and value a1 give "a " after pair 0 and
			// "a1" after pair 1, so pair 1 returns true.
			if (DataType == TypeCode.String)
			{
				string search = string.Empty;
				val.GetValue(ref search);
				// The first call sizes refString to the value, filled with spaces; an empty value
				// therefore matches at once.
				if (refString == string.Empty) refString = new string(' ', search.Length);

				string rangeMin = string.Empty;
				min.GetValue(ref rangeMin);

				string rangeMax = string.Empty;
				max.GetValue(ref rangeMax);

				if (search.Length > 0)
				{
					StringBuilder builder = new StringBuilder(refString);

					for (int i=0; i<search.Length; i++)
					{
						if (search[i] >= rangeMin[0] && search[i] <= rangeMax[0])  builder[i] = search[i];
					}
					refString = builder.ToString();
				}

				return refString == search;
			}

			// Numbers are checked against inclusive bounds first; if that fails and an interval is
			// given, IsInInterval on either bound decides.
			if (val >= min && val <= max) return true;

			if ((object)interval == null) return false;

			return min.IsInInterval(val, interval) || max.IsInInterval(val, interval);
		}

		//----------------------------------------------------------------------------
		// Private delegates
		//----------------------------------------------------------------------------
		private delegate CProcessValue ParseDelegate(string range, TypeCode type);

		//----------------------------------------------------------------------------
		// Static methods
		//----------------------------------------------------------------------------
		private static CProcessRange Parse(string range, string separator, TypeCode type, ParseDelegate pParse, bool ignInvalid)
		{
			// Empty text or #NDEF# gives the default single pair for the type.
			if (range == string.Empty || range == "#NDEF#") return new CProcessRange(type);
			
			bool outOfRange = false;

			//--- Special handling for EMPTY for string process values			
			if (type == TypeCode.String)
			{
				// For strings, ",,," or a leading or trailing ",," puts the comma character itself
				// into the range. The doubled commas are stripped here and a final item is added
				// for the comma below, e.g. a..z,,, becomes a..z, and then the items a..z and ",".
				if (range.IndexOf(",,,") != -1) { outOfRange = true; range = range.Replace(",,,", ","); }

				bool _start = range.StartsWith(",,");
				bool _end = range.EndsWith(",,");
				if (_start || _end) 
				{
					outOfRange = true; 
					if (_start) range = range.Substring(2);
					if (_end)   range = range.Substring(0, range.Length - 2);
				}
			}

			// One leading or trailing comma is dropped. In the comma case one is appended again,
			// so Split yields an empty last item, which is then set to a single comma.
			if (range.StartsWith(",")) range = range.Substring(1);
			if (range.EndsWith(","))   range = range.Substring(0, range.Length - 1);
			if (outOfRange) range += ",";
				
			string[]		items = range.Split(',');
			
			if (items.Length == 0) return new CProcessRange(TypeCode.Empty);	// invalid range passed
			if (outOfRange) items[items.Length-1] = ",";

			// Starts with one full-range pair per item, and each item then overwrites its own
			// pair.
			CProcessRange	prcRange = new CProcessRange(items.Length, type);
			int				valid = 0;

			for (int i=0; i<items.Length; i++)
			{
				string		item = items[i];
				int			pos = item.IndexOf(separator);
				int			add = separator.Length;

				CProcessValue	min = CProcessValue.Empty;
				CProcessValue	max = CProcessValue.Empty;

				// An item without a separator is a single value used as both bounds; for strings,
				// only a one-character item is accepted.
				if (pos == -1)	
				{
					item = item.Trim();
					if (type != TypeCode.String || item.Length == 1) { min = pParse(item, type); max = min; }
				}
				else											
				{
					// A blank side is open-ended and takes the type's MinValue or MaxValue, e.g.
					// ..5 means MinValue..5; for strings each side must be exactly one character.
					string		_min = item.Substring(0, pos).Trim(); 
					if (type != TypeCode.String || _min.Length == 1) 
						min = _min == string.Empty ? new CProcessValue(CVariantValue.MinValue(type)) : pParse(_min, type);
					
					string		_max = item.Substring(pos + add).Trim();
					if (type != TypeCode.String || _max.Length == 1) 
						max = _max == string.Empty ? new CProcessValue(CVariantValue.MaxValue(type)) : pParse(_max, type);
				}

				// Any item left with an empty bound, whether from a rejected string side or a
				// parser returning an empty value, turns the whole result into a single empty
				// pair, so callers see IsEmpty.
				if (!min.IsEmpty && !max.IsEmpty) valid++;
				else return new CProcessRange(TypeCode.Empty);

				prcRange.SetMin(i, min);
				prcRange.SetMax(i, max);
			}

			if (valid < prcRange.Count) prcRange.RemoveEmpties();
			return prcRange;
		}

		//----------------------------------------------------------------------------
		// Internal methods
		//----------------------------------------------------------------------------
		internal bool Compare(CProcessRange range)
		{
			// The comparison ignores order: each pair of the argument only has to equal some pair
			// here. Duplicates are not counted, so equal Count plus this search is the whole test.
			if (range.Count != Count) return false;

			for (int i=0; i<range.Count; i++)
			{
				CProcessValue _min = range.GetMin(i);
				CProcessValue _max = range.GetMax(i);
				
				int j = 0;
				
				for (j=0; j<Count;j++)
				{
					if (_min == GetMin(j) && _max == GetMax(j)) break;
				}
					
				if (j == Count) return false;
			}
			return true;
		}

		//----------------------------------------------------------------------------
		// Public properties
		//----------------------------------------------------------------------------
		public int Count
		{
			// Number of pairs, which is half the array because minimums and maximums sit in
			// separate halves.
			get { return m_MinMax != null ? m_MinMax.Length / 2 : 0; }
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public void Init(CProcessValue min, CProcessValue max)
		{ 
			// Writes the same bounds into every pair.
			for (int i=0; i<Count; i++) SetRange(i, min, max); 
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public CProcessValue GetMin(int pos) 
		{ 
			// Past the end the bounds come out inverted: the minimum is double.MaxValue and the
			// maximum is double.MinValue.
			return pos < Count ? GetItem(pos) : new CProcessValue(double.MaxValue); 
		}
		public CProcessValue GetMax(int pos) 
		{ 
			return pos < Count ? GetItem(pos + Count) : new CProcessValue(double.MinValue);
		}
		

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public void GetRange(int pos, ref CProcessValue min, ref CProcessValue max) 
		{ 
			min = GetMin(pos);
			max = GetMax(pos);
		}
		public void GetRange(ref CProcessValue min, ref CProcessValue max) 
		{ 
			GetRange(0, ref min, ref max);
		}
		
		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public void SetMin(int pos, CProcessValue min) { SetItem(pos, min); }
		/// <summary>
		/// Maximums live in the second half, hence the Count offset.
		/// </summary>
		public void SetMax(int pos, CProcessValue max) { SetItem(pos + Count, max); }
		
		//----------------------------------------------------------------------------
		// Public properties
		//----------------------------------------------------------------------------
		public CProcessValue Min
		{
			get { return GetMin(0); }
			set { SetMin(0, value); }
		}

		//----------------------------------------------------------------------------
		// Public properties
		//----------------------------------------------------------------------------
		public CProcessValue Max
		{
			get { return GetMax(0); }
			set { SetMax(0, value); }
		}

		//----------------------------------------------------------------------------
		// Public properties
		//----------------------------------------------------------------------------
		public CProcessValue AbsoluteMin 
		{ 
			get 
			{
				// Starts at the type's maximum and keeps the smallest minimum; with no pairs, that
				// start value is returned.
				CProcessValue	absMin = new CProcessValue(CProcessValue.MaxValue(DataType));

				for (int i=0; i<Count; i++)
				{
					if (absMin > GetMin(i)) absMin = GetMin(i);
				}

				return absMin;
			}
		}
		public CProcessValue AbsoluteMax 
		{
			get 
			{
				// Mirror of AbsoluteMin: starts at the type's minimum and keeps the largest
				// maximum.
				CProcessValue	absMax = new CProcessValue(CProcessValue.MinValue(DataType));

				for (int i=0; i<Count; i++)
				{
					if (absMax < GetMax(i)) absMax = GetMax(i);
				}

				return absMax;
			}
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public void SetRange(int pos, CProcessValue min, CProcessValue max) 
		{ 
			SetMin(pos, min);
			SetMax(pos, max);
		}
		public void SetRange(CProcessValue min, CProcessValue max) 
		{ 
			SetRange(0, min, max);
		}

		//----------------------------------------------------------------------------
		// Public properties
		//----------------------------------------------------------------------------
		public bool IsEmpty
		{
			get 
			{
				// The range is empty when there are no pairs or when any single bound is empty,
				// even if other pairs are set.
				if (m_MinMax == null || m_MinMax.Length == 0) return true;
				
				for (int i=0; i<m_MinMax.Length; i++)
				{
					if (m_MinMax[i].IsEmpty) return true;
				}
				
				return false;
			}
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public bool IsBetween(CProcessValue prcValue, CValueInterval interval)
		{
			if (IsEmpty) return false;

			// One refString serves all pairs, so string characters covered by different pairs add
			// up.
			string refString = string.Empty;

			for (int i=0; i<Count; i++)
			{
				if (IsBetween(i, prcValue, interval, ref refString)) return true;
			}

			return false;		
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public bool IsBetween(CProcessValue prcValue)
		{
			return IsBetween(prcValue, CValueInterval.Empty);
		}

		//----------------------------------------------------------------------------
		// Public properties
		//----------------------------------------------------------------------------
		public bool IsTotal
		{
			get 
			{
				// True only for exactly one pair whose bounds equal its type's CVariantValue
				// MinValue and MaxValue.
				if (Count == 0) return false;
				if (Count != 1) return false;

				CProcessRange	prcRange = this;

				TypeCode	type = prcRange.Min.DataType;

				return CVariantValue.MinValue(type) == prcRange.Min &&
					CVariantValue.MaxValue(type) == prcRange.Max;
			}
		}

		//----------------------------------------------------------------------------
		// Static methods
		//----------------------------------------------------------------------------
		public static TypeCode TypeToParse(string range, string separator)
		{
			// Guesses a type for Parse from the text, and any item without the separator gives
			// Empty. String wins when every bound is a single character of a parsable type;
			// otherwise Double is chosen if any bound is not Int32, else Int32. So 1..9 comes out
			// as String while 1..10 is Int32, given that both parse as Int32.
			if (range == string.Empty || range == "#NDEF#") return TypeCode.Empty;
			
			string[]	items = range.Split(',');
			bool		bPrin = true, bNum = true, bIgnStr = true;

			for (int i=0; i<items.Length; i++)
			{
				string	item = items[i];
				int		pos = item.IndexOf(separator);

				if (pos == -1) return TypeCode.Empty;
								
				string	_min = item.Substring(0, pos).Trim(); 
				TypeCode	minType = CVariantValue.TypeToParse(_min);

				bPrin &= minType != TypeCode.Empty && _min.Length == 1;
				bNum  &= minType == TypeCode.Int32 || minType == TypeCode.Double;
				bIgnStr &= minType == TypeCode.Int32;

				// Stops early once the text can be neither single characters nor numbers.
				if (!bPrin && !bNum) return TypeCode.Empty;

				int		add = separator.Length;
				string	_max = item.Substring(pos + add).Trim();
				TypeCode	maxType = CVariantValue.TypeToParse(_max);

				bPrin &= maxType != TypeCode.Empty && _max.Length == 1;
				bNum  &= maxType == TypeCode.Int32 || maxType == TypeCode.Double;
				bIgnStr &= maxType == TypeCode.Int32;

				if (!bPrin && !bNum) return TypeCode.Empty;			
			}

			if (bPrin) return TypeCode.String;
			if (!bIgnStr) return TypeCode.Double; 
			return TypeCode.Int32;
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public static CProcessRange Parse(string range, string separator, TypeCode type)
		{
			// Parse and TryParse differ only in the value parser they pass on.
			return Parse(range, separator, type, new ParseDelegate(CProcessValue.Parse), false);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public static CProcessRange TryParse(string range, string separator, TypeCode type)
		{
			return Parse(range, separator, type, new ParseDelegate(CProcessValue.TryParse), false);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public static CProcessRange Parse(string range, TypeCode type)
		{
			return Parse(range, cDotDot, type);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public static CProcessRange TryParse(string range, TypeCode type) 
		{
			return TryParse(range, cDotDot, type);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public string ToString(int pos, string separator)
		{
			if (pos >= Count) return cEmptyString;
			
			CProcessValue min = GetMin(pos);
			CProcessValue max = GetMax(pos);

			// Equal bounds print as one value, the single-value form that Parse also accepts.
			if (min == max) return min.ToString();
			return min.ToString() + separator + max.ToString();
		}
		public string ToString(int pos, string separator, string format)
		{
			if (pos >= Count) return cEmptyString;
		
			CProcessValue min = GetMin(pos);
			CProcessValue max = GetMax(pos);

			if (min == max) return min.ToString(format);
			return min.ToString(format) + separator + max.ToString(format);
		}

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public string ToString(string separator)
		{
			if (Count == 0) return cEmptyString;

			string	range = string.Empty;

			for (int i=0; i<Count; i++)
			{
				string	text = ToString(i, separator);
				// Floating values may print with a decimal comma, which would clash with the item
				// separator, so it is turned into a point, e.g. 1,5..2,5 becomes 1.5..2.5.
				if (CVariantValue.IsFloatingType(DataType)) text = text.Replace(",", ".");
				range += text + ',';
			}

			// Drops the trailing item comma.
			return range.Substring(0, range.Length - 1);
		}
		public string ToString(string separator, string format)
		{
			if (Count == 0) return cEmptyString;

			string	range = string.Empty;

			for (int i=0; i<Count; i++)
			{
				string	text = ToString(i, separator, format);
				if (CVariantValue.IsFloatingType(DataType)) text = text.Replace(",", ".");
				range += text + ',';
			}

			return range.Substring(0, range.Length - 1);
		}
		//----------------------------------------------------------------------------
		// Overrides
		//----------------------------------------------------------------------------
		public override string ToString() { return ToString(cSeparator); }
	}
}
