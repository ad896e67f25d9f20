/*
 * Provides static helpers for loading images and for converting values to and from strings.
 * LoadImageFromFile reads the whole file into memory, decodes it, and applies the EXIF orientation
 * tag so the pixels come out upright. ToStr and FromStr choose a TypeConverter by type, using
 * dedicated converters for int arrays and WatermarkFont and the component-model default for
 * everything else.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace Bytescout.Watermarking.GUI
{
   public static class Utils
   {
      public static Image LoadImageFromFile(string fileName)
      {
         // Reading all the bytes first means the image holds a memory stream rather than keeping
         // the file open.
         Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(fileName)));

         // fix orientation, if possible

         try
         {
            // 0x0112 is the EXIF Orientation tag; a value of 1 means the image is already upright.
            const int orientationPropertyIndex = 0x0112;
            const int normalOrientation = 1;
            // If the tag is missing or unreadable, the exception falls into the empty catch and
            // the image is returned as loaded.
            PropertyItem prop = image.GetPropertyItem(orientationPropertyIndex);
            if (prop != null)
            {
               // Only the first byte of the value is read. Values 2 to 8 each map to one flip or
               // rotation, so 6 rotates 90 degrees clockwise; any other value leaves the image as
               // it is.
               int pval = prop.Value[0];
               if (pval != normalOrientation)
               {
                  switch (pval)
                  {
                     case 2:
                        image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                        break;
                     case 3:
                        image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                     case 4:
                        image.RotateFlip(RotateFlipType.Rotate180FlipX);
                        break;
                     case 5:
                        image.RotateFlip(RotateFlipType.Rotate90FlipX);
                        break;
                     case 6:
                        image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                     case 7:
                        image.RotateFlip(RotateFlipType.Rotate270FlipX);
                        break;
                     case 8:
                        image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                  }
               }
            }
         }
         catch
         {
         }

         return image;
      }

      public static string ToStr(object o)
      {
         // Null becomes an empty string instead of reaching a converter.
         if (o == null) return "";
         TypeConverter tc;
         if (o is int[]) tc = new IntegerArrayConverter();
         else if (o is WatermarkFont) tc = new WatermarkFontConverter();
         else tc = TypeDescriptor.GetConverter(o);
         return tc.ConvertToString(o);
      }

      public static T FromStr<T>(string value)
      {
         TypeConverter tc;
         if (typeof (T) == typeof (int[])) tc = new IntegerArrayConverter();
         else if (typeof (T) == typeof (WatermarkFont)) tc = new WatermarkFontConverter();
         else tc = TypeDescriptor.GetConverter(typeof (T));
         // Unlike ToStr there is no null shortcut here, so what null or empty input yields depends
         // on the chosen converter.
         return (T) tc.ConvertFromString(value);
      }
   }
}
