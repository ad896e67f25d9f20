/*
 * Names the preset textures for autoshape fills as byte values starting at 1.
 */
namespace Bytescout.Spreadsheet.MSODrawing
{
	using Structures;
    /// <summary>
	/// Preset fill texture used to fill autoshapes
	/// </summary>
	public enum PresetTexture : byte
	{
		/// <summary>
		/// Custom
		/// </summary>
		Mixed = 1,
		/// <summary>
		/// The built-in textures run from 2 to 25, and no member has 0, so a default value matches
		/// no name.
		/// </summary>
		Bouquet = 2,
		Canvas = 3,
		Denim = 4,
		Granite = 5,
		MediumWood = 6,
		Oak = 7,
		Papyrus = 8,
		PinkTissuePaper = 9,
		RecycledPaper = 10,
		Stationery = 11,
		WaterDroplets = 12,
		WovenMat = 13,
		BlueTissuePaper = 14,
		BrownMarble = 15,
		Cork = 16,
		FishFossil = 17,
		GreenMarble = 18,
		Newsprint = 19,
		PaperBag = 20,
		Parchment = 21,
		PurpleMesh = 22,
		Sand = 23,
		Walnut = 24,
		WhiteMarble = 25
	}
}
