/// <summary>
/// Defines internal enums for engine mode, page orientation, recognition status, pixel format and
/// log level, each with explicit integer values.
/// </summary>
internal enum EngineMode
{
	TesseractOnly = 0,
	LstmOnly = 1,
	TesseractLstmCombined = 2,
	Default = 3
}

internal enum Orientation2
{
	PageUp = 0,
	PageRight = 1,
	PageDown = 2,
	PageLeft = 3
}

internal enum RecognitionStatus
{
	Success = 0,
	Warning = 1,
	Failure = 2
}

internal enum PixelFormat
{
	Binary = 0,
	Grayscale = 1,
	Color = 2,
	Alpha = 3
}

internal enum LogLevel
{
	Off = 0,
	Error = 1,
	Verbose = 2
}
