/*
 * Lets the user view and edit the settings of the Bytescout Reader that the main window shares
 * with it, and can preview their effect on the current page image. The constructor builds the
 * controls and wires the hover hints, Options_Shown copies the reader's current settings into the
 * controls, and SetOptions writes the controls back into a reader. OK runs SetOptions on the
 * shared reader, Test runs it on a temporary reader, and Reset and Cancel change only the
 * controls. The orientation checkboxes share two mouse handlers that swap pictures in pb, and a
 * timer brings back the hint bitmap after the pointer leaves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using System.Drawing;
using System.Globalization;

namespace BarCodeReader
{
	// Вспомогательное окно для указания параметров распознавания
	public class Options : Form
	{
		// Движок распознавания
		private Bytescout.BarCodeReader.Reader re;
		// Картинка для отображения подсказок
		private Bitmap bmp;
		// Таймер для возврата картинки подсказок после её исчезновения
		private Timer tmr;

		// Главное окно
		private MainForm frm;

		/// <summary>
		/// InitializeComponent must run before anything touches pb or the checkboxes, because it
		/// creates them. The reader is kept by reference and not copied, so OK changes the same
		/// object the main window uses.
		/// </summary>
		public Options(MainForm mainForm, Bytescout.BarCodeReader.Reader reader)
		{
			frm = mainForm;
			re = reader;

			// Подключим компоненты
			InitializeComponent();

			// Подготовим картинку подсказок
			bmp = new Bitmap(pb.Width, pb.Height);
			// Таймер для её сброса
			tmr = new Timer();
			// Wait of 600 ms after the pointer leaves a checkbox before the hint returns.
			// op_MouseEnter stops the timer, so moving straight to the next checkbox never shows
			// the hint in between.
			tmr.Interval = 600;
			tmr.Tick += new EventHandler(tmr_Tick);

			// Выведем начальную картинку
			using (Graphics gr = Graphics.FromImage(bmp))
			{
				// The hint is drawn once, at pb's size at construction time, and is not redrawn
				// later.
				TextRenderer.DrawText(gr, "Move mouse over to see current picture orientation", 
					pb.Font, pb.ClientRectangle, SystemColors.GrayText, pb.BackColor,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
			}
			// Сразу назначим её
			pb.Image = bmp;

			// Назначим последовательно для всех опций ориентации одинаковые функции отображения и стирания подсказки
			orS111.MouseEnter += new EventHandler(op_MouseEnter);
			orS111.MouseLeave += new EventHandler(op_MouseLeave);

			orS121.MouseEnter += new EventHandler(op_MouseEnter);
			orS121.MouseLeave += new EventHandler(op_MouseLeave);

			orS011.MouseEnter += new EventHandler(op_MouseEnter);
			orS011.MouseLeave += new EventHandler(op_MouseLeave);

			orS101.MouseEnter += new EventHandler(op_MouseEnter);
			orS101.MouseLeave += new EventHandler(op_MouseLeave);

			orS161.MouseEnter += new EventHandler(op_MouseEnter);
			orS161.MouseLeave += new EventHandler(op_MouseLeave);

			orS013.MouseEnter += new EventHandler(op_MouseEnter);
			orS013.MouseLeave += new EventHandler(op_MouseLeave);

			orS113.MouseEnter += new EventHandler(op_MouseEnter);
			orS113.MouseLeave += new EventHandler(op_MouseLeave);

			orS031.MouseEnter += new EventHandler(op_MouseEnter);
			orS031.MouseLeave += new EventHandler(op_MouseLeave);

			orS131.MouseEnter += new EventHandler(op_MouseEnter);
			orS131.MouseLeave += new EventHandler(op_MouseLeave);

			orS021.MouseEnter += new EventHandler(op_MouseEnter);
			orS021.MouseLeave += new EventHandler(op_MouseLeave);

			orS151.MouseEnter += new EventHandler(op_MouseEnter);
			orS151.MouseLeave += new EventHandler(op_MouseLeave);

			orS141.MouseEnter += new EventHandler(op_MouseEnter);
			orS141.MouseLeave += new EventHandler(op_MouseLeave);

			orS171.MouseEnter += new EventHandler(op_MouseEnter);
			orS171.MouseLeave += new EventHandler(op_MouseLeave);

			orS143.MouseEnter += new EventHandler(op_MouseEnter);
			orS143.MouseLeave += new EventHandler(op_MouseLeave);

			orS103.MouseEnter += new EventHandler(op_MouseEnter);
			orS103.MouseLeave += new EventHandler(op_MouseLeave);

			// Any new orientation checkbox needs both handlers here and its own branch in
			// op_MouseEnter. Without that branch, hovering it leaves pb blank because MouseLeave
			// has already cleared the image.
			orS001.MouseEnter += new EventHandler(op_MouseEnter);
			orS001.MouseLeave += new EventHandler(op_MouseLeave);
		}

		// Когда окно будет отображено, обновим значения всех опций
		private void Options_Shown(object sender, EventArgs e)
		{
			// A box is checked only when every bit of its flag is set in re.Orientation. For
			// example, Orientation = BottomLeft | BottomRight checks only orS031 and orS131. The
			// pairing of box and flag must stay the same as in SetOptions so that opening the
			// dialog and pressing OK leaves the value unchanged.
			orS111.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.OnTop) == Bytescout.BarCodeReader.OrientationType.OnTop;
			orS121.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.TopLeft) == Bytescout.BarCodeReader.OrientationType.TopLeft;
			orS011.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.LeftTop) == Bytescout.BarCodeReader.OrientationType.LeftTop;
			orS101.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.TopRight) == Bytescout.BarCodeReader.OrientationType.TopRight;
			orS161.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.RightTop) == Bytescout.BarCodeReader.OrientationType.RightTop;
			orS013.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.LeftMid) == Bytescout.BarCodeReader.OrientationType.LeftMid;
			orS113.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.RightMid) == Bytescout.BarCodeReader.OrientationType.RightMid;
			orS031.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.BottomLeft) == Bytescout.BarCodeReader.OrientationType.BottomLeft;
			orS131.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.BottomRight) == Bytescout.BarCodeReader.OrientationType.BottomRight;
			orS021.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.LeftBottom) == Bytescout.BarCodeReader.OrientationType.LeftBottom;
			orS151.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.RightBottom) == Bytescout.BarCodeReader.OrientationType.RightBottom;
			orS141.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.BottomMid) == Bytescout.BarCodeReader.OrientationType.BottomMid;
			orS171.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.OnCenter) == Bytescout.BarCodeReader.OrientationType.OnCenter;
			orS143.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.OnBottom) == Bytescout.BarCodeReader.OrientationType.OnBottom;
			orS103.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.Vertical) == Bytescout.BarCodeReader.OrientationType.Vertical;
			orS001.Checked = (re.Orientation & Bytescout.BarCodeReader.OrientationType.Horizontal) == Bytescout.BarCodeReader.OrientationType.Horizontal;

			// Same rule for the scan-area flags, which SetOptions rebuilds with the same four
			// pairings.
			rgR1.Checked = (re.ScanArea & Bytescout.BarCodeReader.ScanAreaType.Frame) == Bytescout.BarCodeReader.ScanAreaType.Frame;
			rgR3.Checked = (re.ScanArea & Bytescout.BarCodeReader.ScanAreaType.OctSectors) == Bytescout.BarCodeReader.ScanAreaType.OctSectors;
			rgR2.Checked = (re.ScanArea & Bytescout.BarCodeReader.ScanAreaType.QuadSectors) == Bytescout.BarCodeReader.ScanAreaType.QuadSectors;
			rgR4.Checked = (re.ScanArea & Bytescout.BarCodeReader.ScanAreaType.DivideAndConquer) == Bytescout.BarCodeReader.ScanAreaType.DivideAndConquer;

			gbQuietZoneOptions.Checked = re.RequireQuietZones;
			supMode.Checked = re.AllowOrphanedSupplementals;
			// NumericUpDown rejects values outside its Minimum..Maximum. minDataLen keeps the
			// default 0–100 range, so the reader's value must lie in it.
			minDataLen.Value = re.MinimalDataLength;
			// The text is read back in SetOptions by int.Parse. Anything that does not parse
			// becomes 0 there.
			txtDecodingTimeout.Text = re.DecodingTimeOut.ToString(CultureInfo.InvariantCulture);
			riMaxBarcodesPerPage.Value = re.MaxNumberOfBarcodesPerPage;

			// The list index is the enum's integer value, so the order of the combo items must
			// follow the enum order.
			cbPDFReadingMode.SelectedIndex = (int)re.PDFReadingMode;
			chbPDFRenderText.Checked = re.PDFRenderText;
			// This test uses AutoDetect, while cbPDFReadingMode_SelectedIndexChanged tests index
			// 0. The two agree only while AutoDetect sits at index 0.
			chbPDFRenderText.Enabled = re.PDFReadingMode == Bytescout.BarCodeReader.PDFReadingMode.AutoDetect;

			// Only the number is written. SetOptions keeps the text before the first space, so
			// "150" and the list item "150 (default)" both give 150.
			cbPDFRes.Text = re.PDFRenderingResolution.ToString(CultureInfo.InvariantCulture);

			chbHeuristics.Checked = re.HeuristicMode;
			if (re.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Scale))
			{
				Bytescout.BarCodeReader.ScaleFilterOptions opts =
					re.ImagePreprocessingFilters.GetFilterOptions<Bytescout.BarCodeReader.ScaleFilterOptions>(Bytescout.BarCodeReader.ImageProcessingFilterType.Scale);
				// A factor of 1 means no scaling and leaves nudScale at its current value. Any
				// other factor is shown as a decimal.
				if (Math.Abs(opts.ScaleFactor - 1) > double.Epsilon) nudScale.Value = (decimal)opts.ScaleFactor;
			}
			if (re.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Contrast))
			{
				Bytescout.BarCodeReader.ContrastFilterOptions opts =
					re.ImagePreprocessingFilters.GetFilterOptions<Bytescout.BarCodeReader.ContrastFilterOptions>(Bytescout.BarCodeReader.ImageProcessingFilterType.Contrast);
				// The contrast filter's value goes straight into nudContrast, whose range is
				// -100..100.
				nudContrast.Value = opts.Contrast;
			}
			if (re.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Gamma))
			{
				// Enabled is set directly because chbGamma_CheckedChanged fires only when Checked
				// actually changes value.
				chbGamma.Checked = true;
				nudGamma.Enabled = true;
				Bytescout.BarCodeReader.GammaFilterOptions opts =
					re.ImagePreprocessingFilters.GetFilterOptions<Bytescout.BarCodeReader.GammaFilterOptions>(Bytescout.BarCodeReader.ImageProcessingFilterType.Gamma);
				nudGamma.Value = (decimal)opts.Gamma;
			} else
			{
				chbGamma.Checked = false;
				nudGamma.Enabled = false;
				// With no gamma filter, the field shows 1.4, the same value the designer and
				// reset_Click use.
				nudGamma.Value = 1.4m;
			}
			// These filters take no parameters, so only whether each one is present is shown.
			chbMedian.Checked = re.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Median);
			chbCropDark.Checked = re.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.CropDark);
			chbCropLight.Checked = re.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.CropLight);
			chbNegate.Checked = re.ImagePreprocessingFilters.Contains(Bytescout.BarCodeReader.ImageProcessingFilterType.Negate);
			// Same index-to-enum rule as the PDF reading mode.
			cbColorConversion.SelectedIndex = (int)re.ColorConversionMode;

			// Заполним список доступных кодировок
			foreach (var enc in Encoding.GetEncodings()) comboSupportedEncodings.Items.Add(enc.Name);
			// The list is sorted, so the selection is found by matching names, not by position.
			// WebName and EncodingInfo.Name give the same form of name.
			comboSupportedEncodings.SelectedItem = re.TextEncoding.WebName;
		}

		/// <summary>
		/// Сбрасывает все опции в состояние по-умолчанию
		/// </summary>
		private void reset_Click(object sender, EventArgs e)
		{
			// По-умолчанию оставим включенными только две основные ориентации
			orS111.Checked = false;
			orS121.Checked = false;
			orS011.Checked = false;
			orS101.Checked = false;
			orS161.Checked = false;
			orS013.Checked = false;
			orS113.Checked = false;
			// Only BottomLeft and BottomRight stay on. These two boxes are the ones drawn in bold
			// in InitializeComponent.
			orS031.Checked = true;
			orS131.Checked = true;
			orS021.Checked = false;
			orS151.Checked = false;
			orS141.Checked = false;
			orS171.Checked = false;
			orS143.Checked = false;
			orS103.Checked = false;
			orS001.Checked = false;

			// Все регионы доступны
			rgR1.Checked = true;
			// Every scan-area flag is on, so SetOptions will OR all four into ScanArea.
			rgR3.Checked = true;
			rgR2.Checked = true;
			rgR4.Checked = true;

			// По-умолчанию требуем тихие зоны вокруг штрих-кода
			gbQuietZoneOptions.Checked = true;
			supMode.Checked = false;

			// Ограничение длины данных полностью снимается
			minDataLen.Value = 0;
			// Zero is what SetOptions also falls back to when reading this value fails.
			riMaxBarcodesPerPage.Value = 0;

			// Selecting index 0 raises SelectedIndexChanged if the index was different, which
			// enables the resolution box and the render-text box.
			cbPDFReadingMode.SelectedIndex = 0;
			chbPDFRenderText.Checked = true;
			// This is the same text as a list item, and it is parsed as 150 in SetOptions.
			cbPDFRes.Text = "150 (default)";

			chbHeuristics.Checked = false;

			// Scale 1.00 and contrast 0 make SetOptions remove those filters instead of adding
			// them.
			nudScale.Value = 1.00m;
			nudContrast.Value = 0;
			// Unchecking this box disables nudGamma through chbGamma_CheckedChanged.
			chbGamma.Checked = false;
			nudGamma.Value = 1.4m;
			chbMedian.Checked = false;
			chbCropDark.Checked = false;
			chbCropLight.Checked = false;
			chbNegate.Checked = false;
			cbColorConversion.SelectedIndex = 0;

			// Nothing here touches re. The reset takes effect only if OK then runs SetOptions, and
			// Cancel discards it.
			comboSupportedEncodings.SelectedItem = Encoding.Default.WebName;
		}
		/// <summary>
		/// btnOK has DialogResult.OK, so the form closes once this handler returns. Cancel has no
		/// handler, so the reader stays as it was.
		/// </summary>
		private void OK_Click(object sender, EventArgs e)
		{
			// Writes every control value into the shared reader before the dialog closes.
			SetOptions(re);
		}

		private void cbPDFReadingMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The resolution and render-text settings can be edited only at index 0. Any other
			// reading mode disables both.
			cbPDFRes.Enabled = (cbPDFReadingMode.SelectedIndex == 0);
			chbPDFRenderText.Enabled = (cbPDFReadingMode.SelectedIndex == 0);
		}

		/// <summary>
		/// Показывает подсказку при размещении указателя мыши над опцией
		/// </summary>
		private void op_MouseEnter(object sender, EventArgs e)
		{
			// Each orientation checkbox has its own resource picture. pb centers it without
			// scaling (CenterImage).
			if (sender == orS111) pb.Image = Properties.Resources.BitmapResource22; else
			if (sender == orS121) pb.Image = Properties.Resources.BitmapResource10; else
			if (sender == orS011) pb.Image = Properties.Resources.BitmapResource11; else
			if (sender == orS101) pb.Image = Properties.Resources.BitmapResource08; else
			if (sender == orS161) pb.Image = Properties.Resources.BitmapResource09; else
			if (sender == orS013) pb.Image = Properties.Resources.BitmapResource06; else
			if (sender == orS113) pb.Image = Properties.Resources.BitmapResource07; else
			if (sender == orS031) pb.Image = Properties.Resources.BitmapResource12; else
			if (sender == orS131) pb.Image = Properties.Resources.BitmapResource15; else
			if (sender == orS021) pb.Image = Properties.Resources.BitmapResource13; else
			if (sender == orS151) pb.Image = Properties.Resources.BitmapResource14; else
			if (sender == orS141) pb.Image = Properties.Resources.BitmapResource16; else
			if (sender == orS171) pb.Image = Properties.Resources.BitmapResource17; else
			if (sender == orS143) pb.Image = Properties.Resources.BitmapResource19; else
			if (sender == orS103) pb.Image = Properties.Resources.BitmapResource20; else
			if (sender == orS001) pb.Image = Properties.Resources.BitmapResource21;
			// Cancels a tick still pending from the last MouseLeave, which would otherwise replace
			// this picture with the hint while the pointer is still over a checkbox.
			tmr.Stop();
		}

		// Убирает подсказку после того, как указатель мыши уходит с опции
		private void op_MouseLeave(object sender, EventArgs e)
		{
			// pb stays blank until the timer fires or another checkbox is entered.
			pb.Image = null;
			tmr.Start();
		}

		// Когда по таймеру напомнивает нам, что надо перерисовать подсказку, перерисовает её
		private void tmr_Tick(object sender, EventArgs e)
		{
			// The timer is not stopped here, so it keeps putting bmp back every 600 ms until the
			// next MouseEnter stops it. Repeating the assignment shows the same image.
			pb.Image = bmp;
		}

		// Переключает состояние поля ввода величины гаммы
		// при изменении состояния соответствующего чекбокса
		private void chbGamma_CheckedChanged(object sender, EventArgs e)
		{
			// SetOptions reads nudGamma only when chbGamma is checked.
			nudGamma.Enabled = chbGamma.Checked;
		}

		// Запускает тестирование параметров распознавания
		private void btnTest_Click(object sender, EventArgs e)
		{
			// The main window supplies the file of the page currently shown.
			string img = frm.GetPageImageFileName();
			// A separate reader with the same registration gets the settings, so testing never
			// changes re. It is disposed after the preview closes.
			using (Bytescout.BarCodeReader.Reader r = new Bytescout.BarCodeReader.Reader(re.RegistrationName, re.RegistrationKey))
			{ 
				// Скопируем все назначенные параметры
				SetOptions(r);
				// Загрузим картинку
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(img)))
				using (Image original = Image.FromStream(ms))
				{
					// Получим до- и послеобработанные копии
					using (Image i1 = r.GetPreprocessedImage((Bitmap)original))
					using (Image i2 = r.GetThresholdImage((Bitmap)i1, false))
					using (FullScreenViewer fs = new FullScreenViewer())
					{
						// i1 is the image after the filters and i2 is the threshold image made
						// from i1. The (Bitmap) casts need the loaded image to be a raster bitmap.
						fs.PreprocessedImage = i1;
						fs.ThresholdImage = i2;
						// ShowDialog blocks until the viewer closes. Only after that do the using
						// blocks dispose i1, i2 and the source stream, which Image.FromStream
						// needs to stay open while the image is in use.
						fs.ShowDialog();
					}
				}
			}
		}

		// Назначает значения опций, указанных на закладке параметров считывания
		// выбранному объекту распознавания
		private void SetOptions(Bytescout.BarCodeReader.Reader e)
		{
			// Тип кода
			var bsel = e.BarcodeTypesToFind;
			bsel.Reset();
			// Поориентация штрих-кодов
			Bytescout.BarCodeReader.OrientationType o = 0;
			// The value is rebuilt from zero, so an unchecked box clears its flag. With every box
			// unchecked, Orientation becomes 0.
			if (orS111.Checked) o |= Bytescout.BarCodeReader.OrientationType.OnTop;
			if (orS121.Checked) o |= Bytescout.BarCodeReader.OrientationType.TopLeft;
			if (orS011.Checked) o |= Bytescout.BarCodeReader.OrientationType.LeftTop;
			if (orS101.Checked) o |= Bytescout.BarCodeReader.OrientationType.TopRight;
			if (orS161.Checked) o |= Bytescout.BarCodeReader.OrientationType.RightTop;
			if (orS013.Checked) o |= Bytescout.BarCodeReader.OrientationType.LeftMid;
			if (orS113.Checked) o |= Bytescout.BarCodeReader.OrientationType.RightMid;
			if (orS031.Checked) o |= Bytescout.BarCodeReader.OrientationType.BottomLeft;
			if (orS131.Checked) o |= Bytescout.BarCodeReader.OrientationType.BottomRight;
			if (orS021.Checked) o |= Bytescout.BarCodeReader.OrientationType.LeftBottom;
			if (orS151.Checked) o |= Bytescout.BarCodeReader.OrientationType.RightBottom;
			if (orS141.Checked) o |= Bytescout.BarCodeReader.OrientationType.BottomMid;
			if (orS171.Checked) o |= Bytescout.BarCodeReader.OrientationType.OnCenter;
			if (orS143.Checked) o |= Bytescout.BarCodeReader.OrientationType.OnBottom;
			if (orS103.Checked) o |= Bytescout.BarCodeReader.OrientationType.Vertical;
			if (orS001.Checked) o |= Bytescout.BarCodeReader.OrientationType.Horizontal;
			e.Orientation = o;

			// Предопределенный регион
			Bytescout.BarCodeReader.ScanAreaType s = 0;
			// Same rebuild for ScanArea. With all four boxes checked, it gets all four flags.
			if (rgR1.Checked) s |= Bytescout.BarCodeReader.ScanAreaType.Frame;
			if (rgR3.Checked) s |= Bytescout.BarCodeReader.ScanAreaType.OctSectors;
			if (rgR2.Checked) s |= Bytescout.BarCodeReader.ScanAreaType.QuadSectors;
			if (rgR4.Checked) s |= Bytescout.BarCodeReader.ScanAreaType.DivideAndConquer;
			e.ScanArea = s;

			// Включаем режимы
			e.RequireQuietZones = gbQuietZoneOptions.Checked;
			e.AllowOrphanedSupplementals = supMode.Checked;
			
			// Назначаем ограничение на размер кода
			try { e.MinimalDataLength = (int)minDataLen.Value; }
			catch { e.MinimalDataLength = 0; }

			// Назначаем таймаут на декодирование
			try { e.DecodingTimeOut = int.Parse(txtDecodingTimeout.Text); }
			catch { e.DecodingTimeOut = 0; }
			// Each of these three try blocks sets 0 when the conversion or the reader's setter
			// throws. For example, "abc" in the timeout box fails int.Parse and sets
			// DecodingTimeOut to 0.
			try { e.MaxNumberOfBarcodesPerPage = (int)riMaxBarcodesPerPage.Value; }
			catch { e.MaxNumberOfBarcodesPerPage = 0; }

			e.HeuristicMode = chbHeuristics.Checked;

			// Decimal comparison treats 1.00m and 1m as equal, so exactly 1 removes any Scale
			// filter. For example, 1.50 calls AddScale(1.5).
			if (nudScale.Value != 1.00m) e.ImagePreprocessingFilters.AddScale((double)nudScale.Value);
			else e.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Scale);
			// Zero contrast removes the filter, and any other value from -100 to 100 is added, for
			// example -30 becomes AddContrast(-30).
			if (nudContrast.Value != 0) e.ImagePreprocessingFilters.AddContrast((int)nudContrast.Value);
			else e.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Contrast);
			// nudGamma is read only here and only when the box is checked. Otherwise every Gamma
			// filter is removed.
			if (chbGamma.Checked) e.ImagePreprocessingFilters.AddGamma((double)nudGamma.Value);
			else e.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Gamma);
			// Unchecked parameterless filters are removed, so the reader's filter list ends up
			// matching the boxes one by one.
			if (chbMedian.Checked) e.ImagePreprocessingFilters.AddMedian();
			else e.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Median);
			if (chbCropDark.Checked) e.ImagePreprocessingFilters.AddCropDark();
			else e.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.CropDark);
			if (chbCropLight.Checked) e.ImagePreprocessingFilters.AddCropLight();
			else e.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.CropLight);
			if (chbNegate.Checked) e.ImagePreprocessingFilters.AddNegate();
			else e.ImagePreprocessingFilters.RemoveAll(Bytescout.BarCodeReader.ImageProcessingFilterType.Negate);

			// Same index-to-enum rule as in Options_Shown.
			e.PDFReadingMode = (Bytescout.BarCodeReader.PDFReadingMode)cbPDFReadingMode.SelectedIndex;
			e.PDFRenderText = chbPDFRenderText.Checked;
			// The part before the first space is parsed. "150 (default)" gives 150. This parse has
			// no fallback, so typed text that is not a number throws out of SetOptions before the
			// encoding is set.
			e.PDFRenderingResolution = int.Parse(cbPDFRes.Text.Split(' ')[0]);

			e.ColorConversionMode = (Bytescout.BarCodeReader.ColorConversionMode)cbColorConversion.SelectedIndex;

			// The selected name is turned back into an Encoding, so the item chosen in the list
			// decides TextEncoding.
			e.TextEncoding = Encoding.GetEncoding((string)comboSupportedEncodings.SelectedItem);
		}

		/// <summary>
		/// Holds the toolTip, which is created with this container, so disposing the form also
		/// releases it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit Dispose, not when the finalizer
			// runs.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates, lays out and wires every control, including the OK, Reset, Test, PDF-mode and
		/// gamma handlers and the Shown event. Control texts, names and tooltips come from
		/// StringTable.agf lookups and resource strings. The numeric limits set here are scale
		/// 0.05–10 in steps of 0.05 (default 1), gamma 0–5 in steps of 0.1 (default 1.40), and
		/// contrast -100–100 in steps of 10.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.lblMinDataLen = new System.Windows.Forms.Label();
			this.gbOrientation = new System.Windows.Forms.GroupBox();
			this.lblSep7 = new System.Windows.Forms.Label();
			this.orS103 = new System.Windows.Forms.CheckBox();
			this.lblSep6 = new System.Windows.Forms.Label();
			this.orS171 = new System.Windows.Forms.CheckBox();
			this.lblSep5 = new System.Windows.Forms.Label();
			this.orS151 = new System.Windows.Forms.CheckBox();
			this.lblSep1 = new System.Windows.Forms.Label();
			this.orS011 = new System.Windows.Forms.CheckBox();
			this.lblSep2 = new System.Windows.Forms.Label();
			this.orS161 = new System.Windows.Forms.CheckBox();
			this.lblSep3 = new System.Windows.Forms.Label();
			this.orS113 = new System.Windows.Forms.CheckBox();
			this.lblSep4 = new System.Windows.Forms.Label();
			this.pb = new System.Windows.Forms.PictureBox();
			this.orS131 = new System.Windows.Forms.CheckBox();
			this.orS111 = new System.Windows.Forms.CheckBox();
			this.orS121 = new System.Windows.Forms.CheckBox();
			this.orS101 = new System.Windows.Forms.CheckBox();
			this.orS013 = new System.Windows.Forms.CheckBox();
			this.orS143 = new System.Windows.Forms.CheckBox();
			this.orS141 = new System.Windows.Forms.CheckBox();
			this.orS021 = new System.Windows.Forms.CheckBox();
			this.orS031 = new System.Windows.Forms.CheckBox();
			this.orS001 = new System.Windows.Forms.CheckBox();
			this.gbQuietZoneOptions = new System.Windows.Forms.CheckBox();
			this.gbScanArea = new System.Windows.Forms.GroupBox();
			this.rgR4 = new System.Windows.Forms.CheckBox();
			this.rgR2 = new System.Windows.Forms.CheckBox();
			this.rgR3 = new System.Windows.Forms.CheckBox();
			this.rgR1 = new System.Windows.Forms.CheckBox();
			this.supMode = new System.Windows.Forms.CheckBox();
			this.lblMaxBarcodesPerPage = new System.Windows.Forms.Label();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.minDataLen = new System.Windows.Forms.NumericUpDown();
			this.riMaxBarcodesPerPage = new System.Windows.Forms.NumericUpDown();
			this.gbPDF = new System.Windows.Forms.GroupBox();
			this.lblPDFReadingMode = new System.Windows.Forms.Label();
			this.cbPDFReadingMode = new System.Windows.Forms.ComboBox();
			this.chbPDFRenderText = new System.Windows.Forms.CheckBox();
			this.cbPDFRes = new System.Windows.Forms.ComboBox();
			this.lblPDFRes = new System.Windows.Forms.Label();
			this.lblMs = new System.Windows.Forms.Label();
			this.chbHeuristics = new System.Windows.Forms.CheckBox();
			this.txtDecodingTimeout = new System.Windows.Forms.TextBox();
			this.lblDecodingTimeout = new System.Windows.Forms.Label();
			this.tabPreprocessing = new System.Windows.Forms.TabPage();
			this.lblColorConversion = new System.Windows.Forms.Label();
			this.cbColorConversion = new System.Windows.Forms.ComboBox();
			this.btnTest = new System.Windows.Forms.Button();
			this.nudGamma = new System.Windows.Forms.NumericUpDown();
			this.chbGamma = new System.Windows.Forms.CheckBox();
			this.lblContrastRange = new System.Windows.Forms.Label();
			this.chbCropLight = new System.Windows.Forms.CheckBox();
			this.chbCropDark = new System.Windows.Forms.CheckBox();
			this.chbMedian = new System.Windows.Forms.CheckBox();
			this.lblScaleX = new System.Windows.Forms.Label();
			this.lblScale = new System.Windows.Forms.Label();
			this.nudScale = new System.Windows.Forms.NumericUpDown();
			this.nudContrast = new System.Windows.Forms.NumericUpDown();
			this.lblContrast = new System.Windows.Forms.Label();
			this.tabOrientation = new System.Windows.Forms.TabPage();
			this.tabEncoding = new System.Windows.Forms.TabPage();
			this.lblEncoding = new System.Windows.Forms.Label();
			this.comboSupportedEncodings = new System.Windows.Forms.ComboBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.chbNegate = new System.Windows.Forms.CheckBox();
			this.gbOrientation.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb)).BeginInit();
			this.gbScanArea.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.minDataLen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riMaxBarcodesPerPage)).BeginInit();
			this.gbPDF.SuspendLayout();
			this.tabPreprocessing.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudGamma)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudScale)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudContrast)).BeginInit();
			this.tabOrientation.SuspendLayout();
			this.tabEncoding.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(368, 377);
			this.btnOK.Name = StringTable.agf(26319);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = StringTable.agf(19455);
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.OK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(449, 377);
			this.btnCancel.Name = StringTable.agf(26166);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = StringTable.agf(19340);
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnReset
			// 
			this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnReset.Location = new System.Drawing.Point(12, 377);
			this.btnReset.Name = StringTable.agf(26169);
			this.btnReset.Size = new System.Drawing.Size(75, 23);
			this.btnReset.TabIndex = 12;
			this.btnReset.Text = StringTable.agf(26154);
			this.toolTip.SetToolTip(this.btnReset, StringTable.agf(26141));
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.reset_Click);
			// 
			// lblMinDataLen
			// 
			this.lblMinDataLen.AutoSize = true;
			this.lblMinDataLen.Location = new System.Drawing.Point(8, 120);
			this.lblMinDataLen.Name = StringTable.agf(19776);
			this.lblMinDataLen.Size = new System.Drawing.Size(143, 13);
			this.lblMinDataLen.TabIndex = 3;
			this.lblMinDataLen.Text = StringTable.agf(26233);
			this.toolTip.SetToolTip(this.lblMinDataLen, StringTable.agf(26205));
			// 
			// gbOrientation
			// 
			this.gbOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbOrientation.Controls.Add(this.lblSep7);
			this.gbOrientation.Controls.Add(this.orS103);
			this.gbOrientation.Controls.Add(this.lblSep6);
			this.gbOrientation.Controls.Add(this.orS171);
			this.gbOrientation.Controls.Add(this.lblSep5);
			this.gbOrientation.Controls.Add(this.orS151);
			this.gbOrientation.Controls.Add(this.lblSep1);
			this.gbOrientation.Controls.Add(this.orS011);
			this.gbOrientation.Controls.Add(this.lblSep2);
			this.gbOrientation.Controls.Add(this.orS161);
			this.gbOrientation.Controls.Add(this.lblSep3);
			this.gbOrientation.Controls.Add(this.orS113);
			this.gbOrientation.Controls.Add(this.lblSep4);
			this.gbOrientation.Controls.Add(this.pb);
			this.gbOrientation.Controls.Add(this.orS131);
			this.gbOrientation.Controls.Add(this.orS111);
			this.gbOrientation.Controls.Add(this.orS121);
			this.gbOrientation.Controls.Add(this.orS101);
			this.gbOrientation.Controls.Add(this.orS013);
			this.gbOrientation.Controls.Add(this.orS143);
			this.gbOrientation.Controls.Add(this.orS141);
			this.gbOrientation.Controls.Add(this.orS021);
			this.gbOrientation.Controls.Add(this.orS031);
			this.gbOrientation.Controls.Add(this.orS001);
			this.gbOrientation.Font = new System.Drawing.Font(StringTable.agf(25904), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.gbOrientation.Location = new System.Drawing.Point(8, 11);
			this.gbOrientation.Name = StringTable.agf(25899);
			this.gbOrientation.Size = new System.Drawing.Size(488, 234);
			this.gbOrientation.TabIndex = 0;
			this.gbOrientation.TabStop = false;
			this.gbOrientation.Text = StringTable.agf(25863);
			// 
			// lblSep7
			// 
			this.lblSep7.AutoSize = true;
			this.lblSep7.Location = new System.Drawing.Point(159, 182);
			this.lblSep7.Name = StringTable.agf(25949);
			this.lblSep7.Size = new System.Drawing.Size(13, 13);
			this.lblSep7.TabIndex = 35;
			this.lblSep7.Text = StringTable.agf(25925);
			// 
			// orS103
			// 
			this.orS103.AutoSize = true;
			this.orS103.Location = new System.Drawing.Point(175, 181);
			this.orS103.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.orS103.Name = StringTable.agf(25923);
			this.orS103.Size = new System.Drawing.Size(57, 17);
			this.orS103.TabIndex = 14;
			this.orS103.Text = StringTable.agf(25776);
			this.toolTip.SetToolTip(this.orS103, StringTable.agf(25784));
			this.orS103.UseVisualStyleBackColor = true;
			// 
			// lblSep6
			// 
			this.lblSep6.AutoSize = true;
			this.lblSep6.Location = new System.Drawing.Point(159, 159);
			this.lblSep6.Name = StringTable.agf(25827);
			this.lblSep6.Size = new System.Drawing.Size(13, 13);
			this.lblSep6.TabIndex = 33;
			this.lblSep6.Text = StringTable.agf(25925);
			// 
			// orS171
			// 
			this.orS171.AutoSize = true;
			this.orS171.Location = new System.Drawing.Point(175, 158);
			this.orS171.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.orS171.Name = StringTable.agf(25835);
			this.orS171.Size = new System.Drawing.Size(57, 17);
			this.orS171.TabIndex = 12;
			this.orS171.Text = StringTable.agf(25776);
			this.toolTip.SetToolTip(this.orS171, StringTable.agf(25784));
			this.orS171.UseVisualStyleBackColor = true;
			// 
			// lblSep5
			// 
			this.lblSep5.AutoSize = true;
			this.lblSep5.Location = new System.Drawing.Point(159, 136);
			this.lblSep5.Name = StringTable.agf(25816);
			this.lblSep5.Size = new System.Drawing.Size(13, 13);
			this.lblSep5.TabIndex = 31;
			this.lblSep5.Text = StringTable.agf(25925);
			// 
			// orS151
			// 
			this.orS151.AutoSize = true;
			this.orS151.Location = new System.Drawing.Point(175, 135);
			this.orS151.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.orS151.Name = StringTable.agf(25792);
			this.orS151.Size = new System.Drawing.Size(57, 17);
			this.orS151.TabIndex = 10;
			this.orS151.Text = StringTable.agf(25776);
			this.toolTip.SetToolTip(this.orS151, StringTable.agf(25784));
			this.orS151.UseVisualStyleBackColor = true;
			// 
			// lblSep1
			// 
			this.lblSep1.AutoSize = true;
			this.lblSep1.Location = new System.Drawing.Point(159, 44);
			this.lblSep1.Name = StringTable.agf(25661);
			this.lblSep1.Size = new System.Drawing.Size(13, 13);
			this.lblSep1.TabIndex = 29;
			this.lblSep1.Text = StringTable.agf(25925);
			// 
			// orS011
			// 
			this.orS011.AutoSize = true;
			this.orS011.Location = new System.Drawing.Point(175, 43);
			this.orS011.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.orS011.Name = StringTable.agf(25637);
			this.orS011.Size = new System.Drawing.Size(57, 17);
			this.orS011.TabIndex = 2;
			this.orS011.Text = StringTable.agf(25776);
			this.toolTip.SetToolTip(this.orS011, StringTable.agf(25784));
			this.orS011.UseVisualStyleBackColor = true;
			// 
			// lblSep2
			// 
			this.lblSep2.AutoSize = true;
			this.lblSep2.Location = new System.Drawing.Point(159, 67);
			this.lblSep2.Name = StringTable.agf(25629);
			this.lblSep2.Size = new System.Drawing.Size(13, 13);
			this.lblSep2.TabIndex = 27;
			this.lblSep2.Text = StringTable.agf(25925);
			// 
			// orS161
			// 
			this.orS161.AutoSize = true;
			this.orS161.Location = new System.Drawing.Point(175, 66);
			this.orS161.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.orS161.Name = StringTable.agf(25605);
			this.orS161.Size = new System.Drawing.Size(57, 17);
			this.orS161.TabIndex = 4;
			this.orS161.Text = StringTable.agf(25776);
			this.toolTip.SetToolTip(this.orS161, StringTable.agf(25784));
			this.orS161.UseVisualStyleBackColor = true;
			// 
			// lblSep3
			// 
			this.lblSep3.AutoSize = true;
			this.lblSep3.Location = new System.Drawing.Point(159, 90);
			this.lblSep3.Name = StringTable.agf(25725);
			this.lblSep3.Size = new System.Drawing.Size(13, 13);
			this.lblSep3.TabIndex = 25;
			this.lblSep3.Text = StringTable.agf(25925);
			// 
			// orS113
			// 
			this.orS113.AutoSize = true;
			this.orS113.Location = new System.Drawing.Point(175, 89);
			this.orS113.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.orS113.Name = StringTable.agf(25701);
			this.orS113.Size = new System.Drawing.Size(57, 17);
			this.orS113.TabIndex = 6;
			this.orS113.Text = StringTable.agf(25776);
			this.toolTip.SetToolTip(this.orS113, StringTable.agf(25784));
			this.orS113.UseVisualStyleBackColor = true;
			// 
			// lblSep4
			// 
			this.lblSep4.AutoSize = true;
			this.lblSep4.Location = new System.Drawing.Point(159, 113);
			this.lblSep4.Name = StringTable.agf(25693);
			this.lblSep4.Size = new System.Drawing.Size(13, 13);
			this.lblSep4.TabIndex = 23;
			this.lblSep4.Text = StringTable.agf(25925);
			// 
			// pb
			// 
			this.pb.BackColor = System.Drawing.Color.White;
			this.pb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pb.Location = new System.Drawing.Point(245, 20);
			this.pb.Name = StringTable.agf(19487);
			this.pb.Size = new System.Drawing.Size(230, 201);
			this.pb.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pb.TabIndex = 22;
			this.pb.TabStop = false;
			// 
			// orS131
			// 
			this.orS131.AutoSize = true;
			this.orS131.Font = new System.Drawing.Font(StringTable.agf(22694), 8.25F, System.Drawing.FontStyle.Bold);
			this.orS131.Location = new System.Drawing.Point(175, 112);
			this.orS131.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.orS131.Name = StringTable.agf(25669);
			this.orS131.Size = new System.Drawing.Size(64, 17);
			this.orS131.TabIndex = 8;
			this.orS131.Text = StringTable.agf(25776);
			this.toolTip.SetToolTip(this.orS131, StringTable.agf(25784));
			this.orS131.UseVisualStyleBackColor = true;
			// 
			// orS111
			// 
			this.orS111.AutoSize = true;
			this.orS111.Location = new System.Drawing.Point(12, 20);
			this.orS111.Name = StringTable.agf(25521);
			this.orS111.Size = new System.Drawing.Size(83, 17);
			this.orS111.TabIndex = 0;
			this.orS111.Text = StringTable.agf(25519);
			this.toolTip.SetToolTip(this.orS111, StringTable.agf(25488));
			this.orS111.UseVisualStyleBackColor = true;
			// 
			// orS121
			// 
			this.orS121.AutoSize = true;
			this.orS121.Location = new System.Drawing.Point(32, 43);
			this.orS121.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.orS121.Name = StringTable.agf(25565);
			this.orS121.Size = new System.Drawing.Size(86, 17);
			this.orS121.TabIndex = 1;
			this.orS121.Text = StringTable.agf(25548);
			this.toolTip.SetToolTip(this.orS121, StringTable.agf(25784));
			this.orS121.UseVisualStyleBackColor = true;
			// 
			// orS101
			// 
			this.orS101.AutoSize = true;
			this.orS101.Location = new System.Drawing.Point(50, 66);
			this.orS101.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.orS101.Name = StringTable.agf(25406);
			this.orS101.Size = new System.Drawing.Size(86, 17);
			this.orS101.TabIndex = 3;
			this.orS101.Text = StringTable.agf(25389);
			this.toolTip.SetToolTip(this.orS101, StringTable.agf(25784));
			this.orS101.UseVisualStyleBackColor = true;
			// 
			// orS013
			// 
			this.orS013.AutoSize = true;
			this.orS013.Location = new System.Drawing.Point(62, 89);
			this.orS013.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.orS013.Name = StringTable.agf(25375);
			this.orS013.Size = new System.Drawing.Size(86, 17);
			this.orS013.TabIndex = 5;
			this.orS013.Text = StringTable.agf(25358);
			this.toolTip.SetToolTip(this.orS013, StringTable.agf(25784));
			this.orS013.UseVisualStyleBackColor = true;
			// 
			// orS143
			// 
			this.orS143.AutoSize = true;
			this.orS143.Location = new System.Drawing.Point(32, 181);
			this.orS143.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.orS143.Name = StringTable.agf(25456);
			this.orS143.Size = new System.Drawing.Size(83, 17);
			this.orS143.TabIndex = 13;
			this.orS143.Text = StringTable.agf(25444);
			this.toolTip.SetToolTip(this.orS143, StringTable.agf(25784));
			this.orS143.UseVisualStyleBackColor = true;
			// 
			// orS141
			// 
			this.orS141.AutoSize = true;
			this.orS141.Location = new System.Drawing.Point(50, 158);
			this.orS141.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.orS141.Name = StringTable.agf(25431);
			this.orS141.Size = new System.Drawing.Size(83, 17);
			this.orS141.TabIndex = 11;
			this.orS141.Text = StringTable.agf(25435);
			this.toolTip.SetToolTip(this.orS141, StringTable.agf(25784));
			this.orS141.UseVisualStyleBackColor = true;
			// 
			// orS021
			// 
			this.orS021.AutoSize = true;
			this.orS021.Location = new System.Drawing.Point(62, 135);
			this.orS021.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.orS021.Name = StringTable.agf(25422);
			this.orS021.Size = new System.Drawing.Size(83, 17);
			this.orS021.TabIndex = 9;
			this.orS021.Text = StringTable.agf(25266);
			this.toolTip.SetToolTip(this.orS021, StringTable.agf(25784));
			this.orS021.UseVisualStyleBackColor = true;
			// 
			// orS031
			// 
			this.orS031.AutoSize = true;
			this.orS031.Font = new System.Drawing.Font(StringTable.agf(22694), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.orS031.Location = new System.Drawing.Point(71, 112);
			this.orS031.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.orS031.Name = StringTable.agf(25253);
			this.orS031.Size = new System.Drawing.Size(84, 17);
			this.orS031.TabIndex = 7;
			this.orS031.Text = StringTable.agf(25256);
			this.toolTip.SetToolTip(this.orS031, StringTable.agf(25784));
			this.orS031.UseVisualStyleBackColor = true;
			// 
			// orS001
			// 
			this.orS001.AutoSize = true;
			this.orS001.Location = new System.Drawing.Point(12, 204);
			this.orS001.Name = StringTable.agf(25245);
			this.orS001.Size = new System.Drawing.Size(80, 17);
			this.orS001.TabIndex = 15;
			this.orS001.Text = StringTable.agf(25216);
			this.toolTip.SetToolTip(this.orS001, StringTable.agf(25784));
			this.orS001.UseVisualStyleBackColor = true;
			// 
			// gbQuietZoneOptions
			// 
			this.gbQuietZoneOptions.AutoSize = true;
			this.gbQuietZoneOptions.Font = new System.Drawing.Font(StringTable.agf(22694), 8.25F, System.Drawing.FontStyle.Bold);
			this.gbQuietZoneOptions.Location = new System.Drawing.Point(8, 257);
			this.gbQuietZoneOptions.Name = StringTable.agf(25330);
			this.gbQuietZoneOptions.Size = new System.Drawing.Size(294, 17);
			this.gbQuietZoneOptions.TabIndex = 2;
			this.gbQuietZoneOptions.Text = StringTable.agf(25321);
			this.toolTip.SetToolTip(this.gbQuietZoneOptions, StringTable.agf(25146));
			this.gbQuietZoneOptions.UseVisualStyleBackColor = true;
			// 
			// gbScanArea
			// 
			this.gbScanArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbScanArea.Controls.Add(this.rgR4);
			this.gbScanArea.Controls.Add(this.rgR2);
			this.gbScanArea.Controls.Add(this.rgR3);
			this.gbScanArea.Controls.Add(this.rgR1);
			this.gbScanArea.Location = new System.Drawing.Point(8, 42);
			this.gbScanArea.Name = StringTable.agf(25159);
			this.gbScanArea.Padding = new System.Windows.Forms.Padding(5, 3, 3, 3);
			this.gbScanArea.Size = new System.Drawing.Size(488, 66);
			this.gbScanArea.TabIndex = 1;
			this.gbScanArea.TabStop = false;
			this.gbScanArea.Text = StringTable.agf(25012);
			// 
			// rgR4
			// 
			this.rgR4.AutoSize = true;
			this.rgR4.Location = new System.Drawing.Point(149, 39);
			this.rgR4.Name = StringTable.agf(25081);
			this.rgR4.Size = new System.Drawing.Size(123, 17);
			this.rgR4.TabIndex = 3;
			this.rgR4.Text = StringTable.agf(25044);
			this.toolTip.SetToolTip(this.rgR4, StringTable.agf(25039));
			this.rgR4.UseVisualStyleBackColor = true;
			// 
			// rgR2
			// 
			this.rgR2.AutoSize = true;
			this.rgR2.Location = new System.Drawing.Point(149, 19);
			this.rgR2.Name = StringTable.agf(24929);
			this.rgR2.Size = new System.Drawing.Size(109, 17);
			this.rgR2.TabIndex = 2;
			this.rgR2.Text = StringTable.agf(24927);
			this.toolTip.SetToolTip(this.rgR2, StringTable.agf(24909));
			this.rgR2.UseVisualStyleBackColor = true;
			// 
			// rgR3
			// 
			this.rgR3.AutoSize = true;
			this.rgR3.Location = new System.Drawing.Point(13, 39);
			this.rgR3.Name = StringTable.agf(24802);
			this.rgR3.Size = new System.Drawing.Size(116, 17);
			this.rgR3.TabIndex = 1;
			this.rgR3.Text = StringTable.agf(24798);
			this.toolTip.SetToolTip(this.rgR3, StringTable.agf(24778));
			this.rgR3.UseVisualStyleBackColor = true;
			// 
			// rgR1
			// 
			this.rgR1.AutoSize = true;
			this.rgR1.Location = new System.Drawing.Point(13, 19);
			this.rgR1.Name = StringTable.agf(24685);
			this.rgR1.Size = new System.Drawing.Size(102, 17);
			this.rgR1.TabIndex = 0;
			this.rgR1.Text = StringTable.agf(24668);
			this.toolTip.SetToolTip(this.rgR1, StringTable.agf(24651));
			this.rgR1.UseVisualStyleBackColor = true;
			// 
			// supMode
			// 
			this.supMode.AutoSize = true;
			this.supMode.Location = new System.Drawing.Point(8, 280);
			this.supMode.Name = StringTable.agf(32739);
			this.supMode.Size = new System.Drawing.Size(420, 17);
			this.supMode.TabIndex = 3;
			this.supMode.Text = StringTable.agf(32709);
			this.toolTip.SetToolTip(this.supMode, StringTable.agf(32520));
			this.supMode.UseVisualStyleBackColor = true;
			// 
			// lblMaxBarcodesPerPage
			// 
			this.lblMaxBarcodesPerPage.AutoSize = true;
			this.lblMaxBarcodesPerPage.Font = new System.Drawing.Font(StringTable.agf(22694), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblMaxBarcodesPerPage.Location = new System.Drawing.Point(5, 14);
			this.lblMaxBarcodesPerPage.Name = StringTable.agf(32392);
			this.lblMaxBarcodesPerPage.Size = new System.Drawing.Size(295, 13);
			this.lblMaxBarcodesPerPage.TabIndex = 0;
			this.lblMaxBarcodesPerPage.Text = StringTable.agf(32497);
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.tabGeneral);
			this.tabControl.Controls.Add(this.tabPreprocessing);
			this.tabControl.Controls.Add(this.tabOrientation);
			this.tabControl.Controls.Add(this.tabEncoding);
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Name = StringTable.agf(19459);
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(512, 359);
			this.tabControl.TabIndex = 0;
			// 
			// tabGeneral
			// 
			this.tabGeneral.Controls.Add(this.minDataLen);
			this.tabGeneral.Controls.Add(this.riMaxBarcodesPerPage);
			this.tabGeneral.Controls.Add(this.gbPDF);
			this.tabGeneral.Controls.Add(this.lblMs);
			this.tabGeneral.Controls.Add(this.chbHeuristics);
			this.tabGeneral.Controls.Add(this.txtDecodingTimeout);
			this.tabGeneral.Controls.Add(this.lblDecodingTimeout);
			this.tabGeneral.Controls.Add(this.gbScanArea);
			this.tabGeneral.Controls.Add(this.lblMaxBarcodesPerPage);
			this.tabGeneral.Controls.Add(this.lblMinDataLen);
			this.tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabGeneral.Name = StringTable.agf(32463);
			this.tabGeneral.Padding = new System.Windows.Forms.Padding(5, 8, 5, 5);
			this.tabGeneral.Size = new System.Drawing.Size(504, 333);
			this.tabGeneral.TabIndex = 0;
			this.tabGeneral.Text = StringTable.agf(32317);
			this.tabGeneral.UseVisualStyleBackColor = true;
			// 
			// minDataLen
			// 
			this.minDataLen.Location = new System.Drawing.Point(157, 117);
			this.minDataLen.Name = StringTable.agf(32294);
			this.minDataLen.Size = new System.Drawing.Size(46, 20);
			this.minDataLen.TabIndex = 2;
			this.toolTip.SetToolTip(this.minDataLen, StringTable.agf(32277));
			// 
			// riMaxBarcodesPerPage
			// 
			this.riMaxBarcodesPerPage.Location = new System.Drawing.Point(306, 11);
			this.riMaxBarcodesPerPage.Name = StringTable.agf(32238);
			this.riMaxBarcodesPerPage.Size = new System.Drawing.Size(46, 20);
			this.riMaxBarcodesPerPage.TabIndex = 0;
			this.toolTip.SetToolTip(this.riMaxBarcodesPerPage, resources.GetString(StringTable.agf(32216)));
			// 
			// gbPDF
			// 
			this.gbPDF.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.gbPDF.Controls.Add(this.lblPDFReadingMode);
			this.gbPDF.Controls.Add(this.cbPDFReadingMode);
			this.gbPDF.Controls.Add(this.chbPDFRenderText);
			this.gbPDF.Controls.Add(this.cbPDFRes);
			this.gbPDF.Controls.Add(this.lblPDFRes);
			this.gbPDF.Location = new System.Drawing.Point(8, 170);
			this.gbPDF.Name = StringTable.agf(32058);
			this.gbPDF.Size = new System.Drawing.Size(488, 100);
			this.gbPDF.TabIndex = 4;
			this.gbPDF.TabStop = false;
			this.gbPDF.Text = StringTable.agf(32032);
			// 
			// lblPDFReadingMode
			// 
			this.lblPDFReadingMode.AutoSize = true;
			this.lblPDFReadingMode.Location = new System.Drawing.Point(6, 22);
			this.lblPDFReadingMode.Name = StringTable.agf(32007);
			this.lblPDFReadingMode.Size = new System.Drawing.Size(111, 13);
			this.lblPDFReadingMode.TabIndex = 16;
			this.lblPDFReadingMode.Text = StringTable.agf(32000);
			// 
			// cbPDFReadingMode
			// 
			this.cbPDFReadingMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPDFReadingMode.FormattingEnabled = true;
			this.cbPDFReadingMode.Items.AddRange(new object[] {
			StringTable.agf(32124),
			StringTable.agf(32104)});
			this.cbPDFReadingMode.Location = new System.Drawing.Point(149, 19);
			this.cbPDFReadingMode.Name = StringTable.agf(32064);
			this.cbPDFReadingMode.Size = new System.Drawing.Size(199, 21);
			this.cbPDFReadingMode.TabIndex = 17;
			this.toolTip.SetToolTip(this.cbPDFReadingMode, resources.GetString(StringTable.agf(31934)));
			this.cbPDFReadingMode.SelectedIndexChanged += new System.EventHandler(this.cbPDFReadingMode_SelectedIndexChanged);
			// 
			// chbPDFRenderText
			// 
			this.chbPDFRenderText.AutoSize = true;
			this.chbPDFRenderText.Location = new System.Drawing.Point(9, 74);
			this.chbPDFRenderText.Name = StringTable.agf(31892);
			this.chbPDFRenderText.Size = new System.Drawing.Size(81, 17);
			this.chbPDFRenderText.TabIndex = 19;
			this.chbPDFRenderText.Text = StringTable.agf(31879);
			this.toolTip.SetToolTip(this.chbPDFRenderText, StringTable.agf(31883));
			this.chbPDFRenderText.UseVisualStyleBackColor = true;
			// 
			// cbPDFRes
			// 
			this.cbPDFRes.FormattingEnabled = true;
			this.cbPDFRes.Items.AddRange(new object[] {
			StringTable.agf(22395),
			StringTable.agf(22392),
			StringTable.agf(22373),
			StringTable.agf(22369),
			StringTable.agf(22381),
			"150 (default)",
			StringTable.agf(22377)});
			this.cbPDFRes.Location = new System.Drawing.Point(149, 46);
			this.cbPDFRes.Name = StringTable.agf(31817);
			this.cbPDFRes.Size = new System.Drawing.Size(46, 21);
			this.cbPDFRes.TabIndex = 18;
			this.toolTip.SetToolTip(this.cbPDFRes, StringTable.agf(31663));
			// 
			// lblPDFRes
			// 
			this.lblPDFRes.AutoSize = true;
			this.lblPDFRes.Location = new System.Drawing.Point(7, 49);
			this.lblPDFRes.Name = StringTable.agf(31683);
			this.lblPDFRes.Size = new System.Drawing.Size(104, 13);
			this.lblPDFRes.TabIndex = 23;
			this.lblPDFRes.Text = StringTable.agf(31692);
			// 
			// lblMs
			// 
			this.lblMs.AutoSize = true;
			this.lblMs.Location = new System.Drawing.Point(209, 146);
			this.lblMs.Name = StringTable.agf(31527);
			this.lblMs.Size = new System.Drawing.Size(20, 13);
			this.lblMs.TabIndex = 26;
			this.lblMs.Text = StringTable.agf(31520);
			// 
			// chbHeuristics
			// 
			this.chbHeuristics.AutoSize = true;
			this.chbHeuristics.Font = new System.Drawing.Font(StringTable.agf(22694), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.chbHeuristics.Location = new System.Drawing.Point(8, 281);
			this.chbHeuristics.Name = StringTable.agf(31533);
			this.chbHeuristics.Size = new System.Drawing.Size(111, 17);
			this.chbHeuristics.TabIndex = 6;
			this.chbHeuristics.Text = StringTable.agf(31517);
			this.toolTip.SetToolTip(this.chbHeuristics, resources.GetString(StringTable.agf(31502)));
			this.chbHeuristics.UseVisualStyleBackColor = true;
			// 
			// txtDecodingTimeout
			// 
			this.txtDecodingTimeout.Location = new System.Drawing.Point(157, 143);
			this.txtDecodingTimeout.Name = StringTable.agf(31590);
			this.txtDecodingTimeout.Size = new System.Drawing.Size(46, 20);
			this.txtDecodingTimeout.TabIndex = 3;
			this.txtDecodingTimeout.Text = StringTable.agf(18811);
			this.toolTip.SetToolTip(this.txtDecodingTimeout, resources.GetString(StringTable.agf(31596)));
			// 
			// lblDecodingTimeout
			// 
			this.lblDecodingTimeout.AutoSize = true;
			this.lblDecodingTimeout.Location = new System.Drawing.Point(8, 146);
			this.lblDecodingTimeout.Name = StringTable.agf(22640);
			this.lblDecodingTimeout.Size = new System.Drawing.Size(90, 13);
			this.lblDecodingTimeout.TabIndex = 20;
			this.lblDecodingTimeout.Text = StringTable.agf(31578);
			// 
			// tabPreprocessing
			// 
			this.tabPreprocessing.Controls.Add(this.chbNegate);
			this.tabPreprocessing.Controls.Add(this.lblColorConversion);
			this.tabPreprocessing.Controls.Add(this.cbColorConversion);
			this.tabPreprocessing.Controls.Add(this.btnTest);
			this.tabPreprocessing.Controls.Add(this.nudGamma);
			this.tabPreprocessing.Controls.Add(this.chbGamma);
			this.tabPreprocessing.Controls.Add(this.lblContrastRange);
			this.tabPreprocessing.Controls.Add(this.chbCropLight);
			this.tabPreprocessing.Controls.Add(this.chbCropDark);
			this.tabPreprocessing.Controls.Add(this.chbMedian);
			this.tabPreprocessing.Controls.Add(this.lblScaleX);
			this.tabPreprocessing.Controls.Add(this.lblScale);
			this.tabPreprocessing.Controls.Add(this.nudScale);
			this.tabPreprocessing.Controls.Add(this.nudContrast);
			this.tabPreprocessing.Controls.Add(this.lblContrast);
			this.tabPreprocessing.Location = new System.Drawing.Point(4, 22);
			this.tabPreprocessing.Name = StringTable.agf(31561);
			this.tabPreprocessing.Padding = new System.Windows.Forms.Padding(3);
			this.tabPreprocessing.Size = new System.Drawing.Size(504, 333);
			this.tabPreprocessing.TabIndex = 3;
			this.tabPreprocessing.Text = StringTable.agf(31417);
			this.tabPreprocessing.UseVisualStyleBackColor = true;
			// 
			// lblColorConversion
			// 
			this.lblColorConversion.AutoSize = true;
			this.lblColorConversion.Location = new System.Drawing.Point(6, 216);
			this.lblColorConversion.Name = StringTable.agf(31383);
			this.lblColorConversion.Size = new System.Drawing.Size(94, 13);
			this.lblColorConversion.TabIndex = 42;
			this.lblColorConversion.Text = StringTable.agf(31376);
			// 
			// cbColorConversion
			// 
			this.cbColorConversion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbColorConversion.FormattingEnabled = true;
			this.cbColorConversion.Items.AddRange(new object[] {
			StringTable.agf(31374),
			StringTable.agf(18133),
			StringTable.agf(31477)});
			this.cbColorConversion.Location = new System.Drawing.Point(112, 213);
			this.cbColorConversion.Name = StringTable.agf(31456);
			this.cbColorConversion.Size = new System.Drawing.Size(136, 21);
			this.cbColorConversion.TabIndex = 8;
			this.toolTip.SetToolTip(this.cbColorConversion, StringTable.agf(31455));
			// 
			// btnTest
			// 
			this.btnTest.Location = new System.Drawing.Point(9, 258);
			this.btnTest.Name = StringTable.agf(31302);
			this.btnTest.Size = new System.Drawing.Size(153, 23);
			this.btnTest.TabIndex = 9;
			this.btnTest.Text = StringTable.agf(31307);
			this.btnTest.UseVisualStyleBackColor = true;
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// 
			// nudGamma
			// 
			this.nudGamma.DecimalPlaces = 2;
			this.nudGamma.Increment = new decimal(new int[] {
			1,
			0,
			0,
			65536});
			this.nudGamma.Location = new System.Drawing.Point(112, 66);
			this.nudGamma.Maximum = new decimal(new int[] {
			5,
			0,
			0,
			0});
			this.nudGamma.Name = StringTable.agf(31143);
			this.nudGamma.Size = new System.Drawing.Size(50, 20);
			this.nudGamma.TabIndex = 3;
			this.toolTip.SetToolTip(this.nudGamma, StringTable.agf(31145));
			this.nudGamma.Value = new decimal(new int[] {
			140,
			0,
			0,
			131072});
			// 
			// chbGamma
			// 
			this.chbGamma.AutoSize = true;
			this.chbGamma.Location = new System.Drawing.Point(9, 68);
			this.chbGamma.Name = StringTable.agf(31105);
			this.chbGamma.Size = new System.Drawing.Size(62, 17);
			this.chbGamma.TabIndex = 2;
			this.chbGamma.Text = StringTable.agf(31113);
			this.toolTip.SetToolTip(this.chbGamma, StringTable.agf(31219));
			this.chbGamma.UseVisualStyleBackColor = true;
			this.chbGamma.CheckedChanged += new System.EventHandler(this.chbGamma_CheckedChanged);
			// 
			// lblContrastRange
			// 
			this.lblContrastRange.AutoSize = true;
			this.lblContrastRange.Location = new System.Drawing.Point(168, 41);
			this.lblContrastRange.Name = StringTable.agf(31082);
			this.lblContrastRange.Size = new System.Drawing.Size(131, 13);
			this.lblContrastRange.TabIndex = 37;
			this.lblContrastRange.Text = StringTable.agf(31059);
			// 
			// chbCropLight
			// 
			this.chbCropLight.AutoSize = true;
			this.chbCropLight.Location = new System.Drawing.Point(9, 147);
			this.chbCropLight.Name = StringTable.agf(30903);
			this.chbCropLight.Size = new System.Drawing.Size(130, 17);
			this.chbCropLight.TabIndex = 7;
			this.chbCropLight.Text = StringTable.agf(30907);
			this.toolTip.SetToolTip(this.chbCropLight, resources.GetString(StringTable.agf(30869)));
			this.chbCropLight.UseVisualStyleBackColor = true;
			// 
			// chbCropDark
			// 
			this.chbCropDark.AutoSize = true;
			this.chbCropDark.Location = new System.Drawing.Point(9, 121);
			this.chbCropDark.Name = StringTable.agf(30849);
			this.chbCropDark.Size = new System.Drawing.Size(132, 17);
			this.chbCropDark.TabIndex = 6;
			this.chbCropDark.Text = StringTable.agf(30966);
			this.toolTip.SetToolTip(this.chbCropDark, resources.GetString(StringTable.agf(30945)));
			this.chbCropDark.UseVisualStyleBackColor = true;
			// 
			// chbMedian
			// 
			this.chbMedian.AutoSize = true;
			this.chbMedian.Location = new System.Drawing.Point(9, 95);
			this.chbMedian.Name = StringTable.agf(30942);
			this.chbMedian.Size = new System.Drawing.Size(81, 17);
			this.chbMedian.TabIndex = 4;
			this.chbMedian.Text = StringTable.agf(30917);
			this.toolTip.SetToolTip(this.chbMedian, StringTable.agf(30921));
			this.chbMedian.UseVisualStyleBackColor = true;
			// 
			// lblScaleX
			// 
			this.lblScaleX.AutoSize = true;
			this.lblScaleX.Location = new System.Drawing.Point(98, 13);
			this.lblScaleX.Name = StringTable.agf(30611);
			this.lblScaleX.Size = new System.Drawing.Size(12, 13);
			this.lblScaleX.TabIndex = 31;
			this.lblScaleX.Text = StringTable.agf(30619);
			// 
			// lblScale
			// 
			this.lblScale.AutoSize = true;
			this.lblScale.Location = new System.Drawing.Point(6, 13);
			this.lblScale.Name = StringTable.agf(30617);
			this.lblScale.Size = new System.Drawing.Size(70, 13);
			this.lblScale.TabIndex = 30;
			this.lblScale.Text = StringTable.agf(30593);
			// 
			// nudScale
			// 
			this.nudScale.DecimalPlaces = 2;
			this.nudScale.Increment = new decimal(new int[] {
			5,
			0,
			0,
			131072});
			this.nudScale.Location = new System.Drawing.Point(112, 11);
			this.nudScale.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.nudScale.Minimum = new decimal(new int[] {
			5,
			0,
			0,
			131072});
			this.nudScale.Name = StringTable.agf(30708);
			this.nudScale.Size = new System.Drawing.Size(50, 20);
			this.nudScale.TabIndex = 0;
			this.toolTip.SetToolTip(this.nudScale, resources.GetString(StringTable.agf(30715)));
			this.nudScale.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// nudContrast
			// 
			this.nudContrast.Increment = new decimal(new int[] {
			10,
			0,
			0,
			0});
			this.nudContrast.Location = new System.Drawing.Point(112, 39);
			this.nudContrast.Minimum = new decimal(new int[] {
			100,
			0,
			0,
			-2147483648});
			this.nudContrast.Name = StringTable.agf(30698);
			this.nudContrast.Size = new System.Drawing.Size(50, 20);
			this.nudContrast.TabIndex = 1;
			this.toolTip.SetToolTip(this.nudContrast, StringTable.agf(30686));
			// 
			// lblContrast
			// 
			this.lblContrast.AutoSize = true;
			this.lblContrast.Location = new System.Drawing.Point(7, 41);
			this.lblContrast.Name = StringTable.agf(30550);
			this.lblContrast.Size = new System.Drawing.Size(46, 13);
			this.lblContrast.TabIndex = 21;
			this.lblContrast.Text = StringTable.agf(30558);
			// 
			// tabOrientation
			// 
			this.tabOrientation.Controls.Add(this.gbQuietZoneOptions);
			this.tabOrientation.Controls.Add(this.supMode);
			this.tabOrientation.Controls.Add(this.gbOrientation);
			this.tabOrientation.Location = new System.Drawing.Point(4, 22);
			this.tabOrientation.Name = StringTable.agf(30533);
			this.tabOrientation.Padding = new System.Windows.Forms.Padding(5, 8, 5, 5);
			this.tabOrientation.Size = new System.Drawing.Size(504, 333);
			this.tabOrientation.TabIndex = 1;
			this.tabOrientation.Text = StringTable.agf(30391);
			this.tabOrientation.UseVisualStyleBackColor = true;
			// 
			// tabEncoding
			// 
			this.tabEncoding.Controls.Add(this.lblEncoding);
			this.tabEncoding.Controls.Add(this.comboSupportedEncodings);
			this.tabEncoding.Location = new System.Drawing.Point(4, 22);
			this.tabEncoding.Name = StringTable.agf(30377);
			this.tabEncoding.Padding = new System.Windows.Forms.Padding(5, 8, 5, 5);
			this.tabEncoding.Size = new System.Drawing.Size(504, 333);
			this.tabEncoding.TabIndex = 2;
			this.tabEncoding.Text = StringTable.agf(30363);
			this.tabEncoding.UseVisualStyleBackColor = true;
			// 
			// lblEncoding
			// 
			this.lblEncoding.AutoSize = true;
			this.lblEncoding.Location = new System.Drawing.Point(9, 14);
			this.lblEncoding.Name = StringTable.agf(30461);
			this.lblEncoding.Size = new System.Drawing.Size(75, 13);
			this.lblEncoding.TabIndex = 49;
			this.lblEncoding.Text = StringTable.agf(30437);
			// 
			// comboSupportedEncodings
			// 
			this.comboSupportedEncodings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboSupportedEncodings.FormattingEnabled = true;
			this.comboSupportedEncodings.Location = new System.Drawing.Point(90, 11);
			this.comboSupportedEncodings.Name = StringTable.agf(30423);
			this.comboSupportedEncodings.Size = new System.Drawing.Size(136, 21);
			this.comboSupportedEncodings.Sorted = true;
			this.comboSupportedEncodings.TabIndex = 48;
			this.toolTip.SetToolTip(this.comboSupportedEncodings, StringTable.agf(30407));
			// 
			// chbNegate
			// 
			this.chbNegate.AutoSize = true;
			this.chbNegate.Location = new System.Drawing.Point(9, 173);
			this.chbNegate.Name = StringTable.agf(30220);
			this.chbNegate.Size = new System.Drawing.Size(69, 17);
			this.chbNegate.TabIndex = 5;
			this.chbNegate.Text = StringTable.agf(18051);
			this.toolTip.SetToolTip(this.chbNegate, StringTable.agf(30321));
			this.chbNegate.UseVisualStyleBackColor = true;
			// 
			// Options
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(536, 412);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringTable.agf(30195);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = StringTable.agf(30195);
			this.Shown += new System.EventHandler(this.Options_Shown);
			this.gbOrientation.ResumeLayout(false);
			this.gbOrientation.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb)).EndInit();
			this.gbScanArea.ResumeLayout(false);
			this.gbScanArea.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.tabGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.minDataLen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riMaxBarcodesPerPage)).EndInit();
			this.gbPDF.ResumeLayout(false);
			this.gbPDF.PerformLayout();
			this.tabPreprocessing.ResumeLayout(false);
			this.tabPreprocessing.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudGamma)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudScale)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudContrast)).EndInit();
			this.tabOrientation.ResumeLayout(false);
			this.tabOrientation.PerformLayout();
			this.tabEncoding.ResumeLayout(false);
			this.tabEncoding.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.Label lblMinDataLen;
		private System.Windows.Forms.GroupBox gbOrientation;
		/// <summary>
		/// Drawn bold in the designer, like orS131. These are the two orientations reset_Click
		/// leaves checked.
		/// </summary>
		private System.Windows.Forms.CheckBox orS031;
		/// <summary>
		/// A CheckBox, despite its prefix. Its Checked state maps to RequireQuietZones.
		/// </summary>
		private System.Windows.Forms.CheckBox gbQuietZoneOptions;
		private System.Windows.Forms.GroupBox gbScanArea;
		private System.Windows.Forms.CheckBox rgR4;
		private System.Windows.Forms.CheckBox rgR2;
		private System.Windows.Forms.CheckBox rgR3;
		private System.Windows.Forms.CheckBox rgR1;
		private System.Windows.Forms.CheckBox supMode;
		private System.Windows.Forms.Label lblMaxBarcodesPerPage;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.TabPage tabOrientation;
		private System.Windows.Forms.TabPage tabEncoding;
		private System.Windows.Forms.Label lblPDFReadingMode;
		private System.Windows.Forms.ComboBox cbPDFReadingMode;
		private System.Windows.Forms.CheckBox chbPDFRenderText;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label lblEncoding;
		private System.Windows.Forms.ComboBox comboSupportedEncodings;
		private System.Windows.Forms.CheckBox orS021;
		private System.Windows.Forms.CheckBox orS143;
		private System.Windows.Forms.CheckBox orS141;
		private System.Windows.Forms.CheckBox orS111;
		private System.Windows.Forms.CheckBox orS121;
		private System.Windows.Forms.CheckBox orS101;
		private System.Windows.Forms.CheckBox orS013;
		private System.Windows.Forms.CheckBox orS001;
		private System.Windows.Forms.CheckBox orS131;
		/// <summary>
		/// Shows either the hint bitmap, an orientation picture or nothing, depending on where the
		/// pointer is.
		/// </summary>
		private System.Windows.Forms.PictureBox pb;
		private System.Windows.Forms.Label lblSep7;
		private System.Windows.Forms.CheckBox orS103;
		private System.Windows.Forms.Label lblSep6;
		private System.Windows.Forms.CheckBox orS171;
		private System.Windows.Forms.Label lblSep5;
		private System.Windows.Forms.CheckBox orS151;
		private System.Windows.Forms.Label lblSep1;
		private System.Windows.Forms.CheckBox orS011;
		private System.Windows.Forms.Label lblSep2;
		private System.Windows.Forms.CheckBox orS161;
		private System.Windows.Forms.Label lblSep3;
		private System.Windows.Forms.CheckBox orS113;
		private System.Windows.Forms.Label lblSep4;
		/// <summary>
		/// An editable combo, so the user may type a resolution that is not in the list. SetOptions
		/// parses it by its first word.
		/// </summary>
		private System.Windows.Forms.ComboBox cbPDFRes;
		/// <summary>
		/// Free text, read with int.Parse, where a failure falls back to 0.
		/// </summary>
		private System.Windows.Forms.TextBox txtDecodingTimeout;
		private System.Windows.Forms.Label lblDecodingTimeout;
		private System.Windows.Forms.Label lblPDFRes;
		private System.Windows.Forms.CheckBox chbHeuristics;
		private System.Windows.Forms.TabPage tabPreprocessing;
		private System.Windows.Forms.NumericUpDown nudContrast;
		private System.Windows.Forms.Label lblContrast;
		private System.Windows.Forms.Label lblMs;
		private System.Windows.Forms.GroupBox gbPDF;
		private System.Windows.Forms.NumericUpDown nudScale;
		private System.Windows.Forms.Label lblScale;
		private System.Windows.Forms.Label lblScaleX;
		private System.Windows.Forms.CheckBox chbCropDark;
		private System.Windows.Forms.CheckBox chbMedian;
		private System.Windows.Forms.CheckBox chbCropLight;
		private System.Windows.Forms.Label lblContrastRange;
		private System.Windows.Forms.NumericUpDown nudGamma;
		private System.Windows.Forms.CheckBox chbGamma;
		private System.Windows.Forms.Button btnTest;
		/// <summary>
		/// Mapped to MaxNumberOfBarcodesPerPage. reset_Click sets it to 0.
		/// </summary>
		private System.Windows.Forms.NumericUpDown riMaxBarcodesPerPage;
		/// <summary>
		/// Keeps NumericUpDown's default range, so the minimum data length that can be entered is
		/// 0–100.
		/// </summary>
		private System.Windows.Forms.NumericUpDown minDataLen;
		private System.Windows.Forms.Label lblColorConversion;
		private System.Windows.Forms.ComboBox cbColorConversion;
		private System.Windows.Forms.CheckBox chbNegate;
	}
}
