/// <summary>
/// Width and height with an ImageInfo created in the constructor, so Info starts non-null.
/// </summary>
internal class ImageHeader
{
	public ImageHeader()
	{
		Info = new ImageInfo();
	}

	public int Width { get; set; }

	public int Height { get; set; }

	public ImageInfo Info { get; set; }
}
