/*
 * Exercises how the example's plant mirror acquires and releases tags and blocks, and how DoWork
 * and Synchronize move values between mirror tags and the simulated process image. Each test
 * builds a fresh Plant, which starts the server and runs Create and Init, and disposing it stops
 * the server. Tags are looked up through Plant.Tag and process values are read back through
 * Plant.Process, so the assertions compare the mirror side with the process side. A block is
 * reported acquired while one of its tags is registered, and it is released when that registration
 * is removed.
 */
using System;
using LANTAVIA.Libraries.Core;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class AcquisitionTests
	{
		/// <summary>
		/// Keys of the example model's blocks, shared by all tests.
		/// </summary>
		static readonly CProcessKey M1 = PlantModel.Motor1, V1 = PlantModel.Valve1, M2 = PlantModel.Motor2;

		/// <summary>
		/// Resolves the block through the key's own group, so it also works for blocks that are not
		/// in the root group.
		/// </summary>
		static CProcessBlock Block(Plant plant, CProcessKey key) => plant.Mirror.GetGroup(key.Group).Blocks.GetBlock(key);

		/// <summary>
		/// Double-typed process values; the assertions compare ToString output, so 33.0 shows as
		/// "33".
		/// </summary>
		static CProcessValue Double(double value) => new CProcessValue(value, TypeCode.Double);

		/// <summary>
		/// Mirror with a ValueTolerance of 0.5, so a new value that differs from the current one by
		/// less than that is not treated as a change.
		/// </summary>
		class TolerantMirror : PlantMirror
		{
			public TolerantMirror(CProcessTransServer server) : base(server) { }
			public override CValueInterval ValueTolerance => new CValueInterval(0.5);
		}

		[Fact]
		public void RegisterAndDeregisterTagsBlocksAspectsAll()
		{
			using (Plant plant = new Plant())
			{
				CProcessMirror mirror = plant.Mirror;
				CProcessTag speed = plant.Tag(M1, "Speed"), state = plant.Tag(M1, "State"), label = plant.Tag(M1, "Label");
				CProcessBlock m1 = Block(plant, M1);
				CProcessTrigger trigger = new CProcessTrigger("t");
				Assert.False(speed.IsAcquired || m1.IsAcquired);

				// Registering one tag acquires that tag and its block but leaves sibling tags such
				// as State alone; deregistering with the same arguments releases both.
				Assert.True(mirror.Register(M1, "Speed", null, true));
				Assert.True(speed.IsAcquired && m1.IsAcquired && !state.IsAcquired);
				Assert.True(mirror.Deregister(M1, "Speed", null, true));
				Assert.False(m1.IsAcquired);
				Assert.False(speed.IsAcquired);

				// The same names and the same trigger must be passed to Deregister to release the
				// block.
				Assert.True(mirror.Register(M1, new[] {"State", "Label"}, trigger, true));
				Assert.True(state.IsAcquired && label.IsAcquired && m1.IsAcquired);
				Assert.True(mirror.Deregister(M1, new[] {"State", "Label"}, trigger, true));
				Assert.False(m1.IsAcquired);

				// A block key without tag names acquires the block's tags, checked here on Mode.
				Assert.True(mirror.Register(V1, trigger, true));
				Assert.True(plant.Tag(V1, "Mode").IsAcquired && Block(plant, V1).IsAcquired);
				Assert.True(mirror.Deregister(V1, trigger, true));
				Assert.False(Block(plant, V1).IsAcquired);

				// The aspect "view" of M2 covers State but not Label; an unknown aspect name
				// acquires nothing, and its return value is not checked.
				Assert.True(mirror.RegisterAspect(M2, "view", trigger, true));
				Assert.True(plant.Tag(M2, "State").IsAcquired && Block(plant, M2).IsAcquired && !plant.Tag(M2, "Label").IsAcquired);
				Assert.True(mirror.DeregisterAspect(M2, "view", trigger, true));
				Assert.False(Block(plant, M2).IsAcquired);
				mirror.RegisterAspect(M2, "nope", trigger, true);
				Assert.False(Block(plant, M2).IsAcquired);

				// RegisterAll and DeregisterAll act on every block of the model at once.
				Assert.True(mirror.RegisterAll());
				Assert.True(m1.IsAcquired && Block(plant, V1).IsAcquired && Block(plant, M2).IsAcquired);
				Assert.True(mirror.DeregisterAll());
				Assert.False(m1.IsAcquired || Block(plant, V1).IsAcquired || Block(plant, M2).IsAcquired);
				// A key that is in no group of the model makes Register return false.
				Assert.False(mirror.Register(new CProcessKey("G2", "X9", "9"), trigger, true));
			}
		}

		[Fact]
		public void PanicDeregisterReleasesTheTriggersRegistrations()
		{
			using (Plant plant = new Plant())
			{
				// One trigger holds a whole block and a single tag of another block;
				// PanicDeregister with a list holding that trigger drops both without naming any
				// key.
				CProcessTrigger trigger = new CProcessTrigger("t");
				plant.Mirror.Register(M1, trigger, true);
				plant.Mirror.Register(V1, "Position", trigger, true);
				CProcessTriggerList list = new CProcessTriggerList();
				list.Add(trigger);
				plant.Mirror.PanicDeregister(list);
				Assert.False(Block(plant, M1).IsAcquired || Block(plant, V1).IsAcquired);
				Assert.False(plant.Tag(V1, "Position").IsAcquired);
			}
		}

		[Fact]
		public void DoWorkReadsTriggersAndWritesBack()
		{
			using (Plant plant = new Plant())
			{
				CProcessMirror mirror = plant.Mirror;
				// Synchronize(true, false) pushes the mirror values into the process image, so
				// both sides agree before the cycle.
				mirror.Synchronize(true, false);
				CProcessTrigger trigger = new CProcessTrigger("view");
				Assert.True(mirror.RegisterAspect(M1, "view", trigger, true));
				// WriteTagDirect changes only the process value; DoWork takes it into the tag and
				// records in the order the trigger and block key that saw the change.
				mirror.WriteTagDirect(M1, "Speed", Double(33.0));
				CProcessTriggerOrder triggers = new CProcessTriggerOrder();
				Assert.True(mirror.DoWork(triggers));
				Assert.Equal("33", plant.Tag(M1, "Speed").Value.ToString());
				Assert.Equal(1, triggers.Count);
				Assert.True(triggers.GetTrigger(0) == trigger && triggers.GetBlockKey(0) == M1);

				// SetValueWait changes the mirror tag, and the next DoWork writes it to the
				// process, giving 44 there.
				mirror.SetValueWait(M1, "Speed", Double(44.0));
				mirror.DoWork(new CProcessTriggerOrder());
				Assert.Equal("44", plant.Process(M1, "Speed").ToString());
			}
		}

		[Fact]
		public void DoWorkLeavesUnregisteredTagsAlone()
		{
			using (Plant plant = new Plant())
			{
				plant.Mirror.Synchronize(true, false);
				// Label lies outside the aspect "view" and V1 is not registered, so DoWork neither
				// reads the process Label "q" nor writes Position 60; both keep the model values
				// "m" and 50.
				plant.Mirror.RegisterAspect(M1, "view", null, true);
				plant.Mirror.WriteTagDirect(M1, "Label", new CProcessValue("q", TypeCode.String));
				plant.Mirror.SetValueWait(V1, "Position", Double(60.0));
				plant.Mirror.DoWork(new CProcessTriggerOrder());
				Assert.Equal("m", plant.Tag(M1, "Label").Value.ToString());
				Assert.Equal("50", plant.Process(V1, "Position").ToString());
			}
		}

		[Fact]
		public void ValueWithinToleranceIsNoChange()
		{
			using (Plant plant = new Plant(s => new TolerantMirror(s)))
			{
				// With a tolerance of 0.5, writing 10.2 over 10 is not marked changed and both
				// sides stay at 10, while 10.6 differs by 0.6 and is written through.
				plant.Mirror.Synchronize(true, false);
				plant.Mirror.Register(M1, "Speed", null, true);
				plant.Mirror.SetValueWait(M1, "Speed", Double(10.2));
				Assert.False(plant.Tag(M1, "Speed").State.IsChanged);
				plant.Mirror.DoWork(null);
				Assert.Equal("10", plant.Tag(M1, "Speed").Value.ToString());
				Assert.Equal("10", plant.Process(M1, "Speed").ToString());

				plant.Mirror.SetValueWait(M1, "Speed", Double(10.6));
				plant.Mirror.DoWork(null);
				Assert.Equal("10.6", plant.Process(M1, "Speed").ToString());
			}
		}

		[Fact]
		public void SynchronizeWritesMirrorValuesReadsBackAndReleases()
		{
			using (Plant plant = new Plant())
			{
				// Position 70 goes into the process first; Synchronize(true, true) writes the
				// mirror's 50 over it, reads back, and leaves no block or tag acquired.
				plant.Mirror.WriteTagDirect(V1, "Position", Double(70.0));
				Assert.True(plant.Mirror.Synchronize(true, true));
				foreach (CProcessKey key in new[] {M1, V1, M2})
				{
					CProcessBlock block = Block(plant, key);
					Assert.False(block.IsAcquired);
					for (int i = 0; i < block.Tags.Count; i++)
					{
						CProcessTag tag = block.Tags[i];
						Assert.Equal(tag.Value.ToString(), plant.Process(key, tag.Name).ToString());
						Assert.False(tag.IsAcquired, tag.Name + " stays acquired");
					}
				}
				Assert.Equal("50", plant.Process(V1, "Position").ToString());
			}
		}

		[Fact]
		public void SynchronizeReadTakesTheProcessValues()
		{
			using (Plant plant = new Plant())
			{
				// Integer values are held as long and TypeCode.Int32 names their type; reading
				// only with (false, true) copies the process value 6 into the Mode tag.
				plant.Mirror.WriteTagDirect(V1, "Mode", new CProcessValue(6L, TypeCode.Int32));
				plant.Mirror.Synchronize(false, true);
				Assert.Equal("6", plant.Tag(V1, "Mode").Value.ToString());
			}
		}
	}
}
