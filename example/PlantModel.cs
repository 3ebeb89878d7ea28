/*
 * Serves a small fixed plant from static string tables: groups, blocks, and the tags and aspects
 * of each block type. Every description and data class finds its rows through Rows, a linear
 * filter on one column, and keeps only the rows its last Open or Select picked. A group
 * description opened by id collects that group's blocks and the groups naming it as parent; a
 * block description opened by type collects that type's tags and aspects. Block data is selected
 * by a full key, and its tag data then narrows the tag table to the block's type and one tag
 * address. The block table keeps its own lists, which New clears and AddBlockInfo fills.
 */
using System.Collections.Generic;
using LANTAVIA.Libraries.ProcessModel;

namespace LANTAVIA.Libraries.ProcessModel.Example
{
	/// <summary>
	/// In-memory plant model: every table and description is read from the static arrays below.
	/// </summary>
	public class PlantModel : CProcessModelBase
	{
		/// <summary>
		/// Each key matches a cBlocks row by group, name and id, as PlantBlockData.Select requires;
		/// Motor1 matches the row G1, M1, 1, Motor.
		/// </summary>
		public static readonly CProcessKey Motor1	= new CProcessKey ("G1", "M1", "1");
		public static readonly CProcessKey Valve1	= new CProcessKey ("G2", "V1", "2");
		public static readonly CProcessKey Motor2	= new CProcessKey ("G2", "M2", "3");

		// id, name, type, root, parent id
		internal static readonly string[][] cGroups = {
			new string[] {"G1", "Plant", "area", "1", ""},
			new string[] {"G2", "Hall",  "area", "0", "G1"},
		};

		// group, name, id, type
		internal static readonly string[][] cBlocks = {
			new string[] {"G1", "M1", "1", "Motor"},
			new string[] {"G2", "V1", "2", "Valve"},
			new string[] {"G2", "M2", "3", "Motor"},
		};

		// block type, name, data type, mode, address, start value, range, unit, text
		internal static readonly string[][] cTags = {
			new string[] {"Motor", "Speed",    "Double", "rw", "SPD", "10", "0..100",     "rpm", "Motor speed"},
			new string[] {"Motor", "State",    "Int32",  "r",  "ST",  "1",  "0..3",       "",    "Run state"},
			new string[] {"Motor", "Label",    "String", "w",  "LBL", "m",  "a..z",       "",    "Motor label"},
			new string[] {"Valve", "Position", "Double", "rw", "POS", "50", "0..100",     "%",   "Valve position"},
			new string[] {"Valve", "Mode",     "Int32",  "rw", "MOD", "2",  "0..3,5..7",  "",    "Valve mode"},
		};

		// block type, aspect, tag names
		internal static readonly string[][] cAspects = {
			new string[] {"Motor", "view", "Speed", "State"},
			new string[] {"Valve", "view", "Position", "Mode"},
		};

		/// <summary>
		/// The rows of table whose column holds value.
		/// </summary>
		internal static string[][] Rows (string[][] table, int column, string value)
		{
			// Matching is exact string equality, and rows keep their table order; Rows (cBlocks,
			// 0, "G2") gives the V1 row, then the M2 row.
			List<string[]>	rows	= new List<string[]> ();

			foreach (string[] row in table)
				if (row[column] == value)
					rows.Add (row);

			// No match gives an empty array, never null, so callers can test Length without a null
			// check.
			return (rows.ToArray ());
		}

		/// <summary>
		/// The tables are static, so the model has nothing to open and always reports itself open.
		/// </summary>
		public override bool	IsOpen	{get {return (true);}}
		public override string	Name	{get {return ("Plant");}}

		/// <summary>
		/// Each call returns a new object, so every description or data object keeps its own
		/// selection.
		/// </summary>
		public override CProcessGroupTable	GetGroupTable ()	{return (new PlantGroupTable ());}
		public override CProcessBlockDesc	CreateBlockDesc ()	{return (new PlantBlockDesc ());}
		public override CProcessBlockData	CreateBlockData ()	{return (new PlantBlockData ());}
		public override CProcessGroupDesc	CreateGroupDesc ()	{return (new PlantGroupDesc ());}
		protected override CProcessBlockTable CreateEmptyBlockTable ()	{return (new PlantBlockTable ());}
	}

	public class PlantGroupTable : CProcessGroupTable
	{
		public PlantGroupTable () : base ("groups")
		{
		}

		public override bool	Open ()			{return (true);}
		/// <summary>
		/// Indexes go straight into cGroups, so index 0 is G1 and index 1 is G2, in table order.
		/// </summary>
		public override int		GroupCount		{get {return (PlantModel.cGroups.Length);}}
		public override string	GetGroupId (int index)		{return (PlantModel.cGroups[index][0]);}
		public override string	GetGroupName (int index)	{return (PlantModel.cGroups[index][1]);}
		public override string	GetGroupType (int index)	{return (PlantModel.cGroups[index][2]);}
	}

	public class PlantGroupDesc : CProcessGroupDesc
	{
		private string[]	m_Row		= null;
		private string[][]	m_Blocks	= null;
		private string[][]	m_Childs	= null;

		/// <summary>
		/// Only the first row with the id is used; children are the groups whose parent column (4)
		/// holds the id, so G1 opens with child G2 and G2 with none.
		/// </summary>
		public override bool Open (string groupId)
		{
			string[][]	rows	= PlantModel.Rows (PlantModel.cGroups, 0, groupId);
			if (rows.Length == 0)
				return (false);

			// The properties below read these fields, so Open must succeed before any of them is
			// used.
			m_Row		= rows[0];
			m_Blocks	= PlantModel.Rows (PlantModel.cBlocks, 0, groupId);
			m_Childs	= PlantModel.Rows (PlantModel.cGroups, 4, groupId);
			return (true);
		}

		public override string	GroupID		{get {return (m_Row[0]);}}
		public override string	GroupName	{get {return (m_Row[1]);}}
		public override string	GroupType	{get {return (m_Row[2]);}}
		/// <summary>
		/// Only the text "1" marks a root; "0" or any other text is false.
		/// </summary>
		public override bool	IsRoot		{get {return (m_Row[3] == "1");}}

		public override int		GroupCount	{get {return (m_Childs.Length);}}
		public override string	GetGroupID (int index)		{return (m_Childs[index][0]);}
		public override string	GetGroupName (int index)	{return (m_Childs[index][1]);}

		public override int		BlockCount	{get {return (m_Blocks.Length);}}
		public override string	GetBlockName (int index)	{return (m_Blocks[index][1]);}
		public override string	GetBlockId (int index)		{return (m_Blocks[index][2]);}
		public override string	GetBlockType (int index)	{return (m_Blocks[index][3]);}
	}

	public class PlantBlockTable : CProcessBlockTable
	{
		private List<CProcessKey>	m_Keys	= new List<CProcessKey> ();
		private List<string>		m_Types	= new List<string> ();

		public override bool New ()
		{
			// Both lists are cleared together, so index i in one always belongs to index i in the
			// other.
			m_Keys.Clear ();
			m_Types.Clear ();
			return (true);
		}

		public override bool Open ()	{return (true);}
		public override bool Save ()	{return (true);}

		public override bool AddBlockInfo (CProcessKey blockKey, string type)
		{
			m_Keys.Add (blockKey);
			m_Types.Add (type);
			return (true);
		}

		public override int BlockCount	{get {return (m_Keys.Count);}}

		public override void GetBlockInfo (int index, ref CProcessKey blockKey, ref string type)
		{
			// Key and type come from the same index of the two parallel lists filled by
			// AddBlockInfo.
			blockKey	= m_Keys[index];
			type		= m_Types[index];
		}
	}

	public class PlantBlockDesc : CProcessBlockDesc
	{
		/// <summary>
		/// Empty arrays make every count zero before Open instead of throwing.
		/// </summary>
		private string[][]	m_Tags		= new string[0][];
		private string[][]	m_Aspects	= new string[0][];

		public override bool Open (string blockType)
		{
			m_Tags		= PlantModel.Rows (PlantModel.cTags, 0, blockType);
			m_Aspects	= PlantModel.Rows (PlantModel.cAspects, 0, blockType);
			// A type without tags fails even when aspects exist for it.
			return (m_Tags.Length > 0);
		}

		public override int		TagCount	{get {return (m_Tags.Length);}}
		public override string	GetTagName (int index)		{return (m_Tags[index][1]);}
		public override CProcessTagDesc	GetTagDesc (int index)	{return (new PlantTagDesc (m_Tags[index]));}

		public override CProcessTagDesc GetTagDesc (string name)
		{
			// Looks up by name (column 1) among the opened type's tags; the first match wins, and
			// an unknown name gives null.
			string[][]	rows	= PlantModel.Rows (m_Tags, 1, name);
			return (rows.Length == 0 ? null : new PlantTagDesc (rows[0]));
		}

		public override int		AspectCount	{get {return (m_Aspects.Length);}}
		public override string	GetAspectName (int index)	{return (m_Aspects[index][1]);}
		public override CProcessAspectDesc GetAspectDesc (int index)	{return (new PlantAspectDesc (m_Aspects[index]));}

		/// <summary>
		/// No block type has events here, so the count is zero for all of them.
		/// </summary>
		public override int		EventCount	{get {return (0);}}
		public override string	GetEventName (int index)	{return (null);}
		public override CProcessAspectDesc GetEventDesc (int index)	{return (null);}
	}

	public class PlantAspectDesc : CProcessAspectDesc
	{
		private string[]	m_Row;

		public PlantAspectDesc (string[] row)
		{
			m_Row	= row;
		}

		public override string	AspectName	{get {return (m_Row[1]);}}
		/// <summary>
		/// An aspect row holds type, aspect name, then tag names; the Motor view row has four
		/// entries, so TagCount is 2 and GetTagName (0) is Speed.
		/// </summary>
		public override int		TagCount	{get {return (m_Row.Length - 2);}}
		public override string	GetTagName (int index)	{return (m_Row[index + 2]);}
	}

	public class PlantTagDesc : CProcessTagDesc
	{
		private string[]	m_Row;

		public PlantTagDesc (string[] row)
		{
			m_Row	= row;
		}

		public override string	TagName			{get {return (m_Row[1]);}}
		public override string	TagDataTypeStr	{get {return (m_Row[2]);}}
		public override string	TagModeStr		{get {return (m_Row[3]);}}
		public override string	TagAddress		{get {return (m_Row[4]);}}
		public override string	StartValue		{get {return (m_Row[5]);}}
		/// <summary>
		/// Double tags get two decimals and all others none; Speed gives 2, State gives 0.
		/// </summary>
		public override int		Precision		{get {return (m_Row[2] == "Double" ? 2 : 0);}}
	}

	public class PlantBlockData : CProcessBlockData
	{
		private string[]	m_Row	= null;

		public override bool Select (CProcessKey blockKey)
		{
			// Cleared first, so a failed Select does not leave the previous block selected.
			m_Row	= null;
			foreach (string[] row in PlantModel.cBlocks)
				if (row[0] == blockKey.Group && row[1] == blockKey.Name && row[2] == blockKey.Id)
					m_Row	= row;

			return (m_Row != null);
		}

		/// <summary>
		/// Block type, then name: Motor1 gives "Motor M1".
		/// </summary>
		public override string Text	{get {return (m_Row[3] + " " + m_Row[1]);}}

		public override CProcessTagData GetTagData (string tagAddress, string blockRef)
		{
			// Needs a successful Select first, since the block type in column 3 decides which tags
			// can be found; an unknown address gives null.
			PlantTagData	data	= new PlantTagData (m_Row[3]);
			return (data.Select (tagAddress) ? data : null);
		}
	}

	public class PlantTagData : CProcessTagData
	{
		private string		m_BlockType;
		private string[]	m_Row	= null;

		public PlantTagData (string blockType)
		{
			m_BlockType	= blockType;
		}

		public override bool Select (string tagAddress)
		{
			// Addresses are looked up only within the block's type: Valve with MOD gives the Mode
			// row with range 0..3,5..7, while Motor with MOD finds nothing.
			string[][]	rows	= PlantModel.Rows (PlantModel.Rows (PlantModel.cTags, 0, m_BlockType), 4, tagAddress);
			m_Row	= rows.Length == 0 ? null : rows[0];
			return (m_Row != null);
		}

		public override string	StartValue	{get {return (m_Row[5]);}}
		public override string	Range		{get {return (m_Row[6]);}}
		public override string	Unit		{get {return (m_Row[7]);}}
		public override string	Text		{get {return (m_Row[8]);}}
	}
}
