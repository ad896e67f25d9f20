namespace Bytescout.PDF
{
	/// <summary>
	/// The AcroForm javascript event type
	/// </summary>
	public enum ControlEventType
	{
		/// <summary>Calculate event</summary>
		Calculate = 10,
		/// <summary>Validate event</summary>
		Validate = 9,
		/// <summary>Format event</summary>
		Format = 8,
		/// <summary>Keystroke event</summary>
		Keystroke = 7,
		/// <summary>FocusOff event</summary>
		FocusOff = 6,
		/// <summary>FocusOn event</summary>
		FocusOn = 5,
		/// <summary>Press event</summary>
		Press = 3,
		/// <summary>Exit event</summary>
		Exit = 2,
		/// <summary>Enter event</summary>
		Enter = 1,
		/// <summary>Activate event</summary>
		Activate = 0,
		/// <summary>Release event</summary>
		Release = 4
	}
}
