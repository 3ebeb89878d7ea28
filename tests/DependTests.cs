/*
 * Exercises dependency chains: property depends that forward to further depends, depends that read
 * a tag's value or range, cycles, failing links, a type restriction and change notification. Each
 * test builds a chain, then reads its Value or resolves it. It checks the value, the node Resolve
 * ends on, the trace and the name list. Link is a test node whose target can be set after
 * construction to close a cycle, or whose GetDepend throws.
 */
using System;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class DependTests
	{
		// A node whose target is set after construction (to close a cycle), typed or throwing.
		private class Link : CProcessDepend
		{
			public CProcessDepend Next;
			/// <summary>
			/// When set, GetDepend throws instead of returning Next, so a test can check that a
			/// failing link ends the chain.
			/// </summary>
			public bool Throw;
			private string m_Name;

			public Link(string name) { m_Name = name; }
			public Link(string name, TypeCode type) : base(type) { m_Name = name; }

			protected override CProcessDepend GetDepend(CProcessDepend precDepend)
			{
				if (Throw) throw new InvalidOperationException();
				return Next;
			}

			public override string Name { get { return m_Name; } }
		}

		[Fact]
		public void Job11_ChainResolvesToItsEnd()
		{
			CConstDepend end = new CConstDepend(7);
			CProcessPropDepend b = new CProcessPropDepend("B", end);
			CProcessPropDepend a = new CProcessPropDepend("A", b);

			Assert.True(a.Value == new CProcessValue(7L, TypeCode.Int32));
			Assert.Same(end, a.Resolve(null));

			// The trace runs backwards from the end node to the start, one entry per node.
			CProcessDependList trace = a.ResolvedTrace(null);
			Assert.Equal(3, trace.Count);
			Assert.Same(end, trace[0]);
			Assert.Same(b, trace[1]);
			Assert.Same(a, trace[2]);

			string list = string.Empty;
			// The name list goes from the start to the end and joins the node names with " > ".
			a.GetDependNameList(0, ref list);
			Assert.Equal("[DD]A > [DD]B > [C]7-#", list);
		}

		[Fact]
		public void TagDepends_GiveTheTagsCurrentValueAndRange()
		{
			CProcessTag tag = new CProcessTag("T", TypeCode.Double);
			tag.Value = new CProcessValue(5.0, TypeCode.Double);
			tag.Range = CProcessRange.Parse("0..10", TypeCode.Double);

			CProcessValueDepend value = new CProcessValueDepend(tag);
			CProcessPropDepend prop = new CProcessPropDepend("P", value);
			Assert.True(prop.Value == new CProcessValue(5.0, TypeCode.Double));

			// The depend follows the tag's current value, so the new 6.0 is seen without any
			// change notification.
			tag.Value = new CProcessValue(6.0, TypeCode.Double);
			Assert.True(prop.Value == new CProcessValue(6.0, TypeCode.Double));

			CProcessValue range = new CProcessRangeDepend(tag).Value;
			Assert.Equal(TypeCode.String, range.DataType);
			Assert.Equal("0..10", range.ToString());
			Assert.Equal("0-10", new CProcessRangeDepend(tag, "-").Value.ToString());
			Assert.Same(value, tag.GetControlDepend(value.Name));
		}

		[Fact]
		public void Cycle_IsMarkedInNameListAndTrace()
		{
			Link link = new Link("L");
			CProcessPropDepend prop = new CProcessPropDepend("P", link);
			link.Next = prop;

			string list = string.Empty;
			prop.GetDependNameList(0, ref list);
			// The repeat of P is joined with " >< " instead of " > ", which marks where the chain
			// loops.
			Assert.Equal("[DD]P > L >< [DD]P", list);

			Assert.True(prop.Value.IsEmpty);
			Assert.False(prop.Resolve(null).IsValid);

			// The visited marks are reset, so the chain works once the cycle is broken.
			link.Next = new CConstDepend(3);
			Assert.True(prop.Value == new CProcessValue(3L, TypeCode.Int32));
			list = string.Empty;
			prop.GetDependNameList(0, ref list);
			Assert.Equal("[DD]P > L > [C]3-#", list);
		}

		[Fact]
		public void FailingOrInvalidLink_EndsChainWithoutValue()
		{
			Link failing = new Link("F") { Throw = true, Next = new CConstDepend(1) };
			CProcessPropDepend prop = new CProcessPropDepend("P", failing);
			Assert.True(prop.Value.IsEmpty);
			Assert.False(failing.IsValid);
			string list = string.Empty;
			prop.GetDependNameList(0, ref list);
			// The throwing link ends the list with "??" after its name, and nothing follows it.
			Assert.Equal("[DD]P > F??", list);
		}

		[Fact]
		public void DataTypeRestriction_OtherTypeGivesEmpty()
		{
			// A Double constant does not meet the link's Int32 restriction, so the value is empty,
			// while an int constant passes.
			Link typed = new Link("I", TypeCode.Int32) { Next = new CConstDepend(5.0) };
			Assert.True(typed.Value.IsEmpty);

			typed.Next = new CConstDepend(5);
			Assert.True(typed.Value == new CProcessValue(5L, TypeCode.Int32));
		}

		[Fact]
		public void NotifyChange_ClearsResolvedOnNodeAndControlledDepends()
		{
			CConstDepend end = new CConstDepend(1);
			CProcessPropDepend a = new CProcessPropDepend("A", end);
			CProcessPropDepend b = new CProcessPropDepend("B", end);
			a.AddControlDepend(b);
			a.Resolve(null);
			b.Resolve(null);
			Assert.True(a.IsResolved && b.IsResolved && end.IsResolved);

			// b is controlled by a, so a's notification reaches it, while the end node, which a
			// depends on, keeps its resolved state.
			a.NotifyChange();
			Assert.False(a.IsResolved);
			Assert.False(b.IsResolved);
			Assert.True(end.IsResolved);
		}

		[Fact]
		public void NotifyChange_TagReadFromProcessReachesDepends()
		{
			using (Plant plant = new Plant())
			{
				CProcessTag tag = plant.Tag(PlantModel.Motor1, "Speed");
				CProcessValueDepend value = new CProcessValueDepend(tag);
				CProcessPropDepend prop = new CProcessPropDepend("P", value);
				value.AddControlDepend(prop);
				prop.Resolve(null);
				Assert.True(prop.IsResolved && value.IsResolved);

				// The tag is registered, the process image gets 77 directly, and a cycle with a
				// trigger order reads it in. This clears the resolved state of the value depend
				// and, through its control list, of prop.
				Assert.True(plant.Mirror.Register(PlantModel.Motor1, "Speed", null, true));
				Assert.True(plant.Mirror.WriteTagDirect(PlantModel.Motor1, "Speed", new CProcessValue(77.0, TypeCode.Double)));
				plant.Mirror.DoWork(new CProcessTriggerOrder());

				Assert.False(value.IsResolved);
				Assert.False(prop.IsResolved);
				Assert.True(prop.Value == new CProcessValue(77.0, TypeCode.Double));
			}
		}
	}
}
