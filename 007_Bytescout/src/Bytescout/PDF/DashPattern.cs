/*
 * Holds a dash array and a phase offset for stroking. Lengths are copied on the way in and out,
 * and negative entries are clamped to zero. Equals and GetHashCode compare by value, so two
 * patterns with the same numbers match.
 */
using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class DashPattern
  {
    private float[] pattern;
    private float phase;

    public float Phase
    {
      get
      {
        return phase;
      }
      set
      {
        phase = value;
      }
    }

    public DashPattern() 
    {
      // Starts as an empty array rather than null, so GetPattern, Equals and GetHashCode need no
      // null checks.
      pattern = new float[0];
      phase = 0;				
    }

    public DashPattern(float[] dashArray, float dashPhase) 
    {
      bool b = dashArray == null;
      if (b)
        throw new ArgumentNullException();

      pattern = new float[dashArray.Length];
      for (int i=0; i<pattern.Length; i++)
      {
        // Negative lengths become 0, so {3, -1} is stored as {3, 0}.
        if ( dashArray[i] >= 0 )
          pattern[i] = dashArray[i];
        else
          pattern[i] = 0;
      }
      phase = dashPhase;
    }

    public DashPattern(float[] dashArray)
      : this(dashArray, 0)
    {
    }
		
    public float[] GetPattern() 
    {
      return (float[])pattern.Clone();
    }

    public override bool Equals(object obj) 
    {
      DashPattern d = obj as DashPattern;
      if (d == null)
        return false;

      if (phase != d.phase)
        return false;

      if (pattern.Length != d.pattern.Length)
        return false;

      for (int i=0; i<pattern.Length; i++) 
      {
        if (pattern[i] != d.pattern[i])
          return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Zero is hashed as 0 explicitly so that 0f and -0f, which Equals treats as equal, also
        // get the same hash.
        int hash = phase == 0 ? 0 : phase.GetHashCode();
        for (int i=0; i<pattern.Length; i++)
          hash = hash * 31 + (pattern[i] == 0 ? 0 : pattern[i].GetHashCode());
        return hash;
      }
    }
  }
}
