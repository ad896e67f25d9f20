using System.Drawing;
using Bytescout.BarCodeReader;
using Xunit;
using BarcodeFormat = ZXing.BarcodeFormat;

namespace BarCodeReader.Tests
{
    // The preprocessing filters as the preview shows them (GetPreprocessedImage) and as decoding uses them.
    public class FilterTests
    {
        private static Bitmap Preprocess(Bitmap source, System.Action<ImagePreprocessingFiltersCollection> add)
        {
            using (Reader reader = new Reader())
            {
                add(reader.ImagePreprocessingFilters);
                return reader.GetPreprocessedImage(source);
            }
        }

        private static int Gray(Bitmap image, int x, int y)
        {
            return image.GetPixel(x, y).R;
        }

        [Fact]
        public void Median_RemovesSinglePixelNoise()
        {
            using (Bitmap source = TestImages.Filled(9, 9, Color.White, new Rectangle(4, 4, 1, 1), Color.Black))
            using (Bitmap result = Preprocess(source, f => f.AddMedian()))
            {
                Assert.Equal(255, Gray(result, 4, 4));
            }
        }

        [Fact]
        public void Blur_SpreadsAPixelOverItsNeighbours()
        {
            using (Bitmap source = TestImages.Filled(9, 9, Color.White, new Rectangle(4, 4, 1, 1), Color.Black))
            using (Bitmap result = Preprocess(source, f => f.AddBlur()))
            {
                Assert.Equal(227, Gray(result, 4, 4));
                Assert.Equal(227, Gray(result, 5, 5));
                Assert.Equal(255, Gray(result, 7, 7));
            }
        }

        [Fact]
        public void Contrast_PushesGreysAwayFromTheMiddle()
        {
            using (Bitmap source = TestImages.Filled(4, 4, Color.FromArgb(100, 100, 100), new Rectangle(2, 0, 2, 4), Color.FromArgb(160, 160, 160)))
            using (Bitmap more = Preprocess(source, f => f.AddContrast(50)))
            using (Bitmap less = Preprocess(source, f => f.AddContrast(-50)))
            {
                Assert.True(Gray(more, 0, 0) < 100 && Gray(more, 3, 0) > 160);
                Assert.True(Gray(less, 0, 0) > 100 && Gray(less, 3, 0) < 160);
            }
        }

        [Fact]
        public void Scale_ByFactorOrToSizeLimit()
        {
            using (Bitmap source = new Bitmap(80, 40))
            {
                using (Bitmap r = Preprocess(source, f => f.AddScale(2.0))) Assert.Equal(new Size(160, 80), r.Size);
                using (Bitmap r = Preprocess(source, f => f.AddScale(-2.0))) Assert.Equal(new Size(40, 20), r.Size);
                using (Bitmap r = Preprocess(source, f => f.AddScale(20))) Assert.Equal(new Size(40, 20), r.Size);
                using (Bitmap r = Preprocess(source, f => f.AddScale(80))) Assert.Equal(new Size(80, 40), r.Size);
                using (Bitmap r = Preprocess(source, f => f.AddScale(80, true))) Assert.Equal(new Size(160, 80), r.Size);
            }
        }

        [Fact]
        public void CropDarkAndCropLight_KeepTheLargestRegion()
        {
            using (Bitmap dark = TestImages.Filled(100, 80, Color.White, new Rectangle(20, 30, 40, 10), Color.Black))
            using (Bitmap light = TestImages.Filled(100, 80, Color.Black, new Rectangle(10, 5, 30, 50), Color.White))
            using (Bitmap croppedDark = Preprocess(dark, f => f.AddCropDark()))
            using (Bitmap croppedLight = Preprocess(light, f => f.AddCropLight()))
            {
                Assert.Equal(new Size(40, 10), croppedDark.Size);
                Assert.Equal(new Size(30, 50), croppedLight.Size);
            }
        }

        [Fact]
        public void Gamma_BrightensMidtones()
        {
            using (Bitmap source = TestImages.Filled(2, 2, Color.FromArgb(64, 64, 64), Rectangle.Empty, Color.Black))
            using (Bitmap result = Preprocess(source, f => f.AddGamma(2.0)))
            {
                Assert.Equal(128, Gray(result, 0, 0));
            }
        }

        [Fact]
        public void Negate_LetsAnInvertedBarcodeBeRead()
        {
            using (Bitmap barcode = TestImages.Barcode(BarcodeFormat.QR_CODE, "inverted", 200, 200))
            using (Bitmap inverted = Preprocess(barcode, f => f.AddNegate()))
            using (Reader reader = new Reader())
            {
                reader.BarcodeTypesToFind.QRCode = true;
                Assert.Equal(0, Gray(inverted, 0, 0));
                Assert.Empty(reader.Decode(inverted));

                reader.ImagePreprocessingFilters.AddNegate();
                Assert.Equal("inverted**UNREGISTERED**", Assert.Single(reader.Decode(inverted)).Value);
            }
        }

        [Fact]
        public void ThresholdImage_IsBlackAndWhite()
        {
            using (Bitmap source = TestImages.Filled(60, 60, Color.FromArgb(230, 230, 230), new Rectangle(10, 10, 20, 20), Color.FromArgb(40, 40, 40)))
            using (Reader reader = new Reader())
            using (Bitmap result = reader.GetThresholdImage(source, false))
            {
                Assert.Equal(Color.Black.ToArgb(), result.GetPixel(20, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), result.GetPixel(50, 50).ToArgb());
            }
        }
    }
}
