using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.BarCodeReader;
using Xunit;

namespace BarCodeReader.Tests
{
    // The program's windows, created as MainForm creates them; none is shown modally.
    public class ProgramTests
    {
        private static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        [Fact]
        public void MainForm_OpensAnImage_AndResultsWizardShowsTheCount()
        {
            string file = TestImages.Save(TestImages.SeveralTypes(), "mainform.png");
            using (MainForm form = new MainForm())
            using (Reader reader = new Reader())
            {
                form.LoadFile(file);
                Assert.Equal(file, form.GetPageImageFileName());

                reader.BarcodeTypesToFind.SetAll();
                FoundBarcode[] found = reader.Decode(form.GetPageImageFileName());
                using (FinalWizard wizard = new FinalWizard(form, reader, found, reader.LastDecodingTime))
                {
                    wizard.Show();
                    List<Control> controls = All(wizard.PageFoundBarcodes).ToList();
                    Assert.Contains(controls, c => c.Text == "Found 5 barcodes in document");
                    Assert.DoesNotContain(controls, c => c.Visible && c.Text.StartsWith("Alert!"));
                    wizard.Close();
                }
            }
        }

        [Fact]
        public void ResetOptions_RestoresDefaults()
        {
            using (MainForm form = new MainForm())
            {
                form.ResetOptions();
                Assert.False(form.IsModified());
            }
        }

        [Fact]
        public void Options_ResetThenOk_WritesTheDefaultsToTheReader()
        {
            using (MainForm form = new MainForm())
            using (Reader reader = new Reader())
            {
                reader.Orientation = OrientationType.AllOrientations;
                reader.PDFRenderingResolution = 300;
                reader.ImagePreprocessingFilters.AddNegate();
                using (Options options = new Options(form, reader))
                {
                    options.Show();
                    Application.DoEvents();
                    Invoke(options, "reset_Click");
                    Invoke(options, "OK_Click");
                    options.Close();
                }
                Assert.Equal(OrientationType.BottomLeft | OrientationType.BottomRight, reader.Orientation);
                Assert.Equal(150, reader.PDFRenderingResolution);
                Assert.Equal(0, reader.ImagePreprocessingFilters.Count);
            }
        }

        private static void Invoke(Form form, string handler)
        {
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        }
    }
}
