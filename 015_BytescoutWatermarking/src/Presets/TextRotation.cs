namespace Bytescout.Watermarking.Presets
{
	public enum TextRotation
	{
		Clockwise,
		Counterclockwise
	}
}
