/*
 * Matches probes against a list of Neighbor candidates. A candidate counts as close when both its
 * dep and deq values differ from the probe's djp and djr by less than 2. CollectNeighbors narrows
 * the list to close candidates and records the probe in grid, and FilterCandidates keeps those
 * within minSpan and maxOffset. The Min and Max properties need rows and currentRow set, since the
 * reset leaves them null and -1.
 */
using System;
using System.Collections;

internal partial class Tracker : ViewBase {
	public Tracker() {
		__n5af0acca57065538ce20fc86();
	}

	public int MinX {
		get {
			return rows[currentRow].diu;
		}
	}

	public int MinY {
		get {
			return rows[currentRow].div;
		}
	}

	public int MaxX {
		get {
			return rows[currentRow].diw;
		}
	}

	public int MaxY {
		get {
			return rows[currentRow].dix;
		}
	}

	public static double UpperFactor {
		get {
			return 1.15;
		}
	}

	public static double LowerFactor {
		get {
			return 0.85;
		}
	}

	public override ViewDescriptor Descriptor {
		get {
			return new ViewDescriptor(ViewCatalog.dgp);
		}
	}

	public sealed override void __n5af0acca57065538ce20fc86() {
		origin = Origin.fyh;
		startOrigin = Origin.fyh;
		currentRow = -1;
		candidates = new ArrayList(Neighbor.deu);
		rows = null;
	}

	public bool HasNearby(Probe probe) {
		// Probes with djr below 5 and djp below 7 return false without checking any candidate.
		if (probe.djr < 5 && probe.djp < 7) {
			return false;
		}
		foreach (Neighbor neighbor in candidates) {
			if (Math.Abs(neighbor.dep - probe.djp) < 2 && Math.Abs(neighbor.deq - probe.djr) < 2) {
				return true;
			}
		}
		return false;
	}

	public void CollectNeighbors(Probe probe, int column, int row) {
		ArrayList nearby = new ArrayList();
		bool found = false;
		foreach (Neighbor neighbor in candidates) {
			if (Math.Abs(neighbor.dep - probe.djp) >= 2) {
				continue;
			}
			if (Math.Abs(neighbor.deq - probe.djr) >= 2) {
				continue;
			}
			nearby.Add(neighbor);
			if (neighbor.den <= column) {
				continue;
			}
			if (neighbor.deo <= row) {
				continue;
			}
			found = true;
		}
		// candidates is swapped only after the loop ends, because the loop is still enumerating
		// it. The new list holds every close candidate, not only the one with den above column and
		// deo above row.
		if (found) {
			candidates = nearby;
			grid[row][column] = probe;
		} else {
			grid[row][column] = null;
		}
	}

	public void FilterCandidates() {
		ArrayList kept = new ArrayList();
		foreach (Neighbor neighbor in candidates) {
			if (neighbor.den <= minSpan && neighbor.deo <= maxOffset) {
				kept.Add(neighbor);
			}
		}
		candidates = kept;
	}
}
