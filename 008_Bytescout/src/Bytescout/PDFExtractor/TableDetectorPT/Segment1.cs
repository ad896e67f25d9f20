/*
 * Segment1 holds a range built from two ints but stored as floats, plus a settable payload object;
 * Segment1Selector hands its two ends to code written against IIntervalSelector.
 */
using System;

namespace Bytescout.PDFExtractor.TableDetectorPT
{
	[Serializable]
	class Segment1
	{
		private Segment1()
		{
		}
		public Segment1(int a, int b)
		{
			// Equal ends are accepted, giving a zero-length segment.
			if (a > b)
            {
                throw new ArgumentOutOfRangeException("a > b");
            }

			Low = a;
			Hi = b;
		}
		public float Low { get; private set; }
		public float Hi { get; private set; }

		public object MutableData { get; set; }

		public override string ToString()
		{
			return string.Format("Low={0},Hi={1},MutableData={2}", Low, Hi, MutableData);
		}
	}

	[Serializable]
	class Segment1Selector : IIntervalSelector<Segment1, float>
	{
        public float Low(Segment1 a)
		{
			return a.Low;
		}
        public float High(Segment1 a)
		{
			return a.Hi;
		}
	}
}
