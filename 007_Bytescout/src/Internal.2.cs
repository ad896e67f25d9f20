// Types named only in the signatures of interfaces declared in Internal.cs (IBlockReader,
// IDataTransform, IOptionsParser, IStreamLoader, IStreamProvider, IValueSource, IStyleResolver,
// IRecordBuilder, INode). Nothing implements or calls those interfaces, so nothing creates these
// types and they carry no members.

internal sealed class BitFlag
{
}

internal sealed class BuiltRecord
{
}

internal sealed class DataBlock
{
}

internal sealed class DecodeContext
{
}

internal sealed class Frame
{
}

internal abstract class NodeBase
{
}

internal sealed class OptionSet
{
}

internal sealed class ResolvedStyle
{
}

internal sealed class SourceRef
{
}
