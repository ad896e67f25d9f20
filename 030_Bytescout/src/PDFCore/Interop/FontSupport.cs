/*
 * The static constructor extracts the openjpeg and lcms2 native DLLs from manifest resources into
 * a "bt" folder under the system temp path, choosing the 64-bit file names when IntPtr.Size is 8.
 * It then loads each DLL through ff.fsb and records the name in ff.frp and the handle in ff.frq.
 * IsOpenJpegAvailable and IsLcmsAvailable look only for the matching file in that folder and cache
 * the answer per thread. Dispose passes each recorded handle to ff.fsc and then clears the handle
 * list. Extraction and load errors are traced and not rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using PDFCore.Interop;

internal class FontSupport : IDisposable {
	public const string PdfExternsLibrary = "pdfexterns.dll";

	public const string OpenJpegLibrary = "openjpeg.dll";

	public const string OpenJpeg64Library = "openjpeg64.dll";

	public const string Base14Library = "base14.dll";

	public const string Lcms2Library = "lcms2.dll";

	public const string Lcms264Library = "lcms264.dll";

	/// <summary>
	/// The flags are thread-static, so each thread starts with null. A null array means "not yet
	/// checked", and the first call on a thread fills it.
	/// </summary>
	[ThreadStatic]
	private static bool[] initialized;

	[ThreadStatic]
	private static bool[] openJpegAvailable;

	[ThreadStatic]
	private static bool[] lcmsAvailable;

	/// <summary>
	/// Also thread-static, so a value set on one thread is not seen by others, and each thread
	/// computes its own default.
	/// </summary>
	[ThreadStatic]
	public static string nativeDirectory;

	[ThreadStatic]
	public static Assembly resourceAssembly;

	[ThreadStatic]
	public static Assembly nativeAssembly;

	/// <summary>
	/// Set to true by the static constructor, so the availability checks look in the temp folder
	/// rather than NativeDirectory.
	/// </summary>
	public readonly static bool usesTempDirectory;

	internal static bool Is64Bit => IntPtr.Size == 8;

	public void Dispose() {
		foreach (IntPtr handle in ff.frq) {
			ff.fsc(handle);
		}
		ff.frq.Clear();
	}

	public static string NativeDirectory {
		get {
			if (nativeDirectory == null) {
				// The trailing backslash lets callers append a file name directly.
				nativeDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
			}
			return nativeDirectory;
		}
		set => nativeDirectory = value;
	}

	internal static string GetTempLibraryDirectory() {
		return Path.Combine(Path.GetTempPath(), "bt\\");
	}

	/// <summary>
	/// Runs once before the first use of the type; it creates the target folder before writing any
	/// DLL into it.
	/// </summary>
	static FontSupport() {
		usesTempDirectory = true;
		string directory = GetTempLibraryDirectory();
		if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
		if (!Is64Bit) {
			ExtractLibrary(directory, "openjpeg.dll", NativeLibrary.OpenJpeg);
		} else {
			ExtractLibrary(directory, "openjpeg64.dll", NativeLibrary.OpenJpeg64);
		}
		if (!Is64Bit) {
			ExtractLibrary(directory, "lcms2.dll", NativeLibrary.Lcms2);
		} else {
			ExtractLibrary(directory, "lcms264.dll", NativeLibrary.Lcms264);
		}
	}

	/// <summary>
	/// File.Create overwrites any existing copy. If the write fails, the file is still loaded only
	/// when a copy on disk matches the resource bytes exactly. A null resource throws inside the
	/// inner try and returns there because bytes is null.
	/// </summary>
	private static void ExtractLibrary(string directory, string fileName, NativeLibrary library) {
		try {
			string path = Path.Combine(directory, fileName);
			byte[] bytes = null;
			try {
				bytes = ReadLibraryResource(library);
				FileStream file = File.Create(path);
				file.Write(bytes, 0, bytes.Length);
				file.Close();
			} catch (Exception exception) {
				Trace.TraceError("Failed to write native library to file \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", path, 0, exception.ToString());
				if (bytes == null || !File.Exists(path) || !bytes.SequenceEqual(File.ReadAllBytes(path))) return;
			}
			// The library is loaded only when the file exists; its name and handle are recorded
			// only when ff.fsb returns a non-zero handle.
			if (File.Exists(path) && !ff.frp.Contains(path)) {
				try {
					IntPtr handle = ff.fsb(path);
					if (handle != IntPtr.Zero) {
						ff.frp.Add(Path.GetFileNameWithoutExtension(path));
						ff.frq.Add(handle);
					} else {
						Trace.TraceError("Failed to load native library \"{0}\".", path);
					}
				} catch (Exception exception) {
					int error = Marshal.GetLastWin32Error();
					Trace.TraceError("Failed to load native library \"{0}\".\r\nWin32 last error: {1}.\r\nInner exception: {2}", path, error, exception.ToString());
				}
			}
		} catch {
		}
	}

	private static byte[] ReadLibraryResource(NativeLibrary library) {
		string name;
		switch (library) {
			case NativeLibrary.OpenJpeg:
				name = "openjpeg.dll";
				break;
			case NativeLibrary.OpenJpeg64:
				name = "openjpeg64.dll";
				break;
			case NativeLibrary.Lcms264:
				name = "lcms264.dll";
				break;
			case NativeLibrary.Lcms2:
				name = "lcms2.dll";
				break;
			default:
				return null;
		}
		string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
		Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName + "." + name);
		byte[] bytes;
		try {
			// Allocates the full stream length and fills it with a single Read call from position
			// 0.
			bytes = new byte[(int) stream.Length];
			stream.Seek(0, SeekOrigin.Begin);
			stream.Read(bytes, 0, bytes.Length);
		} finally {
			if (stream != null) stream.Dispose();
		}
		return bytes;
	}

	/// <summary>
	/// Reports only that the file for the current bitness exists in the folder, not that it was
	/// loaded; the result is cached for the rest of the thread's life.
	/// </summary>
	public static bool IsOpenJpegAvailable() {
		if (openJpegAvailable == null) {
			string directory = usesTempDirectory ? GetTempLibraryDirectory() : NativeDirectory;
			if (Is64Bit && File.Exists(Path.Combine(directory, "openjpeg64.dll")) || !Is64Bit && File.Exists(Path.Combine(directory, "openjpeg.dll"))) {
				openJpegAvailable = new bool[1] {true};
			} else {
				openJpegAvailable = new bool[1];
			}
		}
		return openJpegAvailable[0];
	}

	/// <summary>
	/// Creates the per-thread flag on the first call and returns its current value.
	/// </summary>
	public static bool IsInitialized() {
		if (initialized == null) {
			initialized = new bool[1];
		}
		return initialized[0];
	}

	public static bool IsLcmsAvailable() {
		if (lcmsAvailable == null) {
			string directory = usesTempDirectory ? GetTempLibraryDirectory() : NativeDirectory;
			if (Is64Bit && File.Exists(Path.Combine(directory, "lcms264.dll")) || !Is64Bit && File.Exists(Path.Combine(directory, "lcms2.dll"))) {
				lcmsAvailable = new bool[1] {true};
			} else {
				lcmsAvailable = new bool[1];
			}
		}
		return lcmsAvailable[0];
	}

	internal enum NativeLibrary {
		None = 0,
		Base14 = 1,
		OpenJpeg = 2,
		OpenJpeg64 = 3,
		Lcms2 = 4,
		Lcms264 = 5
	}
}

namespace PDFCore.Interop {
	/// <summary>
	/// Provides the four standard exception constructors, including the protected one that
	/// serialization of a [Serializable] exception uses.
	/// </summary>
	[Serializable]
	internal class LoadLibraryException : SystemException {
		public LoadLibraryException() : base() {
		}

		public LoadLibraryException(string message) : base(message) {
		}

		public LoadLibraryException(string message, Exception innerException) : base(message, innerException) {
		}

		protected LoadLibraryException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
