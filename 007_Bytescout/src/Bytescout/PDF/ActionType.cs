namespace Bytescout.PDF
{
	/// <summary>
	/// The action type.
	/// </summary>
	public enum ActionType
	{
		GoTo = 0,
		GoToRemote = 1,
		GoToEmbedded = 2,
		Launch = 3,
		Thread = 4,
		URI = 5,
		Sound = 6,
		Movie = 7,
		Hide = 8,
		Named = 9,
		SubmitForm = 10,
		ResetForm = 11,
		ImportData = 12,
		JavaScript = 13,
		SetOCGState = 14,
		Rendition = 15,
		Transition = 16,
		GoTo3DView = 17,
	}
}
