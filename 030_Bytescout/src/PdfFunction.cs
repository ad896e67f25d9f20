using System;
using System.Collections.Generic;

class PdfFunction
{
	public PdfDictionary Dictionary { get { return this.stream.aley; } }

	public int FunctionType { get { return this.functionType; } }

	public double[] Domain { get { return this.domain; } }

	protected double[] Color0 { get { return this.c0; } }

	protected double[] Color1 { get { return this.c1; } }

	public int BitsPerSample { get { return this.bitsPerSample; } }

	public int OutputCount
	{
		get { return this.outputCount; }
		// Evaluate reads this for types 0 and 4 to choose the color model. Reading Range during
		// Initialize overwrites it.
		set { this.outputCount = value; }
	}

	protected PdfObject stream = null;
	protected PdfDocument2 document = null;
	private byte[] sampleData = null;
	protected int outputCount = 1;
	private int functionType = 0;

	private double[] domain = null;
	private double[] range = null;
	private int[] size = null;
	protected int bitsPerSample = 0;
	private int order = 1;
	private double[] encode = null;
	private double[] decode = null;
	private double exponent = 1;
	private double[] c0 = new double[1] { 0 };
	private double[] c1 = new double[1] { 1 };
	private PdfFunction[] functions = null;
	private double[] bounds = null;
	private PostScriptCalculator calculator = null;
	private HashSet<int> ancestors = null;

	/// <summary>
	/// Reads nothing by itself. CreateNested uses it so the ancestor set can be filled before
	/// Initialize runs, and any other caller must call Initialize before using the object.
	/// </summary>
	protected PdfFunction(PdfDocument2 document)
	{
	}

	public PdfFunction(int objectNumber, PdfDocument2 document)
	{
		this.Initialize(objectNumber, null, document);
	}

	public PdfFunction(string definition, PdfDocument2 document)
	{
		this.Initialize(-1, definition, document);
	}

	/// <summary>
	/// Reads the function from a separate object or from an inline definition.
	/// </summary>
	/// <param name="objectNumber">object number if the function is defined in a separate
	/// object, otherwise -1</param>
	/// <param name="definition">function dictionary if the function is defined inline,
	/// otherwise null</param>
	/// <param name="document">the document that holds the function</param>
	protected void Initialize(int objectNumber, string definition, PdfDocument2 document)
	{
		this.document = document;
		if (this.ancestors == null)
			this.ancestors = new HashSet<int>();
		// Only objects in the chain of containing functions are tracked. A function that reaches
		// itself again through /Functions is rejected instead of recursing forever. Inline
		// definitions pass -1 and are never tracked.
		if (objectNumber >= 0 && !this.ancestors.Add(objectNumber))
			throw new FeatureDisabledException("PDFFunction: recursive reference to object " + objectNumber);
		if (definition == null)
		{
			//PDF Function defined in seperate stream
			this.stream = document.GetObject(objectNumber);

			// Falls back to the document's dictionary for the object when the object came back
			// with no entries.
			if (this.stream.aley == null || this.stream.aley.Count == 0)
			{
				PdfDictionary dictionary = document.GetDictionary(objectNumber);
				this.stream.aley = dictionary;
			}

			// alez is filled only while still null, so a value already present is kept.
			if (this.stream.alez == null)
				this.stream.alez = StreamFilters.ApplyFilters(this.stream, document);
		}
		else // PDFFunction defined in the same stream
			this.stream = new PdfObject(-1, -1, new PdfDictionary(definition), null);
		if (this.stream.aley == null)
			throw new FeatureDisabledException("PDFFunction, " + objectNumber + " failed");
		ReadCommonParameters();
		switch (this.functionType)
		{
			case 0:
				ReadSampledParameters();
				break;
			case 2:
				ReadExponentialParameters();
				break;
			case 3:
				ReadStitchingParameters();
				break;
			case 4:
				ReadPostScriptParameters();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Read base PDF Function parameters
	/// </summary>
	private void ReadCommonParameters()
	{
		//PDF Function type, mandatory parameter
		try { this.functionType = PdfUtil.fxd(this.stream.aley["/FunctionType"]); }
		catch (Exception ex)
		{ throw new FeatureDisabledException("PDFFunction: read FunctionType failed, " + ex.Message + ", Dictionary: " + this.stream.aley); }

		/* Domain, mandatory parameter (all values must be multiple of 2)*/
		try
		{
			string domainText = this.stream.aley["/Domain"];
			domainText = this.document.ResolveReference(domainText);
			this.domain = PdfUtil.fxn(domainText);
		}
		catch (Exception ex)
		{ throw new FeatureDisabledException("PDFFunction: read Domain failed, " + ex.Message + ", Dictionary: " + this.stream.aley); }

		// range for values
		try
		{
			if (this.stream.aley["/Range"] != null)
			{
				string rangeText = this.stream.aley["/Range"];
				rangeText = this.document.ResolveReference(rangeText);
				this.range = PdfUtil.fxn(rangeText);
				// Each output takes one min/max pair, e.g. Range [0 1 0 1 0 1] gives 3 outputs.
				// Without Range the count keeps its previous value, 1 by default.
				this.outputCount = this.range.Length / 2;
			}
		}
		catch (Exception ex)
		{ throw new FeatureDisabledException("PDFFunction: read Range failed, " + ex.Message + ", Dictionary: " + this.stream.aley); }

		/* Range is mandatory for Type 0 and Type 4 PDFFunctions */
		if ((this.functionType == 0 || this.functionType == 4) && this.range == null)
			throw new FeatureDisabledException("PDFFunction: required Range array in Dictionary: " + this.stream.aley);
	}

	/// <summary>
	/// Read Type 0 Sampled PDF function parameters
	/// </summary>
	private void ReadSampledParameters()
	{
		//Size, mandatory (list of integers)
		string sizeText, sizeEntry = this.stream.aley["/Size"];
		sizeText = this.document.ResolveReference(sizeEntry);
		this.size = PdfUtil.fxo(sizeText);

		//BitsPerSample -- bits/sample in stream, mandatory (int)
		//Order -- Interpolation method in type 2 functions (1 or 3), optional (int)
		//Encode -- odd/even number is the input/output, optional, default is [0, Size(i)-1]
		//                      (list of numbers - must be n * 2 in length)
		//Decode -- maps sampled data to values in Range, optional (list of number)
		this.bitsPerSample = PdfUtil.fxd(this.stream.aley["/BitsPerSample"]);
		if (this.stream.aley["/Order"] != null)
			this.order = PdfUtil.fxd(this.stream.aley["/Order"]);

		if (this.stream.aley["/Encode"] != null)
		{
			string encodeText = this.stream.aley["/Encode"];
			encodeText = this.document.ResolveReference(encodeText);
			this.encode = PdfUtil.fxn(encodeText);
		}
		else
		{ //{x1min 0 .. x1max size1-1 .. xmmin, xmax}
			// Maps each input onto the full sample grid, e.g. Size [256] gives Encode [0 255].
			this.encode = new double[this.size.Length * 2];
			for (int i = 0; i < this.size.Length; i++)
			{
				this.encode[i * 2] = 0;
				this.encode[i * 2 + 1] = this.size[i] - 1;
			}
		}

		if (this.stream.aley["/Decode"] != null)
		{
			string decodeText = this.stream.aley["/Decode"];
			decodeText = this.document.ResolveReference(decodeText);
			this.decode = PdfUtil.fxn(decodeText);
		}
		else // same as Range
			this.decode = this.range;

		if (this.stream.alez == null || this.stream.alez.Length == 0) //data must come from stream
			throw new FeatureDisabledException("PDFFunction: required stream in: " + this.stream.aley);

		this.sampleData = StreamFilters.ApplyFilters(this.stream, this.document);
	}

	/// <summary>
	/// Read Type 2 Exponential Interpolation PDF function parameters
	/// </summary>
	private void ReadExponentialParameters()
	{
		//0'th value of function type 2, mandatory
		//units of n, n only 0, 1 and positive integers
		double n = PdfUtil.fyh(this.stream.aley["/N"]);
		this.exponent = n;

		//value of function (only single input value)
		//nooutputs = 1 -> DeviceGray, 3 -> DeviceRGB, 4 -> DeviceCMYK
		//defaults C0 is [0], C1 is [1]
		if (this.stream.aley["/C0"] != null)
		{
			string c0Text = this.stream.aley["/C0"];
			c0Text = this.document.ResolveReference(c0Text);
			this.c0 = PdfUtil.fxn(c0Text);
		}
		if (this.stream.aley["/C1"] != null)
		{
			string c1Text = this.stream.aley["/C1"];
			c1Text = this.document.ResolveReference(c1Text);
			this.c1 = PdfUtil.fxn(c1Text);
		}
	}

	/// <summary>
	/// Read Type 3 Stitching PDF function parameters
	/// </summary>
	private void ReadStitchingParameters()
	{
		string functionsText, functionsEntry = this.stream.aley["/Functions"];
		functionsText = this.document.ResolveReference(functionsEntry);

		//array of nested functions, not null
		//parse a list of functions
		//<</FunctionType 2/Domain[0 1]/C0[0.02 0.468 0.335]/C1[0.4244 0.7323 1]/N 1>>
		string list = PdfUtil.fxk(functionsText);
		list = PdfUtil.fxj(list);
		List<PdfFunction> functionList = new List<PdfFunction>();

		// Inline dictionaries are taken from the front one at a time, each ending at the first
		// ">>". Whatever remains afterwards is read as object references.
		while (PdfUtil.fyu(list, "<<"))
		{
			int end = list.IndexOf(">>"), endMark = 2;
			string inner = list.Substring(2, end - endMark).Trim();
			PdfFunction function = this.CreateNested(-1, inner);
			functionList.Add(function);
			list = list.Substring(end + 2).Trim();
		}

		// Array object comming in string
		// e.g. "value1 value2 R" or "[value1 value2 value3 .... ]"
		object[] references = PdfUtil.gbj(list);
		// A single entry is taken as a reference to an array object. When that object's dictionary
		// holds /ObjectAsArray, its contents replace the reference list.
		if (references.Length == 1)
		{
			PdfObject arrayObject = this.document.GetObject((int) references[0]);
			if (arrayObject.aley.Contains("/ObjectAsArray"))
				references = PdfUtil.gbj(arrayObject.aley["/ObjectAsArray"]);
		}

		for (int i = 0; i < references.Length; i++)
		{
			PdfFunction function = this.CreateNested((int) references[i], null);
			functionList.Add(function);
		}

		// Inline functions come first, then referenced ones, each in the order found. The
		// stitching index k selects from this order.
		this.functions = functionList.ToArray();

		// Bounds: array of k-1 number in increasing, need k function, when stitching
		if (this.stream.aley["/Bounds"] != null)
		{
			string boundsText = this.stream.aley["/Bounds"];
			boundsText = this.document.ResolveReference(boundsText);
			this.bounds = PdfUtil.fxn(boundsText);
		}

		//Encode: array of k domain pairs used to map the subdomains of the function
		if (this.stream.aley["/Encode"] != null)
		{
			string encodeText = this.stream.aley["/Encode"];
			encodeText = this.document.ResolveReference(encodeText);
			this.encode = PdfUtil.fxn(encodeText);
		}
	}

	/// <summary>
	/// Creates a nested function that knows the chain of functions containing it.
	/// </summary>
	private PdfFunction CreateNested(int objectNumber, string definition)
	{
		PdfFunction function = new PdfFunction(this.document);
		// The set is copied, not shared, so two sibling functions that point to the same object
		// are both accepted. Only a cycle along one chain throws.
		function.ancestors = (this.ancestors == null) ? new HashSet<int>() : new HashSet<int>(this.ancestors);
		function.Initialize(objectNumber, definition, this.document);
		return function;
	}

	/// <summary>
	/// Read Type 4 PostScript Calculator PDF function parameters
	/// </summary>
	private void ReadPostScriptParameters()
	{
		// The calculator is created only when stream data is present. Otherwise RunPostScript
		// throws later.
		byte[] streamData = this.stream.alez;
		if (streamData != null && this.stream.alez.Length != 0)
		{
			var decoded = StreamFilters.ApplyFilters(this.stream, this.document);
			string data = PdfUtil.fyj(decoded);
			this.calculator = new PostScriptCalculator();
			this.calculator.fbu(this.domain);
			this.calculator.fbs(this.range);
			this.calculator.fbv(data);
		}
	}

	/// <summary>
	/// interpolation of the values in the range x
	/// </summary>
	/// <param name="x">input to the function object</param>
	/// <returns>three color components</returns>
	virtual public int[] Evaluate(double x)
	{
		// Only the first Domain pair is used. The result is ordered b1, g1, r1, and output counts
		// without a case below leave all three at 0.
		int b1 = 0, g1 = 0, r1 = 0;
		//check Domain interval, (only one value)
		if (x < this.domain[0]) x = this.domain[0];
		if (x > this.domain[1]) x = this.domain[1];

		switch (this.functionType)
		{
			case 0: // PDF Function Type 0
				uint[] m1;
				double[] tmp0 = this.InterpolateSampled(x);
				m1 = new uint[this.outputCount];

				for (int i = 0; i < this.outputCount; i++)
					m1[i] = (uint) Math.Round(tmp0[i] / this.decode[i * 2 + 1] * 255);

				switch (this.outputCount)
				{
					case 1:
						b1 = (int) m1[0];
						g1 = b1; r1 = b1;
						break;
					case 3:
						b1 = (int) m1[0];
						g1 = (int) m1[1];
						r1 = (int) m1[2];
						break;
					case 4:
						// CMYK to RGB per channel is (255 - K) * (255 - C) / 255 with integer
						// division. E.g. C 0 and K 128 give 127; C 255 gives 0.
						int white = 255 - (int) m1[3];
						b1 = white * (int) (255 - m1[0]) / 255;
						g1 = white * (int) (255 - m1[1]) / 255;
						r1 = white * (int) (255 - m1[2]) / 255;
						break;
				}
				break;
			case 2: // PDF Function Type 2
				double[] values = this.InterpolateExponential(x);
				// Without Range each value v becomes Math.Round(v * 255), e.g. 0.5 gives 127.5,
				// rounded to even as 128.
				float[,] p1 = new float[values.Length, 2];
				for (int i = 0; i < values.Length; i++)
				{
					p1[i, 0] = 0;
					p1[i, 1] = 255;
				}
				//transform range - domain with Range and Interpolate function to byte values
				if (this.range != null)
					for (int i = 0; i < this.range.Length / 2; i++)
					{
						if (this.range[i * 2] != 0)
							p1[i, 0] = -(float) this.range[i * 2];
						if (this.range[i * 2 + 1] != 1)
							p1[i, 1] = (float) (255 / (this.range[i * 2 + 1] - this.range[i * 2]));
					}

				switch (values.Length)
				{
					case 1:
						r1 = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
						g1 = r1;
						b1 = r1;
						break;
					// Two outputs fill only b1 and g1, leaving r1 at 0. More than four outputs
					// throw.
					case 2:
						b1 = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
						g1 = (int) Math.Round((p1[1, 0] + (values[1] * p1[1, 1])), 0);
						r1 = 0;
						break;
					case 3:
						b1 = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
						g1 = (int) Math.Round((p1[1, 0] + (values[1] * p1[1, 1])), 0);
						r1 = (int) Math.Round((p1[2, 0] + (values[2] * p1[2, 1])), 0);
						break;
					case 4:
						int cyan = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
						int magenta = (int) Math.Round((p1[1, 0] + (values[1] * p1[1, 1])), 0);
						int yellow = (int) Math.Round((p1[2, 0] + (values[2] * p1[2, 1])), 0);
						int black = (int) Math.Round((p1[3, 0] + (values[3] * p1[3, 1])), 0);

						int white = 255 - black;
						b1 = (white * (255 - cyan) / 255);
						g1 = (white * (255 - magenta) / 255);
						r1 = (white * (255 - yellow) / 255);
						break;
					default:
						throw new Exception("more parameters in function type 2");
				}
				break;
			case 3: // PDF Function Type 3
				int k = 0;
				// k = i + 1 when Bounds[i] <= x < Bounds[i+1], or when x is at or past the last
				// bound; below the first bound k stays 0. E.g. Domain [0 1] with Bounds [0.3 0.6]:
				// x 0.1 gives k 0 on [0 0.3], x 0.45 gives k 1 on [0.3 0.6], x 0.6 gives k 2 on
				// [0.6 1].
				double upperBound = (this.bounds.Length > 0) ? this.bounds[0] : this.domain[1];
				double[] subdomain = new double[] { this.domain[0], upperBound };

				for (int i = 0; i < this.bounds.Length; i++)
				{
					if (x >= this.bounds[i])
					{	//bounds are ascending, so compare is easy
						if ((i + 1 < this.bounds.Length && x < this.bounds[i + 1]) ||
							i == this.bounds.Length - 1)
						{
							k = i + 1;
							subdomain[0] = this.bounds[i];
							subdomain[1] = (k < this.bounds.Length) ? this.bounds[k] : this.domain[1];
							break;
						}
					}
				}

				// Maps x linearly from its subdomain onto the k'th Encode pair, e.g. x 0.45 on
				// [0.3 0.6] with pair [0 1] gives 0.5. The subfunction's colors are returned as
				// they are, without this function's Range.
				double[] subEncode = new double[] { this.encode[2 * k], this.encode[2 * k + 1] };
				//interpolate called function x'
				x = subEncode[0] + ((subEncode[0] - subEncode[1]) / (subdomain[0] - subdomain[1])) * (x - subdomain[0]);
				//recursive
				return this.functions[k].Evaluate(x);
			case 4: // PDF Function Type 4
			default:
				b1 = 0;
				g1 = 0;
				r1 = 0;
				break;
		}
		return new int[3] { b1, g1, r1 };
	}

	/// <summary>
	/// The applicable interpolation method or control parameters shall depend on the specific type of function
	/// </summary>
	/// <param name="x">input to a PDFFunction object with one or more variables</param>
	/// <returns>three color components</returns>
	virtual public int[] Evaluate(double[] x)
	{
		int b1 = 0, g1 = 0, r1 = 0;
		// Clipping writes into the caller's array, and the type 3 branch overwrites x[0] too, so
		// the array is changed after the call.
		int inputCount = this.domain.Length / 2;
		if (inputCount != x.Length)
			throw new FeatureDisabledException("PDFFunction: incorrect number of arguments");

		//clip x with Domain[]
		for (int i = 0; i < inputCount; i++)
		{
			if (x[i] < this.domain[i * 2]) x[i] = this.domain[i * 2];
			if (x[i] > this.domain[i * 2 + 1]) x[i] = this.domain[i * 2 + 1];
		}

		switch (this.functionType)
		{
			case 0:
				double[] tmp0 = this.SampleMulti(x);
				uint[] m1 = new uint[this.outputCount];

				for (int i = 0; i < this.outputCount; i++)
				{
					// Outputs are scaled by 255 directly, ignoring Range, so only values in [0, 1]
					// land in 0–255.
					m1[i] = (uint) Math.Round(tmp0[i] * 255);
				}

				switch (this.outputCount)
				{
					case 1:
						b1 = (int) m1[0];
						g1 = b1;
						r1 = b1;
						break;
					case 3:
						b1 = (int) m1[0];
						g1 = (int) m1[1];
						r1 = (int) m1[2];
						break;
					case 4:
						int white = 255 - (int) m1[3];
						b1 = white * (int) (255 - m1[0]) / 255;
						g1 = white * (int) (255 - m1[1]) / 255;
						r1 = white * (int) (255 - m1[2]) / 255;
						break;
				}
				break;
			case 2:
				if (x.Length > 1)
					throw new Exception("PDFFunction: for function type 2 must have one input value");
				else // PDF Function Type 2
				{
					double[] values;
					float[,] p1;
					values = this.InterpolateExponential(x[0]);
					p1 = new float[values.Length, 2];
					for (int i = 0; i < values.Length; i++)
					{
						p1[i, 0] = 0;
						p1[i, 1] = 255;
					}
					//transform range - domain with Range and Interpolate function to byte values
					if (this.range != null)
						for (int i = 0; i < this.range.Length / 2; i++)
						{
							if (this.range[i * 2] != 0)
								p1[i, 0] = -(float) this.range[i * 2];
							if (this.range[i * 2 + 1] != 1)
								p1[i, 1] = (float) (255 / (this.range[i * 2 + 1] - this.range[i * 2]));
						}

					switch (values.Length)
					{
						case 1:
							int gray = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
							r1 = gray;
							g1 = gray;
							b1 = gray;
							break;
						case 2:
							b1 = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
							g1 = (int) Math.Round((p1[1, 0] + (values[1] * p1[1, 1])), 0);
							r1 = 0;
							break;
						case 3:
							b1 = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
							g1 = (int) Math.Round((p1[1, 0] + (values[1] * p1[1, 1])), 0);
							r1 = (int) Math.Round((p1[2, 0] + (values[2] * p1[2, 1])), 0);
							break;
						case 4:
							int cyan = (int) Math.Round((p1[0, 0] + (values[0] * p1[0, 1])), 0);
							int magenta = (int) Math.Round((p1[1, 0] + (values[1] * p1[1, 1])), 0);
							int yellow = (int) Math.Round((p1[2, 0] + (values[2] * p1[2, 1])), 0);
							int black = (int) Math.Round((p1[3, 0] + (values[3] * p1[3, 1])), 0);

							int white = 255 - black;
							b1 = (white * (255 - cyan) / 255);
							g1 = (white * (255 - magenta) / 255);
							r1 = (white * (255 - yellow) / 255);
							break;
						default:
							throw new Exception("more parameters in function type 2");
					}
				}
				break;
			case 3: // PDF Function Type 3
				if (x.Length > 1)
					throw new Exception("PDFFunction: for function type 3 must have one input value");
				else
				{
					int k = 0;
					double upperBound = (this.bounds.Length > 0) ? this.bounds[0] : this.domain[1];
					double[] subdomain = new double[] { this.domain[0], upperBound };
					for (int i = 0; i < this.bounds.Length; i++)
					{
						if (x[0] >= this.bounds[i])
						{	//bounds are ascending, so compare is easy
							if ((i + 1 < this.bounds.Length && x[0] < this.bounds[i + 1]) ||
								i == this.bounds.Length - 1)
							{
								k = i + 1;
								subdomain[0] = this.bounds[i];
								subdomain[1] = (k < this.bounds.Length) ? this.bounds[k] : this.domain[1];
								break;
							}
						}
					}

					double[] subEncode = new double[] { this.encode[2 * k], this.encode[2 * k + 1] };
					//interpolate called function x'
					x[0] = subEncode[0] + ((subEncode[0] - subEncode[1]) / (subdomain[0] - subdomain[1])) * (x[0] - subdomain[0]);
					//recursive
					return this.functions[k].Evaluate(x);
				}

			case 4: // PDF Function Type 4
				//input is number of components, output is array of n elements
				double[] outputs = this.RunPostScript(x);
				// Rounding happens in place on the calculator's result. Output counts other than
				// 1, 3 and 4 give all zeros.
				for (int i = 0; i < outputs.Length; i++)
					outputs[i] = Math.Round(outputs[i] * 255);
				switch (this.outputCount)
				{
					case 1:
						b1 = (int) outputs[0];
						g1 = (int) outputs[0];
						r1 = (int) outputs[0];
						break;
					case 3:
						b1 = (int) outputs[0];
						g1 = (int) outputs[1];
						r1 = (int) outputs[2];
						break;
					case 4:
						//need to convert CMYK to RGB
						int white = 255 - (int) outputs[3];
						b1 = white * (255 - (int) outputs[0]) / 255;
						g1 = white * (255 - (int) outputs[1]) / 255;
						r1 = white * (255 - (int) outputs[2]) / 255;
						break;
				}
				break;
			default:
				b1 = 0;
				g1 = 0;
				r1 = 0;
				break;
		}
		return new int[3] { b1, g1, r1 };
	}

	/// <summary>
	/// Call right function type
	/// </summary>
	/// <param name="x">one input value</param>
	/// <returns>array of n values</returns>
	public double[] Compute(double x)
	{ //now, x < Domain range
		// Only single-input functions are accepted. More than one Domain pair throws before
		// clamping.
		if (this.domain.Length > 2)
			throw new Exception("Need more input parameters");
		//check Domain interval, (only one value)
		if (x < this.domain[0]) x = this.domain[0];
		if (x > this.domain[1]) x = this.domain[1];

		switch (this.functionType)
		{
			case 0:
				return this.InterpolateSampled(x);
			case 2:
				return this.InterpolateExponential(x);
			case 3:
				return this.InterpolateStitched(x);
			case 4:
				return this.RunPostScript(new double[] { x });
			default:
				break;
		}
		// Unknown function types yield a single 0.
		return new double[1] { 0 };
	}

	/// <summary>
	/// Call right function type
	/// </summary>
	/// <param name="x">array of input values, presumed in Domain</param>
	/// <returns>array of n values</returns>
	public double[] ComputeMulti(double[] x)
	{
		// Like Evaluate(double[]), this clamps the caller's array in place.
		int inputCount = this.domain.Length / 2;
		if (inputCount != x.Length)
			throw new FeatureDisabledException("PDFFunction: incorrect number of arguments");

		//clip x with Domain[]
		for (int i = 0; i < inputCount; i++)
		{
			if (x[i] < this.domain[i * 2]) x[i] = this.domain[i * 2];
			if (x[i] > this.domain[i * 2 + 1]) x[i] = this.domain[i * 2 + 1];
		}

		switch (this.functionType)
		{
			case 0:
				return this.SampleMulti(x);
			case 2:
				if (x.Length > 1)
					throw new Exception("PDFFunction: for function type 2 must have one input value");
				else
					return this.InterpolateExponential(x[0]);
			case 3:
				if (x.Length > 1)
					throw new Exception("PDFFunction: for function type 3 must have one input value");
				else
					return this.InterpolateStitched(x[0]);
			case 4:
				return this.RunPostScript(x);
			default:
				break;
		}

		double[] retVal = new double[1] { 0 };
		return retVal;
	}

	/// <summary>
	/// Read Type 0 Sampled PDF Function calculate values
	/// </summary>
	/// <param name="x">An input value</param>
	/// <returns>A color value corresponding to the input value</returns>
	internal double[] InterpolateSampled(double x)
	{
		int inputCount = this.domain.Length / 2;
		int outputs = this.range.Length / 2;
		if (1 != inputCount)
			throw new FeatureDisabledException("PDFFunction: incorrect number of arguments");

		//check the Domain interval
		if (x < this.domain[0]) x = this.domain[0];
		if (x > this.domain[1]) x = this.domain[1];

		// The replacement Encode is stored in the field, so later calls reuse it.
		if (this.encode == null || this.encode.Length != 2 * inputCount)
		{
			this.encode = new double[2 * inputCount];
			for (int i = 0; i < inputCount; i++)
			{
				this.encode[i * 2] = 0;
				this.encode[i * 2 + 1] = this.size[i] - 1;
			}
		}

		// position is x's place on the sample grid, clamped to [0, Size-1]. Its integer part picks
		// the lower sample, and the next entry is the upper one.
		double position = MapRange(x, this.domain[0], this.domain[1], this.encode[0], this.encode[1]);

		if (position < 0) position = 0;
		if (position > this.size[0] - 1) position = this.size[0] - 1;

		int bitsPerEntry = this.bitsPerSample * outputs;
		// Entries hold all outputs back to back, e.g. 8 bits and 3 outputs give 24 bits per entry.
		// Position 2.4 then reads the lower entry at byte 6 and the upper one at byte 9.
		int bitOffset = (int) (position) * bitsPerEntry;
		int lowByte = bitOffset / 8;
		int lowBit = bitOffset % 8;
		bitOffset += bitsPerEntry;
		int highByte = bitOffset / 8;
		int highBit = bitOffset % 8;
		uint[] low = new uint[outputs];
		uint[] high = new uint[outputs];

		for (int i = 0; i < outputs; i++)
		{
			switch (this.bitsPerSample)
			{
				case 1:
					byte sample = this.sampleData[lowByte];
					if (lowBit != 0) //adjust the byte for odd bit
					{
						sample = (byte) (sample >> (8 - lowBit));
						lowBit++;
					}
					if (lowBit == 8) //go to next byte
					{
						lowByte++;
						lowBit = 0;
					}
					low[i] = sample & 0x01u;

					if (highByte < this.sampleData.Length)
					{
						sample = this.sampleData[highByte];
						if (highBit != 0)
						{
							sample = (byte) (sample >> (8 - highBit));
							highBit++;
						}
						if (highBit == 8)
						{
							highByte++;
							highBit = 0;
						}
						high[i] = sample & 0x01u;
					}
					else
						high[i] = 2 * low[i];
					break;
				case 2:
				case 4:
					//2 and 4 bits per sample are not supported
					break;
				// Past the end of the data the lower sample falls back to the last entry and the
				// upper one equals the lower, so the last grid point is flat.
				case 8:
					if (lowByte < this.sampleData.Length)
						low[i] = this.sampleData[lowByte];
					else
						low[i] = this.sampleData[this.sampleData.Length - outputs + i];
					lowByte += 1;
					if (highByte < this.sampleData.Length)
						high[i] = this.sampleData[highByte];
					else
						high[i] = low[i];
					highByte += 1;
					break;
				case 16:
					low[i] = (uint) ((this.sampleData[lowByte] << 8) | this.sampleData[lowByte + 1]);
					lowByte += 2;
					if (highByte + 1 < this.sampleData.Length)
						high[i] = (uint) ((this.sampleData[highByte] << 8) | this.sampleData[highByte + 1]);
					else
						high[i] = 2 * low[i];
					highByte += 2;
					break;
				case 24:
					low[i] = (uint) ((this.sampleData[lowByte] << 8) | this.sampleData[lowByte + 1]);
					low[i] = low[i] << 8;
					lowByte += 2;
					low[i] = low[i] | this.sampleData[lowByte];
					lowByte += 1;
					if (highByte + 2 < this.sampleData.Length)
					{
						high[i] = (uint) ((this.sampleData[highByte] << 8) | this.sampleData[highByte + 1]);
						high[i] = high[i] << 8;
						highByte += 2;
						high[i] = high[i] | this.sampleData[highByte];
						highByte++;
					}
					else
						high[i] = 2 * low[i];
					break;
				case 32:
					low[i] = (uint) ((this.sampleData[lowByte] << 24) | (this.sampleData[lowByte + 1] << 16) | (this.sampleData[lowByte + 2] << 8) | this.sampleData[lowByte + 3]);
					lowByte += 4;
					if (highByte + 3 < this.sampleData.Length)
						high[i] = (uint) ((this.sampleData[highByte] << 24) | (this.sampleData[highByte + 1] << 16) | (this.sampleData[highByte + 2] << 8) | this.sampleData[highByte + 3]);
					else
						high[i] = 2 * low[i];
					highByte += 4;
					break;
			}
		}

		// Decode falls back to a copy of Range when missing or sized wrong, and the copy is kept
		// in the field.
		if (this.decode == null || this.decode.Length != 2 * outputs)
		{
			this.decode = new double[2 * outputs];
			for (int i = 0; i < outputs; i++)
			{
				this.decode[i * 2] = this.range[i * 2];
				this.decode[i * 2 + 1] = this.range[i * 2 + 1];
			}
		}
		double[] result = new double[outputs];

		//linear interpolation
		double step = 1;
		// With step 1, start is the integer part of position, so the first MapRange interpolates
		// between the two neighbouring samples. E.g. 8 bits, low 100, high 200 and position 2.4
		// give 140, and Decode [0 1] then gives 140 / 255, about 0.549.
		double start = ((int) (position / step)) * step;
		double maxValue = Math.Pow(2, this.bitsPerSample) - 1;

		for (int i = 0; i < outputs; i++)
		{
			result[i] = MapRange(position, start, start + step, low[i], high[i]);
			result[i] = MapRange(result[i], 0, maxValue, this.decode[i * 2], this.decode[i * 2 + 1]);
			if (result[i] < this.range[i * 2]) result[i] = this.range[i * 2];
			if (result[i] > this.range[i * 2 + 1]) result[i] = this.range[i * 2 + 1];
		}

		return result;
	}

	/// <summary>
	/// Read Type 0 Sampled PDF Function calculate values
	/// </summary>
	/// <param name="x">An input value</param>
	/// <returns>A color value corresponding to the input value</returns>
	internal double[] SampleMulti(double[] x)
	{
		int inputCount = this.domain.Length / 2;
		int outputs = this.range.Length / 2;
		if (inputCount != x.Length)
			throw new FeatureDisabledException("PDFFunction: incorrect number of arguments");

		//check the Domain interval
		for (int i = 0; i < inputCount; i++)
		{
			if (x[i] < this.domain[i * 2]) x[i] = this.domain[i * 2];
			if (x[i] > this.domain[i * 2 + 1]) x[i] = this.domain[i * 2 + 1];
		}

		if (this.encode == null || this.encode.Length != 2 * inputCount)
		{
			this.encode = new double[2 * inputCount];
			for (int i = 0; i < inputCount; i++)
			{
				this.encode[i * 2] = 0;
				this.encode[i * 2 + 1] = this.size[i] - 1;
			}
		}

		// No interpolation here: each position is truncated to the grid point below it.
		double[] positions = new double[inputCount];

		for (int i = 0; i < inputCount; i++)
		{
			positions[i] = MapRange(x[i], this.domain[i * 2], this.domain[i * 2 + 1], this.encode[i * 2], this.encode[i * 2 + 1]);
			if (positions[i] < 0) positions[i] = 0;
			if (positions[i] > this.size[i] - 1) positions[i] = this.size[i] - 1;
		}

		int bitsPerEntry = this.bitsPerSample * outputs;
		int bitOffset = (int) (positions[0]) * bitsPerEntry;

		// The first input varies fastest, and input i steps by the product of the Size entries
		// before it. E.g. Size [4 3], 8 bits, one output and positions [2 1] give 2 * 8 + 1 * 32 =
		// 48 bits, byte 6.
		for (int i = inputCount - 1; i > 0; i--)
		{
			int stride = this.size[0] * bitsPerEntry;
			for (int j = 1; j < i; j++)
			{
				stride *= this.size[j];
			}
			bitOffset += stride * (int) positions[i];
		}

		int byteOffset = bitOffset / 8;
		int bitIndex = bitOffset % 8;

		uint[] samples = new uint[outputs];
		for (int i = 0; i < outputs; i++)
		{
			switch (this.bitsPerSample)
			{
				case 1:
					byte sample = this.sampleData[byteOffset];
					if (bitIndex != 0) //adjust the byte for odd bit
					{
						sample = (byte) (sample >> (8 - bitIndex));
						bitIndex++;
					}
					if (bitIndex == 8) //go to next byte
					{
						byteOffset++;
						bitIndex = 0;
					}
					samples[i] = sample & 0x01u;
					break;
				case 2:
				case 4:
					//2 and 4 bits per sample are not supported
					break;
				case 16:
					samples[i] = (uint) ((this.sampleData[byteOffset] << 8) | this.sampleData[byteOffset + 1]);
					byteOffset += 2;
					break;
				case 24:
					samples[i] = (uint) ((this.sampleData[byteOffset] << 8) | this.sampleData[byteOffset + 1]);
					samples[i] = samples[i] << 8;
					byteOffset += 2;
					samples[i] = samples[i] | this.sampleData[byteOffset];
					byteOffset += 1;
					break;
				case 32:
					samples[i] = (uint) ((this.sampleData[byteOffset] << 24) | (this.sampleData[byteOffset + 1] << 16) | (this.sampleData[byteOffset + 2] << 8) | this.sampleData[byteOffset + 3]);
					byteOffset += 4;
					break;
				case 8:
					samples[i] = this.sampleData[byteOffset];
					byteOffset += 1;
					break;
			}
		}

		if (this.decode == null || this.decode.Length != 2 * outputs)
		{
			this.decode = new double[2 * outputs];
			for (int i = 0; i < outputs; i++)
			{
				this.decode[i * 2] = this.range[i * 2];
				this.decode[i * 2 + 1] = this.range[i * 2 + 1];
			}
		}

		double[] retVal = new double[outputs];
		double maxValue = Math.Pow(2, this.bitsPerSample) - 1;

		for (int i = 0; i < outputs; i++)
		{
			retVal[i] = MapRange(samples[i], 0, maxValue, this.decode[i * 2], this.decode[i * 2 + 1]);
			if (retVal[i] < this.range[i * 2]) retVal[i] = this.range[i * 2];
			if (retVal[i] > this.range[i * 2 + 1]) retVal[i] = this.range[i * 2 + 1];
		}

		return retVal;
	}

	/// <summary>
	/// Read Type 2 Exponential Interpolation PDF function calculate values
	/// </summary>
	/// <param name="x">An input value</param>
	/// <returns>A color value corresponding to the input value</returns>
	internal double[] InterpolateExponential(double x)
	{
		double[] retVal;
		// E.g. C0 [0 0 0], C1 [1 0.5 0], N 1 and x 0.5 give [0.5 0.25 0]. With the defaults C0 [0]
		// and C1 [1] the single output is x^N.
		double xn = Math.Pow(x, this.exponent);

		if (this.Color0 != null)
		{
			if (this.Color0.Length != this.Color1.Length)
				throw new Exception("Function type 2: parameters C0 and C1 have different length");
			retVal = new double[this.Color0.Length];
			for (int i = 0; i < this.Color0.Length; i++)
			{
				retVal[i] = this.Color0[i] + (xn * (this.Color1[i] - this.Color0[i]));
			}
		}
		else
		{
			retVal = new double[1] { xn };
		}

		return this.ClipToRange(retVal);
	}

	/// <summary>
	/// Read Type 3 Stitching PDF function calculate values
	/// </summary>
	/// <param name="x">An input value</param>
	/// <returns>A color value corresponding to the input value</returns>
	internal double[] InterpolateStitched(double x)
	{
		int k = 0;
		double upperBound = (this.bounds.Length > 0) ? this.bounds[0] : this.domain[1];
		double[] subdomain = new double[] { this.domain[0], upperBound };

		for (int i = 0; i < this.bounds.Length; i++)
		{
			if (x >= this.bounds[i])
			{	//bounds are ascending, so compare is easy
				if ((i + 1 < this.bounds.Length && x < this.bounds[i + 1]) ||
					i == this.bounds.Length - 1)
				{
					k = i + 1;
					subdomain[0] = this.bounds[i];
					subdomain[1] = (k < this.bounds.Length) ? this.bounds[k] : this.domain[1];
					break;
				}
			}
		}

		// Same subfunction choice and remapping as in Evaluate. Here the subfunction's numeric
		// outputs are then clipped to this function's Range.
		double[] subEncode = new double[] { this.encode[2 * k], this.encode[2 * k + 1] };
		//interpolate called function x'
		x = subEncode[0] + ((subEncode[0] - subEncode[1]) / (subdomain[0] - subdomain[1])) * (x - subdomain[0]);
		//recursive
		double[] retVal = this.functions[k].ComputeMulti(new double[] { x });

		return this.ClipToRange(retVal);
	}

	/// <summary>
	/// Read Type 4 PostScript Calculator PDF function calculate values
	/// </summary>
	/// <param name="x">An array of input values</param>
	/// <returns>A color value corresponding to the input value</returns>
	internal double[] RunPostScript(double[] x)
	{
		if (this.calculator == null)
			throw new FeatureDisabledException("PDFFunction: Postscript Interpretator == null");

		// The calculator's output count must match the Range pairs before clamping.
		double[] retVal = this.calculator.fbx(x);
		if (this.range.Length / 2 != retVal.Length)
			throw new FeatureDisabledException("PDFFunction: incorrect number of output values");

		return this.ClipToRange(retVal);
	}

	/// <summary>
	/// Check Range for values and return color components
	/// </summary>
	/// <param name="values">values in range of Range[]</param>
	/// <returns>the same values in the same range</returns>
	private double[] ClipToRange(double[] values)
	{
		// Clamps in place and returns the same array. Without Range the values pass unchanged.
		if (this.range != null && this.range.Length > 1)
		{
			int count = this.range.Length / 2;
			if (count != values.Length)
				throw new FeatureDisabledException("PDFFunction: incorrect number of output values");

			for (int i = 0; i < count; i++)
			{
				if (values[i] < this.range[i * 2]) values[i] = this.range[i * 2];
				if (values[i] > this.range[i * 2 + 1]) values[i] = this.range[i * 2 + 1];
			}
		}

		return values;
	}

	/// <summary>
	/// Calculate range for value
	/// </summary>
	/// <param name="value">Value to calculate</param>
	/// <param name="min_dMin">in minimum after transformation</param>
	/// <param name="max_dMax">in maximum after transformation</param>
	/// <param name="dMin">parameter for transformation</param>
	/// <param name="dMax">parameter for transformation</param>
	/// <returns>Calculated value</returns>
	private double MapRange(double value, double min_dMin, double max_dMax, double dMin, double dMax)
	{
		// Linear map of [min_dMin, max_dMax] onto [dMin, dMax], e.g. 5 on [0 10] to [0 255] gives
		// 127.5. Equal input bounds divide a double by zero, giving infinity or NaN rather than an
		// exception.
		return ((value - min_dMin) * (dMax - dMin) / (max_dMax - min_dMin) + dMin);
	}
}
