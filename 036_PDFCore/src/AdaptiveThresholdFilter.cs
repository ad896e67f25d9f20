/// <summary>
/// Clears set bits in the bit rows prepared by the base filter: in each row, a set bit is cleared
/// when the value ThresholdMath.aztx returns for the square window around it, read from the
/// integral table, is at most Strength times the window area. Columns closer than WindowRadius to
/// either edge are never visited.
/// </summary>
internal class AdaptiveThresholdFilter : FilterBase
{
	private sealed class RowWorkState
	{
		public AdaptiveThresholdFilter Owner;

		public int Radius;

		public int[][] Integral;

		public int WindowSize;

		public float Limit;

		public int Step;

		public int Width;

		internal void ProcessRow(int row)
		{
			BitRow bits = Owner.GetTile(row);
			for (int i = Radius; i < Width - Radius; i += Step)
			{
				if (bits[i] && ThresholdMath.aztx(Integral, i - Radius, row - Radius, WindowSize, WindowSize) <= Limit)
				{
					bits[i] = false;
				}
			}
		}
	}

	private int windowRadius = 6;

	private float strength = 0.3f;

	public int WindowRadius
	{
		get
		{
			return windowRadius;
		}
		set
		{
			windowRadius = value;
		}
	}

	public float Strength
	{
		get
		{
			return strength;
		}
		set
		{
			strength = value;
		}
	}

	public AdaptiveThresholdFilter(ImageSource2 image, int size)
		: base(image, size)
	{
	}

	protected override void Prepare()
	{
		base.Prepare();
		ApplyThreshold();
	}

	private void ApplyThreshold()
	{
		RowWorkState state = new RowWorkState();
		state.Owner = this;
		state.Width = azlk.bmtf;
		state.Radius = WindowRadius;
		state.Integral = ThresholdMath.aztw(this, state.Width, azlk.bmtg);
		state.WindowSize = 2 * state.Radius + 1;
		// With the defaults (radius 6, strength 0.3) the window is 13 by 13 and the limit is 0.3 ×
		// 169 = 50.7.
		state.Limit = Strength * state.WindowSize * state.WindowSize;
		state.Step = 1;
		// All settings are put into one state object before the call, so ProcessRow can be passed
		// as the per-row callback and only reads them.
		Parallel.bclu(state.Radius, azlk.bmtg - state.Radius, state.ProcessRow);
	}
}
