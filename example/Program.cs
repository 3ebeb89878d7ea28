/*
 * Builds a mirror of PlantModel over a started virtual server and runs one short session against
 * it. It creates and initialises the mirror from the model, writes start values, registers a
 * trigger for the view aspect on Motor1 and writes its speed. It then runs two work passes into
 * one trigger order, reads two tags back, and prints the triggers and the group tree. The exit
 * code is 0 only when both Create and Init returned true.
 */
using System;
using LANTAVIA.Libraries.ProcessModel;

namespace LANTAVIA.Libraries.ProcessModel.Example
{
	/// <summary>
	/// Mirror of the plant: makes plant blocks and plain groups.
	/// </summary>
	public class PlantMirror : CProcessMirror
	{
		public PlantMirror (CProcessTransServer server) : base (server)
		{
		}

		/// <summary>
		/// Blocks become PlantBlock objects, while groups stay plain CProcessGroup objects.
		/// </summary>
		protected override CProcessBlock CreateBlock ()	{return (new PlantBlock ());}
		protected override CProcessGroup CreateGroup ()	{return (new CProcessGroup ());}
	}

	/// <summary>
	/// Block whose tags are plain process tags.
	/// </summary>
	public class PlantBlock : CProcessBlock
	{
		protected override CProcessTag CreateTag (string tagName, TypeCode type)
		{
			return (new CProcessTag (tagName, type));
		}

		public override IProcessObject Clone ()
		{
			// Returns a new empty block and copies no state from this one.
			return (new PlantBlock ());
		}
	}

	/// <summary>
	/// Server answering from the simulated process image.
	/// </summary>
	public class PlantServer : CVirtualTransServer
	{
	}

	public class Program
	{
		/// <summary>
		/// Prints one line per group, depth first, indenting each level two spaces more; a group G2
		/// named Hall with blocks V1 and M2 prints "G2 Hall: V1 M2".
		/// </summary>
		private static void PrintGroup (CProcessGroup group, string indent)
		{
			string	blocks	= string.Empty;
			for (int i=0; i<group.Blocks.Count; i++)
				blocks += " " + group.Blocks[i].Name;

			Console.WriteLine ("{0}{1} {2}:{3}", indent, group.Id, group.Name, blocks);
			for (int i=0; i<group.Childs.Count; i++)
				PrintGroup (group.Childs[i], indent + "  ");
		}

		public static int Main (string[] args)
		{
			PlantServer		server	= new PlantServer ();
			server.Start ();

			PlantMirror		mirror	= new PlantMirror (server);
			PlantModel		model	= new PlantModel ();
			// The && skips Init when Create fails.
			bool			ok		= mirror.Create (model) && mirror.Init (model);
			Console.WriteLine ("Create and Init: {0}", ok);

			// Write the start values into the process image.
			mirror.Synchronize (true, false);

			// The aspect name matches the view rows in cAspects.
			CProcessTrigger	trigger	= new CProcessTrigger ("view");
			mirror.RegisterAspect (PlantModel.Motor1, "view", trigger, true);
			mirror.SetValueWait (PlantModel.Motor1, "Speed", new CProcessValue (42.0, TypeCode.Double));

			CProcessTriggerOrder	triggerOrder	= new CProcessTriggerOrder ();
			// Both passes add to the same order, whose Count is printed below.
			mirror.DoWork (triggerOrder);
			mirror.DoWork (triggerOrder);

			foreach (string tagName in new string[] {"Speed", "State"})
			{
				CProcessValue	value	= CProcessValue.Empty;
				mirror.ReadTagDirect (PlantModel.Motor1, tagName, ref value);
				Console.WriteLine ("Process value M1.{0} = {1}", tagName, value);
			}

			Console.WriteLine ("Triggers collected: {0}", triggerOrder.Count);
			for (int i=0; i<triggerOrder.Count; i++)
				Console.WriteLine ("  {0} on {1}", triggerOrder.GetTrigger (i).Aspect, triggerOrder.GetBlockKey (i));

			Console.WriteLine ("Group tree:");
			// Both plant groups have type area, and only G1 is marked root in cGroups.
			PrintGroup (mirror.GetRootGroup ("area"), "  ");

			server.Stop ();
			return (ok ? 0 : 1);
		}
	}
}
