using System.Windows.Forms;

namespace BarCodeReader
{
    partial class PagePreprocessing
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonNextDecode;
        private System.Windows.Forms.Button buttonDefaults;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox checkBoxNegate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox colorConversionType;
        private System.Windows.Forms.Button buttonPreprocessedPreview;
        private System.Windows.Forms.NumericUpDown numericUpDownGamma;
        private System.Windows.Forms.CheckBox applyGamma;
        private System.Windows.Forms.Label GammaLabel;
        private System.Windows.Forms.CheckBox checkBoxLightenImage;
        private System.Windows.Forms.CheckBox checkBoxDarkenImage;
        private System.Windows.Forms.CheckBox checkBoxMedianFilter;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDownScale;
        private System.Windows.Forms.NumericUpDown numericContrast;
        private System.Windows.Forms.Label ContrastLabel;
        private System.Windows.Forms.CheckBox heuristicModeCheck;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PagePreprocessing));
            this.panel10 = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.buttonDefaults = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxNegate = new System.Windows.Forms.CheckBox();
            this.colorConversionType = new System.Windows.Forms.ComboBox();
            this.numericUpDownGamma = new System.Windows.Forms.NumericUpDown();
            this.applyGamma = new System.Windows.Forms.CheckBox();
            this.checkBoxLightenImage = new System.Windows.Forms.CheckBox();
            this.checkBoxDarkenImage = new System.Windows.Forms.CheckBox();
            this.checkBoxMedianFilter = new System.Windows.Forms.CheckBox();
            this.numericUpDownScale = new System.Windows.Forms.NumericUpDown();
            this.numericContrast = new System.Windows.Forms.NumericUpDown();
            this.heuristicModeCheck = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonPreprocessedPreview = new System.Windows.Forms.Button();
            this.GammaLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ContrastLabel = new System.Windows.Forms.Label();
            this.buttonNextDecode = new System.Windows.Forms.Button();
            this.panel10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGamma)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericContrast)).BeginInit();
            this.SuspendLayout();
            // 
            // panel10
            // 
            this.panel10.BackColor = System.Drawing.Color.White;
            this.panel10.Controls.Add(this.label7);
            this.panel10.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel10.Location = new System.Drawing.Point(0, 0);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(630, 29);
            this.panel10.TabIndex = 22;
            // 
            // label7
            // 
            this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label7.Font = new System.Drawing.Font("Trebuchet MS", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.label7.Size = new System.Drawing.Size(630, 29);
            this.label7.TabIndex = 1;
            this.label7.Text = "Шаг третий: Предобработка входного изображения [необязательно]";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonDefaults
            // 
            this.buttonDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDefaults.Location = new System.Drawing.Point(13, 376);
            this.buttonDefaults.Name = "buttonDefaults";
            this.buttonDefaults.Size = new System.Drawing.Size(75, 23);
            this.buttonDefaults.TabIndex = 8;
            this.buttonDefaults.Text = "По умолч";
            this.buttonDefaults.UseVisualStyleBackColor = true;
            this.buttonDefaults.Click += new System.EventHandler(this.buttonDefaults_Click);
            // 
            // checkBoxNegate
            // 
            this.checkBoxNegate.AutoSize = true;
            this.checkBoxNegate.Location = new System.Drawing.Point(13, 201);
            this.checkBoxNegate.Name = "checkBoxNegate";
            this.checkBoxNegate.Size = new System.Drawing.Size(69, 17);
            this.checkBoxNegate.TabIndex = 50;
            this.checkBoxNegate.Text = "Инверсия";
            this.toolTip.SetToolTip(this.checkBoxNegate, "Инвертирует цвет изображения. Черный становится белым и наоборот.");
            this.checkBoxNegate.UseVisualStyleBackColor = true;
            // 
            // colorConversionType
            // 
            this.colorConversionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.colorConversionType.FormattingEnabled = true;
            this.colorConversionType.Items.AddRange(new object[] {
            "YCbCr 422",
            "YCbCr 411",
            "YCbCr 444"});
            this.colorConversionType.Location = new System.Drawing.Point(116, 241);
            this.colorConversionType.Name = "colorConversionType";
            this.colorConversionType.Size = new System.Drawing.Size(136, 21);
            this.colorConversionType.TabIndex = 53;
            this.toolTip.SetToolTip(this.colorConversionType, "Выбирает пространство цветов YCbCr, подходящее для Вашего изображения.");
            // 
            // numericUpDownGamma
            // 
            this.numericUpDownGamma.DecimalPlaces = 2;
            this.numericUpDownGamma.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownGamma.Location = new System.Drawing.Point(116, 94);
            this.numericUpDownGamma.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownGamma.Name = "numericUpDownGamma";
            this.numericUpDownGamma.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownGamma.TabIndex = 48;
            this.toolTip.SetToolTip(this.numericUpDownGamma, "Компенсация расхождения глаза и чувствительности камеры.");
            this.numericUpDownGamma.Value = new decimal(new int[] {
            140,
            0,
            0,
            131072});
            // 
            // applyGamma
            // 
            this.applyGamma.AutoSize = true;
            this.applyGamma.Location = new System.Drawing.Point(13, 96);
            this.applyGamma.Name = "applyGamma";
            this.applyGamma.Size = new System.Drawing.Size(62, 17);
            this.applyGamma.TabIndex = 47;
            this.applyGamma.Text = "Гамма";
            this.toolTip.SetToolTip(this.applyGamma, "Делает изображение более гладким.");
            this.applyGamma.UseVisualStyleBackColor = true;
            this.applyGamma.CheckedChanged += new System.EventHandler(this.applyGamma_CheckedChanged);
            // 
            // checkBoxLightenImage
            // 
            this.checkBoxLightenImage.AutoSize = true;
            this.checkBoxLightenImage.Location = new System.Drawing.Point(13, 175);
            this.checkBoxLightenImage.Name = "checkBoxLightenImage";
            this.checkBoxLightenImage.Size = new System.Drawing.Size(130, 17);
            this.checkBoxLightenImage.TabIndex = 52;
            this.checkBoxLightenImage.Text = "&Осветление изображ.";
            this.toolTip.SetToolTip(this.checkBoxLightenImage, "Улучшает распознавание, если темные области на изображении не выглядят черными.");
            this.checkBoxLightenImage.UseVisualStyleBackColor = true;
            // 
            // checkBoxDarkenImage
            // 
            this.checkBoxDarkenImage.AutoSize = true;
            this.checkBoxDarkenImage.Location = new System.Drawing.Point(13, 149);
            this.checkBoxDarkenImage.Name = "checkBoxDarkenImage";
            this.checkBoxDarkenImage.Size = new System.Drawing.Size(132, 17);
            this.checkBoxDarkenImage.TabIndex = 51;
            this.checkBoxDarkenImage.Text = "&Отемнение изображения";
            this.toolTip.SetToolTip(this.checkBoxDarkenImage, resources.GetString("checkBoxDarkenImage.ToolTip"));
            this.checkBoxDarkenImage.UseVisualStyleBackColor = true;
            // 
            // checkBoxMedianFilter
            // 
            this.checkBoxMedianFilter.AutoSize = true;
            this.checkBoxMedianFilter.Location = new System.Drawing.Point(13, 123);
            this.checkBoxMedianFilter.Name = "checkBoxMedianFilter";
            this.checkBoxMedianFilter.Size = new System.Drawing.Size(81, 17);
            this.checkBoxMedianFilter.TabIndex = 49;
            this.checkBoxMedianFilter.Text = "&Удаление шума";
            this.toolTip.SetToolTip(this.checkBoxMedianFilter, "Улучшает распознавание, если на изображении присутствуют случайные пиксели.");
            this.checkBoxMedianFilter.UseVisualStyleBackColor = true;
            // 
            // numericUpDownScale
            // 
            this.numericUpDownScale.DecimalPlaces = 2;
            this.numericUpDownScale.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.numericUpDownScale.Location = new System.Drawing.Point(116, 39);
            this.numericUpDownScale.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownScale.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.numericUpDownScale.Name = "numericUpDownScale";
            this.numericUpDownScale.Size = new System.Drawing.Size(50, 20);
            this.numericUpDownScale.TabIndex = 45;
            this.toolTip.SetToolTip(this.numericUpDownScale, "Измените это значение, когда входное изображение слишком велико или слишком мало" +
        ".");
            this.numericUpDownScale.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // numericContrast
            // 
            this.numericContrast.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericContrast.Location = new System.Drawing.Point(116, 67);
            this.numericContrast.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.numericContrast.Name = "numericContrast";
            this.numericContrast.Size = new System.Drawing.Size(50, 20);
            this.numericContrast.TabIndex = 46;
            this.toolTip.SetToolTip(this.numericContrast, "Увеличивает контраст изображения");
            // 
            // heuristicModeCheck
            // 
            this.heuristicModeCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.heuristicModeCheck.AutoSize = true;
            this.heuristicModeCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.heuristicModeCheck.Location = new System.Drawing.Point(507, 37);
            this.heuristicModeCheck.Name = "heuristicModeCheck";
            this.heuristicModeCheck.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.heuristicModeCheck.Size = new System.Drawing.Size(111, 17);
            this.heuristicModeCheck.TabIndex = 60;
            this.heuristicModeCheck.Text = "Эвристика";
            this.toolTip.SetToolTip(this.heuristicModeCheck, "Для использования \"Эвристики\" предобработайте сначала\r\nизображение, нажав на кноп" +
        "ку ПРЕДВАРИТЕЛЬНЫЙ ПРОСМОТР!");
            this.heuristicModeCheck.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 244);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 59;
            this.label1.Text = "Цветовое пространство:";
            // 
            // buttonPreprocessedPreview
            // 
            this.buttonPreprocessedPreview.Location = new System.Drawing.Point(13, 286);
            this.buttonPreprocessedPreview.Name = "buttonPreprocessedPreview";
            this.buttonPreprocessedPreview.Size = new System.Drawing.Size(153, 23);
            this.buttonPreprocessedPreview.TabIndex = 54;
            this.buttonPreprocessedPreview.Text = "Предварительный просмотр";
            this.buttonPreprocessedPreview.UseVisualStyleBackColor = true;
            this.buttonPreprocessedPreview.Click += new System.EventHandler(this.buttonPreprocessedPreview_Click);
            // 
            // label5
            // 
            this.GammaLabel.AutoSize = true;
            this.GammaLabel.Location = new System.Drawing.Point(172, 69);
            this.GammaLabel.Name = "label5";
            this.GammaLabel.Size = new System.Drawing.Size(131, 13);
            this.GammaLabel.TabIndex = 58;
            this.GammaLabel.Text = "Гамма-коррекция изобр.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(102, 41);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(12, 13);
            this.label4.TabIndex = 57;
            this.label4.Text = "%";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 56;
            this.label3.Text = "Фактор масштаба:";
            // 
            // label2
            // 
            this.ContrastLabel.AutoSize = true;
            this.ContrastLabel.Location = new System.Drawing.Point(11, 69);
            this.ContrastLabel.Name = "label2";
            this.ContrastLabel.Size = new System.Drawing.Size(46, 13);
            this.ContrastLabel.TabIndex = 55;
            this.ContrastLabel.Text = "Контраст";
            // 
            // next
            // 
            this.buttonNextDecode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNextDecode.Image = global::BarCodeReader.Properties.Resources.NextButtonImage;
            this.buttonNextDecode.Location = new System.Drawing.Point(481, 369);
            this.buttonNextDecode.Name = "next";
            this.buttonNextDecode.Size = new System.Drawing.Size(137, 30);
            this.buttonNextDecode.TabIndex = 9;
            this.buttonNextDecode.Text = "СЛЕДУЮЩИЙ";
            this.buttonNextDecode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonNextDecode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonNextDecode.UseVisualStyleBackColor = true;
            this.buttonNextDecode.Click += new System.EventHandler(this.buttonNextDecode_Click);
            // 
            // PagePreprocessing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.heuristicModeCheck);
            this.Controls.Add(this.checkBoxNegate);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.colorConversionType);
            this.Controls.Add(this.buttonPreprocessedPreview);
            this.Controls.Add(this.numericUpDownGamma);
            this.Controls.Add(this.applyGamma);
            this.Controls.Add(this.GammaLabel);
            this.Controls.Add(this.checkBoxLightenImage);
            this.Controls.Add(this.checkBoxDarkenImage);
            this.Controls.Add(this.checkBoxMedianFilter);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.numericUpDownScale);
            this.Controls.Add(this.numericContrast);
            this.Controls.Add(this.ContrastLabel);
            this.Controls.Add(this.buttonDefaults);
            this.Controls.Add(this.buttonNextDecode);
            this.Controls.Add(this.panel10);
            this.Name = "PagePreprocessing";
            this.Size = new System.Drawing.Size(630, 411);
            this.panel10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGamma)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericContrast)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
