/*
 * Checks a user name and serial against product id 12185. Validate fills a new instance and calls
 * VerifyKey. VerifyKey strips the dashes from the serial, XORs the hex body with its last four
 * digits and reads a product code, a flag byte and a revision from fixed offsets. It then compares
 * the first eight digits with a checksum of the owner text. As side effects it overwrites key and
 * fills flags, revision and Flag0 to Flag7, and any parse error yields false.
 */
using System;

internal class SerialKey
{
	private byte flags;

	private byte revision;

	private string company;

	private string email;

	private string name;

	private short productId;

	private string key;

	public bool Flag0;

	public bool Flag1;

	public bool Flag2;

	public bool Flag3;

	public bool Flag4;

	public bool Flag5;

	public bool Flag6;

	public bool Flag7;

	public static bool Validate(string userName, string serial)
	{
		if (string.IsNullOrEmpty(userName))
		{
			return false;
		}
		if (string.IsNullOrEmpty(serial))
		{
			return false;
		}
		SerialKey serialKey = new SerialKey();
		serialKey.ProductId = 12185;
		serialKey.Name = userName;
		serialKey.Key = serial;
		return serialKey.VerifyKey();
	}

	public byte Revision
	{
		get
		{
			return this.revision;
		}
		set
		{
			// Values of 16 and above clamp to 15, so 20 becomes 15.
			if (value >= 16)
			{
				this.revision = 15;
				return;
			}
			this.revision = value;
		}
	}

	public string Company
	{
		get
		{
			return this.company;
		}
		set
		{
			this.company = value;
		}
	}

	public string Email
	{
		get
		{
			return this.email;
		}
		set
		{
			this.email = value;
		}
	}

	public string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			this.name = value;
		}
	}

	public short ProductId
	{
		get
		{
			return this.productId;
		}
		set
		{
			this.productId = value;
		}
	}

	public string Key
	{
		get
		{
			return this.key;
		}
		set
		{
			this.key = value;
		}
	}

	public bool VerifyKey()
	{
		bool result = false;
		string part = "";
		if (this.key == null)
		{
			return false;
		}
		if (this.key.Length < 30 || this.key.IndexOf("-") == -1)
		{
			return false;
		}
		// The key must hold at least one dash. Because key is overwritten with the dash-free text,
		// a second VerifyKey on the same instance fails this check.
		this.key = this.key.Remove(this.key.IndexOf("-"), "-".Length);
		string body = this.key;
		this.key = "";
		try
		{
			for (int i = 0; i < body.Length; i++)
			{
				if (body[i] != '-')
				{
					this.key += body[i];
				}
			}
			// The last four hex digits form the mask. Body digit j is XORed with mask digit j mod
			// 4, so body digit 4 pairs with mask digit 0.
			string mask = this.key.Substring(this.key.Length - 4, 4);
			body = this.key.Substring(0, this.key.Length - 4);
			int j = 0;
			while (j < body.Length)
			{
				for (int k = 0; k < mask.Length; k++)
				{
					char c = body[j];
					int bodyDigit = int.Parse(c.ToString(), System.Globalization.NumberStyles.HexNumber);
					char c2 = mask[k];
					int maskDigit = int.Parse(c2.ToString(), System.Globalization.NumberStyles.HexNumber);
					// A XOR of two hex digits is 0 to 15, so it formats to one character and the
					// body keeps its length.
					part = string.Format("{0:X}", bodyDigit ^ maskDigit);
					body = body.Remove(j, 1);
					body = body.Insert(j, part);
					j++;
					if (j >= body.Length)
					{
						break;
					}
				}
			}
			// The decoded body layout is: digits 0-7 checksum, 8 revision, 9-10 flags, 11-14
			// product code.
			part = body.Substring(11, 4);
			char c3 = part[0];
			ushort productCode = (ushort)(int.Parse(c3.ToString(), System.Globalization.NumberStyles.HexNumber) * 4096 + int.Parse(part[1].ToString(), System.Globalization.NumberStyles.HexNumber) * 256 + int.Parse(part[2].ToString(), System.Globalization.NumberStyles.HexNumber) * 16 + int.Parse(part[3].ToString(), System.Globalization.NumberStyles.HexNumber));
			part = body.Substring(9, 2);
			this.flags = (byte)(int.Parse(part[0].ToString(), System.Globalization.NumberStyles.HexNumber) * 16 + int.Parse(part[1].ToString(), System.Globalization.NumberStyles.HexNumber));
			this.Flag7 = ((this.flags >> 7 & 1) == 1);
			this.Flag6 = ((this.flags >> 6 & 1) == 1);
			this.Flag5 = ((this.flags >> 5 & 1) == 1);
			this.Flag4 = ((this.flags >> 4 & 1) == 1);
			this.Flag3 = ((this.flags >> 3 & 1) == 1);
			this.Flag2 = ((this.flags >> 2 & 1) == 1);
			this.Flag1 = ((this.flags >> 1 & 1) == 1);
			this.Flag0 = ((this.flags & 1) == 1);
			part = body.Substring(8, 1);
			this.revision = (byte)int.Parse(part[0].ToString(), System.Globalization.NumberStyles.HexNumber);
			// Characters at or below space are dropped before checksumming, and a null part adds
			// nothing.
			string owner = this.name + this.company + this.email;
			part = "";
			for (int l = 0; l < owner.Length; l++)
			{
				if (owner[l] > ' ')
				{
					part += owner[l];
				}
			}
			ChecksumCalculator calculator = new ChecksumCalculator();
			uint checksum = (uint)calculator.ms(part);
			part = string.Format("{0:X}", checksum);
			body = body.Remove(8, body.Length - 8);
			body = body.ToUpper();
			part = part.ToUpper();
			// Both the checksum text and the product code must match.
			result = (part == body && productCode == this.productId);
		}
		catch
		{
			// Bad hex or a body shorter than 15 digits throws here and counts as invalid.
			return false;
		}
		return result;
	}
}
