/*
 * Exposes value and range tolerance intervals, a parameter history and a keyed lookup.
 */
using LANTAVIA.Libraries.Core;


namespace LANTAVIA.Libraries.ProcessModel
{
	public interface IProcessMirrorGlobalData
	{
		CValueInterval ValueTolerance { get; }
		CValueInterval RangeTolerance { get; }
		IProcessHistory ParamHistory { get; }
		object GetGlobalUnkown ( string key );
	}
}
