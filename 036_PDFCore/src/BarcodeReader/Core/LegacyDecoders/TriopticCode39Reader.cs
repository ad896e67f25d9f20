namespace BarcodeReader.Core.LegacyDecoders
{
    using System.Collections;
    using System.Text;

    using BarcodeReader.Core;

    /// <summary>
    /// Finds at most one Trioptic Code 39 symbol per row: a '$' start, data, a '$' stop, with the
    /// last three characters moved to the front.
    /// </summary>
    internal class TriopticCode39Reader : SymbologyReader
    {
        /// <summary>
        /// Each position must line up with the same index in _patterns; RawData stores positions in
        /// this string.
        /// </summary>
        private static string _alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. *$/+%";
        /// <summary>
        /// Each entry is a 9-bit wide/narrow mask with the first element in the top bit, as
        /// buildWideNarrowPattern builds it.
        /// </summary>
        private static int[] _patterns = 
            {
                //0..9
                0x034, 0x121, 0x061, 0x160, 0x031, 0x130, 0x070, 0x025, 0x124, 0x064, 
                0x109, 0x049, 0x148, 0x019, 0x118, 0x058, 0x00D, 0x10C, 0x04C, 0x01C,
                0x103, 0x043, 0x142, 0x013, 0x112, 0x052, 0x007, 0x106, 0x046, 0x016,
                0x181, 0x0C1, 0x1C0, 0x091, 0x190, 0x0D0, 0x085, 0x184, 0x0C4, 0x094,
                0x0A8, 0x0A2, 0x08A, 0x02A
            };

        /// <summary>
        /// Static initializers run in textual order, so _alphabet and _patterns must stay declared
        /// above these fields.
        /// </summary>
        private static int _asteriskIndex = _alphabet.IndexOf('*');
        private static int _asteriskPattern = _patterns[_asteriskIndex];
        private static int _dollarIndex = _alphabet.IndexOf('$');
        private static int _dollarPattern = _patterns[_dollarIndex];

        /// <summary>
        /// A stop '$' is only taken after more than four data characters, so a value needs at least
        /// five.
        /// </summary>
        private const int MIN_OUTPUT_LENGTH = 0x04;
        private bool _verifyCheckDigit;

        public TriopticCode39Reader() :
            base(null)
        {
        }

        public TriopticCode39Reader(IBarcodeConsumer consumer) :
            base(consumer)
        {
        }

        public override SymbologyType GetBarCodeType()
        {
            return SymbologyType.TriopticCode39;
        }

        /// <summary>
        /// Tests each nine-run window against the '$' pattern; an empty or all-white row returns
        /// null.
        /// </summary>
        public override FoundBarcode[] DecodeRow(int rowNumber, XBitArray row)
        {
            // Leading white is skipped so run 0 of the window is always a black bar.
            int rowOffset = 0;
            for (; rowOffset < row.Size; rowOffset++)
            {
                if (row[rowOffset])
                    break;
            }
            int startOffset = rowOffset;

            // Holds the opposite of the run being counted: a differing pixel extends the run, and
            // a matching one starts the next run.
            bool previousColor = false;
            int patternIndex = 0;

            // The last nine runs, alternating bar and space and starting with a bar.
            int[] scales = new int[9];

            for (int offset = rowOffset; offset < row.Size; offset++)
            {
                if (row[offset] != previousColor)
                {
                    scales[patternIndex]++;
                }
                else 
                {
                    // A color change with all nine runs filled, so the window is tested before it
                    // slides.
                    if (patternIndex == scales.Length - 1)
                    {
                        if (buildWideNarrowPattern(scales) == _dollarPattern)
                        {
                            if (!RequireQuietZones || HaveWhiteSpaceBefore(row, offset, startOffset))
                            {
                                // Decoding starts at the space after the start symbol; a failure
                                // here ends the row, and no later start is tried.
                                FoundBarcode foundBarcode = decodeFromStartSymbol(rowNumber, row, offset, startOffset);
                                if (foundBarcode == null)
                                {
                                    return null;
                                }
                                else
                                {
                                    return new FoundBarcode[] { foundBarcode };
                                }
                            }
                        }
                        // Dropping a bar and a space keeps index 0 on a bar; the new run is then
                        // stored at index 7.
                        SkipTwoModules(ref startOffset, scales);
                        patternIndex--;
                    }
                    else
                    {
                        patternIndex++;
                    }
                    scales[patternIndex] = 1;
                    previousColor = !previousColor;
                }
            }
            // A window ending on the row's last pixel is never tested, because tests happen only
            // on a color change.
            return null;
        }

        /// <summary>
        /// Reads symbols after the start until a '$' or an unreadable symbol, then builds and
        /// checks the value.
        /// </summary>
        private FoundBarcode decodeFromStartSymbol(int rowNumber, XBitArray row, int offset, int startOffset)
        {
            int[] moduleWidths = new int[9];

            ArrayList rawData = new ArrayList();
            // The start symbol stays at RawData index 0; building the value starts at index 1.
            rawData.Add(_dollarIndex);

            bool bounded = false;
            int lastOffset = offset;
            while (!bounded)
            {
                int white = 0;
                while (offset < row.Size)
                {
                    if (row[offset])
                    {
                        break;
                    }
                    ++offset;
                    ++white;
                }
                // The row ended in white, so step back over the gap and the rectangle ends at the
                // last symbol.
                if (offset == row.Size)
                {
                    offset -= white;
                    break;
                }

                // Start of the symbol being read, used for the trailing quiet-zone check.
                lastOffset = offset;

                int symbol = decodeSymbol(row, offset, moduleWidths);
                if (symbol != -1)
                {
                    rawData.Add(symbol);

                    // Advance by the whole symbol width so the next pass begins on the gap between
                    // characters.
                    for (int i = 0; i < moduleWidths.Length; i++)
                    {
                        offset += moduleWidths[i];
                    }

                    if (symbol == _dollarIndex)
                    {
                        bounded = true;
                    }
                }
                else
                {
                    bounded = true;
                }
            }

            if (RequireQuietZones && !HaveWhiteSpaceAfter(row, lastOffset, offset))
            {
                return null;
            }

            FoundBarcode foundBarcode = new FoundBarcode();

            foundBarcode.BarcodeType = SymbologyType.TriopticCode39;
            // One pixel high; the width runs from the first bar of the start symbol to offset.
            foundBarcode.Rect = new System.Drawing.Rectangle(startOffset, rowNumber, offset - startOffset, 1);
            foundBarcode.RawData = AsIntArray(rawData);

            StringBuilder rawBarcodes = new StringBuilder();
            bool terminatorDetected = false;
            // Example: $ABCDEF$ gives ABCDEF, but $ABCD$ appends the '$' as data, finds no
            // terminator and is rejected.
            for (int i = 1; i < foundBarcode.RawData.Length && !terminatorDetected; i++)
            {
                int code = foundBarcode.RawData[i];
                // Check for stop character
                if (rawBarcodes.Length > MIN_OUTPUT_LENGTH && code == _dollarIndex)
                {
                    terminatorDetected = true;
                    break;
                }
                rawBarcodes.Append(_alphabet[code]);
            }
            if (!terminatorDetected)
            {
                // Sometimes we could mistake asterisk character for dollar character.
                // Really dollar character is always in the end of the string but because
                // of the render errors sometimes we can have an asterisk, this condition
                // ignores such cases.
                return null;
            }
            
            if (_verifyCheckDigit)
            {
                // Check if we have enough numbers
                if (rawData.Count < 3)
                {
                    return null;
                }

                // Validate the check digit
                int sum = 0;
                // Sums data indices without the start, check and stop. Example: data 1,2,3,4,5
                // sums to 15, so the check must be index 15, 'F'; the check character stays in the
                // value.
                for (int i = 1; i < rawData.Count - 2; i++)
                {
                    sum += (int)rawData[i];
                }
                if (sum % 43 != (int)rawData[rawData.Count - 2])
                {
                    return null;
                }
            }

            // Move the last three characters to the front of the string.
            if (rawBarcodes.Length > 3)
            {
                // Example: ABCDEFG becomes EFGABCD.
                char[] lastThree = new char[3];
                rawBarcodes.CopyTo(rawBarcodes.Length - 3, lastThree, 0, 3);
                rawBarcodes.Remove(rawBarcodes.Length - 3, 3);
                rawBarcodes.Insert(0, lastThree);
            }

            foundBarcode.Value = rawBarcodes.ToString();

            // Make sure we found a code before we return it
            if (foundBarcode.Value.Length == 0)
            {
                return null;
            }
            if (foundBarcode.Value == null)
            {
                return null;
            }
            return foundBarcode;
        }

        /// <summary>
        /// Identify where the wide bars begin based on assumption that the narrow bar is one module wide.
        /// Determines a pattern of wide and narrow bars that is at a given ratio of wide:narrow bars.
        /// Output is a 9 bit integer representing a 9 bar code symbol, the pattern is represented on one 
        /// binary number. Widebars are represented with 1's and narrow bars 0.
        /// </summary>
        /// <param name="moduleWidths">Array of 9 integers representing the 9 bars that make up a symbol.</param>
        /// <returns>Integer in binary, representing bit mask of 9 bar symbol.</returns>
        private static int buildWideNarrowPattern(int[] moduleWidths)
        {
            int narrowModuleWidth = 0;
            int pattern = 0;
            int numberOfModulesInSymbol = moduleWidths.Length;

            // Find the smallest bar, this is what we will assume the narrow module width to be
            while (true)
            {
                // Each pass raises the narrow width to the next larger distinct width; once no
                // width is larger, no element is wide and -1 is returned, so the loop ends.
                int minimumModuleWidth = int.MaxValue;
                for (int i = 0; i < moduleWidths.Length; i++)
                {
                    int width = moduleWidths[i];
                    if (width < minimumModuleWidth && width > narrowModuleWidth)
                    {
                        minimumModuleWidth = width;
                    }
                }
                narrowModuleWidth = minimumModuleWidth;
                int wideModuleCounter = 0;
                int combinedWideModuleWidth = 0;
                int moduleBitMask = 0;
                // build bit mask of 9bars
                for (int i = 0; i < moduleWidths.Length; i++)
                {
                    // Element i sets bit 8 - i. Example: wide elements at 2, 5 and 7 give 0x40 |
                    // 0x08 | 0x02 = 0x4A.
                    if (moduleWidths[i] > narrowModuleWidth)
                    {
                        // set a bit to wide bar in bit mask
                        moduleBitMask |= 1 << numberOfModulesInSymbol - 1 - i;
                        wideModuleCounter++;
                        combinedWideModuleWidth += moduleWidths[i];
                    }
                }

                // we have less than 3 wide modules it might not be a valid symbol
                if (wideModuleCounter >= 3)
                {
                    // we have other than 3 wide modules, restart method on not wide as wide enough
                    if (wideModuleCounter != 3)
                    {
                        // More than three wide: the next larger width is taken as narrow and the
                        // wide elements are counted again.
                        continue;
                    }
                    // width larger or equal than 1/2 the combined width are not wide enough to be a wide module, it's a
                    // falseScale
                    for (int i = 0; i < moduleWidths.Length; i++)
                    {
                        if (moduleWidths[i] > narrowModuleWidth)
                        {
                            // Example: wide widths 3,3,3 sum to 9 and pass; 2,2,6 sum to 10, and 6
                            // * 2 >= 10 rejects the symbol.
                            if ((moduleWidths[i] << 1) >= combinedWideModuleWidth)
                            {
                                return -1;
                            }
                        }
                    }
                    pattern = moduleBitMask;
                    break;
                }
                else
                {
                    // Raising the narrow width can only lower the wide count, so fewer than three
                    // is final.
                    return -1;
                }
            }
            return pattern;
        }

        /// <summary>
        /// Returns the alphabet index or -1; on success moduleWidths holds the nine widths the
        /// caller advances by.
        /// </summary>
        private int decodeSymbol(XBitArray row, int offset, int[] moduleWidths)
        {
            bool readRowSuccess = readModules(row, offset, moduleWidths);

            if (!readRowSuccess)
            {
                return -1;
            }

            // Convert the scales to a wide narrow binary pattern
            int widePattern = buildWideNarrowPattern(moduleWidths);
            if (widePattern < 0)
            {
                return -1;
            }

            // Convert the wide pattern to the related character
            char currentChar = patternToChar(widePattern);
            if (currentChar == '\0')
            {
                return -1;
            }
            return _alphabet.IndexOf(currentChar);
        }

        /// <summary>
        /// What character does these bit values encode to
        /// </summary>
        /// <param name="pattern">Bits that makes up a symbol.</param>
        /// <returns>Character representating these bits.</returns>
        private static char patternToChar(int pattern)
        {
            // The first match wins; '\0' means no entry matched, and decodeSymbol turns it into
            // -1.
            for (int i = 0; i < _patterns.Length; i++)
            {
                if (_patterns[i] == pattern)
                {
                    return _alphabet[i];
                }
            }
            return '\0';
        }

        /// <summary>
        /// Expands Code 39 full-ASCII pairs into one character; a pair that maps to nothing keeps
        /// both characters.
        /// </summary>
        private static string postProcessValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // A shift character in the last position is copied unchanged.
                if (i < value.Length - 1 && "$/+%".IndexOf(c) != -1)
                {
                    char next = value[i + 1];
                    char decodedChar;
                    switch (c)
                    {
                        case '$':
                            if (next >= 'A' && next <= 'Z')
                            {
                                // Example: "$A" gives character 1.
                                decodedChar = (char)(next - 64);
                            }
                            else
                            {
                                decodedChar = next;
                                sb.Append(c);
                            }
                            break;
                        case '/':
                            if (next >= 'A' && next <= 'O')
                            {
                                // Example: "/A" gives '!' (33), and "/Z" gives ':'.
                                decodedChar = (char)(next - 32);
                            }
                            else if (next == 'Z')
                            {
                                decodedChar = ':';
                            }
                            else
                            {
                                decodedChar = next;
                                sb.Append(c);
                            }
                            break;
                        case '+':
                            if (next >= 'A' && next <= 'Z')
                            {
                                // Example: "+A" gives 'a'.
                                decodedChar = (char)(next + 32);
                            }
                            else
                            {
                                decodedChar = next;
                                sb.Append(c);
                            }
                            break;
                        case '%':
                            if (next >= 'A' && next <= 'E')
                            {
                                // Example: "%A" gives character 27, and "%F" gives ';' (59).
                                decodedChar = (char)(next - 38);
                            }
                            else if (next >= 'F' && next <= 'W')
                            {
                                decodedChar = (char)(next - 11);
                            }
                            else
                            {
                                decodedChar = next;
                                sb.Append(c);
                            }
                            break;
                        default:
                            // impossible if we've done the "if" properly
                            return null;
                    }
                    sb.Append(decodedChar);
                    i++;
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
