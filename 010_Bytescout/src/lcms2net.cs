/*
 * Converts CMYK colors to sRGB through the native lcms2 color engine, and holds planar 8-bit
 * images that can be resized and exported as RGBA bytes or TGA data. ColorTransform builds one
 * CMYK-to-RGB transform in its constructor from an embedded source profile and a built-in sRGB
 * profile; ConvertCmykPixel then runs single pixels through it, and the finalizer releases the
 * transform before the profiles. Every native call goes to lcms264.dll in a 64-bit process and to
 * lcms2.dll otherwise, chosen by testing IntPtr.Size. Bitmap2 keeps each channel in its own
 * width*height byte array, and its ChannelFlags decide which arrays exist.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Owns one native transform and the two profiles it was built from; the native handles live until
/// the finalizer runs.
/// </summary>
class ColorTransform
{
    /// <summary>
    /// The unsuffixed imports bind to lcms2.dll and are only called when IntPtr.Size is 4.
    /// </summary>
    [DllImport("lcms2.dll")]
    static extern System.IntPtr cmsCreate_sRGBProfile();

    [DllImport("lcms2.dll")]
    static extern System.IntPtr cmsOpenProfileFromFile(string file, string mode);

    [DllImport("lcms2.dll")]
    static extern System.IntPtr cmsOpenProfileFromMem(System.IntPtr Mem, uint dwLen);

    [DllImport("lcms2.dll")]
    static extern System.IntPtr cmsCreateTransform(HandleRef src_profile, PixelFormat2 src_format, HandleRef dst_profile, PixelFormat2 dst_format, int iIntent, uint dwFlags);

    [DllImport("lcms2.dll")]
    static extern void cmsDoTransform(HandleRef transform, System.IntPtr src, System.IntPtr dst, uint count);

    [DllImport("lcms2.dll")]
    static extern void cmsDeleteTransform(HandleRef transform);

    [DllImport("lcms2.dll")]
    static extern int cmsCloseProfile(HandleRef profile);

    /// <summary>
    /// The 64-suffixed imports reach the same entry points in lcms264.dll through EntryPoint, so
    /// each pair shares one signature and differs only in the library loaded.
    /// </summary>
    [DllImport("lcms264.dll", EntryPoint = "cmsCreate_sRGBProfile")]
    static extern System.IntPtr cmsCreate_sRGBProfile64();

    [DllImport("lcms264.dll", EntryPoint = "cmsOpenProfileFromFile")]
    static extern System.IntPtr cmsOpenProfileFromFile64(string file, string mode);

    [DllImport("lcms264.dll", EntryPoint = "cmsOpenProfileFromMem")]
    static extern System.IntPtr cmsOpenProfileFromMem64(System.IntPtr Mem, uint dwLen);

    [DllImport("lcms264.dll", EntryPoint = "cmsCreateTransform")]
    static extern System.IntPtr cmsCreateTransform64(HandleRef src_profile, PixelFormat2 src_format, HandleRef dst_profile, PixelFormat2 dst_format, int iIntent, uint dwFlags);

    [DllImport("lcms264.dll", EntryPoint = "cmsDoTransform")]
    static extern void cmsDoTransform64(HandleRef transform, System.IntPtr src, System.IntPtr dst, uint count);

    [DllImport("lcms264.dll", EntryPoint = "cmsDeleteTransform")]
    static extern void cmsDeleteTransform64(HandleRef transform);

    [DllImport("lcms264.dll", EntryPoint = "cmsCloseProfile")]
    static extern int cmsCloseProfile64(HandleRef profile);

    /// <summary>
    /// HandleRef pairs each native pointer with this object, so the object stays reachable while a
    /// native call that uses the pointer is still running.
    /// </summary>
    readonly HandleRef src_profile;
    readonly HandleRef dst_profile;
    readonly HandleRef transform;

    public ColorTransform()
    {
        // The resource name is the assembly name plus ".USWebCoatedSWOP.icc"; if the assembly were
        // named Foo, the lookup would be "Foo.USWebCoatedSWOP.icc".
        src_profile = LoadEmbeddedProfile(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".USWebCoatedSWOP.icc", this);
        System.IntPtr dstHandle = System.IntPtr.Size == 8 ? cmsCreate_sRGBProfile64() : cmsCreate_sRGBProfile();
        dst_profile = new HandleRef(this, dstHandle);

        System.IntPtr transformHandle;
        // The transform reads 4-byte CMYK pixels, writes 3-byte RGB pixels, uses the perceptual
        // intent and passes no flags; both profiles must already be open here.
        if (System.IntPtr.Size == 8)
            transformHandle = cmsCreateTransform64(src_profile, PixelFormat2.Cmyk8, dst_profile, PixelFormat2.Rgb8, (int)RenderingIntent.Perceptual, 0u);
        else
            transformHandle = cmsCreateTransform(src_profile, PixelFormat2.Cmyk8, dst_profile, PixelFormat2.Rgb8, (int)RenderingIntent.Perceptual, 0u);
        transform = new HandleRef(this, transformHandle);
    }

    /// <summary>
    /// The transform is deleted before either profile is closed, keeping the reverse of the
    /// constructor's creation order.
    /// </summary>
    ~ColorTransform()
    {
        if (System.IntPtr.Size == 8)
        {
            cmsDeleteTransform64(transform);
            cmsCloseProfile64(dst_profile);
            cmsCloseProfile64(src_profile);
        }
        else
        {
            cmsDeleteTransform(transform);
            cmsCloseProfile(dst_profile);
            cmsCloseProfile(src_profile);
        }
    }

    /// <summary>
    /// Reads the whole resource into a managed array, copies it to unmanaged memory, opens it as a
    /// profile, then frees that memory once the open call has returned.
    /// </summary>
    public static HandleRef LoadEmbeddedProfile(string resourceName, object owner)
    {
        // A missing resource gives a null stream, so the Length read below throws a
        // NullReferenceException.
        using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
        {
            byte[] data = new byte[(int)stream.Length];
            stream.Read(data, 0, (int)stream.Length);
            System.IntPtr mem = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, mem, data.Length);
            System.IntPtr profile = System.IntPtr.Size == 8 ? cmsOpenProfileFromMem64(mem, (uint)data.Length) : cmsOpenProfileFromMem(mem, (uint)data.Length);
            Marshal.FreeHGlobal(mem);
            return new HandleRef(owner, profile);
        }
    }

    /// <summary>
    /// Same steps as LoadEmbeddedProfile, but for a caller-supplied stream that this method leaves
    /// open; the array is sized from Length while reading starts at the stream's current position.
    /// </summary>
    public static HandleRef LoadProfileFromStream(System.IO.Stream stream, object owner)
    {
        byte[] data = new byte[(int)stream.Length];
        stream.Read(data, 0, (int)stream.Length);
        System.IntPtr mem = Marshal.AllocHGlobal(data.Length);
        Marshal.Copy(data, 0, mem, data.Length);
        System.IntPtr profile = System.IntPtr.Size == 8 ? cmsOpenProfileFromMem64(mem, (uint)data.Length) : cmsOpenProfileFromMem(mem, (uint)data.Length);
        Marshal.FreeHGlobal(mem);
        return new HandleRef(owner, profile);
    }

    /// <summary>
    /// Returns a new 3-byte array in R, G, B order for one CMYK pixel whose four components are
    /// each 0 to 255.
    /// </summary>
    public byte[] ConvertCmykPixel(byte c, byte m, byte y, byte k)
    {
        byte[] input = new byte[4];
        input[0] = c;
        input[1] = m;
        input[2] = y;
        input[3] = k;
        System.IntPtr src = Marshal.AllocHGlobal(input.Length);
        Marshal.Copy(input, 0, src, input.Length);

        // The zeroed output array is copied into the destination block so the unmanaged memory
        // starts out zeroed.
        byte[] output = new byte[3];
        System.IntPtr dst = Marshal.AllocHGlobal(output.Length);
        Marshal.Copy(output, 0, dst, output.Length);

        // A count of 1 makes the transform read exactly 4 bytes from src and write 3 bytes to dst.
        if (System.IntPtr.Size == 8)
            cmsDoTransform64(transform, src, dst, 1u);
        else
            cmsDoTransform(transform, src, dst, 1u);

        // Both unmanaged blocks are freed only after the result has been copied back into the
        // managed array.
        Marshal.Copy(dst, output, 0, output.Length);
        Marshal.FreeHGlobal(src);
        Marshal.FreeHGlobal(dst);
        return output;
    }

    /// <summary>
    /// Each value is passed unchanged to cmsCreateTransform as a pixel format descriptor; only
    /// Cmyk8 and Rgb8 are used by this class.
    /// </summary>
    public enum PixelFormat2 : uint
    {
        Rgb8 = 262169u,
        Bgr8 = 262297u,
        Argb8 = 266393u,
        Rgba8 = 263193u,
        Rgb16 = 262170u,
        Bgra8 = 266266u,
        Rgb16Swapped = 262298u,
        Abgr8 = 264436u,
        Argb16 = 264218u,
        Lab8 = 655385u,
        Lab16 = 655386u,
        Xyz16 = 589858u,
        Gray8 = 917530u,
        Cmyk8 = 393249u,
        Rgb8Extra = 4456476u,
        Rgb8Alt = 4456472u,
    }

    /// <summary>
    /// Values are cast to int and passed as the transform's rendering intent; the constructor uses
    /// Perceptual (0).
    /// </summary>
    public enum RenderingIntent
    {
        Perceptual = 0,
        RelativeColorimetric = 1,
        Saturation = 2,
        AbsoluteColorimetric = 3,
    }
}

/// <summary>
/// Planar image: each present channel is its own byte array of Width*Height entries, with pixel (x,
/// y) at index y*Width + x.
/// </summary>
class Bitmap2
{
    /// <summary>
    /// Single and Triple select the color planes, while Alpha and Mask each add one independent
    /// plane.
    /// </summary>
    [System.Flags]
    public enum ChannelFlags
    {
        Single = 0x1,
        Triple = 0x2,
        Alpha = 0x4,
        Mask = 0x8,
    }

    public enum PixelLayout
    {
        None = 0,
    }

    public int Width;
    public int Height;

    public ChannelFlags Flags;

    public byte[] RedData; // R
    public byte[] GreenData; // G
    public byte[] BlueData; // B
    public byte[] AlphaData; // A
    public byte[] MaskData;

    /// <summary>
    /// Planes start zero-filled; when both Single and Triple are set, Single wins and only RedData
    /// is allocated.
    /// </summary>
    public Bitmap2(int width, int height, ChannelFlags flags)
    {
        Width = width;
        Height = height;
        Flags = flags;
        int size = width * height;
        if ((flags & ChannelFlags.Single) != 0)
        {
            RedData = new byte[size];
        }
        else if ((flags & ChannelFlags.Triple) != 0)
        {
            RedData = new byte[size];
            GreenData = new byte[size];
            BlueData = new byte[size];
        }
        // Alpha and Mask are checked separately from the color flags, so any combination of them
        // can be added.
        if ((flags & ChannelFlags.Alpha) != 0)
            AlphaData = new byte[size];
        if ((flags & ChannelFlags.Mask) != 0)
            MaskData = new byte[size];
    }

    /// <summary>
    /// Arrays for channels that are added start fresh, so no data carries over from before, while
    /// channels kept in both flag sets keep their arrays.
    /// </summary>
    public void SetFlags(ChannelFlags flags)
    {
        if (Flags == flags)
            return;
        int size = Width * Height;
        // Bits set in the new flags but not the old ones.
        ChannelFlags added = (Flags ^ flags) & flags;
        // Because & binds tighter than ^, this is Flags ^ (flags & Flags), meaning bits set in the
        // old flags but not the new ones. Example: going from Triple|Alpha (6) to Single (1) gives
        // added = 1 and removed = 6.
        ChannelFlags removed = Flags ^ flags & Flags;

        if ((added & ChannelFlags.Triple) != 0)
        {
            RedData = new byte[size];
            GreenData = new byte[size];
            BlueData = new byte[size];
        }
        else if ((removed & ChannelFlags.Triple) != 0)
        {
            RedData = null;
            GreenData = null;
            BlueData = null;
        }
        // Runs after the Triple branch so that, in the example above, the nulled RedData is
        // reallocated as the single plane.
        if ((flags & ChannelFlags.Single) != 0 && RedData == null)
            RedData = new byte[size];

        // A newly added alpha plane is filled with 255 so existing pixels become fully opaque
        // rather than transparent.
        if ((added & ChannelFlags.Alpha) != 0)
        {
            AlphaData = new byte[size];
            Fill(AlphaData, 255);
        }
        else if ((removed & ChannelFlags.Alpha) != 0)
        {
            AlphaData = null;
        }

        if ((added & ChannelFlags.Mask) != 0)
            MaskData = new byte[size];
        else if ((removed & ChannelFlags.Mask) != 0)
            MaskData = null;

        Flags = flags;
    }

    /// <summary>
    /// Nearest-neighbour resampling: each target pixel copies one source pixel, and planes that are
    /// null stay null.
    /// </summary>
    public void Resize(int newWidth, int newHeight)
    {
        if (newWidth == Width && newHeight == Height)
            return;

        byte[] red = null;
        byte[] green = null;
        byte[] blue = null;
        byte[] alpha = null;
        byte[] mask = null;
        int size = newWidth * newHeight;
        int target = 0;

        if (RedData != null) red = new byte[size];
        if (GreenData != null) green = new byte[size];
        if (BlueData != null) blue = new byte[size];
        if (AlphaData != null) alpha = new byte[size];
        if (MaskData != null) mask = new byte[size];

        for (int y = 0; y < newHeight; y++)
        {
            for (int x = 0; x < newWidth; x++)
            {
                // Integer division truncates left to right. Example: shrinking 4x2 to 2x1, x = 1
                // maps to column 1*4/2 = 2 and y = 0 maps to row 0, giving source 2.
                int source = y * Height / newHeight * Width + x * Width / newWidth;
                if (RedData != null) red[target] = RedData[source];
                if (GreenData != null) green[target] = GreenData[source];
                if (BlueData != null) blue[target] = BlueData[source];
                if (AlphaData != null) alpha[target] = AlphaData[source];
                if (MaskData != null) mask[target] = MaskData[source];
                target++;
            }
        }

        // Fields are only replaced after the loop, because the loop reads the old Width, Height
        // and arrays.
        Width = newWidth;
        Height = newHeight;
        RedData = red;
        GreenData = green;
        BlueData = blue;
        AlphaData = alpha;
        MaskData = mask;
    }

    /// <summary>
    /// Produces 4 bytes per pixel in R, G, B, A order with the rows reversed, so the first output
    /// row is the bitmap's last row.
    /// </summary>
    public byte[] ToPixelBytes()
    {
        byte[] result = new byte[Width * Height * 4];
        if ((Flags & ChannelFlags.Alpha) != 0)
        {
            if ((Flags & ChannelFlags.Triple) != 0)
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        // Row y lands at row Height-1-y. Example: with Height 3, row 0 goes to row
                        // 2.
                        int target = (Height - 1 - y) * Width + x;
                        int source = y * Width + x;
                        result[target * 4] = RedData[source];
                        result[target * 4 + 1] = GreenData[source];
                        result[target * 4 + 2] = BlueData[source];
                        result[target * 4 + 3] = AlphaData[source];
                    }
                }
            }
            else
            {
                // With alpha but no Triple, the alpha plane is written as a gray value into R, G
                // and B, and the output alpha is opaque.
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        int target = (Height - 1 - y) * Width + x;
                        int source = y * Width + x;
                        result[target * 4] = AlphaData[source];
                        result[target * 4 + 1] = AlphaData[source];
                        result[target * 4 + 2] = AlphaData[source];
                        result[target * 4 + 3] = 255;
                    }
                }
            }
        }
        else
        {
            // Without Alpha the color planes are read directly and every output alpha is 255.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    int target = (Height - 1 - y) * Width + x;
                    int source = y * Width + x;
                    result[target * 4] = RedData[source];
                    result[target * 4 + 1] = GreenData[source];
                    result[target * 4 + 2] = BlueData[source];
                    result[target * 4 + 3] = 255;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Builds an uncompressed true-color TGA image: an 18-byte header followed by pixels in the
    /// bitmap's own row order, with 3 or 4 bytes per pixel.
    /// </summary>
    public byte[] ToTgaBytes()
    {
        bool hasAlpha = (Flags & ChannelFlags.Alpha) != 0;
        // The buffer has 32 bytes beyond the pixel data; only 18 are written as header, so the
        // last 14 bytes of the result stay zero.
        byte[] result = new byte[Width * Height * (hasAlpha ? 4 : 3) + 32];
        int pos = 0;

        result[pos++] = 0;
        result[pos++] = 0;
        // Image type 2 means uncompressed true-color; there is no ID field and no color map, so
        // the bytes around it stay zero.
        result[pos++] = 2;
        result[pos++] = 0;
        result[pos++] = 0;
        result[pos++] = 0;
        result[pos++] = 0;
        result[pos++] = 0;
        result[pos++] = 0;
        result[pos++] = 0;
        result[pos++] = 0;
        result[pos++] = 0;
        // Width and height are stored low byte first as 16-bit values, so only sizes up to 65535
        // fit.
        result[pos++] = (byte)(Width & 255);
        result[pos++] = (byte)(Width >> 8);
        result[pos++] = (byte)(Height & 255);
        result[pos++] = (byte)(Height >> 8);
        result[pos++] = (byte)(hasAlpha ? 32 : 24);
        // The descriptor sets the top-left origin bit (32), and adds 8 alpha bits (40) when there
        // is alpha, which lets rows be written from y = 0 without being flipped.
        result[pos++] = (byte)(hasAlpha ? 40 : 32);

        int count = Width * Height;
        if (hasAlpha)
        {
            if ((Flags & ChannelFlags.Triple) != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // TGA stores color as B, G, R, which is the reverse of the RGBA order in
                    // ToPixelBytes.
                    result[pos++] = BlueData[i];
                    result[pos++] = GreenData[i];
                    result[pos++] = RedData[i];
                    result[pos++] = AlphaData[i];
                }
            }
            else
            {
                // Same gray-from-alpha rule as ToPixelBytes when there is no Triple plane.
                for (int i = 0; i < count; i++)
                {
                    result[pos++] = AlphaData[i];
                    result[pos++] = AlphaData[i];
                    result[pos++] = AlphaData[i];
                    result[pos++] = 255;
                }
            }
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                result[pos++] = BlueData[i];
                result[pos++] = GreenData[i];
                result[pos++] = RedData[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Ignores null so callers can pass planes that were never allocated.
    /// </summary>
    private static void Fill(byte[] array, byte value)
    {
        if (array == null)
            return;
        for (int i = 0; i < array.Length; i++)
            array[i] = value;
    }

    /// <summary>
    /// Zeroes every present plane, alpha included, which leaves alpha pixels fully transparent.
    /// </summary>
    public void ClearChannels()
    {
        Fill(RedData, 0);
        Fill(GreenData, 0);
        Fill(BlueData, 0);
        Fill(AlphaData, 0);
        Fill(MaskData, 0);
    }

    /// <summary>
    /// Builds a bitmap with the same flags, then replaces its fresh planes with element copies, so
    /// later writes to either bitmap don't affect the other.
    /// </summary>
    public Bitmap2 Clone()
    {
        Bitmap2 copy = new Bitmap2(Width, Height, Flags);
        if (RedData != null) copy.RedData = (byte[])RedData.Clone();
        if (GreenData != null) copy.GreenData = (byte[])GreenData.Clone();
        if (BlueData != null) copy.BlueData = (byte[])BlueData.Clone();
        if (AlphaData != null) copy.AlphaData = (byte[])AlphaData.Clone();
        if (MaskData != null) copy.MaskData = (byte[])MaskData.Clone();
        return copy;
    }
}
