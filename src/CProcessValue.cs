using System;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Typed value of a tag, a range bound or an order entry. Values compare by content through the
	/// operators of CVariantValue.
	/// </summary>
	[Serializable]
	public class CProcessValue : CVariantValue
	{
		public CProcessValue() : base()
		{
		}

		public CProcessValue(TypeCode type) : base(type)
		{
		}

		/// <summary>
		/// A CVariantValue or CProcessValue is copied by content; any other object is taken with its
		/// own type.
		/// </summary>
		public CProcessValue(object value) : base(value)
		{
		}

		public CProcessValue(double value, TypeCode type) : base(type)
		{
			SetConvertValue(value);
		}

		public CProcessValue(long value, TypeCode type) : base(type)
		{
			SetConvertValue(value);
		}

		/// <summary>
		/// The text is read as the type; text that does not read as it leaves the value empty.
		/// </summary>
		public CProcessValue(string value, TypeCode type) : base(type)
		{
			SetConvertValue(value);
		}

		/// <summary>
		/// A new empty value each time, since holders change their value in place.
		/// </summary>
		public static CProcessValue Empty
		{
			get { return new CProcessValue(); }
		}

		public CProcessValue Clone()
		{
			return new CProcessValue(this);
		}

		public CVariantValue RawValue
		{
			get { return this; }
		}

		public static CProcessValue Parse(string text, TypeCode type)
		{
			return new CProcessValue(text, type);
		}

		/// <summary>
		/// Like Parse: text that does not read as the type gives an empty value.
		/// </summary>
		public static CProcessValue TryParse(string text, TypeCode type)
		{
			return Parse(text, type);
		}
	}
}
