/*
 * Corrects errors and erasures in a block of codewords over the field of integers mod 929, using 3
 * as the generator whose powers and logs the static constructor tabulates. Correct computes
 * syndromes, seeds a locator polynomial with the erasures, extends it with a Berlekamp–Massey
 * loop, finds its roots by trying powers of 3 in turn, and then gets each error value from an
 * evaluator polynomial by Forney's formula. Several polynomials are held as logs, with A0 marking
 * a zero coefficient. The repaired codewords are left in correcteddata, and the share of check
 * words left unused is returned as confidence.
 */
using System;

namespace BarcodeReader.Core.PDF417
{
    internal class ReedSolomon
    {
        private const int Gprime = 929;
        /// <summary>
        /// 928, the count of nonzero field elements: the exponent modulus and also the log stored
        /// for zero, since real logs run from 0 to 927.
        /// </summary>
        private const int A0 = 928;
        private static readonly int[] Exp;
        private static readonly int[] Log;
        /// <summary>
        /// Result of Correct; replaced by each call that passes the erasure-count check.
        /// </summary>
        public int[] correcteddata;

        static ReedSolomon()
        {
            Exp = new int[1024];
            Log = new int[1024];

            int power;
            int value = 1;
            Log[1] = A0;

            // Exp[p] = 3^p mod 929, e.g. Exp[6] = 729 and Exp[7] = 2187 mod 929 = 329. Log inverts
            // each value reached; Log[1] ends as 0 because power 0 overwrites the A0 set above.
            for (power = 0; power < A0; power++)
            {
                Exp[power] = value;

                if (value < Gprime)
                {
                    if (power != A0)
                    {
                        Log[value] = power;
                    }
                }
                else
                {
                    throw new Exception("Internal error: powers of 3 calculation");
                }
                value = (value * 3) % Gprime;
            }
            // Zero and 929 both map to the zero marker, and Exp[928] = 1 matches 3^928 = 1 for
            // lookups whose exponent was not reduced.
            Log[0] = A0;
            Exp[A0] = 1;
            Log[Gprime] = A0;
        }

        /// <summary>
        /// Reduces an exponent modulo 928, the order of 3; callers add 928 where a difference could
        /// go negative.
        /// </summary>
        private static int Modulo(int x)
        {
            return x % A0;
        }

        /// <summary>
        /// data holds every codeword, check words included; erasurePositions are indexes into data;
        /// errorCorrWordCount is the number of check words. A false return after confidence is set
        /// can leave it nonzero.
        /// </summary>
        public bool Correct(int[] data, int[] erasurePositions, int errorCorrWordCount, out float confidence)
        {
            confidence = 0;

            // More erasures than check words cannot be solved, so this returns before
            // correcteddata is touched.
            if (erasurePositions.Length > errorCorrWordCount)
            {
                return false;
            }

            correcteddata = new int[data.Length];
            Array.Copy(data, correcteddata, data.Length);

            int erCount = erasurePositions.Length;
            int dataLength = data.Length;
            int term;

            int[] lambda = new int[2049];
            int[] syndromes = new int[2049];
            int[] newLambda = new int[2049];
            int[] bPoly = new int[2049];
            int[] omega = new int[2049];
            int[] roots = new int[2048];
            int[] reg = new int[2049];
            int[] locations = new int[2048];

            int degLambda;
            int nonZero;
            int prim;
            int discrepancy;
            int step;
            int m;
            int count;
            int i;
            int erIndex;

            for (erIndex = 0; erIndex < erCount; erIndex++)
            {
                // Rewrites the caller's array in place: index e becomes dataLength - e, its
                // 1-based position from the last codeword, e.g. index 7 of 10 becomes 3. The root
                // search reports positions in the same form.
                erasurePositions[erIndex] = dataLength - erasurePositions[erIndex];
            }

            for (count = 1; count <= errorCorrWordCount; count++)
            {
                syndromes[count] = 0;
            }

            int pos;
            int sIndex;
            // Syndrome s sums c·3^(s·pos) with pos counted from the end, taken as Exp of log(c) +
            // s·pos. Codewords of zero or below count as zero and are stored as 0.
            for (pos = 1; pos <= dataLength; pos++)
            {
                if (correcteddata[dataLength - pos] <= 0)
                {
                    correcteddata[dataLength - pos] = 0;
                    continue;
                }

                term = Log[correcteddata[dataLength - pos]];

                for (sIndex = 1; sIndex <= errorCorrWordCount; sIndex++)
                {
                    syndromes[sIndex] = (syndromes[sIndex] + Exp[Modulo(term + (sIndex * pos))]) % Gprime;
                }
            }

            nonZero = 0;
            for (step = 1; step <= errorCorrWordCount; step++)
            {
                if (syndromes[step] != 0)
                {
                    nonZero++;
                }

                syndromes[step] = Log[syndromes[step]];
            }
            // All syndromes zero: the block is returned unchanged apart from that clamping, with
            // full confidence.
            if (nonZero == 0)
            {
                confidence = 1;
                return true;
            }

            degLambda = erCount;
            prim = 1;
            for (count = errorCorrWordCount - 1; count >= 0; count--)
            {
                lambda[count + 1] = 0;
            }
            lambda[0] = 1;
            int j;
            int k;

            // Builds the erasure locator as the product of (1 + 3^e·x) over converted positions e,
            // updating from the top down so each coefficient reads the previous lambda[i-1].
            if (erCount > 0)
            {
                lambda[1] = Exp[Modulo(prim * erasurePositions[0])];

                for (j = 1; j < erCount; j++)
                {
                    k = Modulo(prim * erasurePositions[j]);

                    for (i = j + 1; i > 0; i--)
                    {
                        term = Log[lambda[i - 1]];
                        if (term != A0)
                        {
                            lambda[i] = (lambda[i] + Exp[Modulo(k + term)]) % Gprime;
                        }
                    }
                }
            }

            for (i = 0; i < (errorCorrWordCount + 1); i++)
            {
                bPoly[i] = Log[lambda[i]];
            }

            step = erCount;
            // The erasures already fix erCount degrees, so the iterations cover only steps
            // erCount+1 to errorCorrWordCount.
            while ((step = step + 1) <= errorCorrWordCount)
            {
                discrepancy = 0;

                // Sums lambda[m]·S[step-m], adding terms for odd m and subtracting them for even
                // m.
                for (m = 0; m < step; m++)
                {
                    if ((lambda[m] != 0) && (syndromes[step - m] != A0))
                    {
                        if ((m % 2) == 1)
                        {
                            discrepancy = (discrepancy + Exp[Modulo(Log[lambda[m]] + syndromes[step - m])]) % Gprime;
                        }
                        else
                        {
                            discrepancy = (discrepancy + Gprime - Exp[Modulo(Log[lambda[m]] + syndromes[step - m])]) % Gprime;
                        }
                    }
                }

                discrepancy = Log[discrepancy];
                // When the discrepancy is zero, lambda is unchanged and B is multiplied by x,
                // which shifts it up one degree. The coefficients are kept with alternating signs, so
                // a shift also negates each one: adding A0 / 2 to a log multiplies by 3^464 = -1.
                if (discrepancy == A0)
                {
                    for (i = errorCorrWordCount - 1; i >= 0; i--)
                    {
                        bPoly[i + 1] = bPoly[i] == A0 ? A0 : Modulo(bPoly[i] + A0 / 2);
                    }

                    bPoly[0] = A0;
                    continue;
                }

                // New lambda = lambda + discrepancy·x·B, with lambda in plain form and B in logs.
                newLambda[0] = lambda[0];
                for (i = 0; i < errorCorrWordCount; i++)
                {
                    if (bPoly[i] != A0)
                    {
                        newLambda[i + 1] = (lambda[i + 1] + Exp[Modulo(discrepancy + bPoly[i])]) % Gprime;
                    }
                    else
                    {
                        newLambda[i + 1] = lambda[i + 1];
                    }
                }

                // Length-change test, shifted by erCount: when it holds the degree estimate grows
                // and B becomes old lambda divided by the discrepancy (log subtraction with 928
                // added); otherwise B is only shifted as above.
                if ((2 * degLambda) <= (step + erCount - 1))
                {
                    degLambda = step + erCount - degLambda;
                    for (i = 0; i <= errorCorrWordCount; i++)
                    {
                        bPoly[i] = (lambda[i] != 0) ? Modulo((Log[lambda[i]] - discrepancy) + Gprime - 1) : A0;

                    }
                }
                else
                {
                    for (i = errorCorrWordCount - 1; i >= 0; i--)
                    {
                        bPoly[i + 1] = bPoly[i] == A0 ? A0 : Modulo(bPoly[i] + A0 / 2);
                    }
                    bPoly[0] = A0;
                }

                for (i = errorCorrWordCount + 1 - 1; i >= 0; i--)
                {
                    lambda[i] = newLambda[i];
                }
            }

            // The final locator goes to log form; its degree is the number of positions it claims.
            degLambda = 0;
            for (i = 0; i < (errorCorrWordCount + 1); i++)
            {
                lambda[i] = Log[lambda[i]];
                if (lambda[i] != A0)
                {
                    degLambda = i;
                }
            }

            // reg[coef] gains coef on each candidate pass, so on pass c it holds log(lambda_coef)
            // + coef·c.
            for (i = errorCorrWordCount - 1; i >= 0; i--)
            {
                reg[i + 1] = lambda[i + 1];
            }

            count = 0;
            int tally = 0;

            // Chien search: for c from 1 to 929, tests whether 1 - λ1·3^c + λ2·3^(2c) - ... is
            // zero. A root at c marks position 928 - c, so c = 925 gives position 3, index
            // dataLength - 3.
            for (int candidate = 1, cycle = dataLength - 1; candidate <= Gprime; candidate++)
            {
                int sum = 1;

                for (int coef = degLambda; coef > 0; coef--)
                {
                    if (reg[coef] != A0)
                    {
                        reg[coef] = Modulo(reg[coef] + coef);

                        // With one coefficient the sum 1 - λ1·3^c is zero exactly when that power
                        // equals 1.
                        if (degLambda != 1)
                        {
                            if ((coef % 2) == 0)
                            {
                                sum = (sum + Exp[reg[coef]]) % Gprime;
                            }
                            else
                            {
                                sum = (sum + Gprime - Exp[reg[coef]]) % Gprime;
                            }
                        }
                        else
                        {
                            sum = Exp[reg[coef]] % Gprime;
                            if (sum == 1)
                            {
                                sum--;
                            }
                        }
                    }
                }

                if (sum == 0)
                {
                    roots[count] = candidate;
                    locations[count] = A0 - candidate;

                    // More roots than check words, or a position beyond the block, rejects the
                    // locator.
                    if (count < errorCorrWordCount)
                    {
                        count++;
                    }
                    else
                    {
                        return false;
                    }

                    if (locations[count - 1] <= dataLength)
                    {
                        int loc = locations[count - 1];
                        // tally counts roots that match a declared erasure.
                        foreach (int erasure in erasurePositions)
                        {
                            if (loc == erasure)
                            {
                                tally++;
                                break;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                if (cycle == 0)
                {
                    cycle = dataLength - 1;
                }
                else
                {
                    cycle--;
                }

                // No more roots than the degree can exist, so the search stops here.
                if (count >= degLambda)
                {
                    break;
                }
            }

            // Fewer roots than the degree means the locator does not split into positions in the
            // block.
            if (degLambda != count)
            {
                return false;
            }

            // Every erasure must be a root. With tally equal to erCount, the last test only
            // requires count to stay below errorCorrWordCount.
            if (erCount > 0)
            {
                if (count < erCount)
                {
                    return false;
                }
                if (tally != erCount)
                {
                    return false;
                }
                if ((count + (erCount - tally)) > (errorCorrWordCount - 1))
                {
                    return false;
                }
            }

            // E.g. 8 check words and 2 roots give 6/8 = 0.75; using every check word gives 0,
            // treated as failure.
            confidence = (float)(errorCorrWordCount - count) / (float)errorCorrWordCount;
            if (confidence == 0)
            {
                return false;
            }
            tally = 0;

            // Evaluator omega = S·lambda truncated below degree errorCorrWordCount, coefficient k
            // being the signed sum of lambda[j]·S[k+1-j], stored as logs; tally is reused as
            // omega's highest nonzero index.
            for (k = 0; k < errorCorrWordCount; k++)
            {
                term = 0;

                for (j = (degLambda < k) ? degLambda : k; j >= 0; j--)
                {
                    if ((syndromes[k + 1 - j] != A0) && (lambda[j] != A0))
                    {
                        if ((j % 2) == 1)
                        {
                            term = (term + Gprime - Exp[Modulo(syndromes[k + 1 - j] + lambda[j])]) % Gprime;
                        }
                        else
                        {
                            term = (term + Exp[Modulo(syndromes[k + 1 - j] + lambda[j])]) % Gprime;
                        }
                    }
                }

                if (term != 0)
                {
                    tally = k;
                }

                omega[k] = Log[term];
            }

            omega[errorCorrWordCount] = A0;

            // Forney step: the numerator evaluates omega with powers (i+1)·c at root c, and the
            // denominator multiplies, through logs, the factors for the other roots.
            for (int rootIndex = count - 1; rootIndex >= 0; rootIndex--)
            {
                int numerator = 0;

                for (int omegaIndex = tally; omegaIndex >= 0; omegaIndex--)
                {
                    if (omega[omegaIndex] != A0)
                    {
                        numerator = (numerator + Exp[Modulo(omega[omegaIndex] + ((omegaIndex + 1) * roots[rootIndex]))]) % Gprime;
                    }
                }

                int denominator = 1;
                for (int other = 0; other < count; other++)
                {
                    if (other != rootIndex)
                    {
                        // 930 is 929 + 1, so this is 1 - 3^(c - c') reduced into range.
                        term = (930 - Exp[Modulo(A0 - roots[other] + roots[rootIndex])]) % Gprime;
                        denominator = Exp[Modulo(Log[denominator] + Log[term])];
                    }
                }

                if (denominator == 0)
                {
                    count = -1;
                    return false;
                }

                // Division by log subtraction; Log[1] is 0 and the 928 keeps the exponent
                // non-negative.
                int errorValue = Exp[Modulo(Log[numerator] + Log[1] + Gprime - 1 - Log[denominator])] % Gprime;
                // Only a nonzero numerator and a position inside the block change data; position 0
                // would give index dataLength, which the inner check skips. The error value is
                // subtracted mod 929.
                if ((numerator != 0) && (locations[rootIndex] < (dataLength + 1)))
                {
                    int location = -1;
                    location = dataLength - locations[rootIndex];

                    if (location < dataLength)
                    {
                        int val = (correcteddata[location] + Gprime - errorValue) % Gprime;
                        correcteddata[location] = val;
                    }
                }
            }

            return true;
        }
    }
}
