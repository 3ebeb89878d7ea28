/*
 * Drives PlantServer directly and through a Plant. It covers the server's connect states across
 * start, stop and acquisition calls, the transaction ids it hands out by data type, one process
 * image slot per tag, and write orders with suspended tags or tags that lack an id.
 */
using System;
using LANTAVIA.Libraries.IpcNet;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	public class VirtualServerTests
	{
		/// <summary>
		/// ConnectState is an int, so the expected states are cast from CTransServer.eState.
		/// </summary>
		private const int Stopped = (int)CTransServer.eState.ssWaitStopped;
		private const int Running = (int)CTransServer.eState.ssWaitRunning;

		[Fact]
		public void StartAndStopAndIdsByDataType()
		{
			PlantServer server = new PlantServer();
			Assert.Equal(Stopped, server.ConnectState);
			Assert.True(server.Start());
			Assert.Equal(Running, server.ConnectState);

			IProcessTransId d = server.GetTransId("X1", "A", TypeCode.Double, null);
			IProcessTransId i = server.GetTransId("X1", "B", TypeCode.Int32, null);
			IProcessTransId s = server.GetTransId("X1", "C", TypeCode.String, null);
			Assert.True(d.IsValid && i.IsValid && s.IsValid);
			// Each new id gets a higher MirrorId than the one before, while Object is not served
			// and gets the shared cInvTransID.
			Assert.True(d.MirrorId < i.MirrorId && i.MirrorId < s.MirrorId);
			Assert.Same(CProcessTag.cInvTransID, server.GetTransId("X1", "D", TypeCode.Object, null));

			Assert.True(server.Stop());
			Assert.Equal(Stopped, server.ConnectState);
		}

		[Fact]
		public void AStoppedServerRefusesOrders()
		{
			// not disposed: the server is stopped here already
			Plant plant = new Plant();
			plant.Server.Stop();
			CProcessValue value = CProcessValue.Empty;
			// Once stopped, the server refuses both direct reads and writes.
			Assert.False(plant.Mirror.ReadTagDirect(PlantModel.Motor1, "Speed", ref value));
			Assert.False(plant.Mirror.WriteTagDirect(PlantModel.Motor1, "Speed", new CProcessValue(1.0, TypeCode.Double)));
		}

		[Fact]
		public void TheProcessImageHoldsOneValueATag()
		{
			using Plant plant = new Plant();
			Assert.Equal(TypeCode.Int32, plant.Process(PlantModel.Motor1, "State").DataType);
			// In the process image, State is typed Int32 and Label starts as an empty string.
			Assert.Equal(new CProcessValue("", TypeCode.String), plant.Process(PlantModel.Motor1, "Label"));

			plant.Mirror.WriteTagDirect(PlantModel.Motor1, "Speed", new CProcessValue(11.0, TypeCode.Double));
			plant.Mirror.WriteTagDirect(PlantModel.Motor2, "Speed", new CProcessValue(22.0, TypeCode.Double));
			plant.Mirror.WriteTagDirect(PlantModel.Motor1, "Label", new CProcessValue("x", TypeCode.String));
			// Motor1 and Motor2 each keep their own Speed.
			Assert.Equal(new CProcessValue(11.0, TypeCode.Double), plant.Process(PlantModel.Motor1, "Speed"));
			Assert.Equal(new CProcessValue(22.0, TypeCode.Double), plant.Process(PlantModel.Motor2, "Speed"));
			Assert.Equal(new CProcessValue("x", TypeCode.String), plant.Process(PlantModel.Motor1, "Label"));
		}

		[Fact]
		public void ASuspendedTagIsNotWritten()
		{
			using Plant plant = new Plant();
			CProcessTag speed = plant.Tag(PlantModel.Motor1, "Speed");
			CProcessOrder order = plant.Server.GetWriteOrder(null, false, null);
			order.AddTagValue(speed, new CProcessValue(5.0, TypeCode.Double), false);
			// Suspending Speed in the order keeps it out of the write: the order is accepted, but
			// the process keeps 0.0.
			order.SuspendTag(speed, true);
			Assert.True(plant.Server.WriteProcessOrder(order));
			Assert.Equal(new CProcessValue(0.0, TypeCode.Double), plant.Process(PlantModel.Motor1, "Speed"));
		}

		[Fact]
		public void ATagWithoutIdLeavesTheOrdersValuesAlone()
		{
			using Plant plant = new Plant();
			CProcessTag speed = plant.Tag(PlantModel.Motor1, "Speed");
			CProcessOrder order = plant.Server.GetWriteOrder(null, false, null);
			// A tag without a valid id is refused whether the order is empty or already has a
			// value, and the order keeps only Speed's 5.0.
			Assert.False(order.AddTagValue(new CProcessTag("X", TypeCode.Double), new CProcessValue(9.0, TypeCode.Double), false));
			order.AddTagValue(speed, new CProcessValue(5.0, TypeCode.Double), false);
			Assert.False(order.AddTagValue(new CProcessTag("X", TypeCode.Double), new CProcessValue(9.0, TypeCode.Double), false));
			Assert.Equal(1, order.Count);
			Assert.Equal(new CProcessValue(5.0, TypeCode.Double), order.ReadProcessValue(speed));
		}

		[Fact]
		public void AcquisitionStateFollowsStopAndStartUnlessTheServerIsStopped()
		{
			using Plant plant = new Plant();
			Assert.True(plant.Server.StopAcquisition(null));
			// StopAcquisition leaves a running server in ssWaitStopping, and StartAcquisition
			// returns it to running.
			Assert.Equal((int)CTransServer.eState.ssWaitStopping, plant.Server.ConnectState);
			Assert.True(plant.Server.StartAcquisition(null));
			Assert.Equal(Running, plant.Server.ConnectState);

			PlantServer stopped = new PlantServer();
			stopped.StopAcquisition(null);
			stopped.StartAcquisition(null);
			// On a server that was never started, neither call changes the stopped state.
			Assert.Equal(Stopped, stopped.ConnectState);
		}
	}
}
