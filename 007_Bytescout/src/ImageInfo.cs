/// <summary>
/// Pairs a record tag with a geometry object that the constructor creates.
/// </summary>
internal class ImageInfo
{
	public ImageInfo()
	{
		Geometry = new ImageGeometry();
	}

	public RecordTag Type { get; set; }

	public ImageGeometry Geometry { get; set; }
}
