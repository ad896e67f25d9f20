/*
 * Evaluates PDF function objects of types 0 (sampled), 2 (exponential), 3 (stitching) and 4
 * (PostScript calculator) and turns their results into numbers or RGB triples. A constructor calls
 * init, which loads the dictionary and stream either from an object id or from an inline
 * dictionary string, then readCommonKeys fills FunctionType, Domain and Range, and one per-type
 * reader fills the fields only that type uses. getValue clamps the inputs to Domain and dispatches
 * to a typeNCalc method whose result is clamped to Range. getSample does the same dispatch but
 * scales the components to 0..255 and treats 1, 3 and 4 components as gray, RGB and CMYK. Type 3
 * holds child PDFFunction instances and evaluates them recursively, and type 0 evaluation may
 * replace the encode and decode fields the first time it runs.
 */
using System;
using System.Collections.Generic;
using PDFCore.Utils;

namespace PDFCore.Rendering
{
	/// <summary>
	/// One instance per function dictionary; the fields below are grouped by the function type that
	/// reads them, and fields of other types stay at their defaults.
	/// </summary>
	class PDFFunction
	{

		/// <summary>
		/// Number of output components: readCommonKeys sets it to the number of Range pairs, and
		/// getSample uses it to choose gray, RGB or CMYK for types 0 and 4.
		/// </summary>
		protected int spp = 1;

		// Cso

		protected PDFObject cso;
		/// <summary>
		/// Forwards to the loaded object, so it throws NullReferenceException until init has set
		/// cso.
		/// </summary>
		public PDFDictionary Dictionary { get { return cso.Dictionary; } }

		// Document

		protected PDFDocument doc;

		// Common Values

		int mFunctionType = 0;
		/// <summary>
		/// Stays 0 until readCommonKeys runs.
		/// </summary>
		public int FunctionType { get { return mFunctionType; } }

		double[] domain = null;
		/// <summary>
		/// Flat [min max] pairs, one pair per input, so the input count is Length / 2.
		/// </summary>
		public double[] Domain { get { return domain; } }

		/// <summary>
		/// Flat [min max] pairs, one per output; it stays null for a type 2 or 3 dictionary without
		/// /Range, and checkOutputValues then skips clamping.
		/// </summary>
		double[] range = null;

		protected double[] C0 { get { return c0; } }
		protected double[] C1 { get { return c1; } }


		// Type 0 values

		byte[] samples = null;
		/// <summary>
		/// Number of sample points along each input dimension, used as the row strides of the
		/// sample table.
		/// </summary>
		int[] size = null;
		protected int bps = 0;
		public int BitsPerSample { get { return bps; } }

		public int SamplesPerPixel { get { return spp; } set { spp = value; } }

		/// <summary>
		/// Type 0: maps each input from Domain onto sample indices; type 3: one [min max] pair per
		/// child function.
		/// </summary>
		double[] encode = null;
		/// <summary>
		/// Type 0 maps raw sample values 0..2^bps-1 onto these pairs; readType0Keys may point it at
		/// the same array object as range.
		/// </summary>
		double[] decode = null;

		// Type 2 values

		double N = 0d;
		int order = 1;

		/// <summary>
		/// With no /C0 and no /C1 these defaults [0] and [1] make type 2 return x^N.
		/// </summary>
		double[] c0 = new double[1];
		double[] c1 = new double[] { 1 };

		// Type 3 values

		PDFFunction[] functions = null;
		/// <summary>
		/// Type 3 split points inside Domain; k bounds divide the domain into k+1 sub-domains, one
		/// per child function.
		/// </summary>
		double[] bounds = null;

		// Type 4 values

		PDFCore.PostscriptInterpretator.Interpretator PSInterpretator = null;

		/// <summary>
		/// Sets no fields and ignores doc; a derived class has to call init before any other member
		/// is used.
		/// </summary>
		protected PDFFunction(PDFDocument doc)
		{

		}

		public PDFFunction(int objid, PDFDocument doc)
		{
			// Reads the function from the document object with this id.
			init(objid, null, doc);
		}

		public PDFFunction(string dict, PDFDocument doc)
		{
			// Reads an inline dictionary body; -1 is the id that appears in the error message if
			// loading fails.
			init(-1, dict, doc);
		}

		/// <summary>
		/// Steps run in a fixed order: load the object, then the common keys, then the
		/// type-specific keys, because the type readers rely on domain, range and doc being set.
		/// </summary>
		protected void init(int objid, string dict, PDFDocument doc)
		{

			this.doc = doc;

			if (dict == null)
			{

				// load object and/or stream ( may be need data )

				cso = doc.getObjectFromID(objid);

				// Fallback for an object that came back without dictionary entries: the dictionary
				// is fetched separately by the same id and stored on the object.
				if (cso.Dictionary == null || cso.Dictionary.Count == 0)
				{
					// try load dictionary
					PDFDictionary d = doc.getDictionaryFromID(objid);

					cso.Dictionary = d;
				}

				// Decodes the stream only when the object has no data yet.
				if (cso.Data == null)
				{
					// get stream
					cso.Data = PDFObjectDecoder.ByteDecoder(cso, doc);
				}

			}
			else
			{

				// load by dictionary

				cso = new PDFObject(-1, -1, new PDFDictionary(dict), null);

			}

			// Both branches can end here, when the id path finds no dictionary.
			if (cso.Dictionary == null)
			{
				// For an inline dictionary the message shows -1.
				throw new PDFException("PDFFunction, " + objid.ToString() + " failed");
			}


			// read keys

			readCommonKeys();
			// Types not listed here, such as 1, read no extra keys, and getValue then returns a
			// single zero for them.
			switch (mFunctionType)
			{

				case 0: readType0Keys(); break;

				case 2: readType2Keys(); break;

				case 3: readType3Keys(); break;

				case 4: readType4Keys(); break;

			}

		}


		/// <summary>
		/// Throws PDFException for a missing or unreadable /FunctionType or /Domain, and for a
		/// missing /Range on types 0 and 4.
		/// </summary>
		private void readCommonKeys()
		{

			try
			{
				mFunctionType = PDFUtils.IntParseFast(cso.Dictionary["/FunctionType"]);
			}
			catch (Exception e)
			{
				throw new PDFException("PDFFunction: read FunctionType failed, " + e.Message + ", Dictionary: " + cso.Dictionary.ToString());
			}

			try
			{
				// read domain

				string help = cso.Dictionary["/Domain"];

				// Each array value is passed through the document before being parsed into
				// numbers; every array key below follows the same pattern.
				help = doc.getObjectAsStringFromString(help);

				domain = PDFUtils.PDFArrayToDoubleArray(help);

			}
			catch (Exception e)
			{

				throw new PDFException("PDFFunction: read Domain failed, " + e.Message + ", Dictionary: " + cso.Dictionary.ToString());
			}


			try
			{

				// read range
				// required only for types 0 and 4
				// optional for other types

				if (cso.Dictionary["/Range"] != null)
				{
					string help = cso.Dictionary["/Range"];

					help = doc.getObjectAsStringFromString(help);

					range = PDFUtils.PDFArrayToDoubleArray(help);

					// Example: Range [0 1 0 1 0 1] gives 3 components, which getSample treats as
					// RGB.
					spp = range.Length / 2;
				}


			}
			catch (Exception e)
			{
				throw new PDFException("PDFFunction: read Range failed, " + e.Message + ", Dictionary: " + cso.Dictionary.ToString());
			}

			// Types 0 and 4 need Range because their calc methods size their output from it.
			if (mFunctionType == 0 || mFunctionType == 4)
			{
				if (range == null)
				{
					throw new PDFException("PDFFunction: required Range array in Dictionary: " + cso.Dictionary.ToString());
				}
			}
		}


		/// <summary>
		/// Reads Size, BitsPerSample, Order, Encode, Decode and the sample stream; a missing stream
		/// throws.
		/// </summary>
		private void readType0Keys()
		{

			// read size
			string help = cso.Dictionary["/Size"];
			help = doc.getObjectAsStringFromString(help);
			size = PDFUtils.PDFArrayToIntArray(help);

			// read BitsPerSample
			bps = PDFUtils.IntParseFast(cso.Dictionary["/BitsPerSample"]);

			// read Order
			if (cso.Dictionary["/Order"] != null)
			{
				order = PDFUtils.IntParseFast(cso.Dictionary["/Order"]);
			}

			// read Encode
			if (cso.Dictionary["/Encode"] != null)
			{
				help = cso.Dictionary["/Encode"];
				help = doc.getObjectAsStringFromString(help);
				encode = PDFUtils.PDFArrayToDoubleArray(help);
			}
			else
			{
				// set default values: [  0 ( Size0 – 1 ) 0 ( Size1 - 1 ) ...]
				encode = new double[size.Length * 2];
				// Default Encode is [0 Size-1] per input; Size [256] gives [0 255].
				for (int i = 0; i < size.Length; i++)
				{
					encode[i * 2] = 0;
					encode[i * 2 + 1] = size[i] - 1;
				}
			}

			// read decode
			if (cso.Dictionary["/Decode"] != null)
			{
				help = cso.Dictionary["/Decode"];
				help = doc.getObjectAsStringFromString(help);
				decode = PDFUtils.PDFArrayToDoubleArray(help);
			}
			else
			{
				// Without /Decode the same array object as range is used.
				decode = range;
			}

			// read stream

			if (cso.Data != null && cso.Data.Length != 0)
			{
				// The decoded stream bytes become the sample table that type0Calc reads by bit
				// offset.
				samples = PDFObjectDecoder.ByteDecoder(cso, doc);
			}
			else
			{
				throw new PDFException("PDFFunction: required stream in: " + cso.Dictionary.ToString());
			}

		}


		private void readType2Keys()
		{
			// Exponent N of the interpolation, parsed as a single number.
			N = PDFUtils.FloatParse(cso.Dictionary["/N"]);

			// When /C0 is missing, c0 keeps its default [0]; /C1 below behaves the same way with
			// [1].
			if (cso.Dictionary["/C0"] != null)
			{
				string help = cso.Dictionary["/C0"];
				help = doc.getObjectAsStringFromString(help);
				c0 = PDFUtils.PDFArrayToDoubleArray(help);
			}

			if (cso.Dictionary["/C1"] != null)
			{
				string help = cso.Dictionary["/C1"];
				help = doc.getObjectAsStringFromString(help);
				c1 = PDFUtils.PDFArrayToDoubleArray(help);
			}
		}


		/// <summary>
		/// Builds the child functions from /Functions, which can hold inline dictionaries, object
		/// references, or a reference to an object holding the array.
		/// </summary>
		private void readType3Keys()
		{
			string help = cso.Dictionary["/Functions"];
			help = doc.getObjectAsStringFromString(help);
			help = PDFUtils.StripSquareBrackets(help);
			// After brackets are stripped and spaces collapsed, inline dictionaries start the text
			// with "<<".
			help = PDFUtils.RemoveDoubleSpaces(help);

			List<PDFFunction> functionsArr = new List<PDFFunction>();

			// Each pass cuts one inline dictionary from the front, taking its body up to the first
			// ">>", and builds a child from that body.
			while (PDFUtils.StartsWith(help, @"<<"))
			{
				int ind = help.IndexOf(@">>");
				string folderSubDict = help.Substring(2, ind - 2).Trim();
				PDFFunction zObj = new PDFFunction(folderSubDict, doc);
				functionsArr.Add(zObj);
				help = help.Substring(ind + 2).Trim();
			}

			// Whatever text remains is read as a list of object ids.
			object[] array = PDFUtils.GetObjectsArray(help);
			// A single id can name an object whose /ObjectAsArray entry holds the real list; that
			// list then replaces it.
			if (array.Length == 1)
			{
				PDFObject obj2 = doc.getObjectFromID((int)array[0]);
				if (obj2.Dictionary.Contains("/ObjectAsArray"))
				{
					array = PDFUtils.GetObjectsArray(obj2.Dictionary["/ObjectAsArray"]);
				}
			}
			// Referenced children are added after the inline ones, so the child order must match
			// Bounds and Encode in that order.
			for (int i = 0; i < array.Length; i++)
			{
				PDFFunction item = new PDFFunction((int)array[i], doc);
				functionsArr.Add(item);
			}

			// The child index chosen in the type 3 calculations indexes this array.
			functions = functionsArr.ToArray();

			// read bounds

			if (cso.Dictionary["/Bounds"] != null)
			{
				string helpb = cso.Dictionary["/Bounds"];
				helpb = doc.getObjectAsStringFromString(helpb);
				// Bounds may be empty, and then one child covers the whole domain.
				bounds = PDFUtils.PDFArrayToDoubleArray(helpb);
			}

			// read encode

			if (cso.Dictionary["/Encode"] != null)
			{
				string helpe = cso.Dictionary["/Encode"];
				helpe = doc.getObjectAsStringFromString(helpe);
				// Without /Encode this reader leaves encode at whatever it held before.
				encode = PDFUtils.PDFArrayToDoubleArray(helpe);
			}


		}


		/// <summary>
		/// Creates the interpreter only when the stream has data; otherwise PSInterpretator stays
		/// null and type4Calc throws.
		/// </summary>
		private void readType4Keys()
		{
			if (cso.Data != null && cso.Data.Length != 0)
			{
				// The decoded program bytes are turned into text and handed to the interpreter
				// along with Domain and Range.
				string function = PDFUtils.BytestoString(PDFObjectDecoder.ByteDecoder(cso, doc));
				PSInterpretator = new PDFCore.PostscriptInterpretator.Interpretator();
				PSInterpretator.SetDomain(domain);
				PSInterpretator.SetRange(range);
				PSInterpretator.SetFunction(function);
			}
		}

		// interface

		public virtual int[] getSample(double val)
		{
			// Components that no case sets stay 0, which yields black.
			int r = 0, g = 0, b = 0;

			// Only the first Domain pair is used, because this overload takes a single input.
			if (val < domain[0])
				val = domain[0];
			if (val > domain[1])
				val = domain[1];

			switch (mFunctionType)
			{

				case 0:
					{

						// The single-input type0Calc throws if Domain holds more than one pair.
						double[] result = type0Calc(val);

						uint[] input = new uint[spp];

						// Components are assumed to lie in 0..1; Math.Round rounds halves to even,
						// so 0.5 * 255 = 127.5 becomes 128.
						for (int i = 0; i < spp; i++)
							input[i] = (uint)Math.Round(result[i] * 255);

						// Only 1, 3 and 4 components are mapped; any other count leaves r, g and b
						// at 0.
						switch (spp)
						{
							case 1:
								{
									r = (int)input[0];
									g = (int)input[0];
									b = (int)input[0];
									break;
								}
							case 3:
								{
									r = (int)input[0];
									g = (int)input[1];
									b = (int)input[2];
									break;
								}
							case 4:
								{
									// CMYK to RGB with integer division: c = 0 and k = 128 give nn
									// = 127 and r = 127 * 255 / 255 = 127.
									int nn = 255 - (int)input[3];
									r = nn * ((int)(255 - input[0])) / 255;
									g = nn * ((int)(255 - input[1])) / 255;
									b = nn * ((int)(255 - input[2])) / 255;
									break;
								}
						}
						break;

					}

				case 2:
					{

						// Each component starts with offset 0 and scale 255, so a result of 0..1
						// maps to 0..255.
						double[] result = type2Calc(val);

						float[,] defaultDecodes = new float[result.Length, 2];
						for (int i = 0; i < result.Length; i++)
						{
							defaultDecodes[i, 0] = 0;
							defaultDecodes[i, 1] = 255f;
						}

						// A nonzero Range minimum replaces the offset with its negation, and a
						// maximum other than 1 sets the scale to 255 / (max - min); for example,
						// Range [0 100] with result 50 gives 50 * 2.55 = 127.5, which rounds to
						// 128.
						if (range != null)
						{
							for (int i = 0; i < range.Length / 2; i++)
							{
								if (range[i * 2] != 0)
								{
									defaultDecodes[i, 0] = (float)-range[i * 2];
								}
								if (range[i * 2 + 1] != 1)
								{
									defaultDecodes[i, 1] = (float)(255.0 / (range[i * 2 + 1] - range[i * 2]));
								}
							}
						}

						// The number of type 2 outputs, which is the length of C0, picks gray, a
						// red-green pair with blue 0, RGB or CMYK; more than 4 outputs throw.
						switch (result.Length)
						{
							case 1:
								{
									int w = (int)Math.Round(defaultDecodes[0, 0] + (result[0] * defaultDecodes[0, 1]), 0);
									b = w;
									g = w;
									r = w;
									break;
								}
							case 2:
								{
									r = (int)Math.Round(defaultDecodes[0, 0] + (result[0] * defaultDecodes[0, 1]), 0);
									g = (int)Math.Round(defaultDecodes[1, 0] + (result[1] * defaultDecodes[1, 1]), 0);
									b = 0;
									break;
								}
							case 3:
								{
									r = (int)Math.Round(defaultDecodes[0, 0] + (result[0] * defaultDecodes[0, 1]), 0);
									g = (int)Math.Round(defaultDecodes[1, 0] + (result[1] * defaultDecodes[1, 1]), 0);
									b = (int)Math.Round(defaultDecodes[2, 0] + (result[2] * defaultDecodes[2, 1]), 0);
									break;
								}
							case 4:
								{
									int c = (int)Math.Round(defaultDecodes[0, 0] + result[0] * defaultDecodes[0, 1], 0);
									int m = (int)Math.Round(defaultDecodes[1, 0] + result[1] * defaultDecodes[1, 1], 0);
									int y = (int)Math.Round(defaultDecodes[2, 0] + result[2] * defaultDecodes[2, 1], 0);
									int k = (int)Math.Round(defaultDecodes[3, 0] + result[3] * defaultDecodes[3, 1], 0);

									int cc = 255 - k;
									r = cc * (255 - c) / 255;
									g = cc * (255 - m) / 255;
									b = cc * (255 - y) / 255;

									break;
								}
							default:
								{
									throw new Exception("more parameters in function type 2");
								}
						}

						break;

					}

				// Finds the child whose sub-domain contains val, maps val onto that child's Encode
				// pair, and returns the child's own getSample result.
				case 3:
					{

						int index = 0;

						// The default is sub-domain 0: from the Domain start to the first bound,
						// or to the Domain end when there are no bounds.
						double[] boundsArrK = new double[] { domain[0], (bounds.Length > 0 ? bounds[0] : domain[1]) };

						// Example: Domain [0 1] and Bounds [0.3 0.6]; val 0.45 matches i = 0 and
						// gives child 1 over [0.3 0.6]; 0.2 matches nothing and stays on child 0
						// over [0 0.3]; 0.8 matches the last bound and gives child 2 over [0.6 1].
						for (int i = 0; i < bounds.Length; i++)
							if (val >= bounds[i] && ((i + 1 < bounds.Length && val < bounds[i + 1]) || i == bounds.Length - 1))
							{
								index = i + 1;
								boundsArrK[0] = bounds[i];
								boundsArrK[1] = (index < bounds.Length ? bounds[index] : domain[1]);
								break;
							}

						double[] encodesArrK = new double[] { encode[2 * index], encode[2 * index + 1] };
						// Linear map from the sub-domain onto the Encode pair, since (e0 - e1) /
						// (b0 - b1) equals (e1 - e0) / (b1 - b0); for example, val 0.45 on [0.3
						// 0.6] with Encode [0 1] gives 0.15 / 0.3 = 0.5.
						val = encodesArrK[0] + ((encodesArrK[0] - encodesArrK[1]) / (boundsArrK[0] - boundsArrK[1])) * (val - boundsArrK[0]);

						// The child applies its own Domain clamping and colour conversion.
						return functions[index].getSample(val);

					}

				case 4:
					{

						break;
					}

			}

			return new int[3] { r, g, b };
		}

		/// <summary>
		/// Multi-input form; it clamps the caller's array in place, so the caller sees the clamped
		/// values after the call.
		/// </summary>
		public virtual int[] getSample(double[] values)
		{
			int r = 0, g = 0, b = 0;

			int numberOfArgs = domain.Length / 2;

			// The argument count must equal the number of Domain pairs.
			if (numberOfArgs != values.Length)
			{
				throw new PDFException("PDFFunction: incorrect number of arguments");
			}

			for (int i = 0; i < numberOfArgs; i++)
			{
				if (values[i] < domain[i * 2])
					values[i] = domain[i * 2];
				if (values[i] > domain[i * 2 + 1])
					values[i] = domain[i * 2 + 1];
			}

			switch (mFunctionType)
			{

				case 0:
					{

						double[] result = type0Calc(values);

						uint[] input = new uint[spp];

						for (int i = 0; i < spp; i++)
							input[i] = (uint)Math.Round(result[i] * 255);

						switch (spp)
						{
							case 1:
								{
									r = (int)input[0];
									g = (int)input[0];
									b = (int)input[0];
									break;
								}
							case 3:
								{
									r = (int)input[0];
									g = (int)input[1];
									b = (int)input[2];
									break;
								}
							case 4:
								{
									int nn = 255 - (int)input[3];
									r = nn * ((int)(255 - input[0])) / 255;
									g = nn * ((int)(255 - input[1])) / 255;
									b = nn * ((int)(255 - input[2])) / 255;
									break;
								}
						}

						break;

					}

				case 2:
					{

						// Types 2 and 3 accept exactly one input even on this path.
						if (values.Length > 1)
							throw new Exception("PDFFunction: for function type 2 must have one input value");

						double[] result = type2Calc(values[0]);

						// Same offset and scale handling as the single-input overload.
						float[,] defaultDecodes = new float[result.Length, 2];
						for (int i = 0; i < result.Length; i++)
						{
							defaultDecodes[i, 0] = 0;
							defaultDecodes[i, 1] = 255f;
						}

						if (range != null)
						{
							for (int i = 0; i < range.Length / 2; i++)
							{
								if (range[i * 2] != 0)
								{
									defaultDecodes[i, 0] = (float)-range[i * 2];
								}
								if (range[i * 2 + 1] != 1)
								{
									defaultDecodes[i, 1] = (float)(255.0 / (range[i * 2 + 1] - range[i * 2]));
								}
							}
						}

						switch (result.Length)
						{
							case 1:
								{
									int w = (int)Math.Round(defaultDecodes[0, 0] + (result[0] * defaultDecodes[0, 1]), 0);
									b = w;
									g = w;
									r = w;
									break;
								}
							case 2:
								{
									r = (int)Math.Round(defaultDecodes[0, 0] + (result[0] * defaultDecodes[0, 1]), 0);
									g = (int)Math.Round(defaultDecodes[1, 0] + (result[1] * defaultDecodes[1, 1]), 0);
									b = 0;
									break;
								}
							case 3:
								{
									r = (int)Math.Round(defaultDecodes[0, 0] + (result[0] * defaultDecodes[0, 1]), 0);
									g = (int)Math.Round(defaultDecodes[1, 0] + (result[1] * defaultDecodes[1, 1]), 0);
									b = (int)Math.Round(defaultDecodes[2, 0] + (result[2] * defaultDecodes[2, 1]), 0);
									break;
								}
							case 4:
								{
									int c = (int)Math.Round(defaultDecodes[0, 0] + result[0] * defaultDecodes[0, 1], 0);
									int m = (int)Math.Round(defaultDecodes[1, 0] + result[1] * defaultDecodes[1, 1], 0);
									int y = (int)Math.Round(defaultDecodes[2, 0] + result[2] * defaultDecodes[2, 1], 0);
									int k = (int)Math.Round(defaultDecodes[3, 0] + result[3] * defaultDecodes[3, 1], 0);

									int cc = 255 - k;
									r = cc * (255 - c) / 255;
									g = cc * (255 - m) / 255;
									b = cc * (255 - y) / 255;

									break;
								}
							default:
								{
									throw new Exception("more parameters in function type 2");
								}
						}

						break;

					}

				case 3:
					{

						// Sub-domain selection and encoding are the same as in the single-input
						// overload.
						if (values.Length > 1)
							throw new Exception("PDFFunction: for function type 3 must have one input value");
						int index = 0;

						double[] boundsArrK = new double[] { domain[0], (bounds.Length > 0 ? bounds[0] : domain[1]) };

						for (int i = 0; i < bounds.Length; i++)
							if (values[0] >= bounds[i] && ((i + 1 < bounds.Length && values[0] < bounds[i + 1]) || i == bounds.Length - 1))
							{
								index = i + 1;
								boundsArrK[0] = bounds[i];
								boundsArrK[1] = (index < bounds.Length ? bounds[index] : domain[1]);
								break;
							}

						double[] encodesArrK = new double[] { encode[2 * index], encode[2 * index + 1] };
						// Overwrites values[0] with the encoded value and passes the same array to
						// the child.
						values[0] = encodesArrK[0] + ((encodesArrK[0] - encodesArrK[1]) / (boundsArrK[0] - boundsArrK[1])) * (values[0] - boundsArrK[0]);

						return functions[index].getSample(values);

					}

				case 4:
					{
						// The interpreter's output count has been checked against Range, so spp
						// normally matches result.Length here.
						double[] result = type4Calc(values);
						switch (spp)
						{
							case 1:
								{
									r = (int)Math.Round(result[0] * 255);
									g = (int)Math.Round(result[0] * 255);
									b = (int)Math.Round(result[0] * 255);
									break;
								}
							case 3:
								{
									r = (int)Math.Round(result[0] * 255);
									g = (int)Math.Round(result[1] * 255);
									b = (int)Math.Round(result[2] * 255);
									break;
								}
							case 4:
								{
									// Same integer CMYK to RGB formula as for type 0, applied
									// after each component is scaled and rounded.
									int nn = 255 - (int)Math.Round(result[3] * 255);
									r = nn * (255 - (int)Math.Round(result[0] * 255)) / 255;
									g = nn * (255 - (int)Math.Round(result[1] * 255)) / 255;
									b = nn * (255 - (int)Math.Round(result[2] * 255)) / 255;
									break;
								}
						}
						break;

					}

			}

			return new int[3] { r, g, b };
		}

		/// <summary>
		/// Returns the raw components in Range units, without the 0..255 scaling that getSample
		/// applies.
		/// </summary>
		public double[] getValue(double val)
		{
			// More than one Domain pair means more than one input, which this overload cannot
			// take.
			if (domain.Length > 2)
			{
				throw new Exception("Need more input parameters");
			}

			if (val < domain[0])
				val = domain[0];

			if (val > domain[1])
				val = domain[1];


			switch (mFunctionType)
			{

				case 0:
					{
						return type0Calc(val);
					}

				case 2:
					{
						return type2Calc(val);
					}

				case 3:
					{
						return type3Calc(val);
					}

				case 4:
					{
						// Type 4 only has an array entry point, so the input is wrapped.
						double[] arg = new double[] { val };
						return type4Calc(arg);
					}

			}

			// Function types without a calculation return a single 0.
			return new double[1];

		}

		/// <summary>
		/// Clamps the caller's array in place before dispatching, like getSample(double[]).
		/// </summary>
		public double[] getValue(double[] arguments)
		{
			int numberOfArgs = domain.Length / 2;
			if (numberOfArgs != arguments.Length)
			{
				throw new PDFException("PDFFunction: incorrect number of arguments");
			}

			for (int i = 0; i < numberOfArgs; i++)
			{
				if (arguments[i] < domain[i * 2])
					arguments[i] = domain[i * 2];
				if (arguments[i] > domain[i * 2 + 1])
					arguments[i] = domain[i * 2 + 1];
			}

			switch (mFunctionType)
			{
				case 0:
					{
						return type0Calc(arguments);
					}

				case 2:
					{
						if (arguments.Length > 1)
							throw new Exception("PDFFunction: for function type 2 must have one input value");
						return type2Calc(arguments[0]);
					}

				case 3:
					{
						if (arguments.Length > 1)
							throw new Exception("PDFFunction: for function type 3 must have one input value");
						return type3Calc(arguments[0]);
					}

				case 4:
					{
						return type4Calc(arguments);
					}

			}

			return new double[1];
		}

		#region ===== Calculates =====

		/// <summary>
		/// Samples a one-input table with linear interpolation between the two neighbouring sample
		/// points, then decodes and clamps each component.
		/// </summary>
		internal double[] type0Calc(double argument)
		{

			// Function Type 0, single value
			// ----------------------------------

			int numberOfArgs = this.domain.Length / 2;
			// Throws if range is null; readCommonKeys requires Range for type 0, so this only
			// happens for other types.
			int numberOfRanges = this.range.Length / 2;
			if (numberOfArgs != 1)
			{
				throw new PDFException("PDFFunction: incorrect number of arguments");
			}

			if (argument < domain[0])
				argument = domain[0];
			if (argument > domain[1])
				argument = domain[1];


			// set encode if not
			// Encode = [Size – 1] by default

			if (this.encode == null || this.encode.Length != numberOfArgs * 2)
			{
				// Replaces a missing or mis-sized Encode with [0 Size-1]; the field stays replaced
				// for later calls.
				this.encode = new double[numberOfArgs * 2];
				for (int i = 0; i < numberOfArgs; i++)
				{
					this.encode[i * 2 + 0] = 0d;
					this.encode[i * 2 + 1] = this.size[i] - 1;
				}

			}

			// Maps the input onto a fractional sample index: Domain [0 1], Encode [0 255] and
			// input 0.5 give 127.5.
			double inputValue = interpolate(argument, this.domain[0], this.domain[1], this.encode[0], this.encode[1]);

			// The index is kept inside 0..Size-1 so the offset below stays within the table.
			if (inputValue < 0) inputValue = 0;
			if (inputValue > size[0] - 1) inputValue = size[0] - 1;

			// calculcate encode address

			int bitsInSample = bps * numberOfRanges;

			// Example: index 127.5 gives 127 * 24 = 3048 bits, which is byte 381, bit 0; the next
			// point starts at bit 3072, byte 384.
			int startLocationInSample = ((int)inputValue) * bitsInSample;
			int byteLocation = startLocationInSample >> 3;
			int lastBitLocation = startLocationInSample & 7;

			// A second cursor points at the following sample point, which supplies the upper end
			// of the interpolation.
			startLocationInSample += bitsInSample;
			int nextByteLocation = startLocationInSample >> 3;
			int nextLastBitLocation = startLocationInSample & 7;


			// read sample


			uint[] sample = new uint[numberOfRanges];
			uint[] sampleEnd = new uint[numberOfRanges];

			// Each component advances both cursors, so the components of one point are read one
			// after another.
			for (int i = 0; i < numberOfRanges; i++)
			{

				switch (bps)
				{

					// Bits are taken from the most significant end of each byte, and the cursor
					// moves to the next byte after bit 7.
					case 1:
						{
							// one bit value

							checkSampleBytes(byteLocation, 1);
							byte b = samples[byteLocation];
							b >>= (7 - lastBitLocation);
							lastBitLocation++;
							if (lastBitLocation == 8)
							{
								byteLocation++;
								lastBitLocation = 0;
							}
							sample[i] = b & (uint)0x01;

							// When the next point lies past the stream, 2 * sample is used as the
							// end value here and in the 16, 24 and 32-bit cases.
							if (!hasSampleBytes(nextByteLocation, 1))
							{
								sampleEnd[i] = 2 * sample[i];
							}
							else
							{
								b = samples[nextByteLocation];
								b >>= (7 - nextLastBitLocation);
								nextLastBitLocation++;
								if (nextLastBitLocation == 8)
								{
									nextByteLocation++;
									nextLastBitLocation = 0;
								}
								sampleEnd[i] = b & (uint)0x01;
							}
							break;

						}

					case 8:
						{
							// byte value

							int location = byteLocation >= samples.Length ? samples.Length - numberOfRanges + i : byteLocation;
							checkSampleBytes(location, 1);
							sample[i] = samples[location];

							byteLocation++;

							// For 8 bits a missing next point reuses the current value, so the
							// output is flat there.
							if (!hasSampleBytes(nextByteLocation, 1))
							{
								sampleEnd[i] = sample[i];
							}
							else
							{
								sampleEnd[i] = samples[nextByteLocation];
							}
							nextByteLocation++;

							break;
						}

					case 16:
						{
							// two byte value

							checkSampleBytes(byteLocation, 2);
							sample[i] = readBigEndian(byteLocation, 2);
							byteLocation += 2;

							if (!hasSampleBytes(nextByteLocation, 2))
							{
								sampleEnd[i] = 2 * sample[i];
							}
							else
							{
								sampleEnd[i] = readBigEndian(nextByteLocation, 2);
							}
							nextByteLocation += 2;
							break;
						}

					case 24:
						{
							// three byte value

							checkSampleBytes(byteLocation, 3);
							// 24-bit values are read as two big-endian bytes, then shifted left by
							// 8 and combined with a third byte.
							sample[i] = readBigEndian(byteLocation, 2);
							sample[i] <<= 8;

							byteLocation += 2;

							sample[i] |= samples[byteLocation];
							byteLocation++;

							if (!hasSampleBytes(nextByteLocation, 3))
							{
								sampleEnd[i] = 2 * sample[i];
							}
							else
							{
								sampleEnd[i] = readBigEndian(nextByteLocation, 2);
								sampleEnd[i] <<= 8;

								nextByteLocation += 2;

								sampleEnd[i] |= samples[nextByteLocation];
								nextByteLocation++;
							}

							break;
						}

					case 32:
						{
							// four byte value

							checkSampleBytes(byteLocation, 4);
							sample[i] = readBigEndian(byteLocation, 4);
							byteLocation += 4;

							if (!hasSampleBytes(nextByteLocation, 4))
							{
								sampleEnd[i] = 2 * sample[i];
							}
							else
							{
								sampleEnd[i] = readBigEndian(nextByteLocation, 4);
							}
							nextByteLocation += 4;

							break;

						}

				}

			}


			// set decode if not
			// Decode = Range by default

			if (decode == null || decode.Length != numberOfRanges * 2)
			{
				// Missing or mis-sized Decode is rebuilt from Range, which is the default Decode.
				decode = new double[numberOfRanges * 2];
				for (int i = 0; i < numberOfRanges; i++)
				{
					decode[i * 2 + 0] = range[i * 2 + 0];
					decode[i * 2 + 1] = range[i * 2 + 1];
				}
			}

			// interpolate input value

			double[] output = new double[numberOfRanges];
			// Sample points are one index apart, so startStep is the integer part of the index and
			// the fraction does the weighting.
			double stepWidth = 1d;
			double startStep = (int)(inputValue / stepWidth) * stepWidth;
			// Largest raw value for the bit depth, for example 255 at 8 bits.
			double pow = Math.Pow(2, bps) - 1;

			for (int i = 0; i < numberOfRanges; i++)
			{
				// Example: index 127.5 with samples 100 and 110 gives 105, and Decode [0 1] then
				// gives 105 / 255, about 0.41.
				output[i] = interpolate(inputValue, startStep, startStep + stepWidth, sample[i], sampleEnd[i]);
				output[i] = interpolate(output[i], 0d, pow, this.decode[i * 2 + 0], this.decode[i * 2 + 1]);

				if (output[i] < this.range[i * 2 + 0])
					output[i] = this.range[i * 2 + 0];

				if (output[i] > this.range[i * 2 + 1])
					output[i] = this.range[i * 2 + 1];
			}
			return output;
		}

		/// <summary>
		/// Multi-input table lookup: each index is truncated to its lower sample point and no
		/// interpolation is done.
		/// </summary>
		internal double[] type0Calc(double[] arguments)
		{

			// Function Type 0, multi values
			// ---------------------------------


			int numberOfArgs = this.domain.Length / 2;
			int numberOfRanges = this.range.Length / 2;
			if (numberOfArgs != arguments.Length)
			{
				throw new PDFException("PDFFunction: incorrect number of arguments");
			}

			for (int i = 0; i < numberOfArgs; i++)
			{
				if (arguments[i] < domain[i * 2])
					arguments[i] = domain[i * 2];
				if (arguments[i] > domain[i * 2 + 1])
					arguments[i] = domain[i * 2 + 1];
			}

			// set encode if not
			// Encode = [Size – 1] by default

			if (this.encode == null || this.encode.Length != numberOfArgs * 2)
			{
				this.encode = new double[numberOfArgs * 2];
				for (int i = 0; i < numberOfArgs; i++)
				{
					this.encode[i * 2 + 0] = 0d;
					this.encode[i * 2 + 1] = this.size[i] - 1;
				}
			}

			// Interpolate input values

			double[] inputValues = new double[numberOfArgs];

			for (int i = 0; i < numberOfArgs; i++)
			{
				// Each input is mapped from its Domain pair onto its Encode pair, then clamped to
				// 0..Size-1 below.
				inputValues[i] = interpolate(
					arguments[i], this.domain[i * 2], this.domain[i * 2 + 1], // <= input range
					this.encode[i * 2], this.encode[i * 2 + 1] // <= output range
				);

				if (inputValues[i] < 0) inputValues[i] = 0;
				if (inputValues[i] > size[i] - 1) inputValues[i] = size[i] - 1;
			}


			// Determine number of bits in row (multiple by components)

			int bitsInRow = bps * numberOfRanges;

			// Determine start sample position

			int startLocationInSample = ((int)inputValues[0]) * bitsInRow;

			// Row-major address: index i0 plus i1 * Size0 plus i2 * Size0 * Size1 and so on, all
			// multiplied by bitsInRow; for example, Size [4 3], 8 bits, one output and indices (2,
			// 1) give 16 + 32 = 48 bits, which is byte 6.
			for (int i = numberOfArgs - 1; i > 0; i--)
			{
				int currentSizeToMove = size[0] * bitsInRow;
				for (int q = 1; q < i; q++)
				{
					currentSizeToMove *= size[q];
				}
				startLocationInSample += currentSizeToMove * ((int)inputValues[i]);
			}

			// determine start position

			int byteLocation = startLocationInSample >> 3;
			int lastBitLocation = startLocationInSample & 7;

			// read sample

			uint[] sample = new uint[numberOfRanges];

			// Reads the components of one point in order, advancing a single cursor.
			for (int i = 0; i < numberOfRanges; i++)
			{

				switch (bps)
				{

					case 1:
						{
							// one bit value

							checkSampleBytes(byteLocation, 1);
							byte b = samples[byteLocation];
							b >>= (7 - lastBitLocation);
							lastBitLocation++;
							if (lastBitLocation == 8)
							{
								byteLocation++;
								lastBitLocation = 0;
							}
							sample[i] = b & (uint)0x01;
							break;

						}

					case 8:
						{
							// byte value

							checkSampleBytes(byteLocation, 1);
							sample[i] = samples[byteLocation];
							byteLocation++;
							break;
						}

					case 16:
						{
							// two byte value

							checkSampleBytes(byteLocation, 2);
							sample[i] = readBigEndian(byteLocation, 2);
							byteLocation += 2;
							break;
						}

					case 24:
						{
							// three byte value

							checkSampleBytes(byteLocation, 3);
							sample[i] = readBigEndian(byteLocation, 2);
							sample[i] <<= 8;

							byteLocation += 2;

							sample[i] |= samples[byteLocation];
							byteLocation++;
							break;
						}

					case 32:
						{
							// four byte value

							checkSampleBytes(byteLocation, 4);
							sample[i] = readBigEndian(byteLocation, 4);
							byteLocation += 4;

							break;
						}

				}

			}


			// set decode if not
			// Decode = Range by default

			if (decode == null || decode.Length != numberOfRanges * 2)
			{
				decode = new double[numberOfRanges * 2];
				for (int i = 0; i < numberOfRanges; i++)
				{
					decode[i * 2 + 0] = this.range[i * 2 + 0];
					decode[i * 2 + 1] = this.range[i * 2 + 1];
				}
			}

			// get output values

			double[] output = new double[numberOfRanges];
			double pow = Math.Pow(2, bps) - 1;

			for (int i = 0; i < numberOfRanges; i++)
			{
				// A raw value over 0..2^bps-1 is mapped straight onto its Decode pair, then
				// clamped to Range.
				output[i] = interpolate(sample[i], 0d, pow, this.decode[i * 2 + 0], this.decode[i * 2 + 1]);

				if (output[i] < this.range[i * 2 + 0])
					output[i] = this.range[i * 2 + 0];

				if (output[i] > this.range[i * 2 + 1])
					output[i] = this.range[i * 2 + 1];
			}

			return output;

		}

		internal double[] type2Calc(double argument)
		{

			// function type 2
			// -----------------------
			// exponential interpolation
			//
			// y[k]=C0[k]+x^N*(C1[k]-C0[k]), where 0<=k<n
			// 
			// n = length(C0)

			double[] output;

			// x^N computed with Math.Pow; for example N = 2, C0 [0] and C1 [1] with x = 0.5 give
			// 0.25, and a negative x with a fractional N gives NaN.
			double exp = Math.Pow(argument, this.N);

			if (this.C0 == null)
			{

				// same as (0)^N * 1
				output = new double[] { exp };

			}
			else
			{

				// C0 and C1 must have the same length because each output pairs them by index.
				if (this.C0.Length != this.C1.Length)
				{
					throw new Exception("Function type 2: parameters C0 and C1 have different length");
				}

				output = new double[C0.Length];

				for (int i = 0; i < this.C0.Length; i++)
				{
					// Each output moves from C0 at x = 0 to C1 at x = 1.
					output[i] = this.C0[i] + exp * (this.C1[i] - this.C0[i]);
				}

			}

			// The result is clamped only when Range is present.
			return checkOutputValues(output);

		}

		/// <summary>
		/// Same sub-domain choice and Encode mapping as the type 3 branch of getSample, but returns
		/// the child's raw values.
		/// </summary>
		internal double[] type3Calc(double argument)
		{

			// function type 3
			// ----------------------
			// stitching

			int index = 0;

			double[] boundsArrK = new double[] { domain[0], (bounds.Length > 0 ? bounds[0] : domain[1]) };

			for (int i = 0; i < bounds.Length; i++)
				if (argument >= bounds[i] && ((i + 1 < bounds.Length && argument < bounds[i + 1]) || i == bounds.Length - 1))
				{
					index = i + 1;
					boundsArrK[0] = bounds[i];
					boundsArrK[1] = (index < bounds.Length ? bounds[index] : domain[1]);
					break;
				}

			double[] encodesArrK = new double[] { encode[2 * index], encode[2 * index + 1] };
			argument = encodesArrK[0] + ((encodesArrK[0] - encodesArrK[1]) / (boundsArrK[0] - boundsArrK[1])) * (argument - boundsArrK[0]);

			double[] arg = new double[] { argument };
			// The child's getValue(double[]) clamps to the child's Domain and checks that it takes
			// one input.
			double[] result = functions[index].getValue(arg);

			return checkOutputValues(result);

		}

		/// <summary>
		/// Runs the PostScript program on the inputs; the number of outputs must equal the number
		/// of Range pairs.
		/// </summary>
		internal double[] type4Calc(double[] arguments)
		{

			// function type 4
			// ----------------------
			// PostScript calculator 
			if (PSInterpretator == null)
			{
				throw new PDFException("PDFFunction: Postscript Interpretator == null");
			}

			// The interpreter received Domain and Range in readType4Keys.
			double[] output = PSInterpretator.Calculate(arguments);

			int numberOfRanges = this.range.Length / 2;
			if (numberOfRanges != output.Length)
			{
				throw new PDFException("PDFFunction: incorrect number of output values");
			}

			return checkOutputValues(output);
		}

		#endregion

		#region ===== Utils =====

		/// <summary>
		/// Clamps each value in place to its Range pair and returns the same array; with no Range
		/// pair the values pass through unchanged.
		/// </summary>
		private double[] checkOutputValues(double[] values)
		{

			// check output values
			if (this.range != null && this.range.Length > 1)
			{
				int numberOfRanges = this.range.Length / 2;

				// A count mismatch throws instead of clamping only part of the values.
				if (numberOfRanges != values.Length)
				{
					throw new PDFException("PDFFunction: incorrect number of output values");
				}

				for (int i = 0; i < numberOfRanges; i++)
				{
					if (values[i] < this.range[i * 2])
						values[i] = this.range[i * 2];

					if (values[i] > this.range[i * 2 + 1])
						values[i] = this.range[i * 2 + 1];
				}

			}

			return values;

		}

		/// <summary>
		/// Linear map: interpolate(0.5, 0, 1, 0, 255) = 127.5; equal xmin and xmax divide by zero,
		/// which in double arithmetic gives infinity or NaN rather than an exception.
		/// </summary>
		private double interpolate(double x, double xmin, double xmax, double ymin, double ymax)
		{
			// Interpolate x over [xmin,xmax] <=> y over [ymin,ymax]

			return (x - xmin) * (ymax - ymin) / (xmax - xmin) + ymin;

		}

		/// <summary>
		/// True when count bytes starting at location lie in the table: with Length 10 and count 2,
		/// locations 0..8 pass.
		/// </summary>
		private bool hasSampleBytes(int location, int count)
		{
			return samples != null && location >= 0 && location <= samples.Length - count;
		}

		/// <summary>
		/// Throws PDFException before any read that would go past the stream.
		/// </summary>
		private void checkSampleBytes(int location, int count)
		{
			if (!hasSampleBytes(location, count))
				throw new PDFException("PDFFunction: sample location outside of stream");
		}

		/// <summary>
		/// Reads count bytes, most significant first: 0x01 0x02 give 258; count must be 4 or less
		/// for uint to hold the value.
		/// </summary>
		private uint readBigEndian(int location, int count)
		{
			uint value = 0;
			for (int k = 0; k < count; k++)
				value = (value << 8) | samples[location + k];
			return value;
		}

		#endregion

	}

}
