	/// <summary>
    /// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
	/// Record holding a single value in inches.
	/// </summary>
	class ScaledValueRecord : RecordBase
	{
		internal ScaledValueRecord(byte[] data) : this(data, 0)
		{
		}

		internal ScaledValueRecord(byte[] data, uint offset) : base(data, offset)
		{				
		}

	    /// <summary>
	    /// Stored value in inches.
	    /// </summary>
	    public double RawValue 
	    {
	        get { return ReadDouble(0); }
	    }

	    /// <summary>
	    /// Stored value in points.
	    /// </summary>
	    public double Value 
	    {
	        get { return SpreadsheetUtils.InchesToPoints(this.RawValue); }
	    }
	}
