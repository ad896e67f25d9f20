/// <summary>
/// Holds any object by reference. Copies of the struct share the same object, and array results
/// below may be that same instance.
/// </summary>
internal struct VariantValue {
    private object data;

    internal VariantValue(
                               object b) {
        this.data = b;
    }

    internal void SetValue(
            object b) {
        this.data = b;
    }

    /// <summary>
    /// <para> Get actual value. Read only.
    /// </para>
    /// </summary>
    public object Value {
        get {
            return data;
        }
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to an 8-bit unsigned integer.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> An 8-bit unsigned integer that is equivalent to the
    /// value of the current <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public byte ToByte() {
        // System.Convert rules apply to every scalar conversion. null gives 0 and strings are
        // parsed with the current culture. Out-of-range values throw OverflowException, and
        // floating values round to nearest even, so 2.5 gives 2 and 3.5 gives 4.
        return System.Convert.ToByte(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 16-bit signed integer.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> A 16-bit signed integer that is equivalent to the
    /// value of the current <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public short ToInt16() {
        return System.Convert.ToInt16(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 16-bit unsigned integer.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> A 16-bit unsigned integer that is equivalent to the
    /// value of the current <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public ushort ToUInt16() {
        return System.Convert.ToUInt16(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 32-bit signed integer.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> A 32-bit signed integer that is equivalent to the
    /// value of the current <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public int ToInt32() {
        return System.Convert.ToInt32(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 32-bit unsigned integer.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> A 32-bit unsigned integer that is equivalent to the
    /// value of the current <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public uint ToUInt32() {
        return System.Convert.ToUInt32(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a single-precision
    /// floating-point number.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> A single-precision floating-point number that is equivalent
    /// to the value of the current <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public float ToSingle() {
        return System.Convert.ToSingle(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a double-precision
    /// floating-point number.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> A double-precision floating-point number that is equivalent
    /// to the value of the current <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public double ToDouble() {
        return System.Convert.ToDouble(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a string.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> A string representation of the current
    /// <see cref="VariantValue"/> object.
    /// </para>
    /// </returns>
    public override string ToString() {
        if (data is byte[]) {
            // Convert to string data.
            return Encodings.hur.GetString(data as byte[]);
        }

        // Only byte[] is decoded as text. Any other array gives its type name through
        // Convert.ToString, and numbers are formatted with the current culture.
        return System.Convert.ToString(data);
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a byte-array.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> Byte-array object that is converted from the actual
    /// value.
    /// </para>
    /// </returns>
    public byte[] ToByteArray() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            // A byte[] comes back as the stored instance, not a copy, so writing to the result
            // changes this value.
            if (data is byte[]) {
                // No convert.
                return data as byte[];
            } else
            if (data is short[]) {
                // Buffer.BlockCopy copies raw memory, so elements come out in the machine's byte
                // order. On a little-endian machine, short[] {1} gives 01 00.
                short[] a = data as short[];

                // Allocation.
                byte[] b = new byte[a.Length * sizeof(
                            short)];

                // Copy.
                System.Buffer.BlockCopy(a, 0, b, 0, b.Length);

                // Normally return value.
                return b;
            } else
            if (data is ushort[]) {
                ushort[] a = data as ushort[];

                // Allocation.
                byte[] b = new byte[a.Length * sizeof(
                            ushort)];

                // Copy.
                System.Buffer.BlockCopy(a, 0, b, 0, b.Length);

                // Normally return value.
                return b;
            } else
            if (data is int[]) {
                int[] a = data as int[];

                // Allocation.
                byte[] b = new byte[a.Length * sizeof(
                            int)];

                // Copy.
                System.Buffer.BlockCopy(a, 0, b, 0, b.Length);

                // Normally return value.
                return b;
            } else
            if (data is uint[]) {
                uint[] a = data as uint[];

                // Allocation.
                byte[] b = new byte[a.Length * sizeof(
                            uint)];

                // Copy.
                System.Buffer.BlockCopy(a, 0, b, 0, b.Length);

                // Normally return value.
                return b;
            } else
            if (data is float[]) {
                float[] a = data as float[];

                // Allocation.
                byte[] b = new byte[a.Length * sizeof(
                            float)];

                // Copy.
                System.Buffer.BlockCopy(a, 0, b, 0, b.Length);

                // Normally return value.
                return b;
            } else
            if (data is double[]) {
                double[] a = data as double[];

                // Allocation.
                byte[] b = new byte[a.Length * sizeof(
                            double)];

                // Copy.
                System.Buffer.BlockCopy(a, 0, b, 0, b.Length);

                // Normally return value.
                return b;
            }
        } else
        if (data is string) {
            // Strings are encoded with Encodings.hur. Of the scalars only int is converted, to 4
            // bytes by BitConverter. Any other scalar, or an array of another element type, gives
            // null.
            return Encodings.hur.GetBytes(data as string);
        } else
        if (data is int) {
            return System.BitConverter.GetBytes((int)data);
        }

        // Exception.
        return null;
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a byte-array,
    /// truncating each element to one byte.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> Byte-array object that is converted from the actual
    /// value.
    /// </para>
    /// </returns>
    public byte[] ToByteArrayTruncated() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            // Unlike ToByteArray, each element becomes one byte holding its low 8 bits in the
            // default unchecked context: 0x0102 gives 0x02 and -1 gives 0xFF. float[], double[]
            // and every scalar except string give null.
            if (data is byte[]) {
                // No convert.
                return data as byte[];
            } else
            if (data is short[]) {
                short[] s16 = data as short[];

                // Allocation.
                byte[] arrData = new byte[s16.Length];

                for (int i = 0; i < s16.Length; ++i) {
                    arrData[i] = (byte)s16[i];
                }

                return arrData; // Normally return value.
            } else
            if (data is ushort[]) {
                ushort[] u16 = data as ushort[];

                // Allocation.
                byte[] arrData = new byte[u16.Length];

                for (int j = 0; j < u16.Length; ++j) {
                    arrData[j] = (byte)u16[j];
                }

                return arrData; // Normally retrun value.
            } else
            if (data is int[]) {
                int[] s32 = data as int[];

                // Allocation.
                byte[] arrData = new byte[s32.Length];

                for (int k = 0; k < s32.Length; ++k) {
                    arrData[k] = (byte)s32[k];
                }

                // Normally return value.
                return arrData;
            } else
            if (data is uint[]) {
                uint[] u32 = data as uint[];

                // Allocation.
                byte[] arrData = new byte[u32.Length];
                int n = 0;

                while (n < u32.Length) {
                    arrData[n] = (byte)u32[n];

                    n++;
                }

                // Normally return value.
                return arrData;
            }
        } else
        if (data is string) {
            return Encodings.hur.GetBytes(data as string);
        }

        // Exception.
        return null;
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 16-bit signed
    /// array.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> 16-bit signed array.
    /// </para>
    /// </returns>
    public short[] ToInt16Array() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            // A byte[] is read two bytes per element by BitConverter in machine byte order, and an
            // odd length gives null. On little-endian, {0x01, 0x00} gives 1. float[], double[] and
            // scalars give null.
            if (data is short[]) {
                // No convert.
                return data as short[];
            } else
            if (data is byte[]) {
                // Convert.
                byte[] a = data as byte[];

                // Argument check.
                if (a.Length % sizeof(short) != 0) {
                    // Prohibition.
                    return null;
                }

                // Allocation.
                int n = a.Length / sizeof(
                         short);
                short[] s16 = new short[n];

                // Convert.
                int i = 0;

                for (int j = 0; j < n; j++) {
                    short s = System.BitConverter.ToInt16(a, i);

                    s16[j] = s;

                    i += sizeof(
                     short);
                }

                // Normally return value.
                return s16;
            } else
            if (data is ushort[]) {
                ushort[] u16 = data as ushort[];

                // Allocation.
                short[] s16 = new short[u16.Length];

                for (int k = 0; k < u16.Length; k++) {
                    // The cast keeps the same 16 bits, so 65535 becomes -1.
                    s16[k] = (short)u16[k];
                }

                // Normally return value.
                return s16;
            } else
            if (data is int[]) {
                int[] s32 = data as int[];

                // Allocation.
                short[] s16 = new short[s32.Length];

                for (int k = 0; k < s32.Length; k++) {
                    // Narrowing keeps the low 16 bits: 65537 becomes 1 and 40000 becomes -25536.
                    s16[k] = (short)s32[k];
                }

                // Normally return value.
                return s16;
            } else
            if (data is uint[]) {
                uint[] u32 = data as uint[];
                short[] s16 = new short[u32.Length];
                int n = 0;

                while (n < u32.Length) {
                    s16[n] = (short)u32[n];

                    n++;
                }

                // Normally return value.
                return s16;
            }
        }

        // Exception.
        return null;
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 16-bit
    /// unsigned array.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> 16-bit unsigned array.
    /// </para>
    /// </returns>
    public ushort[] ToUInt16Array() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            // As in ToInt16Array, a byte[] must have even length or null is returned. Other arrays
            // keep their low 16 bits, so -1 becomes 65535 and 65537 becomes 1. float[], double[]
            // and scalars give null.
            if (data is ushort[]) {
                // No convert.
                return data as ushort[];
            } else
            if (data is byte[]) {
                // Convert.
                byte[] a = data as byte[];

                // Argument check.
                if (a.Length % sizeof(ushort) != 0) {
                    // Prohibition.
                    return null;
                }

                // Allocation.
                int n = a.Length / sizeof(
                         ushort);
                ushort[] u16 = new ushort[n];

                // Convert.
                int i = 0;

                for (int j = 0; j < n; j++) {
                    ushort u = System.BitConverter.ToUInt16(a, i);

                    u16[j] = u;

                    i += sizeof(
                     ushort);
                }

                // Normally return value.
                return u16;
            } else
            if (data is short[]) {
                short[] s16 = data as short[];

                // Allocation.
                ushort[] u16 = new ushort[s16.Length];

                for (int k = 0; k < s16.Length; k++) {
                    u16[k] = (ushort)s16[k];
                }

                // Normally return value.
                return u16;
            } else
            if (data is int[]) {
                int[] s32 = data as int[];

                // Allocation.
                ushort[] u16 = new ushort[s32.Length];

                for (int k = 0; k < s32.Length; k++) {
                    u16[k] = (ushort)s32[k];
                }

                // Normally return value.
                return u16;
            } else
            if (data is uint[]) {
                uint[] u32 = data as uint[];
                ushort[] u16 = new ushort[u32.Length];
                int n = 0;

                while (n < u32.Length) {
                    u16[n] = (ushort)u32[n];

                    n++;
                }

                // Normally return value.
                return u16;
            }
        }

        // Exception.
        return null;
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 32-bit signed
    /// array.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> 32-bit signed array.
    /// </para>
    /// </returns>
    public int[] ToInt32Array() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            if (data is int[]) {
                // No convert.
                return data as int[];
            } else
            if (data is byte[]) {
                // Convert.
                byte[] a = data as byte[];

                // Argument check.
                if (a.Length % sizeof(int) != 0) {
                    // Prohibition.
                    return null;
                }

                // Allocation.
                int n = a.Length / sizeof(
                         int);
                int[] s32 = new int[n];

                // Convert.
                int i = 0;

                for (int j = 0; j < n; j++) {
                    int s = System.BitConverter.ToInt32(a, i);

                    s32[j] = s;

                    i += sizeof(
                     int);
                }

                // Normally return value.
                return s32;
            } else
            if (data is short[]) {
                short[] s16 = data as short[];

                // Allocation.
                int[] s32 = new int[s16.Length];

                for (int k = 0; k < s16.Length; k++) {
                    // Widening from short or ushort keeps every value exactly.
                    s32[k] = s16[k];
                }

                // Normally return value.
                return s32;
            } else
            if (data is ushort[]) {
                ushort[] u16 = data as ushort[];

                // Allocation.
                int[] s32 = new int[u16.Length];

                for (int k = 0; k < u16.Length; k++) {
                    s32[k] = u16[k];
                }

                // Normally return value.
                return s32;
            } else
            if (data is uint[]) {
                uint[] u32 = data as uint[];
                int[] s32 = new int[u32.Length];
                int n = 0;

                while (n < u32.Length) {
                    // Values above int.MaxValue wrap, so 4294967295 becomes -1.
                    s32[n] = (int)u32[n];

                    n++;
                }

                // Normally return value.
                return s32;
            }
        }

        // Exception.
        return null;
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a 32-bit
    /// unsigned array.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> 32-bit unsigned array.
    /// </para>
    /// </returns>
    public uint[] ToUInt32Array() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            if (data is uint[]) {
                // No convert.
                return data as uint[];
            } else
            if (data is byte[]) {
                // Convert.
                byte[] a = data as byte[];

                // Argument check.
                if (a.Length % sizeof(uint) != 0) {
                    // Prohibition.
                    return null;
                }

                // Allocation.
                int n = a.Length / sizeof(
                         uint);
                uint[] u32 = new uint[n];

                // Convert.
                int i = 0;

                for (int j = 0; j < n; j++) {
                    uint u = System.BitConverter.ToUInt32(a, i);

                    u32[j] = u;

                    i += sizeof(
                     uint);
                }

                // Normally return value.
                return u32;
            } else
            if (data is short[]) {
                short[] s16 = data as short[];

                // Allocation.
                uint[] u32 = new uint[s16.Length];

                for (int k = 0; k < s16.Length; k++) {
                    // A negative short is sign-extended, so -1 becomes 4294967295.
                    u32[k] = (uint)s16[k];
                }

                // Normally return value.
                return u32;
            } else
            if (data is ushort[]) {
                ushort[] u16 = data as ushort[];

                // Allocation.
                uint[] u32 = new uint[u16.Length];

                for (int k = 0; k < u16.Length; k++) {
                    u32[k] = u16[k];
                }

                // Normally return value.
                return u32;
            } else
            if (data is int[]) {
                int[] s32 = data as int[];
                uint[] u32 = new uint[s32.Length];
                int n = 0;

                while (n < s32.Length) {
                    // Negative ints keep their bit pattern, so -2 becomes 4294967294.
                    u32[n] = (uint)s32[n];

                    n++;
                }

                // Normally return value.
                return u32;
            }
        }

        // Exception.
        return null;
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a
    /// single-precision floating-point array.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> Single-precision floating-point array.
    /// </para>
    /// </returns>
    public float[] ToSingleArray() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            if (data is float[]) {
                // No convert.
                return data as float[];
            } else
            if (data is double[]) {
                // Convert.
                double[] a = data as double[];

                // Allocation.
                float[] s = new float[a.Length];

                for (int i = 0; i < a.Length; i++) {
                    // Narrowing to float keeps about 7 significant digits, and magnitudes beyond
                    // float.MaxValue become infinity. Integer arrays give null here.
                    s[i] = (float)a[i];
                }

                // Normally return value.
                return s;
            } else
            if (data is byte[]) {
                // Convert.
                byte[] a = data as byte[];

                // Argument check.
                if (a.Length % sizeof(float) != 0) {
                    // Prohibition.
                    return null;
                }

                // Allocation.
                int i = 0;
                int s = a.Length / sizeof(
                         float);
                float[] n = new float[s];

                for (int j = 0; j < s; j++) {
                    // The byte[] length must be a multiple of 4 or null is returned. Bytes are
                    // read in machine order.
                    float f = System.BitConverter.ToSingle(a, i);

                    n[j] = f;

                    i += sizeof(
                     float);
                }

                // Normally return value.
                return n;
            }
        }

        // Exception.
        return null;
    }

    /// <summary>
    /// <para> Method that converts the value of the current
    /// <see cref="VariantValue"/> object to a
    /// double-precision floating-point array.
    /// </para>
    /// </summary>
    /// 
    /// <returns>
    /// <para> Double-precision floating-point array.
    /// </para>
    /// </returns>
    public double[] ToDoubleArray() {
        if (data == null) { return null; }

        // Type check.
        if (data.GetType().IsArray) {
            if (data is double[]) {
                // No convert.
                return data as double[];
            } else
            if (data is float[]) {
                // Convert.
                float[] a = data as float[];

                // Allocation.
                double[] s = new double[a.Length];

                for (int i = 0; i < a.Length; i++) {
                    // Widening from float is exact, so 0.1f shows as 0.100000001490116 when
                    // printed as a double.
                    s[i] = a[i];
                }

                // Normally return value.
                return s;
            } else
            if (data is byte[]) {
                // Convert.
                byte[] a = data as byte[];

                // Argument check.
                if (a.Length % sizeof(double) != 0) {
                    // Prohibition.
                    return null;
                }

                // Allocation.
                int i = 0;
                int s = a.Length / sizeof(
                         double);
                double[] n = new double[s];

                for (int j = 0; j < s; j++) {
                    // The byte[] length must be a multiple of 8 or null is returned. Integer
                    // arrays give null here.
                    double d = System.BitConverter.ToDouble(a, i);

                    n[j] = d;

                    i += sizeof(
                     double);
                }

                // Normally return value.
                return n;
            }
        }

        // Exception.
        return null;
    }
}
