/*
 * Shows a fixed-size evaluation dialog with Evaluate, Buy Now and Enter Key buttons beneath a
 * read-only message. It also holds static helpers that read and write a registration key and user
 * name under a per-user registry key. CheckForFirstTimeRun stores the first-run date in that same
 * key, returns the whole days elapsed since then, and disables Enter Key once more than 45 days
 * have passed. The Load handler then sets the button states again.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Bytescout.Watermarking.GUI
{
   public class TrialForm : Form
   {
      public byte trial_count;
      private bool _enterKeyClicked;
      private IContainer components;
      private System.Windows.Forms.Button buttonLater;
      private System.Windows.Forms.Button buttonBuy;
      private System.Windows.Forms.Button buttonEnterKey;
      private BorderPanel panelEx1;
      private TextBox textBoxMain;

      public TrialForm()
      {
         InitializeComponent();

         Startup.Translator.LocalizeForm(this);
      }

      public int CheckForFirstTimeRun()
      {
         // CreateSubKey opens the key and creates it on first use, so the read below always has a
         // key to work on.
         RegistryKey appKey = Registry.CurrentUser.CreateSubKey("Software\\ZaldaTor\\ImageWatermark");

         string strAppDate = (string) appKey.GetValue("FirstTimeStart", "");

         DateTime curDate;
         // On first run, today's date is stored as a current-culture short date string; later runs
         // parse it back with DateTime.Parse.
         if (String.IsNullOrEmpty(strAppDate))
         {
            curDate = DateTime.Now;
            appKey.SetValue("FirstTimeStart", curDate.ToShortDateString());
         }
         else
         {
            curDate = DateTime.Parse(strAppDate);
         }

         TimeSpan curTimeDiff;
         curTimeDiff = (DateTime.Now - curDate);
         // Days counts whole elapsed days. For example, a first run 50 days ago gives 50, which
         // disables Enter Key.
         if (curTimeDiff.Days > 45)
         {
            buttonEnterKey.Enabled = false;
         }

         appKey.Close();

         return curTimeDiff.Days;
      }

      private void TrialForm_Load(object sender, EventArgs e)
      {
         // Runs when the form loads, so it disables Evaluate and enables Buy Now and Enter Key
         // whatever state was set earlier.
         buttonLater.Enabled = false;
         buttonBuy.Enabled = buttonEnterKey.Enabled = true;
         Text = "Evaluate";
      }

      private void buttonLater_Click(object sender, EventArgs e)
      {
      }

      private void buttonEnterKey_Click(object sender, EventArgs e)
      {
         // Enter Key also has DialogResult OK, so clicking it closes the form with OK.
         _enterKeyClicked = true;
      }

      /// <summary>
      /// Missing values come back as empty strings, and both ref arguments are always overwritten.
      /// </summary>
      public static void LoadKeyFromRegistry(ref string strRegKey, ref string strUserName)
      {
         RegistryKey appKey = Registry.CurrentUser.CreateSubKey("Software\\ZaldaTor\\ImageWatermark");

         strRegKey = (string) appKey.GetValue("RegKey", "");
         strUserName = (string) appKey.GetValue("UserName", "");

         appKey.Close();
      }

      public static void SaveKeyToRegistry(string strRegKey, string strUserName)
      {
         RegistryKey appKey = Registry.CurrentUser.CreateSubKey("Software\\ZaldaTor\\ImageWatermark");

         appKey.SetValue("RegKey", strRegKey);
         appKey.SetValue("UserName", strUserName);

         appKey.Close();
      }

      private void buttonBuy_Click(object sender, EventArgs e)
      {
         string url = "http://shop.example/order_watermark.html";
         Process.Start(url);
      }

      private void TrialForm_KeyDown(object sender, KeyEventArgs e)
      {
         // KeyPreview is on, so Escape closes the form even when a child control has focus.
         if (e.KeyCode == Keys.Escape)
         {
            Close();
         }
      }

      private void TrialForm_FormClosing(object sender, FormClosingEventArgs e)
      {
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (TrialForm));
         this.buttonLater = new System.Windows.Forms.Button();
         this.buttonBuy = new System.Windows.Forms.Button();
         this.buttonEnterKey = new System.Windows.Forms.Button();
         this.panelEx1 = new BorderPanel();
         this.textBoxMain = new System.Windows.Forms.TextBox();
         this.panelEx1.SuspendLayout();
         this.SuspendLayout();
         // 
         // buttonLater
         // 
         this.buttonLater.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.buttonLater.Location = new System.Drawing.Point(12, 207);
         this.buttonLater.Name = "buttonLater";
         this.buttonLater.Size = new System.Drawing.Size(179, 23);
         this.buttonLater.TabIndex = 1;
         this.buttonLater.Text = "Evaluate...";
         this.buttonLater.UseVisualStyleBackColor = true;
         this.buttonLater.Click += new System.EventHandler(this.buttonLater_Click);
         // 
         // buttonBuy
         // 
         this.buttonBuy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                                                                       | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonBuy.Location = new System.Drawing.Point(197, 207);
         this.buttonBuy.Name = "buttonBuy";
         this.buttonBuy.Size = new System.Drawing.Size(116, 23);
         this.buttonBuy.TabIndex = 2;
         this.buttonBuy.Text = "Buy Now";
         this.buttonBuy.UseVisualStyleBackColor = true;
         this.buttonBuy.Click += new System.EventHandler(this.buttonBuy_Click);
         // 
         // buttonEnterKey
         // 
         this.buttonEnterKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonEnterKey.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.buttonEnterKey.Location = new System.Drawing.Point(319, 207);
         this.buttonEnterKey.Name = "buttonEnterKey";
         this.buttonEnterKey.Size = new System.Drawing.Size(92, 23);
         this.buttonEnterKey.TabIndex = 3;
         this.buttonEnterKey.Text = "Enter Key...";
         this.buttonEnterKey.UseVisualStyleBackColor = true;
         this.buttonEnterKey.Click += new System.EventHandler(this.buttonEnterKey_Click);
         // 
         // panelEx1
         // 
         this.panelEx1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                                                        | System.Windows.Forms.AnchorStyles.Left)
                                                                       | System.Windows.Forms.AnchorStyles.Right)));
         this.panelEx1.Controls.Add(this.textBoxMain);
         this.panelEx1.Location = new System.Drawing.Point(12, 12);
         this.panelEx1.Name = "panelEx1";
         this.panelEx1.Padding = new System.Windows.Forms.Padding(10);
         this.panelEx1.Size = new System.Drawing.Size(399, 189);
         this.panelEx1.LineStyle = BorderPanel.BorderLineStyle.ChildWindow;
         this.panelEx1.TabIndex = 4;
         // 
         // textBoxMain
         // 
         this.textBoxMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
         this.textBoxMain.Dock = System.Windows.Forms.DockStyle.Fill;
         this.textBoxMain.Location = new System.Drawing.Point(10, 10);
         this.textBoxMain.Multiline = true;
         this.textBoxMain.Name = "textBoxMain";
         this.textBoxMain.ReadOnly = true;
         this.textBoxMain.Size = new System.Drawing.Size(379, 169);
         this.textBoxMain.TabIndex = 10;
         this.textBoxMain.Text = componentResourceManager.GetString("textBoxMain.Text");
         this.textBoxMain.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
         // 
         // TrialForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(423, 242);
         this.Controls.Add(this.panelEx1);
         this.Controls.Add(this.buttonEnterKey);
         this.Controls.Add(this.buttonBuy);
         this.Controls.Add(this.buttonLater);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.Icon = ((System.Drawing.Icon)(componentResourceManager.GetObject("$this.Icon")));
         this.KeyPreview = true;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "TrialForm";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Evaluate";
         this.Load += new System.EventHandler(this.TrialForm_Load);
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TrialForm_FormClosing);
         this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TrialForm_KeyDown);
         this.panelEx1.ResumeLayout(false);
         this.panelEx1.PerformLayout();
         this.ResumeLayout(false);
      }
   }
}
