/*
 * Records how long barcode decoding took: a preparation span, a total span, and a list of
 * per-attempt entries that pair a symbology type and angle with the time spent. The setters are
 * internal, so code outside the assembly can only read the figures. The constructor starts with a
 * zero preparation span and an empty list. Reset returns an instance to that state, and the +
 * operator merges two records into a new one.
 */
using System;
using System.Collections.Generic;

namespace Bytescout.BarCodeReader
{
    public class LastDecodingTime
    {
        List<TimingData> timings;
        TimeSpan elapsedPreparations;
        TimeSpan elapsedTotal;

        public List<TimingData> Timings
        {
            get { return  timings; }
            internal set {  timings = value;  }
        }

        public TimeSpan ElapsedPreparations
        {
            get { return  elapsedPreparations; }
            internal set {  elapsedPreparations = value;  }
        }

        public TimeSpan ElapsedTotal
        {
            get { return  elapsedTotal; }
            internal set {  elapsedTotal = value;  }
        }

        public class TimingData
        {
            private SymbologyType barcodeType;
            private float angle;
            private TimeSpan timeSpan;
            public SymbologyType BarcodeType { get { return barcodeType; } set { barcodeType = value; } }
            public float Angle { get { return angle; } set { angle = value; } }
            public TimeSpan TimeSpent { get { return timeSpan; } set { timeSpan = value; } }
            internal TimingData(SymbologyType _barcodeType, float _angle, TimeSpan _timeSpent)
            {
                this.BarcodeType = _barcodeType;
                this.Angle = _angle;
                this.TimeSpent = _timeSpent;
            }
        }
        
        public LastDecodingTime ()
        {
            ElapsedPreparations = new TimeSpan(0);
            Timings = new List<TimingData>();
        }

        public void Reset ()
        {
            ElapsedPreparations = new TimeSpan(0);
            // The lock is taken on the list instance, so it only excludes code that also locks
            // that same list.
            lock(Timings)
            {
                Timings.Clear();
            }
        }

        /// <summary>
        /// Neither operand is changed. The spans are added, and the new list puts a's entries
        /// before b's while holding the same TimingData objects as the operands.
        /// </summary>
        public static LastDecodingTime operator +(LastDecodingTime a, LastDecodingTime b)
        {
            LastDecodingTime result = new LastDecodingTime();
            result.ElapsedPreparations = a.ElapsedPreparations + b.ElapsedPreparations;
            result.ElapsedTotal        = a.ElapsedTotal + b.ElapsedTotal;
            result.Timings.AddRange(a.Timings);
            result.Timings.AddRange(b.Timings);
            return result;
        }

    }
}
