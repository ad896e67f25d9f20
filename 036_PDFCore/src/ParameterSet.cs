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
        // Every field is a value type, so this copy shares nothing with the original. A field
        // added to the class stays at its default here unless it is copied too.
        ParameterSet obj = new ParameterSet();
        obj.Override = this.Override;
        obj.Enabled = this.Enabled;
        obj.Start = this.Start;
        obj.End = this.End;
        obj.Step = this.Step;
        obj.Limit = this.Limit;
        obj.Bias = this.Bias;
        obj.Threshold = this.Threshold;
        obj.Scale = this.Scale;
        obj.Factor = this.Factor;
        obj.Weight = this.Weight;
        obj.Level = this.Level;
        obj.Tolerance = this.Tolerance;
        return obj;
    } // Duplicate
}
