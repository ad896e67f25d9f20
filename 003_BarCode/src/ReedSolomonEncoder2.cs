//
// Summary:
//     QR code galois field.
internal class ReedSolomonEncoder
{
    /// <summary>
    /// The field polynomial as a bit mask; its highest set bit gives the field's bit width.
    /// </summary>
    private int primitive;
    private int bitCount;
    private int fieldMax;
    private int[] logTable;
    private int[] expTable;

    public ReedSolomonEncoder(int primitive)
    {
        this.primitive = primitive;
        BuildTables();
    }

    private void BuildTables()
    {
        // The loop stops at the first power of two above primitive and then steps back one; for
        // example, 285 gives bitCount 8 and fieldMax 255.
        for (bitCount = 0; 1 << bitCount <= primitive; bitCount++)
        {
        }

        bitCount--;
        fieldMax = (1 << bitCount) - 1;
        logTable = new int[fieldMax + 1];
        expTable = new int[fieldMax + 1];
        int value = 1;
        // expTable[i] holds 2 to the i-th power in the field: each step shifts left, and a carry
        // into bit bitCount is reduced by XOR with the polynomial.
        for (int i = 0; i < fieldMax; i++)
        {
            expTable[i] = value;
            logTable[value] = i;
            value <<= 1;
            if ((value & (1 << bitCount)) != 0)
            {
                value ^= primitive;
            }
        }

        // Zero has no logarithm, so it is marked with -1 and callers skip zero before using
        // logTable.
        logTable[0] = -1;
    }

    /// <summary>
    /// Multiplies out degree factors (x + a^power)(x + a^(power+1))..., where a is 2, and stores
    /// the coefficients lowest power first; degree 2 with power 1 gives a^3, a + a^2, 1.
    /// </summary>
    private int[] BuildGenerator(int degree, int power)
    {
        int[] generator = new int[degree + 1];
        generator[0] = 1;
        for (int i = 1; i < generator.Length; i++)
        {
            generator[i] = 1;
            for (int j = i - 1; j > 0; j--)
            {
                if (generator[j] != 0)
                {
                    generator[j] = expTable[(logTable[generator[j]] + power) % fieldMax];
                }

                generator[j] ^= generator[j - 1];
            }

            generator[0] = expTable[(logTable[generator[0]] + power) % fieldMax];
            power++;
        }

        return generator;
    }

    /// <summary>
    /// Feeds the data bytes first to last through a shift register that divides by the generator;
    /// remainder[eccCount - 1] holds the highest-degree term. eccCount must be at least 1, and each
    /// byte must fit in the field for the table lookups.
    /// </summary>
    public int[] ComputeRemainder(byte[] data, int eccCount)
    {
        int[] generator = BuildGenerator(eccCount, 1);
        int[] remainder = new int[eccCount];
        for (int i = 0; i != data.Length; i++)
        {
            int factor = remainder[eccCount - 1] ^ data[i];
            for (int j = eccCount - 1; j > 0; j--)
            {
                // Skipping zero avoids using the -1 log entry.
                if (factor != 0 && generator[j] != 0)
                {
                    remainder[j] = remainder[j - 1] ^ expTable[(logTable[factor] + logTable[generator[j]]) % fieldMax];
                }
                else
                {
                    remainder[j] = remainder[j - 1];
                }
            }

            if (factor != 0 && generator[0] != 0)
            {
                remainder[0] = expTable[(logTable[factor] + logTable[generator[0]]) % fieldMax];
            }
            else
            {
                remainder[0] = 0;
            }
        }

        return remainder;
    }
}
