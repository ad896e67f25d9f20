/*
 * Builds a colored tiling pattern as a PDF stream object and writes the content-stream operators
 * that select it for filling or stroking. The constructor fills a dictionary with the pattern's
 * type, paint and tiling kinds, cell box, steps, resources and matrix. Each property setter
 * rewrites its matching dictionary entry so the stream stays in step with the fields. The cell's
 * drawing goes into a memory stream shared by the BoundingBox and the PDF stream, and its
 * resources live in one AcroFormManager. The Write methods register the stream and a pattern color
 * space in the caller's resources, then set the color.
 */
using System.IO;


internal class ShadingPattern : TilingPatternBase
{
	/// <summary>
	/// Color whose components are passed along with the pattern name when the pattern is selected;
	/// the constructor sets it to black RGB and Clone deep-clones it.
	/// </summary>
	private Brush2 color;

	/// <summary>
	/// Gets the number of color components of the pattern's color.
	/// </summary>
	public override int N
	{
		// The component count comes from the held color's color space, so it changes when Samples
		// is replaced.
		get { return color.Colorspace.N; }
	}

    /// <summary>
    /// Replacing the color leaves the stream dictionary untouched; it only changes the operands
    /// written by the Write methods.
    /// </summary>
    public Brush2 Samples { get => color; set => color = value; }
	public BoundingBox PatternStream { get => boundingBox; }

	private readonly BoundingBox boundingBox;
	private readonly AcroFormManager patternResources;
	private readonly MemoryStream contentStream;
	private readonly PdfStream pdfStream;
	private readonly PaintKind paintType;

	public override PaintKind PaintType
	{
		get { return paintType; }
	}

	private TilingKind tilingType;
	/// <summary>
	/// Which tiling type should be used?
	/// </summary>
	public override TilingKind TilingType
	{
		get { return tilingType; }
		// The enum is written as its integer value.
		set { tilingType = value; pdfStream.Dictionary.Set("TilingType", new PdfNumber((float)(int)tilingType)); }
	}

	private float cellHeight;
	/// <summary>
	/// Height of a pattern cell
	/// </summary>
	public override float Height
	{
		get { return cellHeight; }
		set
		{
			cellHeight = value;

			// The box is rebuilt from both fields, so setting one side keeps the other; with width
			// 10 and height 20, setting Height to 30 gives BBox [0 0 10 30].
			var rectangle = new PdfArray();
			rectangle.Add(new PdfNumber(0.0));
			rectangle.Add(new PdfNumber(0.0));
			rectangle.Add(new PdfNumber(cellWidth));
			rectangle.Add(new PdfNumber(cellHeight));
			pdfStream.Dictionary.Set("BBox", rectangle);
		}
	}

	private float cellWidth;
	/// <summary>
	/// Width of a pattern cell
	/// </summary>
	public override float Width
	{
		get { return cellWidth; }
		set
		{
			cellWidth = value;

			var rectangle = new PdfArray();
			rectangle.Add(new PdfNumber(0.0));
			rectangle.Add(new PdfNumber(0.0));
			rectangle.Add(new PdfNumber(cellWidth));
			rectangle.Add(new PdfNumber(cellHeight));
			pdfStream.Dictionary.Set("BBox", rectangle);
		}
	}

	private float xStep;
	/// <summary>
	/// Horizontal spacing of pattern cells
	/// </summary>
	public override float XStep
	{
		get { return xStep; }
		set { xStep = value; pdfStream.Dictionary.Set("XStep", new PdfNumber(xStep)); }
	}

	private float yStep;
	/// <summary>
	/// Vertical spacing of pattern cells
	/// </summary>
	public override float YStep
	{
		get { return yStep; }
		set
		{
			yStep = value; pdfStream.Dictionary.Set("YStep", new PdfNumber(yStep));
		}
	}

	private float[] matrixValues;
	/// <summary>
	/// An affine transformation matrix to do a rotation, shearing
	/// or scaling of the pattern
	/// </summary>
	public override float[] Matrix
	{
		get { return matrixValues; }
		set
		{
			// Only six-element arrays are accepted, and the array is kept by reference, so later
			// edits to it change Matrix but not the dictionary entry already written.
			if (value.Length != 6)
				throw new InvalidMatrixException();

			matrixValues = value;

			var matrix = new PdfArray();
			for (int a = 0; a < 6; a++)
			{
				matrix.Add(new PdfNumber(matrixValues[a]));
			}
			pdfStream.Dictionary.Set("Matrix", matrix);
		}
	}

	/// <summary>
	/// Constructor, needed to define the appearance of the colored pattern
	/// </summary>
	/// <param name="width">Width of the pattern cell</param>
	/// <param name="height">Height of the pattern cell</param>
	public ShadingPattern(float width, float height)
	{
		contentStream = new MemoryStream();
		patternResources = new AcroFormManager();
		// The BoundingBox and the PDF stream share contentStream, so whatever is drawn through
		// PatternStream becomes the pattern's cell content.
		boundingBox = new BoundingBox(contentStream, patternResources, width, height);
		pdfStream = new PdfStream(new PdfDictionary(), contentStream);

		paintType = PaintKind.Colored;
		tilingType = TilingKind.Default;

		cellHeight = height;
		cellWidth = width;
		// Identity matrix by default; the steps equal the cell size, so cells tile edge to edge
		// with no gap.
		matrixValues = new[] { 1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f };
		xStep = width;
		yStep = height;
		color = new RgbColor(0, 0, 0);

		PdfDictionary rd = pdfStream.Dictionary;
		rd.Set("Type", new PdfName(Name));
		// PatternType 1 marks a tiling pattern.
		rd.Set("PatternType", new PdfNumber(1.0));
		rd.Set("PaintType", new PdfNumber((float)(int)paintType));
		rd.Set("TilingType", new PdfNumber((float)(int)tilingType));
		var BBox = new PdfArray();
		BBox.Add(new PdfNumber(0.0));
		BBox.Add(new PdfNumber(0.0));
		BBox.Add(new PdfNumber(cellWidth));
		BBox.Add(new PdfNumber(cellHeight));
		rd.Set("BBox", BBox);
		rd.Set("XStep", new PdfNumber(xStep));
		rd.Set("YStep", new PdfNumber(yStep));
		// The cell content draws on the resources of patternResources, which the BoundingBox also
		// holds.
		rd.Set("Resources", patternResources.Root);
		var matrix = new PdfArray();
		for (int a = 0; a < 6; a++)
		{
			matrix.Add(new PdfNumber(matrixValues[a]));
		}
		rd.Set("Matrix", matrix);

		// Stays empty until a Write method registers the stream; the WriteChanges methods compare
		// against it.
		patternName = "";

	}

	public override object Clone()
	{
		// The copy is built from the cell size, and its setters rewrite its own dictionary
		// entries; the matrix array is cloned so the two patterns do not share it.
		var obj = new ShadingPattern(cellWidth, cellHeight) { TilingType = tilingType, XStep = xStep, YStep = yStep, Matrix = (float[])matrixValues.Clone() };
		if (obj != null) {
			var res = obj;
			res.color = color.Clone() as Brush2;
			// Resources and drawn bytes are copied so the clone paints the same cell; the source
			// stream is read from position 0 and left at its end.
			res.boundingBox.Resources.Root.Merge(boundingBox.Resources.Root);
			var bytes = new byte[boundingBox.Output.Length];
			boundingBox.Output.Position = 0;
			boundingBox.Output.Read(bytes, 0, bytes.Length);
			res.boundingBox.Output.Position = 0;
			res.boundingBox.Output.Write(bytes, 0, bytes.Length);
			return res;
		} else {
			return obj;
		}
	}

	private string patternName;

	internal override void WriteColorSpaceForNotStroking(MemoryStream stream, AcroFormManager resources)
	{
		// The stream is registered as a Pattern resource and the returned name is kept. The color
		// space array pairs the pattern space name with the underlying color's space name, then
		// the color and pattern name are written as fill operands.
		patternName = resources.AddObject(ResourceKind.Pattern, pdfStream);

		var CSArray = new PdfArray();
		CSArray.Add(new PdfName(Name));
		CSArray.Add(new PdfName(color.Colorspace.Name));
		string colorSpaceName = resources.AddObject(ResourceKind.ColorSpace, CSArray);
		new SetColorSpaceNonStroking(colorSpaceName).WriteTo(stream);
		new SetColorNonStroking(color.ToArray(), patternName).WriteTo(stream);
	}

	internal override void WriteColorSpaceForStroking(MemoryStream stream, AcroFormManager resources)
	{
		// Same steps as the fill path, using the stroking operators.
		patternName = resources.AddObject(ResourceKind.Pattern, pdfStream);

		var CSArray = new PdfArray();
		CSArray.Add(new PdfName(Name));
		CSArray.Add(new PdfName(color.Colorspace.Name));		
		string colorSpaceName = resources.AddObject(ResourceKind.ColorSpace, CSArray);
		new SetColorSpaceStroking(colorSpaceName).WriteTo(stream);
		new SetColorStroking(color.ToArray(), patternName).WriteTo(stream);
	}

	internal override bool WriteChangesForNotStroking(Colorspace newCS, MemoryStream stream, AcroFormManager resources)
	{
		// Registering again refreshes this instance's name before it is compared with the other
		// pattern's stored name.
		patternName = resources.AddObject(ResourceKind.Pattern, pdfStream);
		// A different pattern name triggers a full reselect. The same name with a different color
		// writes only the new color operands and returns true. A target that is not a
		// ShadingPattern writes its own color space and returns true.
		if (newCS is ShadingPattern) {
			if (!patternName.Equals((newCS as ShadingPattern).patternName))
			{
				newCS.WriteColorSpaceForNotStroking(stream, resources);
			}
			else
			{
				if (!color.Equals((newCS as ShadingPattern).color))
				{
					new SetColorNonStroking((newCS as ShadingPattern).color.ToArray(), (newCS as ShadingPattern).patternName).WriteTo(stream);
					return true;
				}
			}
		} else {
			newCS.WriteColorSpaceForNotStroking(stream, resources);
			return true;
		}

		return false;
	}

	internal override bool WriteChangesForStroking(Colorspace newCS, MemoryStream stream, AcroFormManager resources)
	{
		// Mirrors the fill comparison, using the stroking operators.
		patternName = resources.AddObject(ResourceKind.Pattern, pdfStream);
		if (newCS is ShadingPattern) {
			if (!patternName.Equals((newCS as ShadingPattern).patternName))
			{
				newCS.WriteColorSpaceForStroking(stream, resources);
			}
			else
			{
				if (!color.Equals((newCS as ShadingPattern).color))
				{
					new SetColorStroking((newCS as ShadingPattern).color.ToArray(), (newCS as ShadingPattern).patternName).WriteTo(stream);
					return true;
				}
			}
		} else {
			newCS.WriteColorSpaceForStroking(stream, resources);
			return true;
		}

		return false;
	}
}
