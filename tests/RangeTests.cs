/*
 * Tests text parsing and matching of process ranges made of comma-separated pieces, each a single
 * value or a min..max span, checked against double, integer and string values. It shows the type
 * guessed from range text, how string ranges test each character, and how text that fails to
 * convert gives an empty range while empty or #NDEF# text gives the whole range of the type. It
 * also shows how a tolerance widens the bounds. The last test builds the plant with its own
 * mirror, block and tag types, feeding a new range into tag resolution to see when the tag keeps
 * its old range object.
 */
using System;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class RangeTests
	{
		private static CProcessValue D(double v) { return new CProcessValue(v, TypeCode.Double); }
		private static CProcessValue S(string v) { return new CProcessValue(v, TypeCode.String); }

		[Fact]
		public void Job10_MultiRangeWithGap()
		{
			// Pieces keep their written order in ToString, while AbsoluteMin and AbsoluteMax span
			// all pieces; 15 falls in the gap, and the bound 30 counts as inside.
			CProcessRange range = CProcessRange.Parse("20..30,0..10", TypeCode.Double);

			Assert.Equal(2, range.Count);
			Assert.True(range.IsBetween(D(5)));
			Assert.False(range.IsBetween(D(15)));
			Assert.True(range.IsBetween(D(30)));
			Assert.Equal("20..30,0..10", range.ToString());
			Assert.True(range.AbsoluteMin == D(0));
			Assert.True(range.AbsoluteMax == D(30));
			Assert.False(range.IsTotal);
			Assert.Equal("0..3,5..7", CProcessRange.TryParse("0..3,5..7", TypeCode.Int32).ToString());
		}

		[Theory]
		[InlineData("1..9", TypeCode.String)]
		[InlineData("0..99", TypeCode.Int32)]
		[InlineData("0..2.5", TypeCode.Double)]
		[InlineData("0..10,5", TypeCode.Empty)]
		[InlineData("a..zz", TypeCode.Empty)]
		[InlineData("", TypeCode.Empty)]
		[InlineData("#NDEF#", TypeCode.Empty)]
		public void TypeToParse_GuessesTypeFromText(string text, TypeCode expected)
		{
			// Single-digit bounds such as 1..9 are guessed as String and wider numbers as Int32 or
			// Double; a..zz, a list mixing a span with a bare value, empty text and #NDEF# give no
			// type.
			Assert.Equal(expected, CProcessRange.TypeToParse(text, CProcessRange.cDotDot));
		}

		[Fact]
		public void StringRange_EveryCharacterMustLieInSomeRange()
		{
			// A string lies inside only if each character is in some piece: "bx" passes with b in
			// a..c and x in x..z, while "bm" fails on m.
			CProcessRange range = CProcessRange.Parse("a..c,x..z", TypeCode.String);

			Assert.True(range.IsBetween(S("bx")));
			Assert.False(range.IsBetween(S("bm")));
			Assert.False(range.IsBetween(S("m")));
		}

		[Fact]
		public void StringRange_DoubledCommaIsLiteralComma()
		{
			// A doubled comma stands for a literal comma piece, so a..c,,,x..z has three pieces;
			// without such a piece, a comma is outside.
			CProcessRange range = CProcessRange.Parse("a..c,,,x..z", TypeCode.String);

			Assert.Equal(3, range.Count);
			Assert.True(range.IsBetween(S(",")));
			Assert.True(range.IsBetween(S("b,x")));
			Assert.True(CProcessRange.Parse(",,a..c", TypeCode.String).IsBetween(S("a,")));
			Assert.False(CProcessRange.Parse("a..c", TypeCode.String).IsBetween(S(",")));
		}

		[Theory]
		[InlineData("0..10,x..20", TypeCode.Double)]
		[InlineData("1.5..3", TypeCode.Int32)]
		[InlineData("ab..z", TypeCode.String)]
		[InlineData("a..c,xy", TypeCode.String)]
		public void TextThatDoesNotConvert_GivesEmptyRange(string text, TypeCode type)
		{
			// One piece that will not convert, such as a non-integer bound for Int32 or a
			// multi-character bound for String, leaves the whole range empty, and an empty range
			// matches nothing.
			CProcessRange range = CProcessRange.Parse(text, type);

			Assert.True(range.IsEmpty);
			Assert.False(range.IsBetween(new CProcessValue(1L, TypeCode.Int32)));
		}

		[Theory]
		[InlineData("", TypeCode.Double)]
		[InlineData("#NDEF#", TypeCode.Int32)]
		[InlineData("", TypeCode.String)]
		public void EmptyOrUndefinedText_GivesTotalRangeOfType(string text, TypeCode type)
		{
			// Empty text or #NDEF# yields a single total piece for the type, so "7" lies inside
			// for each type.
			CProcessRange range = CProcessRange.Parse(text, type);

			Assert.Equal(1, range.Count);
			Assert.True(range.IsTotal);
			Assert.True(range.IsBetween(new CProcessValue("7", type)));
		}

		[Fact]
		public void IsBetween_ToleranceAcceptsValueJustOutside()
		{
			CProcessRange range = CProcessRange.Parse("0..10", TypeCode.Double);
			CValueInterval tolerance = new CValueInterval(0.5);

			// A tolerance of 0.5 widens both ends: 10.3 and -0.4 are within 0.5 of 0..10, while 11
			// is 1 past the end.
			Assert.False(range.IsBetween(D(10.3)));
			Assert.True(range.IsBetween(D(10.3), tolerance));
			Assert.True(range.IsBetween(D(-0.4), tolerance));
			Assert.False(range.IsBetween(D(11), tolerance));
		}

		[Fact]
		public void ToString_EqualBoundsPrintOneValue_OpenEndsTakeTypeBounds()
		{
			// Equal bounds print as one value, so 4..4 becomes 4; an open lower end takes the
			// type's minimum, int.MinValue for Int32.
			Assert.Equal("4,6..8", CProcessRange.Parse("4,6..8", TypeCode.Int32).ToString());
			Assert.Equal("4", CProcessRange.Parse("4..4", TypeCode.Int32).ToString());

			CProcessRange open = CProcessRange.Parse("..5", TypeCode.Int32);
			Assert.True(open.Min == new CProcessValue((long)int.MinValue, TypeCode.Int32));
			Assert.True(open.IsBetween(new CProcessValue(-100000L, TypeCode.Int32)));
			Assert.False(open.IsBetween(new CProcessValue(6L, TypeCode.Int32)));
		}

		[Fact]
		public void Compare_ResolvedRangeInOtherOrderKeepsTagRange()
		{
			using (Plant plant = new Plant(s => new RangeMirror(s)))
			{
				RangeMirror mirror = (RangeMirror)plant.Mirror;
				RangeTag tag = (RangeTag)plant.Tag(PlantModel.Valve1, "Mode");
				CProcessRange before = tag.Range;

				// 5..7,0..3 counts as equal to the tag's current Mode range despite the order, so
				// the tag keeps its range object; 0..4 differs, and the tag takes the new one.
				tag.Next = CProcessRange.Parse("5..7,0..3", TypeCode.Int32);
				mirror.Resolve();
				Assert.Same(before, tag.Range);

				tag.Next = CProcessRange.Parse("5..7,0..4", TypeCode.Int32);
				mirror.Resolve();
				Assert.Same(tag.Next, tag.Range);
			}
		}

		/// <summary>
		/// Mirror whose blocks create RangeTag; Resolve exposes ResolveTagsWait(false) to the test.
		/// </summary>
		private class RangeMirror : PlantMirror
		{
			public RangeMirror(CProcessTransServer server) : base(server) { }
			protected override CProcessBlock CreateBlock() { return new RangeBlock(); }
			public bool Resolve() { return ResolveTagsWait(false); }
		}

		private class RangeBlock : PlantBlock
		{
			protected override CProcessTag CreateTag(string tagName, TypeCode type) { return new RangeTag(tagName, type); }
			/// <summary>
			/// Clone is overridden as well, so a copied block is still a RangeBlock.
			/// </summary>
			public override IProcessObject Clone() { return new RangeBlock(); }
		}

		private class RangeTag : CProcessTag
		{
			public CProcessRange Next;
			public RangeTag(string name, TypeCode type) : base(name, type) { }

			/// <summary>
			/// Hands Next back as the resolved range and leaves value and unit as passed; while
			/// Next is null, it reports that nothing was resolved.
			/// </summary>
			public override bool ResolveDepend(ref CProcessValue newValue, ref CProcessRange newRange, ref string newUnit)
			{
				if (Next == null) return false;
				newRange = Next;
				return true;
			}
		}
	}
}
