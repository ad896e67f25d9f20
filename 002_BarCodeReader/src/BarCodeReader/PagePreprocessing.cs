/*
 * Wizard page that copies the barcode reader's image preprocessing setup into its controls and
 * writes the controls back to a reader. The constructor reads the shared reader's filter list,
 * color conversion mode and heuristic flag into the controls. ApplyOptions does the reverse: it
 * adds each enabled filter and removes every filter of a type that is off. Next applies the
 * options to the shared reader and asks the parent FinalWizard to decode again. Preview applies
 * the same options to a short-lived second reader and shows what it produces.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
namespace BarCodeReader
{
    public partial class PagePreprocessing : UserControl
    {
        /// <summary>
        /// Used only to get the path of the current page image for the preview.
        /// </summary>
        private readonly MainForm _mainForm;
        /// <summary>
        /// Reader shared with the wizard; the constructor reads its settings and Next changes them
        /// through ApplyOptions.
        /// </summary>
        private readonly Bytescout.BarCodeReader.Reader _reader;

        public PagePreprocessing(MainForm mainForm, Bytescout.BarCodeReader.Reader reader)
        {
            _mainForm = mainForm;
            _reader = reader;

            // Must run before the lines below, because they set values on controls that
            // InitializeComponent creates.
            InitializeComponent();

            //load preprocessing options
            if (_reader.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Scale))
            {
                Bytescout.BarCodeReader.ScaleFilterOptions options = _reader.ImagePreprocessingFilters.GetFilterOptions<Bytescout.BarCodeReader.ScaleFilterOptions>(Bytescout.BarCodeReader.ImageProcessingFilterType.Scale);
                // A factor of exactly 1 leaves the control at its designer value of 1, which
                // ApplyOptions treats as "no scale filter".
                if (Math.Abs(options.ScaleFactor - 1) > double.Epsilon)
                    numericUpDownScale.Value = (decimal)options.ScaleFactor;
            }

            if (_reader.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Contrast))
            {
                Bytescout.BarCodeReader.ContrastFilterOptions options = _reader.ImagePreprocessingFilters.GetFilterOptions<Bytescout.BarCodeReader.ContrastFilterOptions>(Bytescout.BarCodeReader.ImageProcessingFilterType.Contrast);
                numericContrast.Value = options.Contrast;
            }

            if (_reader.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Gamma))
            {
                applyGamma.Checked = true;
                numericUpDownGamma.Enabled = true;

                Bytescout.BarCodeReader.GammaFilterOptions options = _reader.ImagePreprocessingFilters.GetFilterOptions<Bytescout.BarCodeReader.GammaFilterOptions>(Bytescout.BarCodeReader.ImageProcessingFilterType.Gamma);
                numericUpDownGamma.Value = (decimal)options.Gamma;
            }
            else
            {
                applyGamma.Checked = false;
                numericUpDownGamma.Enabled = false;
                // Without a gamma filter the box is disabled but preset to 1.40 (140 with scale
                // 2), so ticking the box later starts from that value.
                numericUpDownGamma.Value = new decimal(140, 0, 0, false, 2);
            }


            checkBoxMedianFilter.Checked = _reader.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Median);
            checkBoxDarkenImage.Checked = _reader.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.CropDark);
            checkBoxLightenImage.Checked = _reader.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.CropLight);
            checkBoxNegate.Checked = _reader.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Negate);

            // The combo box index is cast straight to and from the enum, so the order of its items
            // must match the order of the enum values.
            colorConversionType.SelectedIndex = (int)_reader.ColorConversionMode;

            heuristicModeCheck.Checked = _reader.HeuristicMode;
        }

        private void applyGamma_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the gamma value editable only while gamma is switched on.
            numericUpDownGamma.Enabled = applyGamma.Checked;
        }

        private void buttonNextDecode_Click(object sender, EventArgs e)
        {
            // Options must be applied before RepeatDecoding so the new decode uses them; the cast
            // requires the parent to be a FinalWizard.
            ApplyOptions(_reader);

            //repeat decoding
            ((FinalWizard)(Parent)).RepeatDecoding();
        }

        /// <summary>
        /// Resets only the controls; no reader changes until Next or Preview calls ApplyOptions.
        /// </summary>
        public void buttonDefaults_Click(object sender, EventArgs e)
        {
            numericUpDownScale.Value = new decimal(100, 0, 0, false, 2);
            numericContrast.Value = new decimal(0);
            applyGamma.Checked = false;
            numericUpDownGamma.Value = new decimal(140, 0, 0, false, 2);
            checkBoxMedianFilter.Checked = false;
            checkBoxDarkenImage.Checked = false;
            checkBoxLightenImage.Checked = false;
            checkBoxNegate.Checked = false;
            colorConversionType.SelectedIndex = 0;
            heuristicModeCheck.Checked = false;
        }

        public void ApplyOptions(Bytescout.BarCodeReader.Reader reader)
        {
            // A factor of 1.00 means no scaling, so any scale filter is removed; another value
            // such as 0.50 calls AddScale(0.5).
            if (numericUpDownScale.Value != new decimal(100, 0, 0, false, 2))
            {
                reader.ImagePreprocessingFilters.AddScale((double)numericUpDownScale.Value);
            }
            else
            {
                reader.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Scale);
            }

            // Contrast 0 means no filter; a value such as -30 is passed to AddContrast as the
            // integer -30.
            if (numericContrast.Value != new decimal(0))
            {
                reader.ImagePreprocessingFilters.AddContrast((int)numericContrast.Value);
            }
            else
            {
                reader.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Contrast);
            }

            if (applyGamma.Checked)
            {
                reader.ImagePreprocessingFilters.AddGamma((double)numericUpDownGamma.Value);
            }
            else
            {
                reader.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Gamma);
            }

            if (checkBoxMedianFilter.Checked)
            {
                reader.ImagePreprocessingFilters.AddMedian();
            }
            else
            {
                reader.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Median);
            }

            if (checkBoxDarkenImage.Checked)
            {
                reader.ImagePreprocessingFilters.AddCropDark();
            }
            else
            {
                reader.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.CropDark);
            }

            if (checkBoxLightenImage.Checked)
            {
                reader.ImagePreprocessingFilters.AddCropLight();
            }
            else
            {
                reader.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.CropLight);
            }

            if (checkBoxNegate.Checked)
            {
                reader.ImagePreprocessingFilters.AddNegate();
            }
            else
            {
                reader.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Negate);
            }

            // Inverse of the cast in the constructor; the selected index becomes the enum value.
            reader.ColorConversionMode = (Bytescout.BarCodeReader.ColorConversionMode)colorConversionType.SelectedIndex;

            reader.HeuristicMode = heuristicModeCheck.Checked;
        }

        private void buttonPreprocessedPreview_Click(object sender, EventArgs e)
        {
            string pagePath = _mainForm.GetPageImageFileName();

            // A separate reader, built from the shared one's registration, lets the preview try
            // settings without changing the filters on the shared reader.
            using (Bytescout.BarCodeReader.Reader reader = new Bytescout.BarCodeReader.Reader(_reader.RegistrationName, _reader.RegistrationKey))
            {
                ApplyOptions(reader);

                // The file is read into memory first because Image.FromStream needs its stream to
                // stay open while the image is in use. The threshold image is built from the
                // preprocessed image, not from the original.
                using (MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(pagePath)))
                using (Image image = Image.FromStream(memoryStream))
                using (Image preprocessedImage = reader.GetPreprocessedImage((Bitmap)image))
                using (Image thresholdImage = reader.GetThresholdImage((Bitmap)preprocessedImage, false))
                using (FullScreenViewer viewer = new FullScreenViewer())
                {
                viewer.PreprocessedImage = preprocessedImage;
                viewer.ThresholdImage = thresholdImage;
                // ShowDialog blocks until the viewer closes, so the images are disposed only after
                // the user is done with them.
                viewer.ShowDialog();
                }
            }
        }
    }
}
