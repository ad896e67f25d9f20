/*
 * Contract for a watermarker, with three events that report progress, errors and clashes with
 * existing output files. Inputs are added as file names, Image references or InputImageFile
 * objects, each optionally with an output file name. Watermarks are added one by one, and Execute
 * runs either without an argument or for one image index.
 */
using System;
using System.Drawing;

namespace Bytescout.Watermarking
{
	public interface IWatermarker
	{
		event ProgressEventHandler Progress;

		event UserActionRequiredEventHandler UserActionRequired;

		event FileExistsEventHandler FileExists;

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

		void InitLibrary(string userName, string key);

		void AddInputFile(string inputFilename);

		void AddInputFile(string inputFilename, string outputFilename);

		void AddInputFile(System.Drawing.Image image); // Add input image by reference

		void AddInputFile(System.Drawing.Image image, string outputFilename); // Add input image by reference

		void AddInputFile(InputImageFile inputImageFile);

		int AddWatermark(WatermarkBase watermark);

		void Execute();

		void Execute(int imageIndex);

		void Clear();
	}
}
