/*
 * Wraps a PDF function object and evaluates it for a single input value. init loads the object by
 * id or from dictionary text, decodes its stream into a sample buffer and reads the bits per
 * sample; the public constructors call it, and subclasses using the protected constructor must
 * call it themselves. getSample clamps the input to /Domain and maps it to an RGB triple according
 * to /FunctionType: a table lookup for type 0, interpolation between C0 and C1 for type 2, and
 * black for types 3 and 4. getValue returns the raw interpolated components, for type 2 only. Both
 * reparse the type on every call, so FunctionType reflects the last evaluation.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using PDFCore.Core;
using PDFCore.Utils;
using PDFCore.Imaging;

#endregion

namespace PDFCore.Rendering
{
	internal class PDFFunction
	{
        #region Variables

        /// <summary>
        /// The function object being evaluated; every lookup of /Domain, /Encode, /Size, /N, /C0
        /// and /C1 reads its dictionary.
        /// </summary>
        protected PDFObject cso;
        protected PDFDocument doc;
        /// <summary>
        /// Decoded stream bytes for sampled functions; stays null when the object has no data, and
        /// HasSampleBytes then rejects every read.
        /// </summary>
        private byte[] samples;
		protected int bps;
        private double[] c0, c1;

        /// <summary>
        /// Zero until getSample or getValue has parsed /FunctionType.
        /// </summary>
        private int mFunctionType;

        #endregion

        public PDFDictionary Dictionary
        {
            get { return cso.Dictionary; }
        }

		public int FunctionType
		{
			get { return mFunctionType; }
		}

		protected double[] C0
		{
			get
			{
				// Parsed once and cached; while /C0 is absent the property returns null and checks
				// the dictionary again on each access. The entry text goes through
				// getObjectAsStringFromString before being parsed as a number array.
				if (c0 == null && cso.Dictionary["/C0"] != null)
				{
					string tmp = cso.Dictionary["/C0"];
					tmp = doc.getObjectAsStringFromString(tmp);
					c0 = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(tmp);
				}
				return c0;
			}
		}

		protected double[] C1
		{
			get
			{
				// Same lazy caching as C0, for the end values of the interpolation.
				if (c1 == null && cso.Dictionary["/C1"] != null)
				{
					string tmp = cso.Dictionary["/C1"];
					tmp = doc.getObjectAsStringFromString(tmp);
					c1 = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(tmp);
				}
				return c1;
			}
		}

		public int BitsPerSample
		{
			get
			{
				return bps;
			}
		}

        public int SamplesPerPixel
        {
            get { return spp; }
            set { spp = value; }
        }
        /// <summary>
        /// Components per sample, defaulting to 1; it sets the stride of sampled lookups and picks
        /// the grey, RGB or CMYK mapping in getSample, so it must be set before evaluation.
        /// </summary>
        protected int spp = 1;

        /// <summary>
        /// Leaves every field unset, so a subclass using it must call init before any evaluation.
        /// </summary>
        protected PDFFunction(ref PDFDocument doc)
        {

        }

        public PDFFunction(int objid, ref PDFDocument doc)
        {
            this.init(objid, null, ref doc);
        }

        public PDFFunction(string dict, ref PDFDocument doc)
        {
            this.init(-1, dict, ref doc);
        }
		
		/// <summary>
		/// With dict null the object is fetched by objid; otherwise the dictionary text is wrapped
		/// in a detached object with id -1. bps stays 0 when /BitsPerSample is absent.
		/// </summary>
		protected void init(int objid, string dict, ref PDFDocument doc)
		{
			this.doc = doc;
            if(dict == null)
			    cso = doc.getObjectFromID(objid);
            else
                cso = new PDFObject(-1, -1, new PDFDictionary(dict), null);

			if (cso.Data != null && cso.Data.Length > 0)
			{
				samples = PDFObjectDecoder.ByteDecoder(cso, doc);
			}
			if (cso.Dictionary["/BitsPerSample"] != null)
			{
				bps = PDFUtils.IntParseFast(cso.Dictionary["/BitsPerSample"]);
			}
		}

		/// <summary>
		/// bits per sample equals 24, or 16,
		/// but if spp = 1,
		///  samples become [r,g,b] [g,b,a] [b,a,r] [a,r,g] notation
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public virtual int[] getSample(double val)
		{
			int r = 0, g = 0, b = 0;
			// Input is clamped to the first Domain pair, so with [0 1] an input of 1.4 becomes 1.
			if (cso.Dictionary["/Domain"] != null)
			{
				// clamp to bounds
				string s = cso.Dictionary["/Domain"];
				s = doc.getObjectAsStringFromString(s);
				double[] Domain = PDFUtils.PDFArrayToDoubleArray(s);
				if (val < Domain[0])
				    val = Domain[0];
				if (val > Domain[1])
				    val = Domain[1];
			}

			// Reparsed on every call so that subclasses reading FunctionType afterwards see the
			// current type.
			mFunctionType = PDFUtils.IntParseFast(cso.Dictionary["/FunctionType"]);
			switch (mFunctionType)
			{
				case 0:
					// sampled function

					if (cso.Dictionary["/Encode"] != null)
					{
						string s1 = cso.Dictionary["/Encode"];
						s1 = doc.getObjectAsStringFromString(s1);
						double[] Encode = PDFUtils.PDFArrayToDoubleArray(s1);
						// Maps onto the first Encode pair, e.g. val 0.5 with Encode
						// [0 255] gives 127.5, which rounds to 128 (round half to even).
						val = Encode[0] + val * (Encode[1] - Encode[0]);
						val = (int) Math.Round(val, 0);
					}
					else if (cso.Dictionary["/Size"] != null)
					{
						// Without /Encode the input is scaled across the table length and later
						// truncated by the int cast: Size [256] and val 0.5 give 127.5, so entry
						// 127.
						string s1 = cso.Dictionary["/Size"];
						s1 = doc.getObjectAsStringFromString(s1);
						double[] Size = PDFUtils.PDFArrayToDoubleArray(s1);
						val = val * (Size[0] - 1);
					}

					// just get us the bytes for our sample
					// need to backtrack to get how many bits per pixel to jump forward
					int j = bps*spp; // = bits per pixel
					// Bit offset of the entry: for bps 8, spp 3 and index 10, j = 24 and sb = 240,
					// so reading starts at byte 30, bit 0.
					int sb = ((int) val)*j; // = sample start bit
					int @sbyte = sb/8; // = sample first byte
					sb = sb%8; // = sample start bit remainder

					// Components start at 0, so any read stopped by HasSampleBytes contributes 0.
					uint[] val_ = new uint[spp];
					for (int i = 0; i < spp; i++)
					{
						switch (bps)
						{
							// One-bit samples are read most significant bit first, move to the
							// next byte after bit 7, and scale to 0 or 255.
							case 1:
								if (!HasSampleBytes(@sbyte, 1))
									break;
								byte b_ = samples[@sbyte];
								b_ = (byte) (b_ >> 7 - sb);
								sb++;
								if (sb == 8)
								{
									@sbyte++;
									sb = 0;
								}
								val_[i] = (uint) (b_ & 0x1);
								val_[i] *= 255;
								break;
							case 2:
								break;
							case 3:
								break;
							case 4:
								break;
							case 8:
								if (!HasSampleBytes(@sbyte, 1))
									break;
								val_[i] = samples[@sbyte];
								@sbyte++;
								break;
							case 16:
								if (!HasSampleBytes(@sbyte, 2))
									break;
								// Samples are stored big-endian.
								val_[i] = (uint)(samples[@sbyte] << 8 | samples[@sbyte + 1]);
								@sbyte += 2;
								// Only the high byte is kept, so 0xABCD becomes 0xAB.
								val_[i] >>= 8;
								if (val_[i] > 255) val_[i] = 255;
								break;
							case 24:
								if (!HasSampleBytes(@sbyte, 3))
									break;
								// need to have spp == 1
								if (spp == 1)
								{
									val_ = new uint[3];
									val_[0] = (uint) samples[@sbyte];
									val_[1] = (uint) samples[@sbyte + 1];
									val_[2] = (uint) samples[@sbyte + 2];
									break;
								}
								else
								{
									// Three bytes are combined big-endian and shifted right by 16,
									// keeping the most significant byte.
									val_[i] = (uint)(samples[@sbyte] << 8 | samples[@sbyte + 1]);
									val_[i] <<= 8;
									@sbyte += 2;
									val_[i] |= samples[@sbyte];
									@sbyte++;
									val_[i] >>= 16;
									if (val_[i] > 255) val_[i] = 255;
									break;
								}
							case 32:
								if (!HasSampleBytes(@sbyte, 4))
									break;
								// Four bytes combined big-endian, of which only the top byte is
								// kept.
								val_[i] = (uint)(samples[@sbyte] << 24 | samples[@sbyte + 1] << 16 | samples[@sbyte + 2] << 8 | samples[@sbyte + 3]);
								@sbyte += 4;
								val_[i] >>= 24;
								if (val_[i] > 255) val_[i] = 255;
								break;
						}
					}

					// Other spp values leave r, g and b at 0.
					switch (spp)
					{
						case 1:
							r = (int) val_[0];
							g = (int) val_[0];
							b = (int) val_[0];
							break;
						case 3:
							r = (int) val_[0];
							g = (int) val_[1];
							b = (int) val_[2];
							break;
						case 4:
							// fCMYK
							int k = 255 - (int) val_[3];
							// CMYK to RGB multiplies each inverted ink by the inverted black with
							// integer division, so C 0, M 255, Y 0, K 0 gives 255, 0, 255.
							r = k*(int) (255 - val_[0])/255;
							g = k*(int) (255 - val_[1])/255;
							b = k*(int) (255 - val_[2])/255;
							break;
					}
					break;
				case 2:
					// exponential function
					double n = PDFUtils.FloatParse(cso.Dictionary["/N"]);
					// With no C0, or a single component, the interpolated value is used as a
					// grey level, with C0 and C1 defaulting to 0 and 1.
					if (C0 == null || C0.Length == 1)
					{
						// val = <0.0;1.0>
						double c0v = C0 == null ? 0 : C0[0];
						double c1v = C1 == null ? 1 : C1[0];
						// Example: N 1 with no C0 or C1 and val 0.25 gives 0.25 × 255 = 63.75,
						// rounded to 64 on all three channels.
						int t = (int) Math.Round((Math.Pow(val, n)*(c1v - c0v) + c0v)*255, 0);
						b = t;
						g = t;
						r = t;
					}
					else if (C0.Length == 2)
					{
						// Two components fill red and green only, and blue is 0.
						double rd = (Math.Pow(val, n)*(C1[0] - C0[0]) + C0[0])*255;
						double gd = (Math.Pow(val, n)*(C1[1] - C0[1]) + C0[1])*255;
						r = (int) Math.Round(rd, 0);
						g = (int) Math.Round(gd, 0);
						b = 0;
					}
					else if (C0.Length == 3)
					{
						double rd = (Math.Pow(val, n)*(C1[0] - C0[0]) + C0[0])*255;
						double gd = (Math.Pow(val, n)*(C1[1] - C0[1]) + C0[1])*255;
						double bd = (Math.Pow(val, n)*(C1[2] - C0[2]) + C0[2])*255;
						r = (int) Math.Round(rd, 0);
						g = (int) Math.Round(gd, 0);
						b = (int) Math.Round(bd, 0);
					}
					else if (C0.Length == 4)
					{
						// Four components are treated as CMYK, each rounded to the 0–255 scale and
						// then converted as in the sampled case.
						int c = (int) Math.Round((Math.Pow(val, n)*(C1[0] - C0[0]) + C0[0])*255, 0);
						int m = (int) Math.Round((Math.Pow(val, n)*(C1[1] - C0[1]) + C0[1])*255, 0);
						int y = (int) Math.Round((Math.Pow(val, n)*(C1[2] - C0[2]) + C0[2])*255, 0);
						int k = (int) Math.Round((Math.Pow(val, n)*(C1[3] - C0[3]) + C0[3])*255, 0);
						k = 255 - k;
						r = k*(255 - c)/255;
						g = k*(255 - m)/255;
						b = k*(255 - y)/255;
					}
					else
					{
						// More than four output components are rejected.
						throw new Exception("more parameters in function type 2");
					}
					break;
				case 3:
					// stitching function
					b = 0;
					g = 0;
					r = 0;
					break;
				case 4:
					// postscript-calculator function
					b = 0;
					g = 0;
					r = 0;
					break;
			}
			return new int[] {r, g, b};
		}

		private bool HasSampleBytes(int offset, int count)
		{
			// True when count bytes starting at offset lie inside the buffer; written as offset <=
			// Length − count so no index past the array is formed.
			return samples != null && offset >= 0 && offset <= samples.Length - count;
		}

        /// <summary>
        /// Returns the function's output components unscaled, which the Lab path of
        /// PDFSeparationColorspace reads as L*, a*, b*. Only type 2 is evaluated, and every other
        /// type yields a single 0.
        /// </summary>
        public double[] getValue(double val)
        {
            mFunctionType = PDFUtils.IntParseFast(cso.Dictionary["/FunctionType"]);
            double[] ret_val;

            switch (mFunctionType)
            {
                case 2:
                    // clamp to bounds
                    if (cso.Dictionary["/Domain"] != null)
                    {
                        string s = cso.Dictionary["/Domain"];
                        s = doc.getObjectAsStringFromString(s);
                        double[] Domain = PDFUtils.PDFArrayToDoubleArray(s);
                        if (val < Domain[0])
                            val = Domain[0];
                        else if (val > Domain[1])
                            val = Domain[1];
                    }

                    double n = PDFUtils.FloatParse(cso.Dictionary["/N"]);
                    double value = Math.Pow(val, n);
                    // Without C0 the single value val^N is returned and C1 is not consulted.
                    // Otherwise each component is C0[i] + val^N·(C1[i] − C0[i]), and C0 and C1
                    // must have equal length.
                    if (C0 == null)
                    {
                        ret_val = new double[] { value };
                    }
                    else
                    {
                        if (C0.Length != C1.Length)
                            throw new Exception("Function type 2: parameters C0 and C1 have different length");

                        ret_val = new double[C0.Length];
                        for (int i = 0; i < C0.Length; i++)
                            ret_val[i] = C0[i] + (value * (C1[i] - C0[i]));
                    }
                    return ret_val;
            }
            return new double[] { 0 };
        }
	}
}
