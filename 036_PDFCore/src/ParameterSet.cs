/// <summary>
/// Holds a mutable set of flags and numeric settings, with defaults of Limit 100, Scale, Factor and
/// Weight 1, and Tolerance -1, and can copy itself field by field.
/// </summary>
internal class ParameterSet {

    public bool Override = false;

    public bool Enabled = true;

    public double Start;

    public double End;

    public double Step;

    public double Limit = 100;

    public double Bias;

    public double Threshold;

    public double Scale = 1;

    public double Factor = 1;

    public double Weight = 1;

    public int Level;

    public double Tolerance = -1;

    // Returns a new object with the same values as the current object (shallow clone).
    public ParameterSet Duplicate() {
        // All thirteen fields are value types, so the copy shares no state with the original; a
        // field not assigned below would keep its declared default in the copy.
        ParameterSet copy = new ParameterSet();
        copy.Override = this.Override;
        copy.Enabled = this.Enabled;
        copy.Start = this.Start;
        copy.End = this.End;
        copy.Step = this.Step;
        copy.Limit = this.Limit;
        copy.Bias = this.Bias;
        copy.Threshold = this.Threshold;
        copy.Scale = this.Scale;
        copy.Factor = this.Factor;
        copy.Weight = this.Weight;
        copy.Level = this.Level;
        copy.Tolerance = this.Tolerance;
        return copy;
    } // Duplicate
}
