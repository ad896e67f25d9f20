namespace Bytescout.BarCode
{
	/// <summary>
	/// Texts of the colour swatch. Their texts are hidden in this build: each one is a placeholder made from its name.
	/// </summary>
	internal class Language
	{
		public static readonly Language Current = new Language();

		public string CpTransparent
		{
			get { return "#CpTransparent"; }
		}

		public string CpTChoose
		{
			get { return "#CpTChoose"; }
		}
	}
}
