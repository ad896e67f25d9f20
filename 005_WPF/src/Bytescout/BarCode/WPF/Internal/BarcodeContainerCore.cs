/*
 * Stores the horizontal and vertical alignment used to place a barcode inside its container,
 * defaulting to Center and Middle. Every assignment to either property raises StateChanged, even
 * when the value is the same, so subscribers can redraw.
 */
using System;

namespace Bytescout.BarCode.WPF.Internal
{
    internal class BarcodeContainerCore : IBarCodeContainer
    {
        /// <summary>
        /// Starts with an empty handler, so the setters can raise the event without a null check,
        /// even when no one has subscribed.
        /// </summary>
        public event EventHandler StateChanged = (s, e) => { };
        private BarcodeHorizontalAlignment _horizAlignment;
        private BarcodeVerticalAlignment _vertAlignment;
        public BarcodeContainerCore()
        {
            _horizAlignment = BarcodeHorizontalAlignment.Center;
            _vertAlignment = BarcodeVerticalAlignment.Middle;
        }

        public BarcodeHorizontalAlignment HorizontalAlignment
        {  
            get
            {
                return _horizAlignment;
            }
            set
            {
                _horizAlignment = value;
                StateChanged(this, EventArgs.Empty);
            }
        }

        public BarcodeVerticalAlignment VerticalAlignment
        {
            get
            {
                return _vertAlignment;
            }
            set
            {
                _vertAlignment = value;
                StateChanged(this, EventArgs.Empty);
            }
        }
    }
}
