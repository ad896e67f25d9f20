using System;
using System.Collections.Generic;
using System.Text;

using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

/// <summary>
/// A toolbar control that shows a single image button.
/// </summary>
internal class ImageButtonControl : System.Windows.Forms.UserControl
{
  // Variables
  private EventHandler pressedHandler;

  // Component designer
  private IContainer components;

  // Toolbar
  private System.Windows.Forms.Panel pnlToolbar;
  private System.Windows.Forms.Button btnTool;
  private System.Windows.Forms.ToolTip ttTool;
  // Events
  /// <summary>
  /// This event is fired when the button is clicked.
  /// </summary>
  public event EventHandler Pressed
  {
    add
    {
      EventHandler expected;
      EventHandler current = this.pressedHandler;
      do
      {
        expected = current;
        EventHandler updated = (EventHandler)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.pressedHandler, updated, expected);
      } while (current != expected);
    }
    remove
    {
      EventHandler expected;
      EventHandler current = this.pressedHandler;
      do
      {
        expected = current;
        EventHandler updated = (EventHandler)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.pressedHandler, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// initializes a new instance of the ImageButtonControl class.
  /// </summary>
  public ImageButtonControl()
  {
    this.InitializeComponent();

    // Loading images from resources
    this.btnTool.Image = ImageResources.Images[Messages.GetString("·Í·Å·Ñ·Ä·", 59561)];
  }


  // Functions

  /// <summary>
  /// fires the Pressed event.
  /// </summary>
  /// <param name="sender">An object that raises the event.</param>
  /// <param name="e">An EventArgs that contains the event data.</param>
  private void BtnTool_Click(object sender, EventArgs e)
  {
    if (this.pressedHandler != null) this.pressedHandler(this, e);
  }

  /// <summary>
  /// disposes the resources.
  /// </summary>
  /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    this.components = new Container();
    this.pnlToolbar = new System.Windows.Forms.Panel();
    this.btnTool = new System.Windows.Forms.Button();
    this.ttTool = new ToolTip(this.components);
    this.pnlToolbar.SuspendLayout();
    this.SuspendLayout();
    //
    // pnlToolbar
    //

    this.pnlToolbar.BackColor = System.Drawing.Color.PaleGreen;
    this.pnlToolbar.Controls.Add(this.btnTool);
    this.pnlToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
    this.pnlToolbar.Location = new System.Drawing.Point(0, 0);
    this.pnlToolbar.Name = Messages.GetString("·Ì·Ó·Ç·Å·ß·Ó·Ñ·›·É·Ù·É·É·Å·", 60537);
    this.pnlToolbar.Padding = new System.Windows.Forms.Padding(4);
    this.pnlToolbar.Size = new System.Drawing.Size(60, 60);
    this.pnlToolbar.TabIndex = 0;
    //
    // btnTool
    //
    this.btnTool.Dock = System.Windows.Forms.DockStyle.Fill;
    this.btnTool.Location = new System.Drawing.Point(4, 4);
    this.btnTool.Name = Messages.GetString("·Ì·Ù·Å·", 61381);
    this.btnTool.Size = new System.Drawing.Size(52, 52);
    this.btnTool.TabIndex = 0;
    this.ttTool.SetToolTip(this.btnTool, Messages.GetString("·Ñ·Å·Ã·Ê·Î·É·ß·Ç·Ñ·É·ß·É·Ë·Ó·Ñ·Å·Ì·Ò·É·Ñ·ª·É·Å·ß·Ñ·Å·Ñ·Ì·", 59912));
    this.btnTool.UseVisualStyleBackColor = true;
    this.btnTool.Click += new EventHandler(this.BtnTool_Click);
    //
    // ImageButtonControl
    //
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.Controls.Add(this.pnlToolbar);
    this.Name = Messages.GetString("·Ç·Ç·Å·Ó·Å·É·Ù·σ·Ê·Õ·Ö·", 59570);
    this.Size = new System.Drawing.Size(60, 60);
    this.pnlToolbar.ResumeLayout(false);
    this.ResumeLayout(false);

  }
}
