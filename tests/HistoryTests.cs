/*
 * Checks parameter history. After StartRecording with a client name, the mirror keeps each tag's
 * value from before its first change under the client name plus the tag name. RestoreRecorded
 * writes those values back and reports how many it restored. Recording can be stopped with or
 * without deleting, and a tag shared by two clients is restored by the later one.
 */
using System;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class HistoryTests
	{
		private static readonly CProcessKey M1 = PlantModel.Motor1;

		private static CProcessValue D(double value)
		{
			return new CProcessValue(value, TypeCode.Double);
		}

		[Fact]
		public void RecordedChangesAreKeptAndRestored()
		{
			using Plant plant = new Plant();
			CProcessTag speed = plant.Tag(M1, "Speed");
			plant.Mirror.StartRecording("app.view");
			plant.Mirror.SetValueWait(M1, "Speed", D(20));
			Assert.Equal(D(10), plant.Mirror.ParamHistory.GetValue("app.view.Speed", speed));

			// A second restore finds nothing, so restored entries are used up.
			Assert.Equal(1, plant.Mirror.RestoreRecorded("app.view"));
			Assert.Equal(D(10), plant.Mirror.GetValueWait(speed));
			Assert.Equal(0, plant.Mirror.RestoreRecorded("app.view"));
		}

		[Fact]
		public void StopRecordingDeletesOrOnlyStops()
		{
			using Plant plant = new Plant();
			CProcessTag speed = plant.Tag(M1, "Speed");
			plant.Mirror.StartRecording("app.view");
			plant.Mirror.SetValueWait(speed, D(20));
			plant.Mirror.StopRecording("app.view", true);
			// Deleting leaves nothing to restore, and GetValue gives 20, the tag's current value.
			Assert.Equal(D(20), plant.Mirror.ParamHistory.GetValue("app.view.Speed", speed));
			Assert.Equal(0, plant.Mirror.RestoreRecorded("app.view"));
			Assert.Equal(D(20), plant.Mirror.GetValueWait(speed));

			plant.Mirror.StartRecording("app.view");
			plant.Mirror.SetValueWait(speed, D(30));
			plant.Mirror.StopRecording("app.view", false);
			// This change comes after recording stopped, so it is not recorded and keeps its 60
			// after the restore.
			plant.Mirror.SetValueWait(PlantModel.Valve1, "Position", D(60));
			Assert.Equal(1, plant.Mirror.RestoreRecorded("app.view"));
			Assert.Equal(D(20), plant.Mirror.GetValueWait(speed));
			Assert.Equal(D(60), plant.Mirror.GetValueWait(PlantModel.Valve1, "Position"));
		}

		[Fact]
		public void OnlyTheValueBeforeTheFirstChangeIsRecorded()
		{
			using Plant plant = new Plant();
			CProcessTag speed = plant.Tag(M1, "Speed");
			plant.Mirror.StartRecording("app.view");
			plant.Mirror.SetValueWait(speed, D(20));
			plant.Mirror.SetValueWait(speed, D(30));
			// The second change leaves the recorded 10 in place.
			Assert.Equal(D(10), plant.Mirror.ParamHistory.GetValue("app.view.Speed", speed));

			plant.Mirror.SetValueWait(speed, D(10));
			// With the tag back at its recorded value, the restore reports 0.
			Assert.Equal(0, plant.Mirror.RestoreRecorded("app.view"));
			Assert.Equal(D(10), plant.Mirror.GetValueWait(speed));
		}

		[Fact]
		public void ALaterClientTakesOverTheOlderValueOfASharedTag()
		{
			using Plant plant = new Plant();
			CProcessTag speed = plant.Tag(M1, "Speed"), position = plant.Tag(PlantModel.Valve1, "Position");
			plant.Mirror.StartRecording("app.a");
			plant.Mirror.SetValueWait(speed, D(20));
			plant.Mirror.SetValueWait(position, D(60));
			plant.Mirror.StartRecording("app.b");
			plant.Mirror.SetValueWait(speed, D(30));

			// Only Position comes back for app.a; Speed keeps 30 because app.b now holds its older
			// value of 10.
			Assert.Equal(1, plant.Mirror.RestoreRecorded("app.a"));
			Assert.Equal(D(50), plant.Mirror.GetValueWait(position));
			Assert.Equal(D(30), plant.Mirror.GetValueWait(speed));
			Assert.Equal(0, plant.Mirror.RestoreRecorded("app.a"));
			Assert.Equal(1, plant.Mirror.RestoreRecorded("app.b"));
			Assert.Equal(D(10), plant.Mirror.GetValueWait(speed));
		}
	}
}
