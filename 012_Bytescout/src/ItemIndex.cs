/// <summary>
/// Values zero to six aliased Unknown, OpenXML, OLE, Biff8Global, XML, HTML, CSV.
/// </summary>
internal enum ItemIndex : int
{
	Index0 = 0,
	Index1 = 1,
	Index2 = 2,
	Index3 = 3,
	Index4 = 4,
	Index5 = 5,
	Index6 = 6,
	Unknown = Index0,
	OpenXML = Index1,
	OLE = Index2,
	Biff8Global = Index3,
	XML = Index4,
	HTML = Index5,
	CSV = Index6,
}
