using System;
using System.IO;







internal class LzwDecodeStream : BufferedDecodeStream {
    //*******************************************************************
    // Fields
    //*******************************************************************

    private readonly System.IO.Stream source;

    private int earlyChange;

    private byte[][] table;

    private int nextCode;
    private int codeLength;

    private int bitBuffer;
    private int bitCount;

    private int previousCode;

    private bool finished;

    //*******************************************************************
    // Constructors
    //*******************************************************************
        
    internal LzwDecodeStream(
            System.IO.Stream stream,
            int earlyChangeValue) {
        source = stream;

        earlyChange = earlyChangeValue;

        //*************************
        // initialize string table
        //*************************
        table = new byte[8192][];
        for (int k = 0 ; k < 256 ; k++) {
            table[k] = new byte[1];

            table[k][0] = (byte)k;
        }

        nextCode = 258;
        codeLength = 9;

        bitBuffer = 0;

        bitCount = 0;

        previousCode = 0;

        finished = false;
    }

    //*************************************************************************
    // Stream Methods
    //*************************************************************************

    protected override int DecodeNextBlock() {
        if (finished) return 0;

        //*****************
        // read string code
        //*****************
        int code = ReadCode();

        if (code == -1 || code == 257) {
            finished = true;

            return 0;
        }

        //***************************
        // check for clear-table code
        //***************************
        if (code == 256) {
            ResetTable();

            code = ReadCode();

            if (code == -1) {
                finished = true;

                return 0;
            }

            if (code == 257) return 0;

            previousCode = code;

            //***************
            // output as bytes
            //***************
            if (table[code] == null) {
                finished = true;

                return 0;
            }

            return SetOutput(table[code]);
        }

        //******************
        // straight code?...
        // add pending to table and output as bytes
        //******************
        if (code < nextCode) {
            byte[] entry = table[code];

            if (entry == null) {
                finished = true;

                return 0;
            }

            AddEntry(table[previousCode], entry[0]);

            previousCode = code;

            return SetOutput(entry);
        }

        //*************************
        // table code?...
        // form combined code value
        // output as bytes
        //*************************
        if (code > nextCode) {
            finished = true;

            return 0;
        }

        byte[] combined = table[previousCode];

        if (combined == null) {
            finished = true;

            return 0;
        }

        combined = Append(combined, combined[0]);

        AddToTable(combined);

        previousCode = code;

        return SetOutput(combined);
    }

    //*************************************************************************
    // Helper Methods
    //*************************************************************************

    private void ResetTable() {
        //*******************************
        // do the standard reset actions
        //*******************************
        nextCode = 258;
        codeLength = 9;

        //*******************************************
        // reset the non-predefined string code sizes 
        //*******************************************
        for (int index = 256 ; index < table.Length ; index++) {
            table[index] = null;
        }
    }

    //*************************************************************************
    // Write Methods
    //*************************************************************************

    private int SetOutput(byte[] data) {
        DecodeBuffer = data;

        return data.Length;
    }

    //*************************************************************************
    // String Table Methods
    //*************************************************************************

    private void AddEntry(
            byte[] prefix,
            byte last) {
        //********************************************************
        // code combination to be added to string table (S + C on
        // Wikipedia) is concatenation of last table code (S on
        // Wikipedia) and last literal (C on Wikipedia)
        // The entry is dropped if the table is already full
        //********************************************************
        byte[] entry = Append(
                prefix,
                last);

        AddToTable(entry);
    }

    private void AddToTable(byte[] entry) {
        if (nextCode >= table.Length) return;

        table[nextCode++] = entry;

        //***************************
        // if characters reach a maximum for an encoding, increment encoding by 1. 
        // The reason for this is new characters are added to the table,
        // no longer giving enough space to hold/encode each character.
        //***************************
        int limit = nextCode + earlyChange;

        switch (limit) {
        case 512:
            codeLength = 10;
            break;

        case 1024:
            codeLength = 11;
            break;

        case 2048:
            codeLength = 12;
            break;
        }
    }

    private byte[] Append(
            byte[] prefix,
            byte last) {
        int length = prefix.Length;

        byte[] result = new byte[length + 1];

        System.Array.Copy(
                prefix,
                0,
                result,
                0,
                length);

        result[length] = last;

        return result;
    }

    //*************************************************************************
    // Read Methods
    //*************************************************************************

    private int ReadCode() {
        //****************
        // read some more
        //****************
        int value;

        while (bitCount < codeLength) {
            if ((value = source.ReadByte()) == -1) {
                return -1;
            }

            bitBuffer = (bitBuffer << 8) | (value & 0xff);

            bitCount += 8;
        }

        int code = (bitBuffer >> (bitCount - codeLength)) &
                ((1 << codeLength) - 1);

        bitCount -= codeLength;

        return code;
    }
}
