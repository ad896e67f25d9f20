/// <summary>
/// Supplies fixed fitting parameters, plus FindMatch, which checks a candidate square by sampling a
/// grid around its center in steps of a fifth of its width and height. Samples on the ring at
/// distance 3 must be at most 0.7, samples on the ring at distance 2 at least 0.3, and the 3 by 3
/// core at most 0.7. Tolerance starts at 6, so the sixth of the 49 samples that fails makes
/// FindMatch return null.
/// </summary>
internal class SearchRule : Parameters
{
	public float GetUnitScale()
	{
		return 1f;
	}

	public float GetAspectRatio()
	{
		return 0.42857143f;
	}

	public int GetMaxDepth()
	{
		return 5;
	}

	public bool IsEnabled()
	{
		return true;
	}

	public EdgePair FindMatch(Grid grid, FloatPoint point1, FloatPoint point2, FloatPoint point3, FloatPoint point4)
	{
		Quad quad = new Quad((GridPoint)point1, (GridPoint)point2, (GridPoint)point3, (GridPoint)point4);
		Vector stepX = quad.AxisX * quad.Width / 5f;
		Vector stepY = quad.AxisY * quad.Height / 5f;
		CurveMapper mapper = new CurveMapper(quad.Center(), stepX, stepY);
		int tolerance = 6;
		for (int x = -3; x <= 3; x++)
		{
			if (grid.Sample(mapper.Map(x, -3), 0f) > 0.7f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
			if (grid.Sample(mapper.Map(x, 3), 0f) > 0.7f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
		}
		for (int y = -2; y <= 2; y++)
		{
			if (grid.Sample(mapper.Map(-3, y), 0f) > 0.7f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
			if (grid.Sample(mapper.Map(3, y), 0f) > 0.7f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
		}
		for (int x = -2; x <= 2; x++)
		{
			if (grid.Sample(mapper.Map(x, -2), 0f) < 0.3f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
			if (grid.Sample(mapper.Map(x, 2), 0f) < 0.3f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
		}
		for (int y = -1; y <= 1; y++)
		{
			if (grid.Sample(mapper.Map(-2, y), 0f) < 0.3f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
			if (grid.Sample(mapper.Map(2, y), 0f) < 0.3f)
			{
				tolerance--;
				if (tolerance == 0)
				{
					return null;
				}
			}
		}
		for (int x = -1; x <= 1; x++)
		{
			for (int y = -1; y <= 1; y++)
			{
				if (grid.Sample(mapper.Map(x, y), 0f) > 0.7f)
				{
					tolerance--;
					if (tolerance == 0)
					{
						return null;
					}
				}
			}
		}
		// A passing quad is widened: point1 and point4, and point2 and point3, each move apart by
		// a fifth of their separation, so (10,0) and (0,0) become (12,0) and (-2,0).
		Vector shiftX = (point1 - point4) / 5f;
		Vector shiftY = (point2 - point3) / 5f;
		point1 += shiftX;
		point4 -= shiftX;
		point2 += shiftY;
		point3 -= shiftY;
		return new Quad((GridPoint)point1, (GridPoint)point2, (GridPoint)point3, (GridPoint)point4);
	}
}
