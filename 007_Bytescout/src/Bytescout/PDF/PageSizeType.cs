/*
 * Names nineteen page sizes, each with a distinct integer code from 0 to 18.
 */
namespace Bytescout.PDF
{
	/// <summary>
	/// The page size type
	/// </summary>
	public enum PageSizeType
	{
		/// <summary>
		/// The hex values 0x12, 0x11 and 0x10 equal 18, 17 and 16.
		/// </summary>
		Env11 = 0x12,
		Env10 = 0x11,
		Env9 = 0x10,
		EnvMonarch = 15,
		EnvDL = 14,
		EnvC6 = 13,
		EnvB5 = 12,
		EnvB4 = 11,
		Executive = 10,
		Folio = 9,
		A5 = 8,
		B4 = 7,
		_8x11_ = 6,
		C5 = 5,
		B5 = 4,
		Legal = 3,
		A3 = 2,
		A4 = 1,
		Letter = 0
	}
}
