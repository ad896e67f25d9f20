/*
 * Implements the RC4 stream cipher. The key is copied in by the constructor or replaced with
 * SetKey, and each processing method rebuilds the state from the key before XOR-ing each input
 * byte with the next keystream byte. Because every call restarts the keystream from its first
 * byte, applying the same key twice to the same bytes gives back the original bytes, and separate
 * calls never continue each other's stream. The three methods differ only in where bytes come from
 * and go to: array to new array, array to stream, or stream to stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;

// - http://en.wikipedia.org/wiki/RC4_(cipher)
// - http://www.codeproject.com/KB/security/RC4Implementation.aspx 

/// <summary>
/// Implementation of the ARC4 algorithm (also know by RC4)
/// </summary>
internal class Rc4Cipher
{
    private const int StateSize = 256;

    /// <summary>
    /// Key bytes
    /// </summary>
    private byte[] key;

    /// <summary>
    /// Index helpers for PRGA round generator
    /// </summary>
    private byte indexI = 0, indexJ = 0;

    /// <summary>
    /// SBox declaration
    /// </summary>
    private readonly byte[] state = new byte[256];

    /// <summary>
    /// Creates the cipher with the first keyLength bytes of the key
    /// </summary>
    public Rc4Cipher(byte[] keyBytes, int keyLength)
    {
        // Array.Copy throws if keyLength exceeds the source length; bytes after keyLength are
        // ignored. For example, a 16-byte buffer with keyLength 5 keeps its first 5 bytes.
        key = new byte[keyLength];
        System.Array.Copy(keyBytes, key, keyLength);
    }

    public void SetKey(byte[] keyBytes)
    {
        // Stores the caller's array by reference, so later changes to it affect later calls. It
        // must be non-empty, because InitState takes j % key.Length.
        key = keyBytes;
    }

    public byte[] ProcessBytes(byte[] input, int offset, int count)
    {
        byte[] result = new byte[count];
        while (true) {
            InitState();
            int position = 0;
            while (position < count) {
                this.indexI = (byte)((indexI + 1) % 256);
                // The byte cast wraps at 256, so this gives the same result as the fully
                // parenthesized form in the other methods; for example, 200 + 100 = 300 becomes
                // 44.
                this.indexJ = (byte)(indexJ + state[this.indexI] % 256);
                byte swap, keyIndex;
                swap = state[this.indexI];
                state[this.indexI] = state[this.indexJ];
                state[this.indexJ] = swap;
                // The sum of the two swapped entries, taken modulo 256, selects the keystream
                // byte.
                keyIndex = (byte)((state[this.indexI] + state[this.indexJ]) % 256);
                byte keyByte = state[keyIndex];
                result[position] = (byte)(input[offset + position] ^ keyByte);
                position++;
            }
            break;
        }
        return result;
    }

    public void ProcessToStream(byte[] input, int offset, int count, Stream output)
    {
        while (true) {
            InitState();
            int position = 0;
            while (position < count) {
                this.indexI = (byte)((indexI + 1) % 256);
                this.indexJ = (byte)((indexJ + state[this.indexI]) % 256);
                byte swap = state[this.indexI];
                state[this.indexI] = state[this.indexJ];
                state[this.indexJ] = swap;
                byte keyIndex = (byte)((state[this.indexI] + state[this.indexJ]) % 256);
                byte keyByte = state[keyIndex];
                output.WriteByte((byte)(input[offset + position] ^ keyByte));
                position++;
            }
            break;
        }
    }

    public void ProcessStream(Stream input, int count, Stream output)
    {
        while (true) {
            InitState();
            int position = 0;
            while (position < count) {
                this.indexI = (byte)((indexI + 1) % 256);
                this.indexJ = (byte)((indexJ + state[this.indexI]) % 256);
                byte swap;
                swap = state[this.indexI];
                state[this.indexI] = state[this.indexJ];
                state[this.indexJ] = swap;
                byte keyIndex = (byte)((state[this.indexI] + state[this.indexJ]) % 256);
                byte keyByte = state[keyIndex];
                // Exactly count bytes are read one at a time, whatever the stream's remaining
                // length.
                int inputByte = input.ReadByte();
                output.WriteByte((byte)(inputByte ^ keyByte));
                position++;
            }
            break;
        }
    }

    /// <summary>
    /// Initialisates SBox.
    /// S[i] in PRGA depends entirely on the initial key
    /// </summary>
    private void InitState()
    {
        // Starts from the identity permutation 0..255 before the key mixes it.
        int i = 0;
        while (i < 256) {
            this.state[i] = (byte)i;
            i++;
        }
        byte[] expandedKey;
        int j;
        expandedKey = new byte[256];
        // Repeats the key to fill 256 bytes; a 5-byte key supplies key[0..4] over and over.
        for (j = 0; j < 256; j++) expandedKey[j] = key[j % key.Length];
        j = 0;
        int n = 0;
        while (n < 256) {
            // Each of the 256 steps swaps one entry with a key-dependent partner, so the final
            // permutation depends only on the key.
            j = (j + state[n] + expandedKey[n]) % 256;
            byte swap;
            swap = state[n];
            state[n] = state[j];
            state[j] = swap;
            n++;
        }
        // Resetting both indices makes every processing call start the keystream from its first
        // byte.
        indexI = 0;
        indexJ = 0;
    }
}
