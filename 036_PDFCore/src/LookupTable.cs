/*
 * Loads a fixed number of square ushort tables from an embedded resource into one shared instance
 * and hands out a table by its odd size. The binary layout is a UInt16 size followed by size times
 * size UInt16 values in row order, repeated for each table; ConvertTextToBinary writes that layout
 * from a text file. Initialize must run before GetTable.
 */
using System;
using System.IO;
using System.Reflection;

internal class LookupTable
{
	private readonly ushort[][][] tables = new ushort[TableCount][][];
	private static LookupTable instance;
	private const int FirstSize = 7;
	private const int LastSize = 47;
	private const int TableCount = 21;
	private LookupTable(string folder)
	{
		Assembly assembly = Assembly.GetExecutingAssembly();
		string resourceName = null;
		// Uses the first manifest resource whose name ends with folder, by ordinal comparison.
		foreach (string i in assembly.GetManifestResourceNames())
		{
			if (i.EndsWith(folder, StringComparison.Ordinal))
			{
				resourceName = i;
				break;
			}
		}
		Stream stream = assembly.GetManifestResourceStream(resourceName);
		if (stream == null)
		{
			throw new Exception("Could not read embedded qr-tables file");
		}
		BinaryReader binaryReader = new BinaryReader(stream);
		for (int i = 0; i < TableCount; i++)
		{
			// Each table is square, so its count gives both dimensions.
			int count = binaryReader.ReadUInt16();
			tables[i] = new ushort[count][];

			for (int j = 0; j < count; j++)
			{
				tables[i][j] = new ushort[count];
				for (int k = 0; k < count; k++)
				{
					tables[i][j][k] = binaryReader.ReadUInt16();
				}
			}
		}
	}

	public static void Initialize(string folder)
	{
		if (instance == null)
		{
			// Only the first call loads; later calls ignore their folder.
			instance = new LookupTable(folder); 
		}
	}

	public static ushort[][] GetTable(int rows, int columns)
	{
		if (rows != columns)
		{
			return null;
		}
		if (rows % 2 != 1)
		{
			return null;
		}
		// Sizes map two apart: 7 gives table 0, 9 gives table 1, and so on up to 47 for table 20;
		// even or non-square sizes return null.
		return instance.tables[(rows - FirstSize) / 2];
	}

	public static void ConvertTextToBinary(string txtfile, string newfile)
	{
		FileStream txtstream = new FileStream(txtfile, FileMode.Open);
		StreamReader txt = new StreamReader(txtstream);
		short[][][] table = new short[TableCount][][];
		for (int n = 0; n < TableCount; n++)
		{
			int size = int.Parse(txt.ReadLine());
			table[n] = new short[size][];
			for (int i = 0; i < size; i++)
			{
				table[n][i] = new short[size];
			}
			// Text rows are stored bottom-up: the first line after the size fills the last row.
			for (int j = size-1; j >= 0; j--)
			{
				string line = txt.ReadLine();
				string[] values = line.Split(' ');
				for (int i = 0; i < size; i++)
				{
					table[n][j][i] = short.Parse(values[i]);
				}
			}
		}
		FileStream binfile = new FileStream(newfile, FileMode.Create);
		BinaryWriter bin = new BinaryWriter(binfile);
		for (int n = 0; n < TableCount; n++)
		{
			// Values are written as Int16 and read back as UInt16, so their bit patterns are
			// preserved.
			short count = (short)table[n].Length;
			bin.Write(count);
			for (int j = 0; j < count; j++)
			{
				for (int i = 0; i < count; i++)
				{
					bin.Write(table[n][j][i]);
				}
			}
		}
		bin.Flush();
		binfile.Close();
	}
}
