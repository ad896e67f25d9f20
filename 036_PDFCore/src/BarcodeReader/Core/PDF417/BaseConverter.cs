/*
 * Converts a number held as digits in one base into its digits in another base, returned as bytes,
 * with the least significant digit first on both sides. result accumulates the sum of
 * inNumber[i]·fromBase^i, while power holds fromBase^i already written in toBase digits, so every
 * addition and multiplication works digit by digit with carries. High zero digits are trimmed, so
 * an all-zero input yields an empty array.
 */
using System;

namespace BarcodeReader.Core.PDF417
{
    internal class BaseConverter
    {
        public static byte[] Convert(int fromBase, int toBase, int[] inNumber)
        {
            if (inNumber == null || inNumber.Length == 0)
            {
                throw new Exception("Input is empty");
            }

            foreach (int digit in inNumber)
            {
                if (digit >= fromBase)
                {
                    throw new Exception("Invalid digit encountered");
                }
            }

            int length = inNumber.Length;
            // Estimates the output digit count. For two base-10 digits going to base 2 this is
            // (int)(2·3.32+1) = 7; the 10 spare slots give room for carries written past
            // outLength.
            int outLength = (int)((length * (Math.Log(fromBase) / Math.Log(toBase))) + 1);
            int[] power = new int[outLength + 10];
            int[] result = new int[outLength + 10];

            power[0] = 1;

            int powerValue;
            int value, carry, powerCarry;
            int i, j, index;
            // Trace for {3,1} in base 10 (that is 13) to base 2: the first digit leaves result
            // {1,1}, power becomes 10 = {0,1,0,1}, and adding it gives {1,2,0,1}, carried to
            // {1,0,1,1} = 1+4+8.
            for (i = 0; i < length; i++)
            {
                for (j = 0; j < outLength; j++)
                {
                    result[j] += power[j] * inNumber[i];
                    value = result[j];
                    index = j;
                    // Moves carries upward until the digit is below toBase; the body runs at least
                    // once, adding a zero carry when none is due.
                    do
                    {
                        carry = value / toBase;
                        result[index] = value - (carry * toBase);
                        index++;
                        result[index] += carry;
                        value = result[index];
                    }
                    while (value >= toBase);
                }

                for (j = 0; j < outLength; j++)
                {
                    power[j] *= fromBase;
                }

                for (j = 0; j < outLength; j++)
                {
                    powerValue = power[j];
                    index = j;
                    do
                    {
                        powerCarry = powerValue / toBase;
                        power[index] = powerValue - (powerCarry * toBase);
                        index++;
                        power[index] += powerCarry;
                        powerValue = power[index];
                    }
                    while (powerValue >= toBase);
                }
            }

            // If no digit is nonzero, i ends at -1 and the increment gives length 0.
            for (i = outLength - 1; i >= 0; i--)
            {
                if (result[i] != 0)
                {
                    break;
                }
            }
            i++;

            var output = new byte[i];
            for (j = 0; j < i; j++)
                output[j] = (byte)result[j];

            return output;
        }
    }
}
