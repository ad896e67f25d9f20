/*
 * Two ushort choices, Memory and File, numbered zero and one.
 */
namespace Bytescout.Spreadsheet
{
	public enum CacheType : ushort
	{
		Memory = 0,
		File = 1,
	}
}
