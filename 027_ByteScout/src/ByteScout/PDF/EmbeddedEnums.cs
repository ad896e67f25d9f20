/*
 * Two small internal enums in separate namespaces, each defaulting to its 0 member.
 */
namespace Bytescout.PDF
{
	internal enum LineCaptionType
	{
		Inline = 0,
		Top = 1
	}
}

namespace Newtonsoft.Json
{
	internal enum JsonContainerType
	{
		None = 0,
		Object = 1,
		Array = 2,
		Constructor = 3
	}
}
