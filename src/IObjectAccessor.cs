/*
 * Gives indexed access to a counted set of process objects.
 */
namespace LANTAVIA.Libraries.ProcessModel
{
	public interface IObjectAccessor
	{
		int Count { get; }
		IProcessObject GetObject ( int index );
	}
}
