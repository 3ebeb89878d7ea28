/*
 * Describes a named process object that can produce a clone of itself.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public interface IProcessObject
	{
		string Name { get; }
		IProcessObject Clone ();
	}
}
