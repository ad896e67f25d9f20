/// <summary>
/// Encodes one progressive scan at a time. Initialize picks one of four modes from gxj.ftk and
/// gxj.ftm and runs either a counting pass or an output pass.
/// </summary>
internal class BlockEncoder : EncoderBase {
    private const int MaxCorrectionBits = 1000;

    private BlockEncoder.EncodeMode mode;

    private bool gatherStatistics;

    private int bitBuffer;

    private int bitCount;

    private int acTableIndex;

    private int eobRun;

    private int correctionBitCount;

    private char[] correctionBits;

    private int restartsToGo;

    private int nextRestartNumber;

    private int[] lastDcValues = new int[4];

    private EncoderBase.CodeTable[] codeTables = new EncoderBase.CodeTable[4];

    private long[][] frequencyCounts = new long[4][];

    /// <summary>
    /// <para> Constructor.
    /// </para>
    /// </summary>
    public BlockEncoder(EncoderContext b) {
        this.gxj = b;

        for (int i = 0; i < 4; i++) {
            codeTables[i] = null;
            frequencyCounts[i] = null;
        }
    }

    /// <summary>
    /// <para> Start encoding.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> Is it "Count frequency" mode ?
    /// </para>
    /// </param>
    public override void Initialize(
                         bool b) {
        this.gatherStatistics = b;

        // Is it a DC scan ?
        bool isDc = gxj.ftk == 0;

        // Scan type ?
        if (gxj.ftm == 0) {
            // First scan.
            this.mode = (isDc) ? BlockEncoder.EncodeMode.Dc : BlockEncoder.EncodeMode.Ac;
        } else {
            // Refinement scan.
            if (isDc) {
                this.mode = BlockEncoder.EncodeMode.DcOnly;
            } else {
                this.mode = BlockEncoder.EncodeMode.AcRefine;

                // The buffer is allocated once and reused by later refinement scans.
                if (this.correctionBits == null) {
                    this.correctionBits = new char[1000];
                }
            }
        }

        for (int i = 0; i < gxj.fte; i++) {
            Component a2 = gxj.ltd[gxj.ftf[i]];
            lastDcValues[i] = 0;
            int r = 0;

            if (isDc) {
                if (gxj.ftm != 0) {
                    // DC refinement bits are sent without symbols, so such components need no
                    // table or counts.
                    continue;
                }

                r = a2.lsb;
            } else {
                // EncodeAcFirst and EncodeAcRefine read only b[0][0], so the index from the last
                // component is the one used.
                acTableIndex = a2.lsc;
                r = a2.lsc;
            }

            // Counts are cleared at every Initialize, so each counting pass starts from zero for
            // the tables it touches.
            if (gatherStatistics) {
                // Argument check
                if (r < 0 || r >= 4) {
                    // Error.
                    gxj.fpc(ErrorCode.ltr, r);
                }

                // Index of Huffman Table is ...
                if (frequencyCounts[r] == null) {
                    // First.
                    frequencyCounts[r] = new long[257];
                }

                // Initialize Huffman Frequency Table.
                System.Array.Clear(frequencyCounts[r], 0, 257);
            } else {
                gxk(isDc, r, ref codeTables[r]);
            }
        }

        eobRun = 0;
        correctionBitCount = 0;
        bitBuffer = 0;

        // Initialize variable.
        bitCount = 0;

        restartsToGo = this.gxj.fsq;
        nextRestartNumber = 0;
    }

    /// <summary>
    /// <para> Encode one MCU block.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> MCU block.
    /// </para>
    /// </param>
    /// 
    /// <returns>
    /// <para> Errorless is "true", Otherwise is "false".
    /// </para>
    /// </returns>
    public override bool EncodeBlock(
                         CoefficientBlock[][] b) {
        // Switch by scan mode.
        switch (mode) {
            case (BlockEncoder.EncodeMode.Dc):
                return EncodeDcFirst(b);
            case (BlockEncoder.EncodeMode.Ac):
                return EncodeAcFirst(b);
            case (BlockEncoder.EncodeMode.DcOnly):
                return EncodeDcRefine(b);
            case (BlockEncoder.EncodeMode.AcRefine):
                return EncodeAcRefine(b);
            default:
                // Unknown mode.
                gxj.fpb(ErrorCode.ltq);
                return false;
        }
    }

    /// <summary>
    /// <para> Finish encoding.
    /// </para>
    /// </summary>
    public override void Finish() {
        // A counting pass writes no data, so it ends by building tables. An output pass ends by
        // closing the EOB run and padding the last byte.
        if (gatherStatistics) {
            BuildOptimalTables();
        } else {
            FinishPass();
        }
    }

    /// <summary>
    /// <para> On the first DC scan, encode one MCU block.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> MCU block.
    /// </para>
    /// </param>
    /// 
    /// <returns>
    /// <para> Errorless is "true", Otherwise is "false".
    /// </para>
    /// </returns>
    private bool EncodeDcFirst(
            CoefficientBlock[][] b) {
        // Emit restart marker if needed.
        if (gxj.fsq != 0) {
            // restartsToGo counts MCUs left in the interval. It starts at gxj.fsq, so no marker
            // precedes the first MCU.
            if (restartsToGo == 0) {
                EmitRestart(nextRestartNumber);
            }
        }

        for (int i = 0; i < gxj.fti; i++) {
            int r = ShiftRight(b[i][0][0], gxj.ftn);
            int t = gxj.ftj[i];
            // Predictors are kept per entry of gxj.ftj. Initialize and EmitRestart reset entries 0
            // to gxj.fte - 1 to 0.
            int v = r - lastDcValues[t];
            lastDcValues[t] = r;

            r = v;

            if (r < 0) {
                r = -r;

                // For a negative difference the extra bits are the low x bits of difference - 1.
                // Example: -3 gives x = 2 and v = -4, sent as 00, while +3 is sent as 11.
                v--;
            }

            int x = 0;

            while (r != 0) {
                x++;

                r >>= 1;
            }

            // x is the bit length of the difference's magnitude and must not exceed
            // EncoderBase.gxh + 1.
            if (x > EncoderBase.gxh + 1) {
                gxj.fpb(ErrorCode.ltt);
            }

            int y = gxj.ltd[gxj.ftf[t]].lsb;

            EmitSymbol(y, x);
            if (x != 0) {
                EmitBits(v, x);
            }
        }

        // Update restart interval state.
        if (gxj.fsq != 0) {
            if (restartsToGo == 0) {
                restartsToGo = gxj.fsq;
                nextRestartNumber++;
                // Marker numbers cycle 0 to 7, written as bytes 0xD0 to 0xD7.
                nextRestartNumber &= 7;
            }

            restartsToGo--;
        }

        // Normally return value.
        return true;
    }

    /// <summary>
    /// <para> On the first AC scan, encode one MCU block.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> MCU block.
    /// </para>
    /// </param>
    /// 
    /// <returns>
    /// <para> Errorless is "true", Otherwise is "false".
    /// </para>
    /// </returns>
    private bool EncodeAcFirst(CoefficientBlock[][] b) {
        // Emit restart marker if needed.
        if (gxj.fsq != 0) {
            if (restartsToGo == 0) {
                EmitRestart(nextRestartNumber);
            }
        }

        // Local variable.
        int s = 0;

        for (int z = gxj.ftk; z <= gxj.ftl; z++) {
            int y = b[0][0][ZigZag.goq[z]];

            if (y == 0) {
                s++;
            } else {
                int r;

                if (y < 0) {
                    y = -y;

                    y >>= gxj.ftn;

                    // The magnitude is shifted before the sign is applied, so -3 with a shift of 1
                    // gives magnitude 1 rather than -2. ~y makes the low x bits the complement of
                    // the magnitude, so this example sends bit 0.
                    r = ~y;
                } else {
                    y >>= gxj.ftn;

                    r = y;
                }

                // Check value, Can output ?
                if (y == 0) {
                    // A coefficient that shifts to zero counts as a zero in the run.
                    s++;
                } else {
                    // Over EOBRUN.
                    if (eobRun > 0) {
                        EmitEobRun();
                    }

                    // Each 0xF0 symbol stands for 16 zeros, leaving at most 15 for the run nibble
                    // of the next symbol. The pending EOB run must be emitted before either.
                    while (s > 15) {
                        EmitSymbol(acTableIndex, 0xf0);
                        s -= 16;
                    }

                    // Local variable.
                    int x = 1;

                    while ((y = y >> 1) != 0) {
                        x++;
                    }

                    if (x > EncoderBase.gxh) {
                        gxj.fpb(ErrorCode.ltt);
                    }

                    EmitSymbol(acTableIndex, (s << 4) + x);
                    EmitBits(r, x);

                    s = 0;
                }
            }
        }

        if (s > 0) {
            eobRun++;

            // Check Increment EOBRUN, Safety ?
            if (eobRun == 32767) {
                // Flushing at 32767 keeps the run within the largest class EmitEobRun accepts (i =
                // 14).
                EmitEobRun();
            }
        }

        // Update restart interval state.
        if (gxj.fsq != 0) {
            if (restartsToGo == 0) {
                restartsToGo = gxj.fsq;
                nextRestartNumber++;
                nextRestartNumber &= 7;
            }

            restartsToGo--;
        }

        // Normally return value.
        return true;
    }

    /// <summary>
    /// <para> On a DC refinement scan, encode one MCU block.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> MCU block.
    /// </para>
    /// </param>
    /// 
    /// <returns>
    /// <para> Errorless is "true", Otherwise is "false".
    /// </para>
    /// </returns>
    private bool EncodeDcRefine(CoefficientBlock[][] b) {
        // Emit restart marker if needed.
        if (gxj.fsq != 0) {
            if (restartsToGo == 0) {
                EmitRestart(nextRestartNumber);
            }
        }

        for (int i = 0; i < gxj.fti; i++) {
            // Only bit gxj.ftn of the DC coefficient is sent, because EmitBits keeps only the
            // lowest bit after the shift.
            int a = b[i][0][0];

            // Correction bit data.
            EmitBits(a >> gxj.ftn, 1);
        }

        // Update restart interval state.
        if (gxj.fsq != 0) {
            if (restartsToGo == 0) {
                restartsToGo = gxj.fsq;
                nextRestartNumber++;
                nextRestartNumber &= 7;
            }

            restartsToGo--;
        }

        // Normally return value.
        return true;
    }

    /// <summary>
    /// <para> On an AC refinement scan, encode one MCU block.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> MCU block.
    /// </para>
    /// </param>
    /// 
    /// <returns>
    /// <para> Errorless is "true", Otherwise is "false".
    /// </para>
    /// </returns>
    private bool EncodeAcRefine(CoefficientBlock[][] b) {
        // Emit restart marker if needed.
        if (this.gxj.fsq != 0) {
            if (restartsToGo == 0) {
                EmitRestart(nextRestartNumber);
            }
        }

        // Local variable.
        int n = 0;
        int[] absValues = new int[64];

        for (int j = gxj.ftk; j <= gxj.ftl; j++) {
            int k = b[0][0][ZigZag.goq[j]];

            if (k < 0) {
                k = -k;
            }

            k >>= gxj.ftn;

            // absValues is indexed by zigzag position j, so gxj.ftl must stay below 64.
            absValues[j] = k;

            // n ends as the last position whose shifted magnitude is exactly 1.
            if (k == 1) {
                n = j;
            }
        }

        int zeroCoefs = 0;
        int pos = 0;
        // This block's correction bits are stored after those already carried by the pending EOB
        // run. EmitEobRun then emits the older ones from index 0, and EmitBufferedBits(pos2, pos)
        // emits the newer ones.
        int pos2 = correctionBitCount;

        for (int j = gxj.ftk; j <= gxj.ftl; j++) {
            int k = absValues[j];

            if (k == 0) {
                zeroCoefs++; // count the number of MCU zero coefs

                continue;
            }

            // Sixteen zeros are sent as symbol 0xF0 only while a newly nonzero coefficient (index
            // at most n) still follows. Zeros after n are left to the end-of-band run. The pending
            // run goes out before each 0xF0, and this block's buffered bits go out after it.
            while (zeroCoefs > 15 && j <= n) {
                EmitEobRun();
                EmitSymbol(acTableIndex, 0xf0);
                zeroCoefs -= 16;

                EmitBufferedBits(pos2, pos);
                pos2 = 0;
                pos = 0;
            }

            // A coefficient that was already nonzero in an earlier pass contributes only its next
            // bit. That bit waits in the buffer until the next symbol is written.
            if (k > 1) {
                correctionBits[pos2 + pos] = (char)(k & 1);

                pos++;
            } else {
                // A newly nonzero coefficient (magnitude 1 after the shift) first ends the pending
                // EOB run. It is then sent as symbol (zero run << 4) + 1, then one sign bit (1 for
                // positive, 0 for negative), then the correction bits buffered since the last
                // symbol.
                EmitEobRun();
                EmitSymbol(acTableIndex, (zeroCoefs << 4) + 1);

                // newly nonzero coefs
                int m = (b[0][0][ZigZag.goq[j]] < 0) ? 0 : 1;

                EmitBits(m, 1);

                EmitBufferedBits(pos2, pos);
                pos2 = 0;
                pos = 0;
                zeroCoefs = 0;
            }
        }

        // A block that ends in zeros or unsent correction bits joins the EOB run, and its bits
        // stay in correctionBits behind the earlier ones. correctionBitCount grows only together
        // with eobRun and is reset with it, so EmitEobRun releases these bits.
        if (zeroCoefs > 0 || pos > 0) {
            // zero run or correction bits run
            eobRun++;  // EOB run
            correctionBitCount += pos; // count the number of correction bits we have

            // Flushing once more than 937 bits are buffered keeps correctionBits in bounds. A
            // block adds at most 63 bits, one per position from gxj.ftk (at least 1 here) to 63,
            // so the highest index written is 937 + 63 - 1 = 999 of the 1000 chars. 32767 is the
            // largest run EmitEobRun accepts.
            if (eobRun == 32767 || correctionBitCount > 937) {
                EmitEobRun();
            }
        }

        // Update restart interval state.
        if (gxj.fsq != 0) {
            if (restartsToGo == 0) {
                restartsToGo = gxj.fsq;
                nextRestartNumber++;
                nextRestartNumber &= 7;
            }

            restartsToGo--;
        }

        // Normally return value.
        return true;
    }

    /// <summary>
    /// <para> Encode terminate.
    /// </para>
    /// </summary>
    private void FinishPass() {
        EmitEobRun();

        // Flush remaining bits.
        FlushBits();
    }

    /// <summary>
    /// <para> Create Huffman Optimize Table from the counted frequencies.
    /// </para>
    /// </summary>
    private void BuildOptimalTables() {
        // The final EOB run is closed first so its symbol is included in the counts.
        EmitEobRun();

        // Local variable.
        bool[] j = new bool[4];

        // Create huffman optimize table.
        for (int i = 0; i < gxj.fte; i++) {
            Component a = this.gxj.ltd[gxj.ftf[i]];

            int b = a.lsc;

            if (gxj.ftk == 0) {
                if (gxj.ftm != 0) {
                    continue;
                }

                b = a.lsb;
            }

            // Redundant check.
            if (j[b]) {
                // Components that share a table index get one table, built from their shared
                // counts.
                continue;
            }

            TableBuilder c;

            if (gxj.ftk == 0) {
                // The builder is created on first use and stored back in gxj.fsh for DC or gxj.fsi
                // for AC.
                c = (this.gxj.fsh[b] != null) ? this.gxj.fsh[b] :
                 (this.gxj.fsh[b] = new TableBuilder());
            } else {
                c = (this.gxj.fsi[b] != null) ? this.gxj.fsi[b] :
                 (this.gxj.fsi[b] = new TableBuilder());
            }

            gxl(c, frequencyCounts[b]);

            j[b] = true;
        }
    }

    /// <summary>
    /// <para> Output 8-Bit data.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> Output data.
    /// </para>
    /// </param>
    private void EmitByte(
               int b) {
        // Output.
        this.gxj.frx.gdr(b);
    }

    /// <summary>
    /// <para> Emit some bits.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> Data.
    /// </para>
    /// </param>
    /// <param name="g">
    /// <para> Number of bits.
    /// </para>
    /// </param>
    private void EmitBits(
               int b,
               int g) {
        // Argument check.
        if (g == 0) {
            // Error.
            gxj.fpb(ErrorCode.ltv);
        }

        // Nothing is output while counting frequencies.
        if (gatherStatistics) {
            // Counting mode writes nothing, but a zero width is still reported above.
            return;
        }

        // Convert to Bit field.
        b &= (1 << g) - 1;

        // Pikup effect bits.
        this.bitCount += g;

        // Shift bit data.
        b <<= (24 - bitCount);

        // Union data.
        b |= this.bitBuffer;

        // Pending bits fill a 24-bit window from bit 23 downward, and whole bytes are taken from
        // bits 23 to 16. At most 7 bits remain between calls, so a width up to 17 fits. Example: 3
        // pending bits plus 7 new bits make 10, so one byte is written and 2 bits stay. After an
        // output 0xFF a zero byte follows, so the data cannot be read as a marker.
        while (bitCount >= 8) {
            // Pikup 1 byte.
            int a = (b >> 16) & 0xff;

            // 1 byte output.
            EmitByte(a);

            // Search on Avoid FF, FF00 Code.
            if (a == 0xff) {
                // Output NULL.
                EmitByte(0);
            }

            // Succeed bit data.
            b <<= 8;

            // Set effect size.
            this.bitCount -= 8;
        }

        // Set Huffman coding bit-field.
        this.bitBuffer = b;
    }

    /// <summary>
    /// <para> Flush Huffman coding bit-field.
    /// </para>
    /// </summary>
    private void FlushBits() {
        // Pads the last partial byte with 1 bits and then discards the leftover. Example: 3
        // pending bits plus 7 ones make 10, so one byte is written and 2 padding bits are dropped.
        // With 0 pending bits nothing is written.
        EmitBits(0x7f, 7);

        // Initialize.
        this.bitBuffer = 0;
        this.bitCount = 0;
    }

    /// <summary>
    /// <para> Encode 1 unit.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> Index of Huffman Table.
    /// </para>
    /// </param>
    /// <param name="g">
    /// <para> Data unit.
    /// </para>
    /// </param>
    private void EmitSymbol(
               int b,
               int g) {
        // In counting mode, frequencyCounts[b] must already have been allocated by Initialize.
        // Otherwise codeTables[b] supplies gxm[g] as the value and gxn[g] as the bit count.
        if (gatherStatistics) {
            // Count frequency.
            this.frequencyCounts[b][g]++;
        } else {
            // Coded.
            EmitBits(codeTables[b].gxm[g], codeTables[b].gxn[g]);
        }
    }

    private void EmitBufferedBits(
               int b,
               int g) {
        if (gatherStatistics) {
            return;
        }

        for (int i = 0; i < g; i++) {
            char a = this.correctionBits[b + i];
            int j = 0x01;

            EmitBits(a, j);
        }
    }

    /// <summary>
    /// <para> Special current coding code.
    /// </para>
    /// 
    /// <para> Do encode-data of EOBRUN.
    /// </para>
    /// </summary>
    private void EmitEobRun() {
        if (eobRun > 0) {
            // Local variable.
            int a = eobRun;
            int i = 0;

            // i is floor(log2(eobRun)). The symbol carries i in its high nibble, and the i bits
            // below the leading 1 follow it. Example: eobRun 5 gives symbol 0x20 and bits 01.
            while ((a >>= 1) != 0) {
                i++;
            }

            if (i > 14) {
                // Error.
                gxj.fpb(ErrorCode.ltv);
            }

            // Result of encoding EOB-RUN.
            EmitSymbol(acTableIndex, (i << 4));

            if (i != 0) {
                EmitBits(eobRun, i);
            }

            eobRun = 0;

            // Correction bits of every block in the run follow the run's symbol, in the order they
            // were buffered.
            EmitBufferedBits(0, correctionBitCount);
            correctionBitCount = 0;
        }
    }

    /// <summary>
    /// <para> Terminate.
    /// and Insert RSTn-Marker.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> Index of RSTn-Marker, RST0 to RST7.
    /// </para>
    /// </param>
    private void EmitRestart(
               int b) {
        // Close EOBRUN.
        EmitEobRun();

        if (!gatherStatistics) {
            // Counting mode writes no bytes, but the EOB run above is still closed, so its symbol
            // is counted at the same place as in the output pass.
            FlushBits();

            // Output FF-D0 to FF-D7 marker of RSTn.
            EmitByte(0xff);
            EmitByte(0xd0 + b);
        }

        // After a marker, DC predictors restart at 0 and an AC scan starts with no EOB run or
        // buffered bits.
        if (gxj.ftk == 0) {
            for (int i = 0; i < gxj.fte; i++) {
                lastDcValues[i] = 0;
            }
        } else {
            eobRun = 0;
            correctionBitCount = 0;
        }
    }

    /// <summary>
    /// <para> Encode-data shifter of signed value.
    /// </para>
    /// </summary>
    /// <param name="b">
    /// <para> Encode-data of signed value.
    /// </para>
    /// </param>
    /// <param name="g">
    /// <para> Shifter value.
    /// </para>
    /// </param>
    /// 
    /// <returns>
    /// <para> Encode-data.
    /// </para>
    /// </returns>
    private static int ShiftRight(
                int b,
                int g) {
        // An arithmetic shift rounds toward negative infinity: -3 >> 1 is -2.
        return b >> g;
    }

    /// <summary>
    /// Chosen by Initialize and dispatched on by EncodeBlock. DcOnly is the DC refinement mode.
    /// </summary>
    private enum EncodeMode {
        /// First scan of DC coefficients.
        Dc,
        /// First scan of AC coefficients.
        Ac,
        /// Refinement scan of DC coefficients.
        DcOnly,
        /// Refinement scan of AC coefficients.
        AcRefine,
    }
}
