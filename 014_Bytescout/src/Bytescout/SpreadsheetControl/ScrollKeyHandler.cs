/*
 * Turns navigation keys into synthetic scroll events and feeds them to the grid canvas's scroll
 * bar adapters, reporting whether the key was used. Up, Down, Page Up, Page Down, Ctrl+Home and
 * Ctrl+End drive the vertical adapter. Left, Right, Home and End drive the horizontal one. Every
 * handler returns true, so the result is false only for keys that match none of these.
 */
#region Using Directives
using System.Windows.Forms;
#endregion

namespace Bytescout.SpreadsheetControl
{
	internal static class ScrollKeyHandler
	{
        public static bool HandleScrollKey(GridContext control, Keys keyData)
        {
            bool result = false;
            // keyData carries modifier bits, so the cases match only unmodified keys. Shift+Up,
            // for example, matches no case and the method returns false.
            switch (keyData)
            {
                case Keys.PageUp:
                    result = PageUpShortcut( control );
                    break;
                case Keys.PageDown:
                    result = PageDownShortcut( control );
                    break;
                case Keys.Up:
                    result = UpShortcut( control );
                    break;
                case Keys.Down:
                    result = DownShortcut( control );
                    break;
                case Keys.Left:
                    result = LeftShortcut( control );
                    break;
                case Keys.Right:
                    result = RightShortcut( control );
                    break;
                case Keys.Home:
                    result = HomeShortcut( control );
                    break;
                case Keys.End:
                    result = EndShortcut( control );
                    break;
                default:
                    // Ctrl combinations are compared as whole flag values in the default branch.
                    // Ctrl+Home and Ctrl+End are the only ones handled.
                    if (keyData == (Keys.Control | Keys.End))
                        result = CtrlEndShortcut( control );
                    else if (keyData == (Keys.Control | Keys.Home))
                        result = CtrlHomeShortcut( control );
                    break;
            }

            return result;
        }

        private static bool PageUpShortcut( GridContext control )
        {
            VerticalScrollBarAdapter vertical = control.Canvas.VerticalScrollBar;
            // The new value given is only one below Value. The LargeDecrement type is the only
            // thing that separates this from UpShortcut, which passes the same values with
            // SmallDecrement.
            vertical.HandleVerticalScroll( new ScrollEventArgs(
                ScrollEventType.LargeDecrement,
                vertical.Value,
                vertical.Value - 1,
                ScrollOrientation.VerticalScroll )
                );
            return true;
        }
        private static bool PageDownShortcut( GridContext control )
        {
            VerticalScrollBarAdapter vertical = control.Canvas.VerticalScrollBar;
            // This mirrors PageUpShortcut: the value is one above the current one, and
            // LargeIncrement marks it as a page step.
            vertical.HandleVerticalScroll( new ScrollEventArgs(
                ScrollEventType.LargeIncrement,
                vertical.Value,
                vertical.Value + 1,
                ScrollOrientation.VerticalScroll )
                );
            return true;
        }
        private static bool UpShortcut( GridContext control )
        {
            VerticalScrollBarAdapter vertical = control.Canvas.VerticalScrollBar;
            // A small step up, passing the current value and one below it.
            vertical.HandleVerticalScroll( new ScrollEventArgs(
                ScrollEventType.SmallDecrement,
                vertical.Value,
                vertical.Value - 1,
                ScrollOrientation.VerticalScroll )
                );
            return true;
        }
        private static bool DownShortcut( GridContext control )
        {
            VerticalScrollBarAdapter vertical = control.Canvas.VerticalScrollBar;
            // A small step down, passing the current value and one above it.
            vertical.HandleVerticalScroll( new ScrollEventArgs(
                ScrollEventType.SmallIncrement,
                vertical.Value,
                vertical.Value + 1,
                ScrollOrientation.VerticalScroll )
                );
            return true;
        }
        private static bool CtrlHomeShortcut( GridContext control )
        {
            // First and Last pass 0 for both the old and new values, so the event type alone names
            // the target position.
            control.Canvas.VerticalScrollBar.HandleVerticalScroll( new ScrollEventArgs(
                ScrollEventType.First,
                0,
                0,
                ScrollOrientation.VerticalScroll )
                );
            return true;
        }
        private static bool CtrlEndShortcut( GridContext control )
        {
            control.Canvas.VerticalScrollBar.HandleVerticalScroll( new ScrollEventArgs(
                ScrollEventType.Last,
                0,
                0,
                ScrollOrientation.VerticalScroll )
                );
            return true;
        }
        private static bool LeftShortcut( GridContext control )
        {
            HorizontalScrollBarAdapter horizontal = control.Canvas.HorizontalScrollBar;
            // Horizontal movement only has small steps, because no key here maps to a horizontal
            // page scroll.
            horizontal.HandleHorizontalScroll( new ScrollEventArgs(
                ScrollEventType.SmallDecrement,
                horizontal.Value,
                horizontal.Value - 1,
                ScrollOrientation.HorizontalScroll )
                );
            return true;
        }
        private static bool RightShortcut( GridContext control )
        {
            HorizontalScrollBarAdapter horizontal = control.Canvas.HorizontalScrollBar;
            // A small step right, passing the current horizontal value and one above it.
            horizontal.HandleHorizontalScroll( new ScrollEventArgs(
                ScrollEventType.SmallIncrement,
                horizontal.Value,
                horizontal.Value + 1,
                ScrollOrientation.HorizontalScroll )
                );
            return true;
        }
        private static bool HomeShortcut( GridContext control )
        {
            // Plain Home and End scroll horizontally, while their Ctrl forms scroll vertically.
            control.Canvas.HorizontalScrollBar.HandleHorizontalScroll( new ScrollEventArgs(
                ScrollEventType.First,
                0,
                0,
                ScrollOrientation.HorizontalScroll )
                );
            return true;
        }
        private static bool EndShortcut( GridContext control )
        {
            control.Canvas.HorizontalScrollBar.HandleHorizontalScroll( new ScrollEventArgs(
                ScrollEventType.Last,
                0,
                0,
                ScrollOrientation.HorizontalScroll )
                );
            return true;
        }
	}
}
