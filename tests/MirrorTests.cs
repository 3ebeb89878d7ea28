/*
 * Checks the mirror that Plant builds: blocks with their tags and tag properties, aspects, the
 * group tree and transaction ids. It then covers group registration, tag state flags and tag
 * initialization from descriptions. The last tests use object arrays and block lists on their own,
 * with helper classes that supply a tag description and data or expose SetAt. Block reaches a
 * block through its key's group, and Keys names the three example blocks that the id checks walk.
 */
using System;
using System.Collections.Generic;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class MirrorTests
	{
		static readonly CProcessKey[] Keys = {PlantModel.Motor1, PlantModel.Valve1, PlantModel.Motor2};

		static CProcessBlock Block(Plant plant, CProcessKey key) => plant.Mirror.GetGroup(key.Group).Blocks.GetBlock(key);

		[Fact]
		public void CreateInitBuildsBlocksTagsAspectsGroupsAndIds()
		{
			using (Plant plant = new Plant())
			{
				CProcessBlock m1 = Block(plant, PlantModel.Motor1);
				CProcessTag speed = m1.GetTag("Speed"), label = m1.GetTag("Label");
				// Speed is read-write Double at address SPD, starts at 10 and has the range
				// 0..100, printed with the ".." separator.
				Assert.Equal("rw|Double|SPD|10|0..100|rpm|Motor speed", string.Join("|", speed.ModeString, speed.DataType,
					speed.Address, speed.Value, speed.Range.ToString(".."), speed.Unit, speed.Text));
				Assert.Equal("w|m|r", string.Join("|", label.ModeString, label.Value, m1.GetTag("State").ModeString));
				// A range can hold several intervals, joined with commas.
				Assert.Equal("0..3,5..7", plant.Tag(PlantModel.Valve1, "Mode").Range.ToString(".."));
				Assert.False(m1.Tags.State.IsViolated);

				// View is the only aspect, and it lists Speed and then State.
				Assert.Equal(new[] {"view"}, m1.AspectNameArray());
				CProcessTagList view = m1.GetAspectTags("view");
				Assert.Equal(2, view.Count);
				Assert.Same(speed, view[0]);
				Assert.Equal("State", view[1].Name);

				CProcessGroup root = plant.Mirror.GetRootGroup("area"), hall = root.Childs[0];
				// Root group area has id G1, holds M1 and has one child, Hall, which holds V1 and
				// M2.
				Assert.Equal("G1|M1|1|Hall", string.Join("|", root.Id, root.Blocks[0].Name, root.Childs.Count, hall.Name));
				Assert.Same(root, hall.Parent);
				Assert.Equal(new[] {"V1", "M2"}, new[] {hall.Blocks[0].Name, hall.Blocks[1].Name});

				HashSet<int> ids = new HashSet<int>();
				foreach (CProcessKey key in Keys)
					for (int i = 0; i < Block(plant, key).Tags.Count; i++)
						Assert.True(Block(plant, key).Tags[i].IsValidTransId && ids.Add(Block(plant, key).Tags[i].TransId.MirrorId));
				// Every tag has a valid id and no MirrorId repeats, across 8 tags in the three
				// blocks.
				Assert.Equal(8, ids.Count);
			}
		}

		[Fact]
		public void GroupLookupsAndGroupRegistration()
		{
			using (Plant plant = new Plant())
			{
				CProcessMirror mirror = plant.Mirror;
				Assert.Same(mirror.GetRootGroup("area").Childs[0], mirror.GetGroup("G2"));
				// A lookup restricted to a root name that does not exist gives null.
				Assert.Null(mirror.GetGroup("G2", "line"));
				Assert.Null(mirror.GetRootGroup("line"));

				CProcessTrigger trigger = new CProcessTrigger("view");
				Assert.True(mirror.RegisterGroup("G2", "view", trigger, true));
				// Registering G2 acquires Valve1's Mode and Motor2's Speed but not Motor2's Label,
				// and leaves Motor1, which is outside G2, untouched.
				Assert.True(plant.Tag(PlantModel.Valve1, "Mode").IsAcquired && plant.Tag(PlantModel.Motor2, "Speed").IsAcquired);
				Assert.False(plant.Tag(PlantModel.Motor2, "Label").IsAcquired);
				Assert.False(plant.Tag(PlantModel.Motor1, "Speed").IsAcquired);
				Assert.True(Block(plant, PlantModel.Valve1).IsAcquired);

				Assert.True(mirror.DeregisterGroup("G2", "view", trigger, true));
				Assert.False(Block(plant, PlantModel.Valve1).IsAcquired || Block(plant, PlantModel.Motor2).IsAcquired);
				// An unknown group id makes both registration and deregistration return false.
				Assert.False(mirror.RegisterGroup("G9", "view", trigger, true));
				Assert.False(mirror.DeregisterGroup("G9", "view", trigger, true));
			}
		}

		[Fact]
		public void DeregisterGroupAfterDoWorkReleasesBlocks()
		{
			using (Plant plant = new Plant())
			{
				CProcessTrigger trigger = new CProcessTrigger("view");
				plant.Mirror.RegisterGroup("G2", "view", trigger, true);
				plant.Mirror.DoWork(null);
				// the cyclic order is not ready after a cycle, so the rebuild waits for the next one
				plant.Mirror.DeregisterGroup("G2", "view", trigger, true);
				// The block is still acquired here; only the next DoWork applies the release.
				Assert.True(Block(plant, PlantModel.Valve1).IsAcquired);
				plant.Mirror.DoWork(null);
				Assert.False(Block(plant, PlantModel.Valve1).IsAcquired);
			}
		}

		[Fact]
		public void TransactionIdsAndBlockType()
		{
			using (Plant plant = new Plant())
			{
				CProcessMirror mirror = plant.Mirror;
				// The server's highest id matches MaxTransId and the highest MirrorId over all
				// tags, and TransIdArray holds each id object at its MirrorId.
				IProcessTransId max = mirror.ReadServerTransId();
				Assert.Equal(max.MirrorId, mirror.MaxTransId.MirrorId);
				CProcessTransIdArray array = mirror.TransIdArray;
				int highest = 0;
				foreach (CProcessKey key in Keys)
					for (int i = 0; i < Block(plant, key).Tags.Count; i++)
					{
						IProcessTransId id = Block(plant, key).Tags[i].TransId;
						Assert.Same(id, array[id.MirrorId]);
						highest = Math.Max(highest, id.MirrorId);
					}
				Assert.Equal(highest, max.MirrorId);

				CProcessTag mode = plant.Tag(PlantModel.Valve1, "Mode");
				mode.TransId.ServerKey = "V1.MOD";
				mirror.ClearServerTransId();
				// Clearing server ids empties the server key that was set.
				Assert.Equal(string.Empty, mode.TransId.ServerKey);

				Assert.Equal("Valve", mirror.GetBlockType(PlantModel.Valve1));
				Assert.Equal(string.Empty, mirror.GetBlockType(new CProcessKey("G2", "X9", "9")));
			}
		}

		[Fact]
		public void TagStateOfTagListAndAspect()
		{
			using (Plant plant = new Plant())
			{
				CProcessBlock m1 = Block(plant, PlantModel.Motor1);
				CProcessTag speed = m1.GetTag("Speed");
				CProcessTagList view = m1.GetAspectTags("view");
				Assert.False(speed.State.IsChanged || speed.State.IsAcquired);

				plant.Mirror.SetValueWait(PlantModel.Motor1, "Label", new CProcessValue("q", TypeCode.String));
				// Label changes the block's tag list state but not the view aspect, which does not
				// list Label.
				Assert.True(m1.Tags.State.IsChanged);
				Assert.False(view.State.IsChanged);
				plant.Mirror.SetValueWait(PlantModel.Motor1, "Speed", new CProcessValue(20.0, TypeCode.Double));
				Assert.True(speed.State.IsChanged && view.State.IsChanged);

				Assert.True(plant.Mirror.Register(PlantModel.Motor1, "Speed", null, true));
				// Acquiring Speed shows both on the tag and on the aspect list that contains it.
				Assert.True(speed.State.IsAcquired && view.State.IsAcquired);
			}
		}

		[Fact]
		public void StateFlagsEmptyOutOfRangeAndTypeViolation()
		{
			using (Plant plant = new Plant())
			{
				CProcessTag speed = plant.Tag(PlantModel.Motor1, "Speed");
				// 500 is outside 0..100, so by default nothing is set and the value stays 10.
				// Passing svViolate as the condition returns svViolate and sets the out-of-range
				// and violated flags.
				Assert.Equal(CProcessTag.eSetCondition.svUnchanged, speed.SetValueInRange(new CProcessValue(500.0, TypeCode.Double)));
				Assert.Equal("10", speed.Value.ToString());
				Assert.Equal(CProcessTag.eSetCondition.svViolate, speed.SetValueInRange(new CProcessValue(500.0, TypeCode.Double), CProcessTag.eSetCondition.svViolate));
				Assert.True(speed.State.IsOutOfRange && speed.State.IsViolated);

				CProcessTag position = plant.Tag(PlantModel.Valve1, "Position");
				position.SetNull();
				Assert.True(position.State.IsEmpty);
				Assert.False(position.State.IsViolated);
				// Position accepts a string and reports true but flags a type violation, while
				// Mode refuses it with false and sets no flag.
				Assert.True(position.SetValue(new CProcessValue("abc", TypeCode.String), false));
				Assert.True(position.State.IsTypeViolated && position.State.IsViolated);

				CProcessTag mode = plant.Tag(PlantModel.Valve1, "Mode");
				Assert.False(mode.SetValue(new CProcessValue("abc", TypeCode.String), false));
				Assert.False(mode.State.IsTypeViolated);
			}
		}

		/// <summary>
		/// Describes a read-write Double tag T with precision 0 and a start value of 0.
		/// </summary>
		class Desc : CProcessTagDesc
		{
			public override string TagName => "T";
			public override string TagModeStr => "rw";
			public override string TagDataTypeStr => "Double";
			public override int Precision => 0;
			public override string TagAddress => "T";
			public override string StartValue => "0";
		}

		/// <summary>
		/// Accepts any address and gives a start value of 150, outside its range 0..100.
		/// </summary>
		class Data : CProcessTagData
		{
			public override bool Select(string tagAddress) => true;
			public override string Text => "t";
			public override string Unit => "";
			public override string StartValue => "150";
			public override string Range => "0..100";
		}

		[Fact]
		public void StartValueOutsideRangeIsKeptAndFlagged()
		{
			CProcessTag tag = new CProcessTag("T", TypeCode.Double);
			Assert.True(tag.Init(new Desc()));
			Assert.True(tag.Init(new Data()));
			// The data's start value replaces the description's and is kept even though it is out
			// of range; it is only flagged.
			Assert.Equal("150", tag.Value.ToString());
			Assert.True(tag.State.IsOutOfRange);
		}

		class UnknownModeDesc : Desc
		{
			public override string TagModeStr => "x";
		}

		[Fact]
		public void AnUnknownModeIsNeitherReadableNorWriteable()
		{
			CProcessTag tag = new CProcessTag("T", TypeCode.Double);
			tag.Init(new UnknownModeDesc());
			// An unrecognised mode string shows as "?", and the clone is not writeable.
			Assert.Equal("?", tag.ModeString);
			Assert.False(((CProcessTag)tag.Clone()).IsWriteable);
		}

		class Objects : CProcessObjectArray
		{
			/// <summary>
			/// Exposes the protected SetAt so a test can fill one slot directly.
			/// </summary>
			public bool Set(int index, IProcessObject prcObject) => SetAt(index, prcObject);
		}

		[Fact]
		public void ObjectArraysCopyReferencesAndCountWhatIsSet()
		{
			CProcessObjectArray list = new CProcessObjectArray();
			list.Alloc(3, true);
			list.Add(new CProcessTag("A", TypeCode.Int32));
			list.Add(new CProcessTag("B", TypeCode.Int32));
			list.AddRef(1);
			// The clone carries the RefCount of 1 set by AddRef.
			Assert.Equal(1, list.Clone().RefCount);

			Objects set = new Objects();
			set.Alloc(3);
			Assert.True(set.Set(1, new CProcessTag("C", TypeCode.Int32)));
			// Only slot 1 is filled, yet Count is 2, so Count reaches up to the last filled slot.
			Assert.Equal(2, set.Count);
			Assert.Equal(1, set.Find("C"));

			CProcessObjectArray one = new CProcessObjectArray();
			one.Alloc(1);
			one.Add(new CProcessTag("D", TypeCode.Int32));
			// The one-element array is refused for these arguments, while a clone of the list is
			// accepted and Count stays 3.
			Assert.False(list.Replace(one, 2, 2));
			Assert.True(list.Replace(list.Clone(), 2, 1));
			Assert.Equal(3, list.Count);
		}

		[Fact]
		public void BlockListFindsByTypeAndSkipsEmptySlots()
		{
			PlantModel model = new PlantModel();
			PlantBlock motor = new PlantBlock(), valve = new PlantBlock();
			Assert.True(motor.Create(model, new CProcessKey("", "X", "1"), "Motor"));
			Assert.True(valve.Create(model, new CProcessKey("", "X", "1"), "Valve"));
			CProcessBlockList blocks = new CProcessBlockList();
			blocks.Alloc(2);
			blocks.Add(motor);
			blocks.Add(valve);
			CProcessKey key = new CProcessKey("G9", "X", "1");
			// Find matches by block type even though the key's group G9 differs from the blocks'
			// empty group.
			Assert.Equal(0, blocks.Find(key, "Motor"));
			Assert.Equal(1, blocks.Find(key, "Valve"));

			CProcessBlockList fewer = new CProcessBlockList();
			fewer.Alloc(1);
			fewer.Add(valve);
			Assert.True(blocks.Replace("", fewer));
			// After the replacement only the valve remains: Motor is no longer found, and the key
			// gives the valve.
			Assert.Equal(-1, blocks.Find(key, "Motor"));
			Assert.Same(valve, blocks.GetBlock(key));
		}
	}
}
