/*
 * Contract for a watermarking engine: callers register input images and watermarks, then run
 * Execute over all inputs or over one index, or draw the watermarks straight onto an Image, a
 * Graphics or a device handle, with events reporting progress, errors and name clashes.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.Watermarking
{
	public interface IWatermarker
	{
		InputImageFile[] InputImages
		{
			get;
		}

		WatermarkBase[] Watermarks
		{
			get;
		}

		OutputOptions OutputOptions
		{
			get;
			set;
		}

		bool ForceSingleFrame
		{
			get;
			set;
		}

		event ProgressEventHandler Progress;

		event UserActionRequiredEventHandler UserActionRequired;

		event FileExistsEventHandler FileExists;

		void InitLibrary(string userName, string key);

		void AddInputFile(string inputFilename);

		void AddInputFile(string inputFilename, string outputFilename);

		void AddInputFile(Image image);

		void AddInputFile(Image image, string outputFilename);

		void AddInputFile(InputImageFile inputImageFile);

		int AddWatermark(WatermarkBase watermark);

		void Execute();

		void Execute(int imageIndex);

		void Clear();

		/// <summary>
		/// These two members are hidden from COM clients, while DrawOnHDC takes a raw handle that
		/// COM can pass.
		/// </summary>
		[ComVisible(false)]
		void DrawOnImageObject(Image image);

		[ComVisible(false)]
		void DrawOnGraphics(Graphics graphics);

		void DrawOnHDC(IntPtr hDC);
	}
}
