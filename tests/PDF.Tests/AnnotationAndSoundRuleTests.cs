using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Bytescout.PDF;
using Xunit;

namespace PDF.Tests
{
	/// <summary>
	/// Rules of a 3D annotation's view box, an AU sound's header and the rewrite of a text in an
	/// appearance stream: a box is read from its corners, the header's big-endian numbers are read as
	/// such, and a content without the closing marker is left as it is.
	/// </summary>
	public class AnnotationAndSoundRuleTests
	{
		private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

		[Fact]
		public void ThreeDViewBoxIsReadFromItsCorners()
		{
			// No stored box: the default is the annotation's size centred on the origin.
			ThreeDAnnotation made = new ThreeDAnnotation(new ThreeDData(new MemoryStream(new byte[] { 0 })), 10, 20, 100, 50);
			Assert.Equal(new RectangleF(-50, -25, 100, 50), made.BoundingBox);

			// A stored box [10 20 110 70], asked under the getter's hidden key with its own text and id.
			PdfArray corners = new PdfArray();
			foreach (float value in new float[] { 10, 20, 110, 70 })
				corners.Add(new PdfNumber(value));
			PdfDictionary2 dictionary = new PdfDictionary2();
			dictionary.Set(StringLookup.agku("硰硲⠴㬶", 63559), corners);
			Assert.Equal(new RectangleF(10, 20, 100, 50), new ThreeDAnnotation(dictionary, null).BoundingBox);
		}

		[Fact]
		public void AuSoundHeaderNumbersAreBigEndian()
		{
			// .snd, data offset 24, data size 4, encoding 1 (mu-law), 8000 samples per second, 2 channels, then the data.
			byte[] au = { 0x2E, 0x73, 0x6E, 0x64, 0, 0, 0, 24, 0, 0, 0, 4, 0, 0, 0, 1, 0, 0, 0x1F, 0x40, 0, 0, 0, 2, 1, 2, 3, 4 };
			PdfStream target = new PdfStream();
			// The signature that leads here is a hidden string, so the loader is called by itself.
			typeof(Sound).GetMethod("LoadWAV", Hidden).Invoke(new Sound(target), new object[] { new MemoryStream(au), target });

			Assert.Equal(8000, (target.Dictionary[StringLookup.Get("", 63510)] as PdfNumber)?.GetValue());
			Assert.Equal(2, (target.Dictionary[StringLookup.Get("", 61862)] as PdfNumber)?.GetValue());
			Assert.NotNull(target.Dictionary[StringLookup.Get("", 62346)]);
		}

		[Fact]
		public void TextRewriteLeavesContentWithoutClosingMarker()
		{
			// The opening marker (a hidden string, asked with its own text and id), a text, and no closing marker.
			string content = StringLookup.agku("÷±ü»°", 61256) + " (old) ";
			Assert.Equal(content, TextHelper.InjectParameterValue(content, "new"));
		}
	}
}
