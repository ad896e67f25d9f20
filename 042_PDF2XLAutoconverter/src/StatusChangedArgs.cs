/*
 * Event data carrying one line of status text for the converter events.
 */
using System;

namespace PDF2XLAutoconverter
{
    public class StatusChangedArgs : EventArgs
    {
        public String Status { get; set; }
    }

}
