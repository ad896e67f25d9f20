using System;
using System.Windows.Forms;
using Bytescout.BarCodeReader;

namespace BarCodeReader
{
    /// <summary>
    /// Second page of the results wizard: one check box per orientation flag. Each change is
    /// written to the reader at once, as this page has no apply step.
    /// </summary>
    public class PageBarcodeOrientations : UserControl
    {
        private readonly Reader reader;

        public PageBarcodeOrientations(Reader reader)
        {
            this.reader = reader;
            Label title = new Label { Dock = DockStyle.Top, Height = 30, Text = "Orientations of barcodes to search for:" };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            foreach (OrientationType flag in Enum.GetValues(typeof(OrientationType)))
            {
                if (flag == OrientationType.AllOrientations)
                    continue;
                CheckBox box = new CheckBox { Text = flag.ToString(), Tag = flag, AutoSize = true };
                box.Checked = (reader.Orientation & flag) == flag;
                box.CheckedChanged += Orientation_CheckedChanged;
                panel.Controls.Add(box);
            }
            Controls.Add(panel);
            Controls.Add(title);
        }

        private void Orientation_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox box = (CheckBox)sender;
            OrientationType flag = (OrientationType)box.Tag;
            if (box.Checked)
                reader.Orientation |= flag;
            else
                reader.Orientation &= ~flag;
        }
    }
}
