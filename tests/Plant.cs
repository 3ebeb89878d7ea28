using System;
using LANTAVIA.Libraries.ProcessModel.Example;
using Xunit;

// Transaction ids are numbered per process (CProcessTransId.Init), so mirrors are built one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANTAVIA.Libraries.ProcessModel.Tests
{
	/// <summary>
	/// A started virtual server with the example's plant mirror built on it (Create and Init).
	/// </summary>
	public class Plant : IDisposable
	{
		public readonly PlantServer Server = new PlantServer();
		public readonly PlantMirror Mirror;
		public readonly PlantModel Model = new PlantModel();

		public Plant() : this(null)
		{
		}

		public Plant(Func<CProcessTransServer, PlantMirror> create)
		{
			Server.Start();
			Mirror = create == null ? new PlantMirror(Server) : create(Server);
			Assert.True(Mirror.Create(Model));
			Assert.True(Mirror.Init(Model));
		}

		public CProcessTag Tag(CProcessKey block, string name)
		{
			return Mirror.GetRootGroup("area").Blocks.GetTag(block, name) ?? Mirror.GetGroup("G2").Blocks.GetTag(block, name);
		}

		/// <summary>
		/// The value in the simulated process image.
		/// </summary>
		public CProcessValue Process(CProcessKey block, string name)
		{
			CProcessValue value = CProcessValue.Empty;
			Assert.True(Mirror.ReadTagDirect(block, name, ref value));
			return value;
		}

		public void Dispose()
		{
			Server.Stop();
		}
	}
}
