/*
 * Mirrors the Win32 ICONINFO struct: an icon-or-cursor flag, hotspot coordinates, and mask and
 * colour bitmap handles, with warning 0169 silenced.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Permissions;

namespace Bytescout.PDFViewer.Internal
{
#pragma warning disable 0169

    struct IconInfo
    {
        public bool fIcon;
        public int xHotspot;
        public int yHotspot;
        public IntPtr hbmMask;
        public IntPtr hbmColor;
    }

#pragma warning restore 0169
}
