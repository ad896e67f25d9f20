using System;

/// <summary>
/// Represents a set of non-negative values together with a scale value.
/// </summary>
class NonNegativeVector
{
	private float[] _m_operands;
	private float _m_patternId;

	#region Properties

	public float Scale
	{
		get { return _m_patternId; }
		set { _m_patternId = value; }
	}

	#endregion

	#region Constructors

	public NonNegativeVector()
	{
		_m_operands = new float[0];
		_m_patternId = 0;
	}

	/// <summary>
	/// Initialize a new instance with a copy of the given operands; negative operands are stored as zero
	/// </summary>
	/// <param name="operands"></param>
	/// <param name="patternId"></param>
	public NonNegativeVector(float[] operands, float patternId)
	{
		// Null is rejected here; use the parameterless constructor for an empty vector with scale
		// 0.
		if (operands == null) throw new ArgumentNullException();

		// The operands are copied into a new array, so later changes to the caller's array do not
		// alter this instance.
		_m_operands = new float[operands.Length];
		// NaN fails the >= 0 test and is stored as zero, while -0 passes and is kept; it still
		// compares equal to 0 in Equals.
		for (int i = 0; i < _m_operands.Length; i++)
			if (operands[i] >= 0)
				_m_operands[i] = operands[i];
			else
				_m_operands[i] = 0;

		_m_patternId = patternId;
	}
	public NonNegativeVector(float[] operands) :this(operands,0)
	{
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Return a copy of the stored operands
	/// </summary>
	/// <returns></returns>
	public float[] GetValues()
	{
		// A clone is returned so callers cannot change the stored operands and bypass the zero
		// clamping.
		return (float[])_m_operands.Clone();
	}

	/// <summary>
	/// Compare this object with other vector
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	public override bool Equals(object obj)
	{
		NonNegativeVector colorValue = obj as NonNegativeVector;

		if (colorValue != null)
		{
			if (_m_patternId == colorValue._m_patternId)
			{
				// Vectors of different lengths are never equal, even when the shorter one matches
				// a prefix of the longer.
				if (_m_operands.Length == colorValue._m_operands.Length)
				{
					for (int i = 0; i < _m_operands.Length; i++)
					{
						if (_m_operands[i] != colorValue._m_operands[i]) // if at least one operand differs
							return false;
					}
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Return a hash code built from the scale and the operands
	/// </summary>
	/// <returns></returns>
	public override int GetHashCode() {
		unchecked
		{
			// Zero is hashed as 0 so that -0 and 0, which compare equal, share a hash code.
			int hash = _m_patternId == 0 ? 0 : _m_patternId.GetHashCode();
			foreach (float operand in _m_operands)
				hash = hash * 31 + (operand == 0 ? 0 : operand.GetHashCode());
			return hash;
		}
	}

	#endregion
}
