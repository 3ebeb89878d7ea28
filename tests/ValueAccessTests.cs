/*
 * Separates the two paths to a value. SetValueWait and GetValueWait work on the mirror's copy,
 * while ReadTagDirect and WriteTagDirect go to the process image behind the server and leave the
 * mirror alone. A forced SetValueWait writes to both. Values of the wrong type and unchanged
 * values are refused, and unknown tags give empty or false results.
 */
using System;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class ValueAccessTests
	{
		private static readonly CProcessKey M1 = PlantModel.Motor1;

		private static CProcessValue D(double value)
		{
			return new CProcessValue(value, TypeCode.Double);
		}

		[Fact]
		public void ValuesGoToTheMirrorAndDirectAccessGoesToTheProcess()
		{
			using Plant plant = new Plant();
			CProcessTag speed = plant.Tag(M1, "Speed");
			Assert.Equal(D(10), plant.Mirror.GetValueWait(M1, "Speed"));

			plant.Mirror.SetValueWait(M1, "Speed", D(20));
			Assert.Equal(D(20), plant.Mirror.GetValueWait(speed));
			Assert.True(plant.Mirror.SetValueWait(speed, D(30)));
			Assert.Equal(D(30), plant.Mirror.GetValueWait(M1, "Speed"));
			// The mirror's 30 has not reached the process image.
			Assert.NotEqual(D(30), plant.Process(M1, "Speed"));

			// WriteTagDirect puts 55 into the process, and ReadTagDirect reads it back from there.
			Assert.True(plant.Mirror.WriteTagDirect(M1, "Speed", D(55)));
			CProcessValue value = CProcessValue.Empty;
			Assert.True(plant.Mirror.ReadTagDirect(speed, ref value));
			Assert.Equal(D(55), value);
			Assert.True(plant.Mirror.WriteTagDirect(speed, D(66)));
			Assert.Equal(D(66), plant.Process(M1, "Speed"));
			// direct access leaves the mirror's value alone
			Assert.Equal(D(30), plant.Mirror.GetValueWait(speed));
		}

		[Fact]
		public void ForcedSetValueWaitAlsoWritesTheProcess()
		{
			using Plant plant = new Plant();
			// The final true forces the write through to the process as well.
			plant.Mirror.SetValueWait(M1, "Speed", D(40), true);
			Assert.Equal(D(40), plant.Process(M1, "Speed"));
			Assert.Equal(D(40), plant.Mirror.GetValueWait(M1, "Speed"));

			CProcessTag position = plant.Tag(PlantModel.Valve1, "Position");
			Assert.True(plant.Mirror.SetValueWait(position, D(70), true));
			Assert.Equal(D(70), plant.Process(PlantModel.Valve1, "Position"));
			Assert.Equal(D(70), plant.Mirror.GetValueWait(position));
		}

		[Fact]
		public void AValueOfAnotherTypeOrAnUnchangedValueIsRefused()
		{
			using Plant plant = new Plant();
			CProcessTag state = plant.Tag(M1, "State");
			Assert.False(plant.Mirror.SetValueWait(state, new CProcessValue("abc", TypeCode.String)));
			// The key overload gets the same string, and State still holds 1, typed Int32.
			plant.Mirror.SetValueWait(M1, "State", new CProcessValue("abc", TypeCode.String));
			Assert.Equal(new CProcessValue(1L, TypeCode.Int32), plant.Mirror.GetValueWait(state));
			Assert.Equal(TypeCode.Int32, plant.Mirror.GetValueWait(state).DataType);
			// Writing the value the tag already holds reports false.
			Assert.False(plant.Mirror.SetValueWait(state, new CProcessValue(1L, TypeCode.Int32)));
		}

		[Fact]
		public void AnUnknownTagIsNotFound()
		{
			using Plant plant = new Plant();
			Assert.True(plant.Mirror.GetValueWait(M1, "Nope").IsEmpty);
			CProcessValue value = CProcessValue.Empty;
			Assert.False(plant.Mirror.ReadTagDirect(M1, "Nope", ref value));
			// A null tag is refused too.
			Assert.False(plant.Mirror.ReadTagDirect(null, ref value));
			Assert.False(plant.Mirror.WriteTagDirect(M1, "Nope", D(1)));
			// Setting values on an unknown tag or block is expected to pass without an exception.
			plant.Mirror.SetValueWait(M1, "Nope", D(1));
			CProcessKey unknown = new CProcessKey("G1", "X9", "9");
			Assert.True(plant.Mirror.GetValueWait(unknown, "Speed").IsEmpty);
			plant.Mirror.SetValueWait(unknown, "Speed", D(1));
		}
	}
}
