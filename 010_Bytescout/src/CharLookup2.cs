/// <summary>
/// Maps each UTF-16 char to an integer code through a fixed table that the static constructor fills
/// once and Lookup reads. The table has a slot for every possible char value, so Lookup needs no
/// bounds check, and any char that is never assigned maps to 0. Several chars share one code, so
/// the mapping is many-to-one and cannot be reversed.
/// </summary>
internal class CharLookup2 : CharLookupBase
{
	/// <summary>
	/// One slot for each char value from 0 through 65535; a ushort holds every assigned code,
	/// including the values above 255.
	/// </summary>
	private static readonly ushort[] table;

	static CharLookup2 ()
	{
		// A new ushort array starts all zero, so 0 is the result for every index that the
		// assignments below leave out.
		table = new ushort[65536];
		// A char literal on the right is stored as its numeric value, so 'A' stores 65 and
		// Lookup((char)97) returns 65.
		table[97] = 'A';
		table[98] = 'B';
		table[99] = 'C';
		table[100] = 1536;
		table[101] = 'D';
		table[102] = 1537;
		table[103] = 'E';
		table[104] = 'F';
		table[105] = 'G';
		table[106] = 'H';
		table[107] = 'I';
		table[108] = '1';
		table[109] = 'J';
		table[110] = 'K';
		table[111] = '7';
		table[112] = 'L';
		table[113] = '8';
		table[114] = 'M';
		table[115] = 'N';
		table[116] = '4';
		table[117] = '5';
		table[118] = 'O';
		table[119] = 'P';
		table[120] = 'Q';
		table[121] = '9';
		table[122] = 'R';
		table[32] = 'S';
		table[124] = 'S';
		table[125] = 'S';
		table[43] = 'S';
		table[60] = 'S';
		table[62] = 'S';
		table[61] = 'S';
		table[63] = '2';
		table[64] = '3';
		table[13] = 'S';
		table[10] = 'S';
		// Index 32 is written again here and at the end with the value it already holds, so the
		// result is unchanged.
		table[32] = 'S';
		table[9] = 'S';
		table[39] = 'S';
		table[65] = '6';
		table[91] = '6';
		table[38] = 'T';
		table[45] = 'U';
		table[36] = 'S';
		// Indices above 255 are set one by one, and any index above 255 that is not named here
		// stays 0.
		table[8364] = 1536;
		table[8218] = 1536;
		table[402] = 1536;
		table[8222] = 1536;
		table[8230] = 1536;
		table[8224] = 1536;
		table[8225] = 1536;
		table[710] = 1536;
		table[8240] = 1536;
		table[352] = 1536;
		table[8249] = 1536;
		table[338] = 1536;
		table[8216] = 1538;
		table[8217] = 1539;
		table[8220] = 1540;
		table[8221] = 1541;
		table[8226] = 1536;
		table[8211] = 1536;
		table[8212] = 1536;
		table[732] = 1536;
		table[8482] = '`';
		table[353] = 1536;
		table[8250] = 1536;
		table[339] = 1536;
		table[376] = 1536;
		// From here through index 255 every index gets a code, and many neighbouring indices share
		// the same one.
		table[160] = 'P';
		table[161] = 7745;
		table[162] = 7746;
		table[163] = 7747;
		table[164] = 7749;
		table[165] = 7750;
		table[166] = 7746;
		table[167] = 7751;
		table[168] = '@';
		table[169] = 7752;
		table[170] = 7753;
		table[171] = 7733;
		table[172] = '\u001a';
		table[173] = 'S';
		table[174] = 7754;
		table[175] = 1536;
		table[176] = '\u001e';
		table[177] = 7755;
		table[178] = 7756;
		table[179] = 7757;
		table[180] = '\b';
		table[181] = 7758;
		table[182] = 7760;
		table[183] = ' ';
		table[184] = '\u0018';
		table[185] = 7761;
		table[186] = 7753;
		table[187] = 7740;
		table[188] = 7762;
		table[189] = 7763;
		table[190] = 7764;
		table[191] = 7765;
		table[192] = 7765;
		table[193] = 7768;
		table[194] = 7765;
		table[195] = 7770;
		table[196] = 7765;
		table[197] = 7772;
		table[198] = 7773;
		table[199] = 'B';
		table[200] = '>';
		table[201] = '>';
		table[202] = '>';
		table[203] = '>';
		table[204] = '9';
		table[205] = '9';
		table[206] = '9';
		table[207] = '9';
		table[208] = '\u001c';
		table[209] = '=';
		table[210] = '<';
		table[211] = '<';
		table[212] = '<';
		table[213] = '<';
		table[214] = '<';
		table[215] = '!';
		table[216] = '<';
		table[217] = ';';
		table[218] = ';';
		table[219] = ';';
		table[220] = ';';
		table[221] = ':';
		table[222] = 7777;
		table[223] = 7786;
		table[224] = 'Q';
		table[225] = 'Q';
		table[226] = 'Q';
		table[227] = 'Q';
		table[228] = 'Q';
		table[229] = 'Q';
		table[230] = '/';
		table[231] = 'I';
		table[232] = 'P';
		table[233] = 'P';
		table[234] = 'P';
		table[235] = 'P';
		table[236] = '0';
		table[237] = '0';
		table[238] = '0';
		table[239] = '0';
		table[240] = '\u001b';
		table[241] = '-';
		table[242] = '*';
		table[243] = '*';
		table[244] = '*';
		table[245] = '*';
		table[246] = '*';
		table[247] = '(';
		table[248] = '(';
		table[249] = '&';
		table[250] = '&';
		table[251] = '&';
		table[252] = '&';
		table[253] = '$';
		table[254] = '\u001b';
		table[255] = '#';
		table[32] = 'S';
	}

	/// <summary>
	/// Casting the char to int gives an index from 0 to 65535, which is always inside the table;
	/// the ushort widens to int without a sign change, so results are also 0 to 65535.
	/// </summary>
	public int Lookup (char c)
	{
		return table[(int)c];
	}

	/// <summary>
	/// Instances hold no state of their own, so every instance reads the same shared table.
	/// </summary>
	public CharLookup2 ()
	{
	}
}
