	/// <summary>
    /// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
	/// Record holding a single flag.
	/// </summary>
	class FlagRecord2 : RecordBase
	{
		internal FlagRecord2(byte[] data) : this(data, 0)
		{
		}

		internal FlagRecord2(byte[] data, uint offset) : base(data, offset)
		{				
		}
	
		/// <summary>
		/// True if the stored value is 1.
		/// </summary>
		public bool IsActive
		{
			get {return ReadUInt16(0) == 1;}
		}
	
	}
