/*
 * Returns successive uint ids, starting at the seed plus one.
 */
namespace Bytescout.Spreadsheet
{
	internal class IdGenerator
	{
		private uint lastId = 0x8533780;

		public uint NextId()
		{
			this.lastId += 1u;
			return this.lastId;
		}
	}


}
