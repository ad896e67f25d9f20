/*
 * Keeps an ordered list of Sample items. Simplify stores the dqv result for each consecutive pair
 * in values, sets threshold from a filtered copy of them, then trims items at both ends. Ratio
 * reads values, so values must be filled first, which Simplify does.
 */
using System;
using System.Collections;

internal partial class PointSeries : SeriesBase {
	public PointSeries() {
		items = new ArrayList();
	}

	public double Ratio {
		get {
			double divisor = SeriesMath.git(values);
			double[] data = new double[values.Count];
			values.CopyTo(data);
			double dividend = SeriesMath.doh(data);
			return dividend / divisor;
		}
	}

	/// <summary>
	/// When either input is empty, the other input object itself is returned rather than a new
	/// series.
	/// </summary>
	public static PointSeries Merge(PointSeries first, PointSeries second) {
		if (first.items.Count == 0) {
			return second;
		}
		if (second.items.Count == 0) {
			return first;
		}
		PointSeries result = new PointSeries();
		// The reversal happens in the result's list, so first keeps its order after the call.
		result.items.AddRange(first.items);
		result.items.Reverse();
		result.items.AddRange(second.items);
		return result;
	}

	public override Polyline ToPolyline() {
		ArrayList points = new ArrayList(items.Count * 2);
		foreach (Sample sample in items) {
			points.Add((Coordinate)sample.fxp);
			points.Add((Coordinate)sample.fxq);
		}
		// ToPolyline needs at least one item here and at least two polyline points for direction.
		Sample first = (Sample)items[0];
		Polyline polyline = SeriesMath.gir(SeriesMath.gis(points));
		Vector2D direction = polyline.fyq[1] - polyline.fyq[0];
		Vector2D span = first.fxq - first.fxp;
		if (Math.Abs(direction.fye * span.fye) > 0.5) {
			polyline.gje();
		}
		return polyline;
	}

	public void Simplify() {
		values = new ArrayList(items.Count);
		for (int index = 0; index < items.Count - 1; index++) {
			Sample current = (Sample)items[index];
			Sample next = (Sample)items[index + 1];
			values.Add(current.dqv(next));
		}
		double[] filtered = SeriesMath.dod(values, 0.05);
		threshold = SeriesMath.doe(filtered);

		// Each end starts with a 12 percent margin. For 50 items, start is 6 and end is 50-6-1 =
		// 43. Each loop walks outward and stops at the first gap above 1.2 × threshold whose fxu
		// ratio falls outside 0.9–1.1; otherwise it reaches the first or last item.
		int start = (int)Math.Round(items.Count * 0.12);
		for (; start > 0; start--) {
			Sample current = (Sample)items[start];
			Sample previous = (Sample)items[start - 1];
			double distance = current.dqv(previous);
			if (!(distance > threshold * 1.2)) {
				continue;
			}
			double ratio = current.fxu / previous.fxu;
			if (ratio > 1.1 || ratio < 0.9) {
				break;
			}
		}

		int end = items.Count - (int)Math.Round(items.Count * 0.12) - 1;
		for (; end < items.Count - 1; end++) {
			Sample current = (Sample)items[end];
			Sample next = (Sample)items[end + 1];
			double distance = current.dqv(next);
			if (!(distance > threshold * 1.2)) {
				continue;
			}
			double ratio = current.fxu / next.fxu;
			if (ratio > 1.1 || ratio < 0.9) {
				break;
			}
		}

		// With no items, start is 0 and end is -1, so this branch clears the series.
		if (start > end) {
			items.Clear();
			return;
		}
		items = items.GetRange(start, end - start + 1);
	}
}
