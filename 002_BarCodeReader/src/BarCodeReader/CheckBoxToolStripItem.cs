/*
 * Hosts a WinForms CheckBox inside a transparent Panel so it can sit on a ToolStrip. The item's
 * Checked state, CheckedChanged event, Text and tooltip are all forwarded to that inner check box.
 */
namespace BarCodeReader
{
    public class CheckBoxToolStripItem : System.Windows.Forms.ToolStripControlHost
    {
        private System.Windows.Forms.CheckBox checkBox = new System.Windows.Forms.CheckBox();
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();

        public CheckBoxToolStripItem()
            : base(new System.Windows.Forms.Panel())
        {
            // Control is the Panel passed to the base constructor; the check box is docked to fill
            // it and sizes itself to its text.
            System.Windows.Forms.Panel p = (System.Windows.Forms.Panel)Control;
            panel = p;
            p.BackColor = System.Drawing.Color.Transparent;
            checkBox.AutoSize = true;
            checkBox.Dock = System.Windows.Forms.DockStyle.Fill;

            this.checkBox.Click += CheckBox_Click;
            p.Controls.Add(checkBox);
        }

        private void CheckBox_Click(object sender, System.EventArgs e)
        {
            // After a click, focus moves to the ToolStrip that owns this item, so the inner check
            // box does not keep it; Parent has to be set when a click arrives.
            Parent.Focus();
        }

        public bool Checked
        {
            get
            {
                return this.checkBox.Checked;
            }
            set
            {
                this.checkBox.Checked = value;
            }
        }

        public event System.EventHandler CheckedChanged
        {
            add
            {
                this.checkBox.CheckedChanged += value;
            }
            remove
            {
                this.checkBox.CheckedChanged -= value;
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);

            this.checkBox.Text = this.Text;
        }

        public string ToolTipText
        {
            get
            {
                return base.ToolTipText;
            }
            set
            {
                // The text is kept on the item and also registered on a separate ToolTip for the
                // inner check box, so hovering over the check box itself shows it.
                base.ToolTipText = value;

                this.toolTip.SetToolTip(this.checkBox, value);
            }
        }
    }
}
