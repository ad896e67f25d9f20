/*
 * Two-byte error literal: byte 1 holds an error code, which GetValue casts to FORMULAERROR and
 * ToString maps to its display text.
 */
using Bytescout.Spreadsheet.Constants;

// Logical Error.
internal class ErrorToken : ValueToken
{
	public override string ToString()
	{
		// Seven codes have their own strings; every other byte value takes the default string.
		switch (data[offset + 1])
		{
			case 0:
				return StringTable3.GetString("D373AD6F66614E7A0DD12A78098EDC017AC48450EF3E7F0\0C8E05271E7CE11E8662E521CA4F500E03", 61004);

			case 7:
				return StringTable3.GetString("2ACD4CD6B39DD216B6AC3311DC88FF6523C46DC437BC6DE78\0E1F2B47E303484B2C4784A241AC516DB", 57443);

			case 15:
				return StringTable3.GetString("C1BCF9EBB45EDE034C88795810206E3DF6CB6B3BFA925C2E9\0D405742F7215F789D28A7F3611BE70166", 62263);

			case 23:
				return StringTable3.GetString("386F590968512F3631A4AD7FDE4A9794A56260072C8DA8CEB5\0C34DFDF460E14F4C653930E10FDF8C73", 60181);

			case 29:
				return StringTable3.GetString("71D6E8CBD49D333EDB0E650D0E4A95EE50E940180F0E832971\02BC64184C39FCF24A22AD81B3E27EEC6", 62687);

			case 36:
				return StringTable3.GetString("CE620D42A067816F350AC7738B58998181C3332B12ECD17BA\09EBF1FDE71C7A8C244F1F81A566ED3F54", 58511);

			case 42:
				return StringTable3.GetString("BB09B22E2A53B75F364ED51A19771A57E8C06799EA8D3864F\0B3AD0BD401ADA15DDE8FC7FF96E2EE96", 58074);

			default:
				return StringTable3.GetString("9DF3BFC4FECFF8EEB338D0E8146BDF798877807BC0DD641D\00945E71FE7D449F26E11ACC22A4D3AEEE8", 61772);
		}
	}

	internal override object GetValue()
	{
		// An enum cast does not check the value, so a byte with no matching member still comes
		// back as a FORMULAERROR.
		return (FORMULAERROR) data[offset + 1];
	}

	internal ErrorToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 2;
	}

	internal ErrorToken(byte code)
		: base(28)
	{

		size = 2;
		data = new byte[size];
		data[0] = 28;
		// The code is written unchecked, so any byte is accepted.
		data[1] = code;
	}
}
