/*
 * Abstract sources of tag configuration that a concrete store implements. CProcessTagDesc supplies
 * address, access mode, data type, precision and start value, which
 * CProcessTag.Init(CProcessTagDesc) applies. CProcessTagData, positioned by Select on a tag
 * address, supplies text, start value, range and unit for CProcessTag.Init(CProcessTagData).
 * CProcessTagTable opens the store and looks descriptions up by index or by name.
 */
using System;
using LANTAVIA.Libraries.Core;

namespace LANTAVIA.Libraries.ProcessModel
{
	/// <summary>
	/// Class encapsulates description and administration structures for a tag.
	/// </summary>
	public abstract class CProcessTagDesc
	{
		//----------------------------------------------------------------------------
		// Constructor
		//----------------------------------------------------------------------------
		public CProcessTagDesc() { }

		//----------------------------------------------------------------------------
		// Public properties
		//----------------------------------------------------------------------------
		public virtual CProcessTag.eMode TagMode { get { return CProcessTag.ParseMode(TagModeStr); } }
		/// <summary>
		/// Mode and type are derived from the string properties. TagMode goes through
		/// CProcessTag.ParseMode, which matches ?, r, w, rw or wr without regard to case, maps wr
		/// to read-write and anything else to undefined. TagDataType goes through
		/// CVariantValue.StringToType.
		/// </summary>
		public virtual TypeCode TagDataType { get { return CVariantValue.StringToType(TagDataTypeStr); } }
		//----------------------------------------------------------------------------
		// Public abstract properties
		//----------------------------------------------------------------------------
		public abstract string TagName { get; }
		public abstract string TagModeStr { get; }
		public abstract string TagDataTypeStr { get; }
		/// <summary>
		/// Init copies this into the tag value's Precision.
		/// </summary>
		public abstract int Precision { get; }
		public abstract string TagAddress { get; }
		/// <summary>
		/// Converted to the tag's data type; an empty string is skipped unless the type is String.
		/// </summary>
		public abstract string StartValue { get; }
	}

	/// <summary>
	/// Class encapsulates description and administration structures for a tag.
	/// </summary>
	public abstract class CProcessTagData
	{
		//----------------------------------------------------------------------------
		// Constructor
		//----------------------------------------------------------------------------
		public CProcessTagData() { }

		//----------------------------------------------------------------------------
		// Public abstract methods
		//----------------------------------------------------------------------------
		public abstract bool Select(string tagAddress);

		//----------------------------------------------------------------------------
		// Public abstract properties
		//----------------------------------------------------------------------------
		public abstract string Text { get; }
		public abstract string Unit { get; }
		public abstract string StartValue { get; }
		/// <summary>
		/// Parsed with the .. separator into comma-separated pairs. Empty text or #NDEF# gives the
		/// type's full range, and invalid text gives an empty range that Init logs.
		/// </summary>
		public abstract string Range { get; }
	}

	/// <summary>
	/// Class encapsulates description and administration structures for a tag.
	/// </summary>
	public abstract class CProcessTagTable
	{
		//----------------------------------------------------------------------------
		// Constructor
		//----------------------------------------------------------------------------
		public CProcessTagTable() { }

		//----------------------------------------------------------------------------
		// Public methods
		//----------------------------------------------------------------------------
		public virtual void Close() { }

		//----------------------------------------------------------------------------
		// Public abstract methods
		//----------------------------------------------------------------------------
		public abstract bool Open();

		//----------------------------------------------------------------------------
		// Public abstract methods
		//----------------------------------------------------------------------------
		public abstract CProcessTagDesc GetTagDesc(int index);
		public abstract CProcessTagDesc GetTagDesc(string name);

		//----------------------------------------------------------------------------
		// Abstract properties
		//----------------------------------------------------------------------------
		public abstract int TagCount { get; }
	}
}
