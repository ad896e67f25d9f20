/*
 * Two record classes that differ only in the type code passed to the base and the StringLookup
 * index that ToString returns.
 */
using System.Web;
using Bytescout.Spreadsheet;


class RecordType3 : RecordBase {
	internal RecordType3(byte[] data, ushort size):base(data, size) {
	}
	/// <summary>
	/// Unlike the constructor that takes data, this one sets ykn to 4.
	/// </summary>
	internal RecordType3():base(3) {
		ykn = 4;
	}
	public override string ToString() {
		return StringLookup.abam(4986);
	}
}
class RecordType4 : RecordBase {
	internal RecordType4(byte[] data, ushort size):base(data, size) {
	}
	internal RecordType4():base(4) {
		ykn = 4;
	}
	public override string ToString() {
		return StringLookup.abam(4126);
	}
}
