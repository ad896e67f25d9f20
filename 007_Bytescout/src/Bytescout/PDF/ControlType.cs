namespace Bytescout.PDF
{
	/// <summary>
	/// The AcroForm control type
	/// </summary>
	public enum ControlType
	{
		/// <summary>
		/// The control ListBox
		/// </summary>
		ListBox = 6,
		/// <summary>
		/// The control ComboBox
		/// </summary>
		ComboBox = 5,
		/// <summary>
		/// The control EditBox
		/// </summary>
		EditBox = 4,
		/// <summary>
		/// The control RadioButton
		/// </summary>
		RadioButton = 3,
		/// <summary>
		/// The control CheckBox
		/// </summary>
		CheckBox = 2,
		/// <summary>
		/// The control PushButton
		/// </summary>
		PushButton = 1,
		/// <summary>
		/// The unknown control type
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// The control's signature
		/// </summary>
		Signature = 7
	}
}
