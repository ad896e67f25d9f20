/*
 * Five-byte control token exposing two 16-bit values, from bytes 1–2 and 3–4; the extended
 * subclass only reuses the parse constructor.
 */
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class ReferenceIndexPtg : BiffRecord
{
    internal ReferenceIndexPtg(byte[] buffer, ushort position) : base(buffer, position) { options = ViewKind.Control; size = 5; }
    public uint FirstValue { get { return ReadUInt16(1); } }
    public uint SecondValue { get { return ReadUInt16(3); } }
}
class ExtendedReferenceIndexPtg : ReferenceIndexPtg
{
    internal ExtendedReferenceIndexPtg(byte[] buffer, ushort position) : base(buffer, position) { }
}
