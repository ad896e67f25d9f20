/*
 * Saves a GDI+ image as JPEG at a chosen quality, and drains a JpegStream into a memory stream.
 * The JpegStream is configured from flags read out of a PDF dictionary.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

 class JpegImageWriter
 {
 public static void SaveJpeg(System.Drawing.Image image,System.IO.Stream output,
  int quality)
 {
  System.Drawing.Imaging.ImageCodecInfo codec=GetEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);
  System.Drawing.Imaging.EncoderParameters parameters=new System.Drawing.Imaging.EncoderParameters(1);
  parameters.Param[0]=new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
  // Truncates the output before the encoder writes, so the stream must support SetLength.
  output.SetLength(0);
  image.Save(output,codec,parameters);
 }
 private static System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
 {
  foreach(
 System.Drawing.Imaging.ImageCodecInfo codec 
 in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders())
  {
   if(codec.FormatID==format.Guid)return codec;
  }
  // Returns null when no installed encoder matches the format.
  return null;
 }
 public static System.IO.MemoryStream DecodeToMemory(System.IO.Stream input,PdfDictionary2 parameters)
 {
  System.IO.MemoryStream result=new System.IO.MemoryStream();
  JpegStream jpeg=new JpegStream(input,new EncoderOptions(parameters));
  byte[]buffer=new byte[4096];
  int read;
  while((read= jpeg.Read(buffer, 0,buffer.Length))>0) result.Write(buffer,0,read);
  return result;
 }
 }
 struct EncoderOptions
 {
 readonly int flags;
 public int Flags=>flags;
 public EncoderOptions(PdfDictionary2 dictionary)=>flags=ReadFlags(dictionary);
 static int ReadFlags(PdfDictionary2 dictionary)
 {
  // A missing dictionary, a missing entry, or an entry that is not a number gives 1; only a
  // numeric zero gives 0.
  if(dictionary ==null)return 1;
  PdfNumber value;
  if((value=dictionary[StringLookup.agku("".Substring(0),195+59569)]as PdfNumber)==null)return 1;
  if(value.GetValue()==0 )return 0;
  return 1;
 }
 }
