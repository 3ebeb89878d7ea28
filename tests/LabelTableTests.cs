/*
 * Tests lookups in a label table whose cells are strings, and in a depend table whose cells hold
 * depend objects resolved at lookup time. Table serves a fixed string grid with column 0 named
 * Value and column 1 named Label; DependTable names the same two columns and gets its cells
 * through Create and SetDepend. The Levels grid maps 0, 10 and 20 to off, low and high, and shows
 * exact match, nearest match from below or above, search from a start row with wrap-around, and
 * the dump format.
 */
using System;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class LabelTableTests
	{
		private class Table : CProcessLabelTable
		{
			private string[,] m_Cells;
			public Table(string[,] cells) { m_Cells = cells; }
			public override string Name { get { return "T"; } }
			public override int RowCount { get { return m_Cells.GetLength(0); } }
			public override int ColCount { get { return m_Cells.GetLength(1); } }
			/// <summary>
			/// An unknown column name gives -1, which makes a lookup by name fail, as the depend
			/// table test shows for "Unit".
			/// </summary>
			public override int GetColIndex(string name) { return name == "Value" ? 0 : name == "Label" ? 1 : -1; }
			public override string GetColName(int col) { return col == 0 ? "Value" : "Label"; }
			protected override string GetItem(int row, int col) { return m_Cells[row, col]; }
		}

		private class DependTable : CProcessDependTable
		{
			public override string Name { get { return "D"; } }
			public override int GetColIndex(string name) { return name == "Value" ? 0 : name == "Label" ? 1 : -1; }
			public override string GetColName(int col) { return col == 0 ? "Value" : "Label"; }
		}

		/// <summary>
		/// Int32 values are held as long, with the type code naming the type.
		/// </summary>
		private static CProcessValue I(long v) { return new CProcessValue(v, TypeCode.Int32); }

		private static readonly string[,] Levels = { { "0", "off" }, { "10", "low" }, { "20", "high" } };

		[Fact]
		public void Job12_LabelTableLookups()
		{
			Table table = new Table(Levels);

			Assert.Equal("low", table.GetLabel(I(10), 0, 1));
			// For 15, cllGreater takes the row whose value is at most 15 (10, low) and cllLess the
			// row whose value is above it (20, high).
			Assert.Equal("low", table.GetLabel(I(15), 0, 1, CProcessLabelTable.eCompare.cllGreater));
			Assert.Equal("high", table.GetLabel(I(15), 0, 1, CProcessLabelTable.eCompare.cllLess));
			// FindValue matches the Double 20 against the cell text "20" in row 2.
			Assert.Equal(2, table.FindValue(0, new CProcessValue(20.0, TypeCode.Double)));
			Assert.Equal(1, table.FindLabel(1, "low"));

			int rows = 0, cols = 0;
			// Cells of a row are joined by tabs and each row ends with a carriage return; the grid
			// size comes back through the ref arguments.
			Assert.Equal("0\toff\r10\tlow\r20\thigh\r", table.Dump(ref rows, ref cols));
			Assert.Equal(3, rows);
			Assert.Equal(2, cols);
		}

		[Theory]
		[InlineData(CProcessLabelTable.eCompare.cllEqual, 15, "")]
		[InlineData(CProcessLabelTable.eCompare.cllGreater, 0, "off")]
		[InlineData(CProcessLabelTable.eCompare.cllGreater, 99, "high")]
		[InlineData(CProcessLabelTable.eCompare.cllGreater, -1, "")]
		[InlineData(CProcessLabelTable.eCompare.cllLess, -1, "off")]
		[InlineData(CProcessLabelTable.eCompare.cllLess, 10, "high")]
		[InlineData(CProcessLabelTable.eCompare.cllLess, 20, "")]
		public void GetLabel_RangeMatchAtTheEnds(CProcessLabelTable.eCompare compare, int value, string label)
		{
			// At the ends, cllGreater finds nothing below the first value, cllLess finds nothing
			// at or above the last, and cllEqual needs an exact hit; each miss gives an empty
			// label.
			Assert.Equal(label, new Table(Levels).GetLabel(I(value), 0, 1, compare));
		}

		[Fact]
		public void Search_WrapsAroundFromPos()
		{
			// Value 1 is in rows 0 and 2, so the start row decides: from row 1 the search finds
			// row 2, and from row 2 the search for 2 wraps past the end to row 1.
			Table table = new Table(new string[,] { { "1", "a" }, { "2", "b" }, { "1", "c" } });

			Assert.Equal(2, table.FindValue(0, I(1), 1));
			Assert.Equal(1, table.FindValue(0, I(2), 2));
			Assert.Equal(0, table.FindLabel(1, "a", 1));
			Assert.Equal("c", table.GetLabel(I(1), 0, 1, 1));
			Assert.Equal("a", table.GetLabel(I(1), 0, 1, 0));
			// Column 2 lies outside the two-column grid, so a search gives -1 and a label lookup
			// gives an empty string.
			Assert.Equal(-1, table.FindLabel(2, "a"));
			Assert.Equal("", table.GetLabel(I(1), 0, 2));
		}

		[Fact]
		public void Job12_DependTableCells()
		{
			DependTable table = new DependTable();
			// Before Create there are no cells and SetDepend refuses; after Create(2, 2) only
			// indexes 0 and 1 are accepted.
			Assert.False(table.SetDepend(0, 0, new CConstDepend(1)));

			table.Create(2, 2);
			CConstDepend two = new CConstDepend("two");
			Assert.True(table.SetDepend(0, 0, new CConstDepend(1)));
			Assert.True(table.SetDepend(0, 1, new CConstDepend("one")));
			Assert.True(table.SetDepend(1, 0, new CConstDepend(2)));
			Assert.False(table.SetDepend(2, 0, two));
			Assert.False(table.SetDepend(0, 2, two));
			// Unset cells return the shared CInvalidDepend.Exemplar, and IsValid stays false until
			// every cell is set.
			Assert.False(table.IsValid);
			Assert.Same(CInvalidDepend.Exemplar, table.GetDepend(1, 1));

			Assert.True(table.SetDepend(1, 1, two));
			Assert.True(table.IsValid);
			Assert.Same(two, table.GetDepend(1, 1));
			Assert.Same(two, table.GetDepend(1, "Label"));
			// A value lookup finds the row whose Value cell resolves to 2 and returns its Label
			// cell; a missing value, an unknown column name or a row out of range gives the
			// invalid exemplar.
			Assert.Same(two, table.GetDepend(I(2), 0, 1));
			Assert.Same(two, table.GetDepend(I(2), "Value", "Label"));
			Assert.Same(CInvalidDepend.Exemplar, table.GetDepend(I(3), 0, 1));
			Assert.Same(CInvalidDepend.Exemplar, table.GetDepend(I(2), "Value", "Unit"));
			Assert.Same(CInvalidDepend.Exemplar, table.GetDepend(5, 0));
		}

		[Fact]
		public void DependTable_LabelsComeFromResolvedDependValues()
		{
			CProcessTag tag = new CProcessTag("T", TypeCode.Double);
			tag.Value = new CProcessValue(5.0, TypeCode.Double);

			DependTable table = new DependTable();
			table.Create(2, 2);
			table.SetDepend(0, 0, new CConstDepend(1));
			table.SetDepend(0, 1, new CProcessPropDepend("P", new CConstDepend("one")));
			table.SetDepend(1, 0, new CConstDepend(2));
			table.SetDepend(1, 1, new CProcessValueDepend(tag));

			// Labels come from each depend's value at lookup time: the property depend yields its
			// inner constant, and the value depend follows the tag, so moving the tag from 5 to 6
			// changes GetLabel and FindLabel.
			Assert.Equal("one", table.GetLabel(I(1), 0, 1));
			Assert.Equal("5", table.GetLabel(I(2), 0, 1));
			tag.Value = new CProcessValue(6.0, TypeCode.Double);
			Assert.Equal("6", table.GetLabel(I(2), 0, 1));
			Assert.Equal(1, table.FindLabel(1, "6"));
		}
	}
}
