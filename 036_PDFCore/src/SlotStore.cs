/// <summary>
/// Holds one current mk in an array plus index; Reset empties both, and setting CurrentSlot swaps
/// in a one-element array.
/// </summary>
internal class SlotStore : ViewBase {
    public SlotStore() {
        Reset();
    }
    public mk CurrentSlot {
        get {
            // After Reset the array is empty, so reading before any set throws.
            return eax[eay];
        }
        set {
            eay = 0;
            this.eax = new mk[1];
            eax[0] = value;
        }
    }
    public override ViewDescriptor Default {
        get {
            return new ViewDescriptor(ly.eab);
        }
    }
    public sealed override void Reset() {
        this.eay = 0;
        this.eax = new mk[0];
    }
}
