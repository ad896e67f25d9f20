using System;

internal class CodeBlock : ICloneable
{
	public int ImageOffsetX { get; set; }

	public int ImageOffsetY { get; set; }

	public int TileOffsetX { get; set; }

	public int TileOffsetY { get; set; }

	public bool UseColorTransform { get; set; }

	public int ComponentCount { get; set; }

	public LevelMode CodingStyle { get; set; }

	public int DecompositionLevels { get; set; }

	public ImageSize[] Components { get; set; }

	public int CodeBlockWidth { get; set; }

	public int CodeBlockHeight { get; set; }

	public int CodeBlockStyle { get; set; }

	public ArithmeticDecoder Quantization { get; set; }

	public ContextStates Progression { get; set; }

	public object Clone()
	{
		CodeBlock copy = new CodeBlock();
		copy.ImageOffsetX = ImageOffsetX;
		copy.ImageOffsetY = ImageOffsetY;
		copy.TileOffsetX = TileOffsetX;
		copy.TileOffsetY = TileOffsetY;
		copy.Components = (ImageSize[])Components.Clone();
		copy.CodeBlockWidth = CodeBlockWidth;
		copy.CodeBlockHeight = CodeBlockHeight;
		copy.CodeBlockStyle = CodeBlockStyle;
		copy.DecompositionLevels = DecompositionLevels;
		copy.CodingStyle = CodingStyle;
		copy.ComponentCount = ComponentCount;
		copy.UseColorTransform = UseColorTransform;
		return copy;
	}
}
