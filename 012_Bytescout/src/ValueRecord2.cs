/// <summary>
/// Image properties of an ActiveX control part: image layer, image part number and the
/// relationship of the image.
/// </summary>
internal class ValueRecord2
{
	/// <summary>Image layer.</summary>
	public string imageLayer;

	/// <summary>Image part number.</summary>
	public int imagePartNumber;

	/// <summary>Relationship of the image.</summary>
	public LinkInfo imageRelationship;
}
