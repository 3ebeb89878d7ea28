// Stand-in for the maker's LANTAVIA.Libraries.Core (not available): only the members that ProcessModel calls.
using System;
using System.Globalization;

namespace LANTAVIA.Libraries.Core
{
	/// <summary>
	/// A typed value: a TypeCode and a value stored as the .NET type of that TypeCode, or null
	/// when empty. Text is read and written in the invariant culture.
	/// </summary>
	public class CVariantValue
	{
		public enum eOverwrite { Empty, CastTouch, TypeCast, Overwrite }
		public enum eConvertValue { Success, Converted, Failed, Invalid }
		/// <summary>ne: not comparable (for example one side empty).</summary>
		public enum eCompare { lt, eq, gt, ne }

		protected TypeCode m_DataType = TypeCode.Empty;
		protected object m_Value = null;
		private int m_Precision = 0;

		//----------------------------------------------------------------------------
		// constructors
		public CVariantValue()
		{
		}

		public CVariantValue(TypeCode type)
		{
			m_DataType = type;
		}

		public CVariantValue(CVariantValue value)
		{
			if (value != null)
			{
				m_DataType = value.m_DataType;
				m_Value = value.m_Value;
				m_Precision = value.m_Precision;
			}
		}

		public CVariantValue(object value)
		{
			CVariantValue variant = value as CVariantValue;
			if (variant != null)
			{
				m_DataType = variant.m_DataType;
				m_Value = variant.m_Value;
				m_Precision = variant.m_Precision;
			}
			else if (value != null)
			{
				m_DataType = Type.GetTypeCode(value.GetType());
				m_Value = Store(value, m_DataType);
			}
		}

		//----------------------------------------------------------------------------
		// properties
		public TypeCode DataType
		{
			get { return m_DataType; }
		}

		public bool IsEmpty
		{
			get { return m_Value == null; }
		}

		public bool IsValid
		{
			get
			{
				if (m_Value is double)
					return !double.IsNaN((double)m_Value);
				if (m_Value is float)
					return !float.IsNaN((float)m_Value);
				return true;
			}
		}

		public bool IsString
		{
			get { return m_DataType == TypeCode.String; }
		}

		public int Precision
		{
			get { return m_Precision; }
			set { m_Precision = value; }
		}

		//----------------------------------------------------------------------------
		// set and get
		public eConvertValue SetConvertValue(object value)
		{
			object source;
			TypeCode sourceType;
			CVariantValue variant = value as CVariantValue;
			if (variant != null)
			{
				if (variant.IsEmpty)
					return eConvertValue.Invalid;
				source = variant.m_Value;
				sourceType = variant.m_DataType;
			}
			else
			{
				if (value == null)
					return eConvertValue.Invalid;
				source = value;
				sourceType = Type.GetTypeCode(value.GetType());
			}

			if (m_DataType == TypeCode.Empty)
			{
				m_DataType = sourceType;
				m_Value = Store(source, sourceType);
				return eConvertValue.Success;
			}
			if (sourceType == m_DataType)
			{
				m_Value = Store(source, sourceType);
				return eConvertValue.Success;
			}
			if (m_DataType == TypeCode.Object || m_DataType == TypeCode.DBNull)
				return eConvertValue.Invalid;

			object result;
			if (!TryConvert(source, m_DataType, out result))
				return eConvertValue.Failed;
			m_Value = result;
			return eConvertValue.Converted;
		}

		public eConvertValue GetConvertValue(ref object value)
		{
			if (IsEmpty)
				return eConvertValue.Invalid;
			if (value == null)
			{
				value = m_Value;
				return eConvertValue.Success;
			}
			object result;
			if (!TryConvert(m_Value, Type.GetTypeCode(value.GetType()), out result))
				return eConvertValue.Failed;
			value = result;
			return eConvertValue.Converted;
		}

		public eConvertValue GetValue(ref string text)
		{
			text = ToString();
			return IsEmpty ? eConvertValue.Invalid : eConvertValue.Success;
		}

		public void SetNull()
		{
			m_Value = null;
		}

		public void Max(CVariantValue value)
		{
			if (value == null || value.IsEmpty)
				return;
			if (IsEmpty || value > this)
			{
				m_DataType = value.m_DataType;
				m_Value = value.m_Value;
			}
		}

		//----------------------------------------------------------------------------
		// compare
		public eCompare CompareInterval(CVariantValue other, CValueInterval interval)
		{
			if (other == null)
				return eCompare.ne;
			if (IsEmpty && other.IsEmpty)
				return eCompare.eq;
			if (IsEmpty || other.IsEmpty)
				return eCompare.ne;
			if (IsNumber && other.IsNumber)
			{
				double a = Convert.ToDouble(m_Value, CultureInfo.InvariantCulture);
				double b = Convert.ToDouble(other.m_Value, CultureInfo.InvariantCulture);
				if (interval == null)
					interval = CValueInterval.Empty;
				if (interval.IsWithin(a, b))
					return eCompare.eq;
				if (a < b)
					return eCompare.lt;
				if (a > b)
					return eCompare.gt;
				return eCompare.ne;		// NaN
			}
			int c = string.CompareOrdinal(ToString(), other.ToString());
			return c < 0 ? eCompare.lt : (c > 0 ? eCompare.gt : eCompare.eq);
		}

		public bool IsInInterval(CVariantValue value, CValueInterval interval)
		{
			return CompareInterval(value, interval) == eCompare.eq;
		}

		/// <summary>
		/// Null when not comparable; both empty gives 0 (for equality only).
		/// </summary>
		private static int? Compare(CVariantValue a, CVariantValue b)
		{
			if ((object)a == null || (object)b == null)
				return null;
			if (a.IsEmpty && b.IsEmpty)
				return 0;
			if (a.IsEmpty || b.IsEmpty)
				return null;
			if (a.IsNumber && b.IsNumber)
			{
				double x = Convert.ToDouble(a.m_Value, CultureInfo.InvariantCulture);
				double y = Convert.ToDouble(b.m_Value, CultureInfo.InvariantCulture);
				return x.CompareTo(y);
			}
			if (a.m_Value is DateTime && b.m_Value is DateTime)
				return ((DateTime)a.m_Value).CompareTo((DateTime)b.m_Value);
			return string.CompareOrdinal(a.ToString(), b.ToString());
		}

		public static bool operator ==(CVariantValue a, CVariantValue b)
		{
			if ((object)a == null && (object)b == null)
				return true;
			int? c = Compare(a, b);
			return c.HasValue && c.Value == 0;
		}

		public static bool operator !=(CVariantValue a, CVariantValue b)
		{
			return !(a == b);
		}

		public static bool operator <(CVariantValue a, CVariantValue b)
		{
			if (!Comparable(a, b))
				return false;
			return Compare(a, b).Value < 0;
		}

		public static bool operator >(CVariantValue a, CVariantValue b)
		{
			if (!Comparable(a, b))
				return false;
			return Compare(a, b).Value > 0;
		}

		public static bool operator <=(CVariantValue a, CVariantValue b)
		{
			if (!Comparable(a, b))
				return false;
			return Compare(a, b).Value <= 0;
		}

		public static bool operator >=(CVariantValue a, CVariantValue b)
		{
			if (!Comparable(a, b))
				return false;
			return Compare(a, b).Value >= 0;
		}

		private static bool Comparable(CVariantValue a, CVariantValue b)
		{
			return (object)a != null && (object)b != null && !a.IsEmpty && !b.IsEmpty;
		}

		public override bool Equals(object obj)
		{
			CVariantValue other = obj as CVariantValue;
			if ((object)other == null)
				return false;
			return this == other;
		}

		public override int GetHashCode()
		{
			if (IsEmpty)
				return 0;
			if (IsNumber)
				return Convert.ToDouble(m_Value, CultureInfo.InvariantCulture).GetHashCode();
			return ToString().GetHashCode();
		}

		//----------------------------------------------------------------------------
		// text
		public override string ToString()
		{
			if (IsEmpty)
				return string.Empty;
			return Convert.ToString(m_Value, CultureInfo.InvariantCulture);
		}

		public string ToString(string format)
		{
			IFormattable formattable = m_Value as IFormattable;
			if (formattable != null)
				return formattable.ToString(format, CultureInfo.InvariantCulture);
			return ToString();
		}

		//----------------------------------------------------------------------------
		// statics
		public static TypeCode StringToType(string name)
		{
			if (name == null)
				return TypeCode.Empty;
			name = name.Trim();
			if (name.Length == 0)
				return TypeCode.Empty;
			// a type name starts with a letter; Enum.TryParse would also take numbers
			if (!char.IsLetter(name[0]))
				return TypeCode.Empty;
			TypeCode type;
			if (!Enum.TryParse<TypeCode>(name, true, out type) || !Enum.IsDefined(typeof(TypeCode), type))
				return TypeCode.Empty;
			return type;
		}

		public static bool IsIntegerType(TypeCode type)
		{
			return type >= TypeCode.SByte && type <= TypeCode.UInt64;
		}

		public static bool IsFloatingType(TypeCode type)
		{
			return type == TypeCode.Single || type == TypeCode.Double || type == TypeCode.Decimal;
		}

		public static bool IsStringType(TypeCode type)
		{
			return type == TypeCode.String || type == TypeCode.Char;
		}

		public static CVariantValue MinValue(TypeCode type)
		{
			switch (type)
			{
				case TypeCode.Boolean:	return new CVariantValue((object)false);
				case TypeCode.Char:		return new CVariantValue((object)char.MinValue);
				case TypeCode.SByte:	return new CVariantValue((object)sbyte.MinValue);
				case TypeCode.Byte:		return new CVariantValue((object)byte.MinValue);
				case TypeCode.Int16:	return new CVariantValue((object)short.MinValue);
				case TypeCode.UInt16:	return new CVariantValue((object)ushort.MinValue);
				case TypeCode.Int32:	return new CVariantValue((object)int.MinValue);
				case TypeCode.UInt32:	return new CVariantValue((object)uint.MinValue);
				case TypeCode.Int64:	return new CVariantValue((object)long.MinValue);
				case TypeCode.UInt64:	return new CVariantValue((object)ulong.MinValue);
				case TypeCode.Single:	return new CVariantValue((object)float.MinValue);
				case TypeCode.Double:	return new CVariantValue((object)double.MinValue);
				case TypeCode.Decimal:	return new CVariantValue((object)decimal.MinValue);
				case TypeCode.DateTime:	return new CVariantValue((object)DateTime.MinValue);
				case TypeCode.String:	return new CVariantValue((object)"\u0000");
				default:				return new CVariantValue(type);
			}
		}

		public static CVariantValue MaxValue(TypeCode type)
		{
			switch (type)
			{
				case TypeCode.Boolean:	return new CVariantValue((object)true);
				case TypeCode.Char:		return new CVariantValue((object)char.MaxValue);
				case TypeCode.SByte:	return new CVariantValue((object)sbyte.MaxValue);
				case TypeCode.Byte:		return new CVariantValue((object)byte.MaxValue);
				case TypeCode.Int16:	return new CVariantValue((object)short.MaxValue);
				case TypeCode.UInt16:	return new CVariantValue((object)ushort.MaxValue);
				case TypeCode.Int32:	return new CVariantValue((object)int.MaxValue);
				case TypeCode.UInt32:	return new CVariantValue((object)uint.MaxValue);
				case TypeCode.Int64:	return new CVariantValue((object)long.MaxValue);
				case TypeCode.UInt64:	return new CVariantValue((object)ulong.MaxValue);
				case TypeCode.Single:	return new CVariantValue((object)float.MaxValue);
				case TypeCode.Double:	return new CVariantValue((object)double.MaxValue);
				case TypeCode.Decimal:	return new CVariantValue((object)decimal.MaxValue);
				case TypeCode.DateTime:	return new CVariantValue((object)DateTime.MaxValue);
				case TypeCode.String:	return new CVariantValue((object)"\uffff");
				default:				return new CVariantValue(type);
			}
		}

		public static TypeCode TypeToParse(string text)
		{
			if (string.IsNullOrEmpty(text))
				return TypeCode.Empty;
			int i;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				return TypeCode.Int32;
			double d;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return TypeCode.Double;
			return TypeCode.String;
		}

		//----------------------------------------------------------------------------
		// helpers
		private bool IsNumber
		{
			get { return IsIntegerType(m_DataType) || IsFloatingType(m_DataType); }
		}

		/// <summary>
		/// The value as the .NET type of the given TypeCode (an enum becomes its number).
		/// </summary>
		private static object Store(object value, TypeCode type)
		{
			if (type == TypeCode.Empty || type == TypeCode.Object || type == TypeCode.DBNull)
				return value;
			if (Type.GetTypeCode(value.GetType()) == type && !(value is Enum))
				return value;
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts a stored value to the given type: a text is parsed, a number becomes its
		/// invariant text or another number. False when that cannot be done.
		/// </summary>
		private static bool TryConvert(object source, TypeCode target, out object result)
		{
			result = null;
			if (target == TypeCode.Empty || target == TypeCode.Object || target == TypeCode.DBNull)
				return false;
			if (target == TypeCode.String)
			{
				result = Convert.ToString(source, CultureInfo.InvariantCulture);
				return true;
			}
			string text = source as string;
			if (text != null)
				return TryParse(text, target, out result);
			try
			{
				result = Convert.ChangeType(source, target, CultureInfo.InvariantCulture);
				return true;
			}
			catch (OverflowException)
			{
				return false;
			}
			catch (InvalidCastException)
			{
				return false;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		private static bool TryParse(string text, TypeCode target, out object result)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			NumberStyles ni = NumberStyles.Integer;
			NumberStyles nf = NumberStyles.Float;
			bool ok = false;
			result = null;
			switch (target)
			{
				case TypeCode.Boolean:	{ bool v;		ok = bool.TryParse(text, out v);				result = v; break; }
				case TypeCode.Char:		{ char v;		ok = char.TryParse(text, out v);				result = v; break; }
				case TypeCode.SByte:	{ sbyte v;		ok = sbyte.TryParse(text, ni, ci, out v);		result = v; break; }
				case TypeCode.Byte:		{ byte v;		ok = byte.TryParse(text, ni, ci, out v);		result = v; break; }
				case TypeCode.Int16:	{ short v;		ok = short.TryParse(text, ni, ci, out v);		result = v; break; }
				case TypeCode.UInt16:	{ ushort v;		ok = ushort.TryParse(text, ni, ci, out v);		result = v; break; }
				case TypeCode.Int32:	{ int v;		ok = int.TryParse(text, ni, ci, out v);			result = v; break; }
				case TypeCode.UInt32:	{ uint v;		ok = uint.TryParse(text, ni, ci, out v);		result = v; break; }
				case TypeCode.Int64:	{ long v;		ok = long.TryParse(text, ni, ci, out v);		result = v; break; }
				case TypeCode.UInt64:	{ ulong v;		ok = ulong.TryParse(text, ni, ci, out v);		result = v; break; }
				case TypeCode.Single:	{ float v;		ok = float.TryParse(text, nf, ci, out v) && !OutOfRange(text, float.IsInfinity(v));		result = v; break; }
				case TypeCode.Double:	{ double v;		ok = double.TryParse(text, nf, ci, out v) && !OutOfRange(text, double.IsInfinity(v));	result = v; break; }
				case TypeCode.Decimal:	{ decimal v;	ok = decimal.TryParse(text, nf, ci, out v);		result = v; break; }
				case TypeCode.DateTime:	{ DateTime v;	ok = DateTime.TryParse(text, ci, DateTimeStyles.None, out v);	result = v; break; }
			}
			if (!ok)
				result = null;
			return ok;
		}

		/// <summary>
		/// A finite text that parsed to infinity lies outside the type's range.
		/// </summary>
		private static bool OutOfRange(string text, bool isInfinity)
		{
			return isInfinity && text.IndexOf("Infinity", StringComparison.OrdinalIgnoreCase) < 0 && text.IndexOf('\u221e') < 0;
		}
	}
}
