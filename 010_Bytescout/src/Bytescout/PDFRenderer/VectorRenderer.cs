/*
 * Renders one page of the loaded PDF into an enhanced metafile (EMF+ dual) and either returns it
 * or writes its raw EMF bytes to a file or stream. Every GetMetafile overload funnels into
 * ReadMetafile, which validates registration, document and page index, then sizes the output from
 * a resolution or from explicit pixel dimensions. ReadMetafile records the converter's drawing
 * into the metafile and adds a trial stamp when unregistered. Each Save overload calls
 * GetMetafile, then uses GDI32 to copy the metafile handle's bytes out before writing them.
 * Progress from the converter is forwarded through ReportProgressHandler, where a caller can
 * cancel.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using File = System.IO.File;
using FileStream = System.IO.FileStream;
using Stream = System.IO.Stream;
using PDFCore.Converter;
using PDFCore.Utils;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// AutoDual exposes the public members to COM clients; the Stream overloads below are excluded
	/// with ComVisible(false).
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class VectorRenderer : BaseRenderer, IVectorRenderer
	{
		[DllImport("GDI32")]
		private static extern uint GetEnhMetaFileBits(IntPtr hemf, uint cbBuffer, [Out] byte[] lpbBuffer);
		[DllImport("GDI32")]
		private static extern bool DeleteEnhMetaFile(IntPtr hemf);

		public VectorRenderer() { }


		public VectorRenderer(string registrationName, string registrationKey) : base(registrationName, registrationKey) { }


		public Metafile GetMetafile(int pageIndex, float renderingResolution)
		{
			// A width and height of -1 select the resolution-based sizing branch in ReadMetafile.
			return ReadMetafile(pageIndex, renderingResolution, -1, -1, new RenderingOptions());
		}


		public Metafile GetMetafile(int pageIndex, float renderingResolution, RenderingOptions renderingOptions)
		{
			return ReadMetafile(pageIndex, renderingResolution, -1, -1, renderingOptions);
		}


		public Metafile GetMetafile(int pageIndex, int width, int height)
		{
			// Resolution 0 is ignored while width or height is positive; if both are 0 or less,
			// the resolution branch yields a 0×0 bitmap, which Bitmap rejects, and the caller gets
			// a PDFRendererException.
			return ReadMetafile(pageIndex, 0, width, height, new RenderingOptions());
		}


		public Metafile GetMetafile(int pageIndex, int width, int height, RenderingOptions renderingOptions)
		{
			return ReadMetafile(pageIndex, 0, width, height, renderingOptions);
		}


		private Metafile ReadMetafile(int index, float renderingResolution, int renderWidth, int renderHeight, RenderingOptions renderingOptions)
		{
			// These checks run outside the try block, so the IndexOutOfRangeException reaches the
			// caller unwrapped.
			if (Registration.IsRegistered && !Registration.IsKeyValid)
				throw new PDFRendererException("The component is not registered.  To use it in trial mode, call the Register() method and pass 'Trial' as the first parameter.");
			else if (document == null)
				throw new PDFRendererException("Source file is not set.");
			else if (!BitmapFilters.IsValidIndex(document.Pages, index))
				throw new IndexOutOfRangeException("Page range out of bounds.");

			try
			{
				using (PDFImageConverter renderer = PDFImageConverter.getImagePage(document.Pages[index].Id, document, PDFUtils.ImageType.emf))
				{
					renderer.ProgressReport = new PDFConverterBase.ProgressReportCallback(ReportProgressHandler);
					renderer.FilterByExtractionAreaOnParsing = true;

					ApplyExtractionArea(renderer, ExtractionAreaInternal);

					int width, height;
					double aspectRatio = renderer.Width / renderer.Height;
					// An explicit width wins; a missing height is derived from the page aspect
					// ratio, and vice versa.
					if (renderWidth > 0)
					{
						width = renderWidth;
						height = renderHeight > 0 ? renderHeight : BitmapFilters.RoundToInt(renderWidth / aspectRatio);
					}
					else if (renderHeight > 0)
					{
						width = renderWidth > 0 ? renderWidth : BitmapFilters.RoundToInt(renderHeight * aspectRatio);
						height = renderHeight;
					}
					else
					{
						// The page size is treated as 72 units per inch, e.g. width 612 at 144 dpi
						// gives 612 / 72 * 144 = 1224 pixels.
						width = BitmapFilters.RoundToInt(renderer.Width / 72.0 * renderingResolution);
						height = BitmapFilters.RoundToInt(renderer.Height / 72.0 * renderingResolution);
					}

					// The bitmap serves as the reference device for the metafile and is also
					// passed to Parse; it is disposed before returning, while the metafile lives
					// on.
					Bitmap targetBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
					Graphics g = Graphics.FromImage(targetBitmap);
					g.Clear(Color.White);
					try
					{
						IntPtr hdc = g.GetHdc();

						// The metafile takes its reference resolution from the bitmap's device
						// context, so the HDC must stay acquired until recording ends.
						Metafile metafile = new Metafile(hdc, EmfType.EmfPlusDual);
						Graphics mfgraph = Graphics.FromImage(metafile);
						try
						{
							// Maps page units to output pixels, e.g. 1224 / 612 gives a scale of
							// 2.
							renderer.ScaleFactor = width / renderer.Width;
							renderer.TextSmoothingMode = PDFCore.Converter.GraphicsTransformationQuality.High;
							renderer.VectorSmoothingMode = PDFCore.Converter.GraphicsTransformationQuality.High;
							renderer.ImageInterpolationMode = PDFCore.Converter.GraphicsTransformationQuality.High;

							renderer.EnableVectorImagesLayer = renderingOptions.RenderVectorObjects;
							renderer.EnableTextLayer = renderingOptions.RenderTextObjects;
							renderer.EnableImagesLayer = renderingOptions.RenderImageObjects;
							// notCurve is the inverse of the option, so turning curve rendering
							// off sets it to true.
							renderer.notCurve = !renderingOptions.RenderCurveVectorObjects;

							renderer.Parse(ref mfgraph, ref targetBitmap);

							// The stamp is drawn only into the metafile, not the bitmap;
							// translating to the bitmap centre, rotating by -45 degrees and
							// centring the string makes it run diagonally through the page middle
							// in half-transparent red.
							if (!Registration.IsRegistered)
							{
								string text = Registration.GetTrialRegistrationStamp();

								StringFormat format = new StringFormat();
								format.Alignment = StringAlignment.Center;
								format.LineAlignment = StringAlignment.Center;

								using (Font font = new Font("Tahoma", (float)12, FontStyle.Bold, GraphicsUnit.Point))
									using (Brush brush = new SolidBrush(Color.FromArgb(128, Color.Red)))
									{
										PointF middlePoint = new PointF((float)targetBitmap.Width / 2, (float)targetBitmap.Height / 2);
										mfgraph.TranslateTransform(middlePoint.X, middlePoint.Y);
										mfgraph.RotateTransform(-45);
										mfgraph.DrawString(text, font, brush, 0, 0, format);
									}
							}

							// Counts run only after a successful render; failures jump to the
							// catch blocks first.
							Registration.UpdateTrialRenderingStatistics(1L);
							Registration.UpdateTrialExtractionStatistics(0L);

							// The finally below runs before the caller receives the metafile, and
							// disposing its Graphics there finishes the recording.
							return metafile;
						}
						finally
						{
							mfgraph.Dispose();
							// Released only after mfgraph is disposed, matching the reverse order
							// of acquisition.
							g.ReleaseHdc(hdc);
						}
					}
					finally
					{
						g.Dispose();
						targetBitmap.Dispose();
					}
				}
			}
			catch (CancellationException)
			{
				// Converter cancellation is turned into the component's own cancellation
				// exception.
				throw new PDFRendererCancellationException();
			}
			catch (PDFRendererException)
			{
				// Rethrown unchanged so it is not wrapped a second time by the general handler
				// below.
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure, including a rejected bitmap size, is wrapped with the
				// original kept as the inner exception.
				throw new PDFRendererException("Could not read the metafile: " + ex.Message, ex);
			}
		}


		public void Save(string fileName, int pageIndex, float renderingResolution)
		{
			Save(fileName, pageIndex, renderingResolution, new RenderingOptions());
		}


		public void Save(string fileName, int pageIndex, float renderingResolution, RenderingOptions renderingOptions)
		{
			try
			{
				using (Metafile mf = GetMetafile(pageIndex, renderingResolution, renderingOptions))
				{
					//Save metafile to file :
					IntPtr mfEnh = mf.GetHenhmetafile();
					// Calling with a null buffer returns the required byte count, so the second
					// call can fill a buffer of exactly that size.
					uint bufferSize = GetEnhMetaFileBits(mfEnh, 0, null);
					byte[] buffer = new byte[bufferSize];
					GetEnhMetaFileBits(mfEnh, bufferSize, buffer);
					// After GetHenhmetafile the Metafile object no longer owns the handle, so it
					// is deleted here once the bytes are copied.
					DeleteEnhMetaFile(mfEnh);

					using (FileStream fs = File.Create(fileName))
						fs.Write(buffer, 0, buffer.Length);
				}
			}
			catch (Exception ex)
			{
				// This catch also wraps a cancellation or validation exception raised by
				// GetMetafile, so callers of Save see only PDFRendererException.
				throw new PDFRendererException("Could not save to target file.", ex);
			}
		}


		public void Save(string fileName, int pageIndex, int width, int height)
		{
			Save(fileName, pageIndex, width, height, new RenderingOptions());
		}


		public void Save(string fileName, int pageIndex, int width, int height, RenderingOptions renderingOptions)
		{
			try
			{
				using (Metafile mf = GetMetafile(pageIndex, width, height, renderingOptions))
				{
					//Save metafile to file :
					IntPtr mfEnh = mf.GetHenhmetafile();
					uint bufferSize = GetEnhMetaFileBits(mfEnh, 0, null);
					byte[] buffer = new byte[bufferSize];
					GetEnhMetaFileBits(mfEnh, bufferSize, buffer);
					DeleteEnhMetaFile(mfEnh);

					using (FileStream fs = File.Create(fileName))
						fs.Write(buffer, 0, buffer.Length);
				}
			}
			catch (Exception ex)
			{
				throw new PDFRendererException("Could not save to target file.", ex);
			}
		}


		[ComVisible(false)]
		public void Save(Stream stream, int pageIndex, float renderingResolution)
		{
			Save(stream, pageIndex, renderingResolution, new RenderingOptions());
		}


		[ComVisible(false)]
		public void Save(Stream stream, int pageIndex, float renderingResolution, RenderingOptions renderingOptions)
		{
			try
			{
				using (Metafile mf = GetMetafile(pageIndex, renderingResolution, renderingOptions))
				{
					//Save metafile to stream :
					IntPtr mfEnh = mf.GetHenhmetafile();
					uint bufferSize = GetEnhMetaFileBits(mfEnh, 0, null);
					byte[] buffer = new byte[bufferSize];
					GetEnhMetaFileBits(mfEnh, bufferSize, buffer);
					DeleteEnhMetaFile(mfEnh);

					// The bytes are appended at the stream's current position; the stream stays
					// open and belongs to the caller.
					stream.Write(buffer, 0, buffer.Length);
					stream.Flush();
				}
			}
			catch (Exception ex)
			{
				throw new PDFRendererException("Could not save to stream.", ex);
			}
		}


		[ComVisible(false)]
		public void Save(Stream stream, int pageIndex, int width, int height)
		{
			Save(stream, pageIndex, width, height, new RenderingOptions());
		}


		[ComVisible(false)]
		public void Save(Stream stream, int pageIndex, int width, int height, RenderingOptions renderingOptions)
		{
			try
			{
				using (Metafile mf = GetMetafile(pageIndex, width, height, renderingOptions))
				{
					//Save metafile to stream :
					IntPtr mfEnh = mf.GetHenhmetafile();
					uint bufferSize = GetEnhMetaFileBits(mfEnh, 0, null);
					byte[] buffer = new byte[bufferSize];
					GetEnhMetaFileBits(mfEnh, bufferSize, buffer);
					DeleteEnhMetaFile(mfEnh);

					stream.Write(buffer, 0, buffer.Length);
					stream.Flush();
				}
			}
			catch (Exception ex)
			{
				throw new PDFRendererException("Could not save to stream.", ex);
			}
		}


		private void ReportProgressHandler(double progress, ref bool cancel)
		{
			// Setting cancel in a ProgressChanged handler passes the request back to the converter
			// for this operation.
			FireProgressChanged(OngoingOperation.DocumentProcessing, progress, ref cancel);
		}
	}
}
