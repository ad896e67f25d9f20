/*
 * Wraps a caller-supplied id as four bytes starting at offset 2. The preset bytes 2–5 are always
 * fully overwritten by it.
 */
using System;
using System.Collections.Generic;
using System.Text;

class IdentifierProperty : DrawingRecord
{
    public IdentifierProperty(uint id)
    {
        this.data = new byte[]
                {4, 0x41, 0x01, 0x00, 0x00, 0x00 };

        BitConverter.GetBytes((uint)id)
            .CopyTo(this.data, 2);
    }
}
