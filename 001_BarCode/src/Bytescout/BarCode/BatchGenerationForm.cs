/*
 * Batch dialog that writes one barcode image file per step of a numeric counter into a folder the
 * user picks. The generate handler reads two counter setups: one numbers the file names, the other
 * runs alongside and goes into each barcode's value. Both replace the «%value%» macro in their own
 * text pattern. The owner form must be a MainForm2, which supplies the barcode object and the
 * image rendering; the Load handler shows that barcode's symbology in the title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bytescout.BarCode.Properties;
using System.Diagnostics;

namespace Bytescout.BarCode
{
    public class BatchGenerationForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Button m_btnCancel;
        private Button m_btnGenerateAndCancel;
        private ComboBox m_cbExtension;
        private ComboBox m_cbOutputValueEndSelector;
        private ComboBox m_cbValueEndSelector;
        private GroupBox m_gpOutputValue;
        private GroupBox m_gpValue;
        private Label m_label1;
        private Label m_label10;
        private Label m_label11;
        private Label m_label12;
        private Label m_label13;
        private Label m_label14;
        private Label m_label2;
        private Label m_label3;
        private Label m_label4;
        private Label m_label5;
        private Label m_label6;
        private Label m_label7;
        private Label m_label8;
        private Label m_label9;
        private NumericUpDown m_nuOutputValueDigitStart;
        private NumericUpDown m_nuOutputValueMin;
        private NumericUpDown m_nuOutputValueStep;
        private NumericUpDown m_nuValueDigitStart;
        private NumericUpDown m_nuValueMin;
        private ProgressBar m_pbGenerationProgress;
        private TextBox m_tbOutputValue;
        private TextBox m_tbValue;
        public BatchGenerationForm()
        {
            this.InitializeComponent();
            // Selecting the first format, JPEG, keeps SelectedItem from being null when the
            // handler builds the file name pattern.
            this.m_cbExtension.SelectedIndex = 0;
        }

        /// <summary>
        /// Control names do not match their roles here: the "Generate numbers from" group drives
        /// file naming, and the "Encode values" group drives barcode values.
        /// </summary>
        private void m_btnGenerateAndCancel_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // Starts in the last folder used, and a confirmed choice is written back so the next
            // batch opens there.
            dialog.SelectedPath = MainForm2.Config.LastSaveFolder;
            dialog.Description = "Select folder to save images:";
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            MainForm2.Config.LastSaveFolder = dialog.SelectedPath;
            // The file name pattern plus the lower-cased format, for example "%value%.jpeg" with
            // the defaults.
            string pattern = this.m_tbValue.Text + "." + Convert.ToString(this.m_cbExtension.SelectedItem).ToLower();
            // Start, increment and digit count of the counter that goes into barcode values; its
            // increment box has a minimum of 1.
            uint digitStart = (uint) this.m_nuOutputValueMin.Value;
            uint valueMin = (uint) this.m_nuOutputValueDigitStart.Value;
            uint digitCount = Convert.ToUInt32(this.m_cbOutputValueEndSelector.Text);
            // Both patterns are checked before any file is written, so a rejected pattern leaves
            // the folder unchanged.
            if (!pattern.Contains("%value%"))
            {
                MessageBox.Show("File name pattern must contain at least one «%value%» macro");
            }
            else
            {
                string outputPattern = MainForm2.ReplaceMacrosToCodes(this.m_tbOutputValue.Text);
                // Start, step and inclusive end of the file-name counter, plus its zero-padding
                // width; its step box also has a minimum of 1, so the loop always advances.
                uint outputValueMin = (uint) this.m_nuValueDigitStart.Value;
                uint outputValueMax = (uint) this.m_nuOutputValueStep.Value;
                uint outputValueDigitStart = (uint) this.m_nuValueMin.Value;
                uint outputDigitCount = Convert.ToUInt32(this.m_cbValueEndSelector.Text);
                if (!outputPattern.Contains("%value%"))
                {
                    MessageBox.Show("Barcode value must contain at least one «%value%» macro");
                }
                else
                {
                    uint nextProcessingValue = digitStart;
                    this.Cursor = Cursors.WaitCursor;
                    this.m_pbGenerationProgress.Visible = true;
                    this.m_btnGenerateAndCancel.Text = "Generating images...";
                    int processedCount = 0;
                    try
                    {
                        // The progress bar uses the counter's own range and step, so one
                        // PerformStep call per image tracks the loop.
                        this.m_pbGenerationProgress.Minimum = (int) outputValueMin;
                        this.m_pbGenerationProgress.Maximum = (int) outputValueDigitStart;
                        this.m_pbGenerationProgress.Step = (int) outputValueMax;
                        this.m_pbGenerationProgress.Value = (int) outputValueMin;
                        Barcode barcode = ((MainForm2) this.Owner).GetBarcode();
                        // With the defaults (1 to 100, step 1, 8 digits), 100 images are written:
                        // the first file is "00000001.jpeg" and its value has «%value%» replaced
                        // by "00000001".
                        for (uint nextOuputValue = outputValueMin;
                             nextOuputValue <= outputValueDigitStart;
                             nextOuputValue += outputValueMax)
                        {
                            string outputDigitFormatter = string.Format("{0:D" + outputDigitCount + "}", nextOuputValue);
                            string digitFormatter = string.Format("{0:D" + digitCount + "}", nextProcessingValue);
                            string fullFilePath = Path.Combine(dialog.SelectedPath,
                                                               pattern.Replace("%value%", outputDigitFormatter));
                            this.m_pbGenerationProgress.PerformStep();
                            // A single Barcode instance is reused, with only its Value changed
                            // before each render and save; the image format comes from the file's
                            // extension.
                            barcode.Value = outputPattern.Replace("%value%", digitFormatter);
                            ((MainForm2) this.Owner).GetImage(barcode).Save(fullFilePath,
                                                                            BarCodeFormatter.GetImageFormatFromPath(fullFilePath));
                            // The barcode-value counter moves by its own increment regardless of
                            // the file-name step, so the two sequences can differ.
                            nextProcessingValue += valueMin;
                            processedCount++;
                            // Pumps pending window messages so the progress bar repaints while the
                            // loop runs on the UI thread.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        MessageBox.Show(
                            string.Format(
                                "Поздравляем, {0} {1}-образов было успешно сгенерированно и сохранено по следующему пути:\n\n{2}\n\nПриятного использования.", 
                                processedCount, barcode.Symbology.ToString(), dialog.SelectedPath), 
                            "Batch генерация");
                        
                            // Opens the output folder once every image has been saved.
                            Process.Start(dialog.SelectedPath);
                    }
                    catch (Exception exception)
                    {
                        // Any failure, such as an invalid digit count or a failed save, stops the
                        // batch; files already written stay on disk.
                        MessageBox.Show(exception.Message);
                    }
                    finally
                    {
                        // Runs on success and failure alike, restoring the form's idle look.
                        this.Cursor = Cursors.Default;
                        this.m_pbGenerationProgress.Visible = false;
                        this.m_btnGenerateAndCancel.Text = "Generate and save Images...";
                    }
                }
            }
        }
        /// <summary>
        /// Wired to the form's Load event rather than to the Cancel button, which closes the dialog
        /// through its DialogResult and CancelButton settings.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Barcode barcode = ((MainForm2) this.Owner).GetBarcode();
            this.Text = string.Format("Batch {0} Generation", barcode.Symbology.ToString());
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_pbGenerationProgress = new ProgressBar();
            this.m_gpValue = new GroupBox();
            this.m_label10 = new Label();
            this.m_label2 = new Label();
            this.m_tbValue = new TextBox();
            this.m_nuValueDigitStart = new NumericUpDown();
            this.m_label3 = new Label();
            this.m_cbValueEndSelector = new ComboBox();
            this.m_nuValueMin = new NumericUpDown();
            this.m_nuOutputValueStep = new NumericUpDown();
            this.m_label7 = new Label();
            this.m_label8 = new Label();
            this.m_label9 = new Label();
            this.m_label4 = new Label();
            this.m_gpOutputValue = new GroupBox();
            this.m_nuOutputValueMin = new NumericUpDown();
            this.m_label5 = new Label();
            this.m_label12 = new Label();
            this.m_label6 = new Label();
            this.m_cbOutputValueEndSelector = new ComboBox();
            this.m_tbOutputValue = new TextBox();
            this.m_label11 = new Label();
            this.m_nuOutputValueDigitStart = new NumericUpDown();
            this.m_label13 = new Label();
            this.m_label1 = new Label();
            this.m_cbExtension = new ComboBox();
            this.m_btnCancel = new Button();
            this.m_label14 = new Label();
            this.m_btnGenerateAndCancel = new Button();
            this.m_gpValue.SuspendLayout();
            ((ISupportInitialize) this.m_nuValueDigitStart).BeginInit();
            ((ISupportInitialize) this.m_nuValueMin).BeginInit();
            ((ISupportInitialize) this.m_nuOutputValueStep).BeginInit();
            this.m_gpOutputValue.SuspendLayout();
            ((ISupportInitialize) this.m_nuOutputValueMin).BeginInit();
            ((ISupportInitialize) this.m_nuOutputValueDigitStart).BeginInit();
            this.SuspendLayout();
            //
            // m_pbGenerationProgress
            //
            this.m_pbGenerationProgress.Location = new Point(15, 0x22d);
            this.m_pbGenerationProgress.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_pbGenerationProgress.Name = "m_pbGenerationProgress";
            this.m_pbGenerationProgress.Size = new Size(0xc9, 15);
            this.m_pbGenerationProgress.TabIndex = 0x16;
            this.m_pbGenerationProgress.Visible = false;
            //
            // m_gpValue
            //
            this.m_gpValue.Controls.Add(this.m_label10);
            this.m_gpValue.Controls.Add(this.m_label2);
            this.m_gpValue.Controls.Add(this.m_tbValue);
            this.m_gpValue.Controls.Add(this.m_nuValueDigitStart);
            this.m_gpValue.Controls.Add(this.m_label3);
            this.m_gpValue.Controls.Add(this.m_cbValueEndSelector);
            this.m_gpValue.Controls.Add(this.m_nuValueMin);
            this.m_gpValue.Controls.Add(this.m_nuOutputValueStep);
            this.m_gpValue.Controls.Add(this.m_label7);
            this.m_gpValue.Controls.Add(this.m_label8);
            this.m_gpValue.Controls.Add(this.m_label9);
            this.m_gpValue.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0xcc);
            this.m_gpValue.Location = new Point(0x12, 0x12);
            this.m_gpValue.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_gpValue.Name = "m_gpValue";
            this.m_gpValue.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_gpValue.Size = new Size(0x234, 0xf6);
            this.m_gpValue.TabIndex = 0;
            this.m_gpValue.TabStop = false;
            this.m_gpValue.Text = "Generate numbers from";
            //
            // m_label10
            //
            this.m_label10.AutoSize = true;
            this.m_label10.Font = new Font("Tahoma", 8.25F);
            this.m_label10.Location = new Point(9, 80);
            this.m_label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label10.Name = "m_label10";
            this.m_label10.Size = new Size(0x49, 20);
            this.m_label10.TabIndex = 0x12;
            this.m_label10.Text = "Starts with";
            //
            // m_label2
            //
            this.m_label2.AutoSize = true;
            this.m_label2.Font = new Font("Tahoma", 8.25F);
            this.m_label2.Location = new Point(9, 35);
            this.m_label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label2.Name = "m_label2";
            this.m_label2.Size = new Size(0x4e, 20);
            this.m_label2.TabIndex = 0x11;
            this.m_label2.Text = "File pattern";
            //
            // m_tbValue
            //
            this.m_tbValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tbValue.Font = new Font("Tahoma", 8.25F);
            this.m_tbValue.Location = new Point(0x9f, 0x1f);
            this.m_tbValue.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_tbValue.Name = "m_tbValue";
            this.m_tbValue.Size = new Size(0x18a, 0x1a);
            this.m_tbValue.TabIndex = 0;
            this.m_tbValue.Text = "%value%";
            //
            // m_nuValueDigitStart
            //
            this.m_nuValueDigitStart.Font = new Font("Tahoma", 8.25F);
            this.m_nuValueDigitStart.Location = new Point(0x9f, 0x4b);
            this.m_nuValueDigitStart.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_nuValueDigitStart.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.m_nuValueDigitStart.Name = "m_nuValueDigitStart";
            this.m_nuValueDigitStart.Size = new Size(0x5e, 0x1a);
            this.m_nuValueDigitStart.TabIndex = 1;
            this.m_nuValueDigitStart.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            //
            // m_label3
            //
            this.m_label3.AutoSize = true;
            this.m_label3.Font = new Font("Tahoma", 8.25F);
            this.m_label3.Location = new Point(0x58, 0x52);
            this.m_label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label3.Name = "m_label3";
            this.m_label3.Size = new Size(0x40, 20);
            this.m_label3.TabIndex = 5;
            this.m_label3.Text = "digit start";
            //
            // m_cbValueEndSelector
            //
            this.m_cbValueEndSelector.Font = new Font("Tahoma", 8.25F);
            this.m_cbValueEndSelector.FormattingEnabled = true;
            this.m_cbValueEndSelector.Items.AddRange(new object[] {
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.m_cbValueEndSelector.Location = new Point(0x9f, 0xc3);
            this.m_cbValueEndSelector.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_cbValueEndSelector.Name = "m_cbValueEndSelector";
            this.m_cbValueEndSelector.Size = new Size(0x5c, 0x1c);
            this.m_cbValueEndSelector.TabIndex = 4;
            this.m_cbValueEndSelector.Text = "8";
            //
            // m_nuValueMin
            //
            this.m_nuValueMin.Font = new Font("Tahoma", 8.25F);
            this.m_nuValueMin.Location = new Point(0x9f, 155);
            this.m_nuValueMin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_nuValueMin.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.m_nuValueMin.Name = "m_nuValueMin";
            this.m_nuValueMin.Size = new Size(0x5e, 0x1a);
            this.m_nuValueMin.TabIndex = 3;
            this.m_nuValueMin.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            //
            // m_nuOutputValueStep
            //
            this.m_nuOutputValueStep.Font = new Font("Tahoma", 8.25F);
            this.m_nuOutputValueStep.Location = new Point(0x9f, 0x73);
            this.m_nuOutputValueStep.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_nuOutputValueStep.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.m_nuOutputValueStep.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_nuOutputValueStep.Name = "m_nuOutputValueStep";
            this.m_nuOutputValueStep.Size = new Size(0x5e, 0x1a);
            this.m_nuOutputValueStep.TabIndex = 2;
            this.m_nuOutputValueStep.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            //
            // m_label7
            //
            this.m_label7.AutoSize = true;
            this.m_label7.Font = new Font("Tahoma", 8.25F);
            this.m_label7.Location = new Point(0x58, 200);
            this.m_label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label7.Name = "m_label7";
            this.m_label7.Size = new Size(0x35, 20);
            this.m_label7.TabIndex = 9;
            this.m_label7.Text = "digits";
            //
            // m_label8
            //
            this.m_label8.AutoSize = true;
            this.m_label8.Font = new Font("Tahoma", 8.25F);
            this.m_label8.Location = new Point(0x58, 0xa2);
            this.m_label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label8.Name = "m_label8";
            this.m_label8.Size = new Size(0x39, 20);
            this.m_label8.TabIndex = 12;
            this.m_label8.Text = "ends up";
            //
            // m_label9
            //
            this.m_label9.AutoSize = true;
            this.m_label9.Font = new Font("Tahoma", 8.25F);
            this.m_label9.Location = new Point(0x58, 0x7a);
            this.m_label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label9.Name = "m_label9";
            this.m_label9.Size = new Size(0x41, 20);
            this.m_label9.TabIndex = 8;
            this.m_label9.Text = "increment by";
            //
            // m_label4
            //
            this.m_label4.AutoSize = true;
            this.m_label4.Font = new Font("Tahoma", 8.25F);
            this.m_label4.Location = new Point(0x24f, 0x36);
            this.m_label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label4.Name = "m_label4";
            this.m_label4.Size = new Size(0x111, 20);
            this.m_label4.TabIndex = 0x13;
            this.m_label4.Text = "Generated images will be saved in user defined folder.";
            //
            // m_gpOutputValue
            //
            this.m_gpOutputValue.Controls.Add(this.m_nuOutputValueMin);
            this.m_gpOutputValue.Controls.Add(this.m_label5);
            this.m_gpOutputValue.Controls.Add(this.m_label12);
            this.m_gpOutputValue.Controls.Add(this.m_label6);
            this.m_gpOutputValue.Controls.Add(this.m_cbOutputValueEndSelector);
            this.m_gpOutputValue.Controls.Add(this.m_tbOutputValue);
            this.m_gpOutputValue.Controls.Add(this.m_label11);
            this.m_gpOutputValue.Controls.Add(this.m_nuOutputValueDigitStart);
            this.m_gpOutputValue.Controls.Add(this.m_label13);
            this.m_gpOutputValue.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0xcc);
            this.m_gpOutputValue.Location = new Point(0x12, 0x113);
            this.m_gpOutputValue.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_gpOutputValue.Name = "m_gpOutputValue";
            this.m_gpOutputValue.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_gpOutputValue.Size = new Size(0x234, 0xca);
            this.m_gpOutputValue.TabIndex = 1;
            this.m_gpOutputValue.TabStop = false;
            this.m_gpOutputValue.Text = "Encode values";
            //
            // m_nuOutputValueMin
            //
            this.m_nuOutputValueMin.Font = new Font("Tahoma", 8.25F);
            this.m_nuOutputValueMin.Location = new Point(0x9f, 0x48);
            this.m_nuOutputValueMin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_nuOutputValueMin.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.m_nuOutputValueMin.Name = "m_nuOutputValueMin";
            this.m_nuOutputValueMin.Size = new Size(0x5e, 0x1a);
            this.m_nuOutputValueMin.TabIndex = 1;
            this.m_nuOutputValueMin.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            //
            // m_label5
            //
            this.m_label5.AutoSize = true;
            this.m_label5.Font = new Font("Tahoma", 8.25F);
            this.m_label5.Location = new Point(0x58, 0x4e);
            this.m_label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label5.Name = "m_label5";
            this.m_label5.Size = new Size(0x40, 20);
            this.m_label5.TabIndex = 5;
            this.m_label5.Text = "digit start";
            //
            // m_label12
            //
            this.m_label12.AutoSize = true;
            this.m_label12.Font = new Font("Tahoma", 8.25F);
            this.m_label12.Location = new Point(9, 0x4d);
            this.m_label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label12.Name = "m_label12";
            this.m_label12.Size = new Size(0x49, 20);
            this.m_label12.TabIndex = 0x13;
            this.m_label12.Text = "Starts with";
            //
            // m_label6
            //
            this.m_label6.AutoSize = true;
            this.m_label6.Font = new Font("Tahoma", 8.25F);
            this.m_label6.Location = new Point(9, 35);
            this.m_label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label6.Name = "m_label6";
            this.m_label6.Size = new Size(0x4e, 20);
            this.m_label6.TabIndex = 0x13;
            this.m_label6.Text = "File pattern";
            //
            // m_cbOutputValueEndSelector
            //
            this.m_cbOutputValueEndSelector.Font = new Font("Tahoma", 8.25F);
            this.m_cbOutputValueEndSelector.FormattingEnabled = true;
            this.m_cbOutputValueEndSelector.Items.AddRange(new object[] {
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.m_cbOutputValueEndSelector.Location = new Point(0x9f, 0x98);
            this.m_cbOutputValueEndSelector.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_cbOutputValueEndSelector.Name = "m_cbOutputValueEndSelector";
            this.m_cbOutputValueEndSelector.Size = new Size(0x5c, 0x1c);
            this.m_cbOutputValueEndSelector.TabIndex = 3;
            this.m_cbOutputValueEndSelector.Text = "8";
            //
            // m_tbOutputValue
            //
            this.m_tbOutputValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tbOutputValue.Font = new Font("Tahoma", 8.25F);
            this.m_tbOutputValue.Location = new Point(0x9f, 0x1f);
            this.m_tbOutputValue.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_tbOutputValue.Name = "m_tbOutputValue";
            this.m_tbOutputValue.Size = new Size(0x18a, 0x1a);
            this.m_tbOutputValue.TabIndex = 0;
            this.m_tbOutputValue.Text = "PROD1%value%PROD2";
            //
            // m_label11
            //
            this.m_label11.AutoSize = true;
            this.m_label11.Font = new Font("Tahoma", 8.25F);
            this.m_label11.Location = new Point(0x58, 0x76);
            this.m_label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label11.Name = "m_label11";
            this.m_label11.Size = new Size(0x41, 20);
            this.m_label11.TabIndex = 8;
            this.m_label11.Text = "increment by";
            //
            // m_nuOutputValueDigitStart
            //
            this.m_nuOutputValueDigitStart.Font = new Font("Tahoma", 8.25F);
            this.m_nuOutputValueDigitStart.Location = new Point(0x9f, 0x70);
            this.m_nuOutputValueDigitStart.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_nuOutputValueDigitStart.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.m_nuOutputValueDigitStart.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_nuOutputValueDigitStart.Name = "m_nuOutputValueDigitStart";
            this.m_nuOutputValueDigitStart.Size = new Size(0x5e, 0x1a);
            this.m_nuOutputValueDigitStart.TabIndex = 2;
            this.m_nuOutputValueDigitStart.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            //
            // m_label13
            //
            this.m_label13.AutoSize = true;
            this.m_label13.Font = new Font("Tahoma", 8.25F);
            this.m_label13.Location = new Point(0x58, 0x9d);
            this.m_label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label13.Name = "m_label13";
            this.m_label13.Size = new Size(0x35, 20);
            this.m_label13.TabIndex = 9;
            this.m_label13.Text = "digits";
            //
            // m_label1
            //
            this.m_label1.AutoSize = true;
            this.m_label1.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0xcc);
            this.m_label1.Location = new Point(14, 500);
            this.m_label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label1.Name = "m_label1";
            this.m_label1.Size = new Size(0x80, 21);
            this.m_label1.TabIndex = 0x15;
            this.m_label1.Text = "File format:";
            //
            // m_cbExtension
            //
            this.m_cbExtension.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cbExtension.Font = new Font("Tahoma", 8.25F);
            this.m_cbExtension.FormattingEnabled = true;
            this.m_cbExtension.Items.AddRange(new object[] {
            "JPEG",
            "PNG",
            "GIF",
            "TIFF",
            "ТИФФ 3"});
            this.m_cbExtension.Location = new Point(0xb1, 0x1ef);
            this.m_cbExtension.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_cbExtension.Name = "m_cbExtension";
            this.m_cbExtension.Size = new Size(0x62, 0x1c);
            this.m_cbExtension.TabIndex = 2;
            //
            // m_btnCancel
            //
            this.m_btnCancel.DialogResult = DialogResult.Cancel;
            this.m_btnCancel.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0xcc);
            this.m_btnCancel.Location = new Point(0x292, 0x1fd);
            this.m_btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_btnCancel.Size = new Size(0xbd, 0x3f);
            this.m_btnCancel.TabIndex = 4;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnCancel.UseVisualStyleBackColor = true;
            //
            // m_label14
            //
            this.m_label14.AutoSize = true;
            this.m_label14.Font = new Font("Tahoma", 8.25F);
            this.m_label14.Location = new Point(0x24f, 0x137);
            this.m_label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_label14.Name = "m_label14";
            this.m_label14.Size = new Size(0x111, 20);
            this.m_label14.TabIndex = 0x18;
            this.m_label14.Text = "Generated images will be saved in user defined folder.";
            //
            // m_btnGenerateAndCancel
            //
            this.m_btnGenerateAndCancel.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0xcc);
            this.m_btnGenerateAndCancel.Image = Resources.Image13;
            this.m_btnGenerateAndCancel.Location = new Point(0x144, 0x1fd);
            this.m_btnGenerateAndCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.m_btnGenerateAndCancel.Name = "m_btnGenerateAndCancel";
            this.m_btnGenerateAndCancel.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_btnGenerateAndCancel.Size = new Size(0x141, 0x3f);
            this.m_btnGenerateAndCancel.TabIndex = 3;
            this.m_btnGenerateAndCancel.Text = "Generate and save Images...   ";
            this.m_btnGenerateAndCancel.TextAlign = ContentAlignment.MiddleRight;
            this.m_btnGenerateAndCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnGenerateAndCancel.UseVisualStyleBackColor = true;
            this.m_btnGenerateAndCancel.Click += new EventHandler(this.m_btnGenerateAndCancel_Click);
            //
            // BatchGenerationForm
            //
            this.AutoScaleDimensions = new SizeF(144F, 144F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new Size(0x35d, 0x249);
            this.Controls.Add(this.m_label14);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_pbGenerationProgress);
            this.Controls.Add(this.m_gpValue);
            this.Controls.Add(this.m_label4);
            this.Controls.Add(this.m_gpOutputValue);
            this.Controls.Add(this.m_btnGenerateAndCancel);
            this.Controls.Add(this.m_label1);
            this.Controls.Add(this.m_cbExtension);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BatchGenerationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Batch Generation";
            this.Load += new EventHandler(this.btnCancel_Click);
            this.m_gpValue.ResumeLayout(false);
            this.m_gpValue.PerformLayout();
            ((ISupportInitialize) this.m_nuValueDigitStart).EndInit();
            ((ISupportInitialize) this.m_nuValueMin).EndInit();
            ((ISupportInitialize) this.m_nuOutputValueStep).EndInit();
            this.m_gpOutputValue.ResumeLayout(false);
            this.m_gpOutputValue.PerformLayout();
            ((ISupportInitialize) this.m_nuOutputValueMin).EndInit();
            ((ISupportInitialize) this.m_nuOutputValueDigitStart).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
