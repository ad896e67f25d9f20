using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.Spreadsheet;
using Xunit;

/// <summary>The viewer control's grid: the visible range and scrolling from the keys.</summary>
public class ViewerTests
{
    private static object Get(object target, string name)
    {
        Type type = target.GetType();
        while (type != null)
        {
            PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property != null)
                return property.GetValue(target, null);
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
                return field.GetValue(target);
            type = type.BaseType;
        }
        throw new MissingMemberException(name);
    }

    private static void Press(object view, Keys keys)
    {
        Type handler = typeof(SpreadsheetControl).Assembly.GetType("Bytescout.SpreadsheetControl.ScrollKeyHandler");
        Assert.True((bool)handler.GetMethod("HandleScrollKey").Invoke(null, new object[] { view, keys }));
    }

    [Fact]
    public void VisibleRowsFillTheCanvasAndKeysScrollWithinTheSheet()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        for (int row = 0; row < 40; row++)
            sheet.Cell(row, 0).Value = row;

        using (Form form = new Form())
        {
            SpreadsheetControl control = new SpreadsheetControl();
            control.Size = new Size(400, 300);
            form.Controls.Add(control);
            control.Spreadsheet = document;
            object view = Get(control, "_view");
            Control canvas = (Control)Get(view, "Canvas");
            int[] offsets = ((int[][])Get(Get(view, "Model"), "RowOffsets"))[0];
            Assert.Equal(41, offsets.Length);

            Func<int> top = () => (int)Get(view, "TopRowIndex");
            Func<int> bottom = () => (int)Get(view, "BottomRowIndex");
            Assert.Equal(0, top());
            Assert.True(offsets[bottom()] - offsets[top()] < canvas.Height);
            Assert.True(offsets[bottom() + 1] - offsets[top()] >= canvas.Height);

            int page = bottom() - top() + 1;
            Press(view, Keys.PageDown);
            Assert.Equal(page, top());
            Press(view, Keys.Up);
            Assert.Equal(page - 1, top());

            Press(view, Keys.Control | Keys.End);
            int last = top();
            Assert.Equal(offsets.Length - 1, bottom());
            Press(view, Keys.Down);
            Assert.Equal(last, top());

            Press(view, Keys.Control | Keys.Home);
            Press(view, Keys.Up);
            Assert.Equal(0, top());
        }
    }
}
