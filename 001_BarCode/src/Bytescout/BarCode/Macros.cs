namespace Bytescout.BarCode
{
	/// <summary>
	/// The macros that stand for the control characters in values and captions.
	/// Their texts are hidden in this build: each one is a placeholder made from its name.
	/// </summary>
	public static class Macros
	{
		public const string Nul = "#Nul";
		public const string Soh = "#Soh";
		public const string Stx = "#Stx";
		public const string Etx = "#Etx";
		public const string Eot = "#Eot";
		public const string Enq = "#Enq";
		public const string Ack = "#Ack";
		public const string Bel = "#Bel";
		public const string Bs = "#Bs";
		public const string Tab = "#Tab";
		public const string Lf = "#Lf";
		public const string Vt = "#Vt";
		public const string Ff = "#Ff";
		public const string Cr = "#Cr";
		public const string So = "#So";
		public const string Si = "#Si";
		public const string Dle = "#Dle";
		public const string Dc1 = "#Dc1";
		public const string Dc2 = "#Dc2";
		public const string Dc3 = "#Dc3";
		public const string Dc4 = "#Dc4";
		public const string Nak = "#Nak";
		public const string Syn = "#Syn";
		public const string Etb = "#Etb";
		public const string Can = "#Can";
		public const string Em = "#Em";
		public const string Sub = "#Sub";
		public const string Esc = "#Esc";
		public const string Fs = "#Fs";
		public const string Gs = "#Gs";
		public const string Rs = "#Rs";
		public const string Us = "#Us";
	}
}
