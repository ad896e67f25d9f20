internal partial class Pdf417Encoder : SymbologyBase2 {
    /// <summary>
    /// Byte compaction of segment.Value characters beginning at start. A single byte is sent as
    /// codeword 913 followed by the byte. Otherwise the segment opens with 924 when the count is a
    /// multiple of 6 and with 901 when it is not.
    /// </summary>
    private void EncodeByteSegment(int start, int segmentIndex) {
        Pdf417Encoder.Segment segment = Segments[segmentIndex] as Pdf417Encoder.Segment;
        if (segment.Value == 1) {
            Codewords.Add(913);
            Codewords.Add(Text[start]);
            return;
        }

        if (segment.Value % 6 == 0) {
            Codewords.Add(924);
        } else {
            Codewords.Add(901);
        }

        int offset = 0;
        // The first pass handles every full group of six. The next pass finds fewer than six left
        // and emits each as its own codeword, or the loop ends when none remain. For 8 bytes: 901,
        // five codewords for the first six, then two raw ones; for 12 bytes: 924 and ten
        // codewords.
        while (offset < segment.Value) {
            long value = 0L;
            int remaining = segment.Value - offset;
            if (remaining < 6) {
                for (int index = 0; index < remaining; index++) {
                    Codewords.Add(Text[start + offset + index]);
                }

                return;
            }

            int position = 0;
            int groups = remaining / 6;
            for (int group = 0; group < groups; group++) {
                for (int index = 0; index < 6; index++) {
                    // The six bytes form one base-256 number with the first byte most significant.
                    // It stays below 900^5, so five base-900 digits hold it, and the divisions
                    // bring value back to zero; that is why value needs no reset per group.
                    value += Text[start + offset + position + index] * PowersOf256[5 - index];
                }

                long[] digits = new long[5];
                for (int index = 0; index < 5; index++) {
                    digits[index] = value % 900L;
                    value /= 900L;
                }

                // The digits were produced least significant first, so they are added in reverse
                // order.
                for (int index = 4; index >= 0; index--) {
                    Codewords.Add((int)digits[index]);
                }

                position += 6;
            }

            offset += groups * 6;
        }
    }

    /// <summary>
    /// Numeric compaction: codeword 902, then the digits in chunks of at most 44, each chunk
    /// converted to base 900 on its own.
    /// </summary>
    private void EncodeNumericSegment(int start, int segmentIndex) {
        Codewords.Add(902);
        Pdf417Encoder.Segment segment = Segments[segmentIndex] as Pdf417Encoder.Segment;
        int offset = 0;
        while (offset < segment.Value) {
            int length = segment.Value - offset;
            if (length > 44) {
                length = 44;
            }

            // Each chunk is prefixed with the text from ResourceStrings before conversion.
            string digits = string.Concat(ResourceStrings.akef("", 58826), Text.Substring(start + offset, length));
            string quotient = "";
            CodewordList groupCodewords = new CodewordList();
            int divisor;
            int remainder;
            char digit;
            // Each pass long-divides the decimal string by 900. The remainder becomes the next
            // codeword, inserted at the front so the most significant comes first, and the
            // quotient digits feed the next pass. For the digits 1000 the first pass gives
            // quotient 1 and remainder 100, the second gives remainder 1, so the codewords are 1,
            // 100.
            do {
                divisor = 900;
                quotient = "";
                remainder = 0;
                while (digits.Length != 0) {
                    remainder *= 10;
                    remainder += HexDigitValue(digits[0]);
                    digits = digits.Remove(0, 1);
                    if (remainder < divisor) {
                        if (quotient.Length != 0) {
                            quotient += ResourceStrings.akef("", 58137);
                        }
                    } else {
                        digit = (char)(remainder / divisor + 48);
                        quotient += digit.ToString();
                    }

                    remainder %= divisor;
                }

                // divisor is reused to hold the remainder; each pass resets it to 900 at its
                // start.
                divisor = remainder;
                groupCodewords.Insert(0, divisor);
                digits = quotient;
            } while (quotient.Length != 0);

            for (int index = 0; index < groupCodewords.Count; index++) {
                Codewords.Add(groupCodewords[index]);
            }

            offset += length;
        }
    }

    /// <summary>
    /// Adjacent segments with the same latch are merged by adding their lengths. Stepping index
    /// back rechecks the merged segment against the next one, so a run of three like segments
    /// collapses to one.
    /// </summary>
    private void MergeSameModeSegments() {
        int count = Segments.Count;
        if (count <= 1) {
            return;
        }

        for (int index = 1; index < Segments.Count; index++) {
            Pdf417Encoder.CompactionMode previous = (Segments[index - 1] as Pdf417Encoder.Segment).Latch;
            Pdf417Encoder.CompactionMode current = (Segments[index] as Pdf417Encoder.Segment).Latch;
            if (previous == current) {
                (Segments[index - 1] as Pdf417Encoder.Segment).Value += (Segments[index] as Pdf417Encoder.Segment).Value;
                Segments.RemoveAt(index);
                index--;
            }
        }
    }

    /// <summary>
    /// Moves entries 0 to 101 up one place, drops the old value at 102 and clears entry 0; entry
    /// 103 and beyond are untouched. Arrays need at least 103 entries.
    /// </summary>
    private static void ShiftArrayRight(short[] values) {
        for (int index = 102; index > 0; index--) {
            values[index] = values[index - 1];
        }

        values[0] = 0;
    }

    /// <summary>
    /// Compares two 0/1 arrays as binary numbers with index 103 most significant. It returns 1 only
    /// when first holds the 1 at the highest differing position, and 0 when second does or the
    /// arrays match over 0 to 103.
    /// </summary>
    private static short CompareCoefficients(short[] first, short[] second) {
        bool decided = false;
        short result = 0;
        int index = 103;
        do {
            if (first[index] == 1 && second[index] == 0) {
                decided = true;
                result = 1;
            }

            if (first[index] == 0 && second[index] == 1) {
                decided = true;
            }

            index--;
        } while (!decided && index > -1);

        return result;
    }

    /// <summary>
    /// Inverts the 112 bits of source, adds them to target, then adds 1. That is two's-complement
    /// subtraction: target becomes target minus source modulo 2^112.
    /// </summary>
    private static void PrepareCorrectionTerms(short[] target, short[] source) {
        short[] terms = new short[112];
        for (int index = 0; index < 112; index++) {
            if (source[index] != 0) {
                terms[index] = 0;
            } else {
                terms[index] = 1;
            }
        }

        XorInto(target, terms);
        terms[0] = 1;
        for (int index = 1; index < 112; index++) {
            terms[index] = 0;
        }

        XorInto(target, terms);
    }

    /// <summary>
    /// Adds source into target as binary numbers over 112 places, index 0 least significant, with
    /// carry; the final carry is dropped. Adding 1,0,0 into 1,1,0 gives 0,0,1, that is 1 + 3 = 4.
    /// </summary>
    private static void XorInto(short[] target, short[] source) {
        int carry = 0;
        for (int index = 0; index < 112; index++) {
            bool done = false;
            if (source[index] == 0 && target[index] == 0 && carry == 0 && !done) {
                target[index] = 0;
                carry = 0;
                done = true;
            }

            if (source[index] == 0 && target[index] == 0 && carry == 1 && !done) {
                target[index] = 1;
                carry = 0;
                done = true;
            }

            if (source[index] == 0 && target[index] == 1 && carry == 0 && !done) {
                target[index] = 1;
                carry = 0;
                done = true;
            }

            if (source[index] == 0 && target[index] == 1 && carry == 1 && !done) {
                target[index] = 0;
                carry = 1;
                done = true;
            }

            if (source[index] == 1 && target[index] == 0 && carry == 0 && !done) {
                target[index] = 1;
                carry = 0;
                done = true;
            }

            if (source[index] == 1 && target[index] == 0 && carry == 1 && !done) {
                target[index] = 0;
                carry = 1;
                done = true;
            }

            if (source[index] == 1 && target[index] == 1 && carry == 0 && !done) {
                target[index] = 0;
                carry = 1;
                done = true;
            }

            if (source[index] == 1 && target[index] == 1 && carry == 1 && !done) {
                target[index] = 1;
                carry = 1;
            }
        }
    }

    /// <summary>
    /// Digits map to 0 to 9, and anything else is treated as an uppercase hex letter, so 'F' gives
    /// 15. Other characters are not rejected: 'a' gives 42.
    /// </summary>
    protected static int HexDigitValue(char value) {
        if (value >= '0' && value <= '9') {
            return value - '0';
        }

        return value - 'A' + 10;
    }

    /// <summary>
    /// Clears entries 102 and 103 first, then copies into each of entries 0 to 101 the entry above
    /// it; arrays need at least 104 entries.
    /// </summary>
    private static void ShiftArrayLeft(short[] values) {
        values[102] = 0;
        values[103] = 0;
        for (int index = 0; index < 102; index++) {
            values[index] = values[index + 1];
        }
    }

    /// <summary>
    /// Numeric accepts only the digits 0 to 9; Text accepts printable ASCII from space to tilde
    /// plus tab, LF and CR; Auto and any other mode skip the check. An invalid character throws a
    /// BarcodeException naming the mode.
    /// </summary>
    protected void AddCompactionSegment(Bytescout.BarCode.PDF417CompactionMode mode) {
        Segments.Clear();
        bool invalid = false;
        if (mode != Bytescout.BarCode.PDF417CompactionMode.Auto) {
            if (mode == Bytescout.BarCode.PDF417CompactionMode.Numeric) {
                string text = Text;
                for (int index = 0; index < text.Length; index++) {
                    char character = text[index];
                    if (character < '0' || character > '9') {
                        invalid = true;
                        break;
                    }
                }
            } else if (mode == Bytescout.BarCode.PDF417CompactionMode.Text) {
                string text = Text;
                for (int index = 0; index < text.Length; index++) {
                    char character = text[index];
                    if (character < ' ' || character > '~') {
                        if (character != '\t' && character != '\n' && character != '\r') {
                            invalid = true;
                            break;
                        }
                    }
                }
            }
        }

        if (invalid) {
            throw new Bytescout.BarCode.BarcodeException(string.Format(ResourceStrings.akef("", 62359), mode));
        }

        // The whole text becomes one segment, marked Byte for every mode other than Numeric and
        // Text; empty text gives one segment of length 0.
        Pdf417Encoder.CompactionMode latch = Pdf417Encoder.CompactionMode.Byte;
        if (mode == Bytescout.BarCode.PDF417CompactionMode.Numeric) {
            latch = Pdf417Encoder.CompactionMode.Numeric;
        } else if (mode == Bytescout.BarCode.PDF417CompactionMode.Text) {
            latch = Pdf417Encoder.CompactionMode.Text;
        }

        Segments.Add(new Pdf417Encoder.Segment(latch, Text.Length));
    }

    /// <summary>
    /// Splits Text into maximal runs of characters that GetCharacterMode puts in the same mode, one
    /// segment per run; empty text gives no segments. MergeSameModeSegments can later join segments
    /// whose latches match.
    /// </summary>
    protected virtual void BuildSegments() {
        Segments.Clear();
        int index = 0;
        while (index < Text.Length) {
            Pdf417Encoder.CompactionMode mode = GetCharacterMode(Text[index]);
            int length = 0;
            while (index < Text.Length && GetCharacterMode(Text[index]) == mode) {
                length++;
                index++;
            }

            Segments.Add(new Pdf417Encoder.Segment(mode, length));
        }
    }
}
