/// <summary>
/// Splits a stream of values into alternating runs, recording up to eight run lengths in Widths.
/// While Toggle is set, a value below MinValue ends the run; otherwise a value above MaxValue ends
/// it.
/// </summary>
internal class WaveState {
    
    public int Position = 0;
    public int[] Widths = new int[8];
    public float MinValue, MaxValue;
    public bool Toggle = true;	
    public int RunLength = 1;
    
    public WaveState(float min, float max) {
		MinValue = min;
        MaxValue = max;
    }

    public WaveState(WaveState other) {		
        // Widths is assigned by reference, so the copy and the source share one array.
        Widths = other.Widths;
		Position = other.Position;
        Toggle = other.Toggle;
        RunLength = other.RunLength;
        MinValue = other.MinValue;
        MaxValue = other.MaxValue;
    }

    public void Advance(float value) {
		if (Position >= 8) {
			return;
		}
		if ((Toggle && value < MinValue) || (!Toggle && value > MaxValue)) {
			Widths[Position++] = RunLength;
			RunLength = 1;
			Toggle = !Toggle;
			return;
		}
		RunLength++;
	}

	public bool IsFull() {
		if (Position != 7) {
			return false;
		}
		// The run still open is stored in slot 7 only when seven runs have already closed.
		Widths[7] = RunLength;
		return true;
	}

	public int[] SumAdjacent() {
		int[] sums = new int[8];
        for(int index = 0;index<8;index++) {
			sums[index] = Widths[index] + Widths[(index + 1) % 8];
		}
		return sums;
	}
    
}
