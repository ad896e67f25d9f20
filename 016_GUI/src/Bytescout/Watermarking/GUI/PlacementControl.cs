/*
 * A WinForms user control that shows nine push-style radio buttons in a three-by-three grid, each
 * button standing for one WatermarkPlacement value. The placement field is kept in step with
 * whichever button is checked, from either side: the Placement setter checks the matching button
 * through SetPlacement, and every CheckedChanged from any button runs one shared handler. That
 * handler records the placement, moves the check-mark image and raises PlacementChanged. Resizing
 * lays the buttons out as equal thirds of the client area. The constructor must build the buttons
 * through InitializeComponent before it subscribes to them.
 */
namespace Bytescout.Watermarking.GUI {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Represents a control to select the watermark placement.
    /// </summary>
    [ToolboxItem(true)]
    public class PlacementControl : UserControl {
        /// <summary>
        /// Backs Placement. It is written by SetPlacement and by OnButtonCheckedChanged, but only
        /// the latter writes it in response to the user clicking a button.
        /// </summary>
        private WatermarkPlacement placement;
        /// <summary>
        /// Backing delegate for PlacementChanged. OnButtonCheckedChanged reads it directly to raise
        /// the event.
        /// </summary>
        private EventHandler _PlacementChanged;
        private IContainer components;
        private RadioButton topLeftButton;
        private RadioButton topCenterButton;
        private RadioButton topRightButton;
        private RadioButton middleLeftButton;
        private RadioButton middleCenterButton;
        private RadioButton middleRightButton;
        private RadioButton bottomLeftButton;
        private RadioButton bottomCenterButton;
        private RadioButton bottomRightButton;

        /// <summary>
        /// Occurs when placement is changed.
        /// </summary>
        public event EventHandler PlacementChanged {
            // Delegates are immutable, so Combine builds a new list. The compare-exchange only
            // stores that list if no other thread replaced the field since it was read; otherwise
            // the loop retries with the newer value, so concurrent subscriptions are not lost.
            add {
                EventHandler current = this._PlacementChanged;
                while (true) {
                    EventHandler previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this._PlacementChanged, combined, previous);
                    if ((object)current == (object)previous) {
                        break;
                    }
                }
            }
            // Uses the same retry loop as add. Removing a handler that is not subscribed leaves
            // the list as it was.
            remove {
                EventHandler current = this._PlacementChanged;
                while (true) {
                    EventHandler previous = current;
                    EventHandler combined = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this._PlacementChanged, combined, previous);
                    if ((object)current == (object)previous) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the placement of a watermark.
        /// </summary>
        /// <value>Watermark placement. The default value is TopLeft.</value>
        [DefaultValue(WatermarkPlacement.TopLeft)]
        public WatermarkPlacement Placement {
            get {
                return this.placement;
            }
            set {
                // Routed through SetPlacement so the checked button follows the new value, not
                // just the field.
                this.SetPlacement(value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the PlacementControl class.
        /// </summary>
        public PlacementControl() {
            // Creates the nine buttons, which must exist before the subscriptions below
            // dereference them. All nine share one handler, which tells the buttons apart by
            // sender.
            this.InitializeComponent();

            /* Subscribe */
            this.topLeftButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.topCenterButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.topRightButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.middleLeftButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.middleCenterButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.middleRightButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.bottomLeftButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.bottomCenterButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            this.bottomRightButton.CheckedChanged += new EventHandler(this.OnButtonCheckedChanged);
            return;
        }

        /// <summary>
        /// The field is set before any Checked change, so it already holds the new value when the
        /// handlers run. Unchecking the old button and checking the new one each raise
        /// CheckedChanged, so the handler and PlacementChanged can run more than once for a single
        /// set.
        /// </summary>
        private void SetPlacement(WatermarkPlacement newPlacement) {
            this.placement = newPlacement;
            this.topLeftButton.Checked = newPlacement == WatermarkPlacement.TopLeft;
            this.topCenterButton.Checked = newPlacement == WatermarkPlacement.TopCenter;
            this.topRightButton.Checked = newPlacement == WatermarkPlacement.TopRight;
            this.middleLeftButton.Checked = newPlacement == WatermarkPlacement.MiddleLeft;
            this.middleCenterButton.Checked = newPlacement == WatermarkPlacement.MiddleCenter;
            this.middleRightButton.Checked = newPlacement == WatermarkPlacement.MiddleRight;
            this.bottomLeftButton.Checked = newPlacement == WatermarkPlacement.BottomLeft;
            this.bottomCenterButton.Checked = newPlacement == WatermarkPlacement.BottomCenter;
            this.bottomRightButton.Checked = newPlacement == WatermarkPlacement.BottomRight;
        }

        /// <summary>
        /// Cell size uses integer division. For example, a 160x100 client area gives 53x33 cells,
        /// so the grid covers 159x99 and the last pixel column and row stay uncovered.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            Rectangle clientRect = this.ClientRectangle;
            Size cellSize = new Size(clientRect.Width / 3, clientRect.Height / 3);

            // Only the size is set here; the top-left button keeps its designer location at the
            // origin.
            this.topLeftButton.Size = new Size(cellSize.Width, cellSize.Height);
            this.topCenterButton.Size = cellSize;
            this.topRightButton.Size = cellSize;
            this.topCenterButton.Location = new Point(cellSize.Width, 0);
            this.topRightButton.Location = new Point(cellSize.Width * 2, 0);

            this.middleLeftButton.Size = cellSize;
            this.middleLeftButton.Location = new Point(0, cellSize.Height);
            this.middleCenterButton.Size = cellSize;
            this.middleCenterButton.Location = new Point(cellSize.Width, cellSize.Height);
            this.middleRightButton.Size = cellSize;
            this.middleRightButton.Location = new Point(cellSize.Width * 2, cellSize.Height);

            this.bottomLeftButton.Size = cellSize;
            this.bottomLeftButton.Location = new Point(0, cellSize.Height * 2);
            this.bottomCenterButton.Size = cellSize;
            this.bottomCenterButton.Location = new Point(cellSize.Width, cellSize.Height * 2);

            this.bottomRightButton.Size = cellSize;
            this.bottomRightButton.Location = new Point(cellSize.Width * 2, cellSize.Height * 2);

            // The base call comes after the layout, so SizeChanged subscribers see buttons that
            // already have their new bounds.
            base.OnSizeChanged(e);
            return;
        }

        /// <summary>
        /// Each block shows the check mark only on the button that raised the event, and only if
        /// that button is now checked; every other button's image is cleared. When the sender is
        /// being unchecked, all images are cleared and the placement is left alone, and the newly
        /// checked button's own event then restores its image.
        /// </summary>
        private void OnButtonCheckedChanged(object sender, EventArgs e) {
            Bitmap checkMark = Properties.Resources.CheckMark;

            if (sender == this.topLeftButton && this.topLeftButton.Checked) {
                this.placement = WatermarkPlacement.TopLeft;
                this.topLeftButton.Image = checkMark;
            } else {
                this.topLeftButton.Image = null;
            }

            if (sender == this.topCenterButton && this.topCenterButton.Checked) {
                this.placement = WatermarkPlacement.TopCenter;
                this.topCenterButton.Image = checkMark;
            } else {
                this.topCenterButton.Image = null;
            }

            if (sender == this.topRightButton && this.topRightButton.Checked) {
                this.placement = WatermarkPlacement.TopRight;
                this.topRightButton.Image = checkMark;
            } else {
                this.topRightButton.Image = null;
            }

            if (sender == this.middleLeftButton && this.middleLeftButton.Checked) {
                this.placement = WatermarkPlacement.MiddleLeft;
                this.middleLeftButton.Image = checkMark;
            } else {
                this.middleLeftButton.Image = null;
            }

            if (sender == this.middleCenterButton && this.middleCenterButton.Checked) {
                this.placement = WatermarkPlacement.MiddleCenter;
                this.middleCenterButton.Image = checkMark;
            } else {
                this.middleCenterButton.Image = null;
            }

            if (sender == this.middleRightButton && this.middleRightButton.Checked) {
                this.placement = WatermarkPlacement.MiddleRight;
                this.middleRightButton.Image = checkMark;
            } else {
                this.middleRightButton.Image = null;
            }

            if (sender == this.bottomLeftButton && this.bottomLeftButton.Checked) {
                this.placement = WatermarkPlacement.BottomLeft;
                this.bottomLeftButton.Image = checkMark;
            } else {
                this.bottomLeftButton.Image = null;
            }

            if (sender == this.bottomCenterButton && this.bottomCenterButton.Checked) {
                this.placement = WatermarkPlacement.BottomCenter;
                this.bottomCenterButton.Image = checkMark;
            } else {
                this.bottomCenterButton.Image = null;
            }

            if (sender == this.bottomRightButton && this.bottomRightButton.Checked) {
                this.placement = WatermarkPlacement.BottomRight;
                this.bottomRightButton.Image = checkMark;
            } else {
                this.bottomRightButton.Image = null;
            }

            // Raised on every call, including calls from a button being unchecked, so listeners
            // may see the same Placement more than once. The check skips raising when there are no
            // subscribers.
            if (this._PlacementChanged != null) {
                this._PlacementChanged(this, EventArgs.Empty);
            }

            return;
        }

        /// <summary>
        /// The components container is only disposed on an explicit Dispose, not from a finalizer.
        /// The buttons sit in Controls, and the base Control disposes them.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
            return;
        }

        /// <summary>
        /// Builds a 150x150 grid of 50x50 buttons, which OnSizeChanged later resizes.
        /// Appearance.Button draws each radio button as a toggle button. Because all nine are added
        /// to this one control, they form a single radio group, so checking one unchecks the
        /// others. Top-left starts checked and carries the check mark. SuspendLayout and
        /// ResumeLayout(false) batch these changes without forcing an immediate layout.
        /// </summary>
        private void InitializeComponent() {
            this.bottomRightButton = new RadioButton();
            this.bottomCenterButton = new RadioButton();
            this.bottomLeftButton = new RadioButton();
            this.middleRightButton = new RadioButton();
            this.middleCenterButton = new RadioButton();
            this.middleLeftButton = new RadioButton();
            this.topRightButton = new RadioButton();
            this.topCenterButton = new RadioButton();
            this.topLeftButton = new RadioButton();
            this.SuspendLayout();

            this.bottomRightButton.Appearance = Appearance.Button;
            this.bottomRightButton.Location = new Point(100, 100);
            this.bottomRightButton.Margin = new Padding(0);
            this.bottomRightButton.Name = StringTable.cyb(33082);
            this.bottomRightButton.Size = new Size(50, 50);
            this.bottomRightButton.TabIndex = 8;
            this.bottomRightButton.UseVisualStyleBackColor = true;

            this.bottomCenterButton.Appearance = Appearance.Button;
            this.bottomCenterButton.Location = new Point(50, 100);
            this.bottomCenterButton.Margin = new Padding(0);
            this.bottomCenterButton.Name = StringTable.cyb(33068);
            this.bottomCenterButton.Size = new Size(50, 50);
            this.bottomCenterButton.TabIndex = 7;
            this.bottomCenterButton.TabStop = true;
            this.bottomCenterButton.UseVisualStyleBackColor = true;

            this.bottomLeftButton.Appearance = Appearance.Button;
            this.bottomLeftButton.Location = new Point(0, 100);
            this.bottomLeftButton.Margin = new Padding(0);
            this.bottomLeftButton.Name = StringTable.cyb(33245);
            this.bottomLeftButton.Size = new Size(50, 50);
            this.bottomLeftButton.TabIndex = 6;
            this.bottomLeftButton.TabStop = true;
            this.bottomLeftButton.UseVisualStyleBackColor = true;

            this.middleRightButton.Appearance = Appearance.Button;
            this.middleRightButton.Location = new Point(100, 50);
            this.middleRightButton.Margin = new Padding(0);
            this.middleRightButton.Name = StringTable.cyb(33216);
            this.middleRightButton.Size = new Size(50, 50);
            this.middleRightButton.TabIndex = 5;
            this.middleRightButton.TabStop = true;
            this.middleRightButton.UseVisualStyleBackColor = true;

            this.middleCenterButton.Appearance = Appearance.Button;
            this.middleCenterButton.Location = new Point(50, 50);
            this.middleCenterButton.Margin = new Padding(0);
            this.middleCenterButton.Name = StringTable.cyb(33266);
            this.middleCenterButton.Size = new Size(50, 50);
            this.middleCenterButton.TabIndex = 4;
            this.middleCenterButton.TabStop = true;

            this.middleLeftButton.Appearance = Appearance.Button;
            this.middleLeftButton.Location = new Point(0, 50);
            this.middleLeftButton.Margin = new Padding(0);
            this.middleLeftButton.Name = StringTable.cyb(33251);
            this.middleLeftButton.Size = new Size(50, 50);
            this.middleLeftButton.TabIndex = 3;
            this.middleLeftButton.TabStop = true;
            this.middleLeftButton.UseVisualStyleBackColor = true;

            this.topRightButton.Appearance = Appearance.Button;
            this.topRightButton.Location = new Point(100, 0);
            this.topRightButton.Margin = new Padding(0);
            this.topRightButton.Name = StringTable.cyb(33174);
            this.topRightButton.Size = new Size(50, 50);
            this.topRightButton.TabIndex = 2;
            this.topRightButton.TabStop = true;
            this.topRightButton.UseVisualStyleBackColor = true;

            this.topCenterButton.Appearance = Appearance.Button;
            this.topCenterButton.Location = new Point(50, 0);
            this.topCenterButton.Margin = new Padding(0);
            this.topCenterButton.Name = StringTable.cyb(33179);
            this.topCenterButton.Size = new Size(50, 50);
            this.topCenterButton.TabIndex = 1;
            this.topCenterButton.TabStop = true;
            this.topCenterButton.UseVisualStyleBackColor = true;

            this.topLeftButton.Appearance = Appearance.Button;
            this.topLeftButton.Checked = true;
            this.topLeftButton.Image = Properties.Resources.CheckMark;
            this.topLeftButton.Location = new Point(0, 0);
            this.topLeftButton.Margin = new Padding(0);
            this.topLeftButton.Name = StringTable.cyb(33167);
            this.topLeftButton.Size = new Size(50, 50);
            this.topLeftButton.TabIndex = 0;
            this.topLeftButton.TabStop = true;
            this.topLeftButton.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.bottomRightButton);
            this.Controls.Add(this.bottomCenterButton);
            this.Controls.Add(this.bottomLeftButton);
            this.Controls.Add(this.middleRightButton);
            this.Controls.Add(this.middleCenterButton);
            this.Controls.Add(this.middleLeftButton);
            this.Controls.Add(this.topRightButton);
            this.Controls.Add(this.topCenterButton);
            this.Controls.Add(this.topLeftButton);
            this.Name = StringTable.cyb(33205);
            this.ResumeLayout(false);
        }
    }
}
