namespace DormeMex
{
    partial class DataRangeWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataRangeWindow));
			this.comboBoxTimeZone = new System.Windows.Forms.ComboBox();
			this.comboBoxBackType = new System.Windows.Forms.ComboBox();
			this.dateTimePickerDateTo = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerDateFrom = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerBack = new System.Windows.Forms.DateTimePicker();
			this.labelTo = new System.Windows.Forms.Label();
			this.labelFrom1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelFrom2 = new System.Windows.Forms.Label();
			this.textBoxBackNumber = new DormeMex.windows.DataRange.TextBoxBackNumber();
			this.radioButtonDateRange = new System.Windows.Forms.RadioButton();
			this.radioButtonBack = new System.Windows.Forms.RadioButton();
			this.checkBoxServerMode = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.buttonAnchor1 = new System.Windows.Forms.CheckBox();
			this.imageListAnchor = new System.Windows.Forms.ImageList(this.components);
			this.buttonAnchor2 = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// comboBoxTimeZone
			// 
			this.comboBoxTimeZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTimeZone.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxTimeZone, "comboBoxTimeZone");
			this.comboBoxTimeZone.Name = "comboBoxTimeZone";
			this.comboBoxTimeZone.SelectedIndexChanged += new System.EventHandler(this.comboBoxTimeZone_SelectedIndexChanged);
			// 
			// comboBoxBackType
			// 
			this.comboBoxBackType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBackType.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxBackType, "comboBoxBackType");
			this.comboBoxBackType.Name = "comboBoxBackType";
			this.comboBoxBackType.SelectedIndexChanged += new System.EventHandler(this.comboBoxBackType_SelectedIndexChanged);
			// 
			// dateTimePickerDateTo
			// 
			resources.ApplyResources(this.dateTimePickerDateTo, "dateTimePickerDateTo");
			this.dateTimePickerDateTo.Name = "dateTimePickerDateTo";
			this.dateTimePickerDateTo.ValueChanged += new System.EventHandler(this.dateTimePickerDateTo_ValueChanged);
			// 
			// dateTimePickerDateFrom
			// 
			resources.ApplyResources(this.dateTimePickerDateFrom, "dateTimePickerDateFrom");
			this.dateTimePickerDateFrom.Name = "dateTimePickerDateFrom";
			this.dateTimePickerDateFrom.ValueChanged += new System.EventHandler(this.dateTimePickerDateFrom_ValueChanged);
			// 
			// dateTimePickerBack
			// 
			resources.ApplyResources(this.dateTimePickerBack, "dateTimePickerBack");
			this.dateTimePickerBack.Name = "dateTimePickerBack";
			this.dateTimePickerBack.ValueChanged += new System.EventHandler(this.dateTimePickerBack_ValueChanged);
			// 
			// labelTo
			// 
			resources.ApplyResources(this.labelTo, "labelTo");
			this.labelTo.Name = "labelTo";
			// 
			// labelFrom1
			// 
			resources.ApplyResources(this.labelFrom1, "labelFrom1");
			this.labelFrom1.Name = "labelFrom1";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// labelFrom2
			// 
			resources.ApplyResources(this.labelFrom2, "labelFrom2");
			this.labelFrom2.Name = "labelFrom2";
			// 
			// textBoxBackNumber
			// 
			resources.ApplyResources(this.textBoxBackNumber, "textBoxBackNumber");
			this.textBoxBackNumber.Name = "textBoxBackNumber";
			// 
			// radioButtonDateRange
			// 
			resources.ApplyResources(this.radioButtonDateRange, "radioButtonDateRange");
			this.radioButtonDateRange.Name = "radioButtonDateRange";
			this.radioButtonDateRange.TabStop = true;
			this.radioButtonDateRange.UseVisualStyleBackColor = true;
			this.radioButtonDateRange.CheckedChanged += new System.EventHandler(this.radioButtonDateRange_CheckedChanged);
			// 
			// radioButtonBack
			// 
			resources.ApplyResources(this.radioButtonBack, "radioButtonBack");
			this.radioButtonBack.Checked = true;
			this.radioButtonBack.Name = "radioButtonBack";
			this.radioButtonBack.TabStop = true;
			this.radioButtonBack.UseVisualStyleBackColor = true;
			this.radioButtonBack.CheckedChanged += new System.EventHandler(this.radioButtonBack_CheckedChanged);
			// 
			// checkBoxServerMode
			// 
			resources.ApplyResources(this.checkBoxServerMode, "checkBoxServerMode");
			this.checkBoxServerMode.Checked = true;
			this.checkBoxServerMode.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxServerMode.Name = "checkBoxServerMode";
			this.checkBoxServerMode.UseVisualStyleBackColor = true;
			this.checkBoxServerMode.CheckedChanged += new System.EventHandler(this.checkBoxServerMode_CheckedChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.SystemColors.ButtonShadow;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// buttonAnchor1
			// 
			resources.ApplyResources(this.buttonAnchor1, "buttonAnchor1");
			this.buttonAnchor1.BackColor = System.Drawing.SystemColors.Control;
			this.buttonAnchor1.Cursor = System.Windows.Forms.Cursors.Default;
			this.buttonAnchor1.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.buttonAnchor1.FlatAppearance.BorderSize = 0;
			this.buttonAnchor1.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.buttonAnchor1.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ButtonFace;
			this.buttonAnchor1.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLightLight;
			this.buttonAnchor1.ImageList = this.imageListAnchor;
			this.buttonAnchor1.Name = "buttonAnchor1";
			this.buttonAnchor1.UseVisualStyleBackColor = false;
			this.buttonAnchor1.Click += new System.EventHandler(this.buttonAnchor1_Click);
			// 
			// imageListAnchor
			// 
			this.imageListAnchor.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListAnchor.ImageStream")));
			this.imageListAnchor.TransparentColor = System.Drawing.Color.White;
			this.imageListAnchor.Images.SetKeyName(0, "AnchorUnpin.png");
			this.imageListAnchor.Images.SetKeyName(1, "AnchorIconPin.png");
			// 
			// buttonAnchor2
			// 
			resources.ApplyResources(this.buttonAnchor2, "buttonAnchor2");
			this.buttonAnchor2.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
			this.buttonAnchor2.FlatAppearance.BorderSize = 0;
			this.buttonAnchor2.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.ButtonHighlight;
			this.buttonAnchor2.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ButtonFace;
			this.buttonAnchor2.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLightLight;
			this.buttonAnchor2.ImageList = this.imageListAnchor;
			this.buttonAnchor2.Name = "buttonAnchor2";
			this.buttonAnchor2.UseVisualStyleBackColor = false;
			this.buttonAnchor2.Click += new System.EventHandler(this.buttonAnchor2_Click);
			// 
			// DataRangeWindow
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonAnchor2);
			this.Controls.Add(this.buttonAnchor1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.comboBoxTimeZone);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.comboBoxBackType);
			this.Controls.Add(this.dateTimePickerDateTo);
			this.Controls.Add(this.dateTimePickerDateFrom);
			this.Controls.Add(this.radioButtonBack);
			this.Controls.Add(this.dateTimePickerBack);
			this.Controls.Add(this.checkBoxServerMode);
			this.Controls.Add(this.labelTo);
			this.Controls.Add(this.radioButtonDateRange);
			this.Controls.Add(this.labelFrom1);
			this.Controls.Add(this.textBoxBackNumber);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labelFrom2);
			this.Name = "DataRangeWindow";
			this.Controls.SetChildIndex(this.labelFrom2, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.textBoxBackNumber, 0);
			this.Controls.SetChildIndex(this.labelFrom1, 0);
			this.Controls.SetChildIndex(this.radioButtonDateRange, 0);
			this.Controls.SetChildIndex(this.labelTo, 0);
			this.Controls.SetChildIndex(this.checkBoxServerMode, 0);
			this.Controls.SetChildIndex(this.dateTimePickerBack, 0);
			this.Controls.SetChildIndex(this.radioButtonBack, 0);
			this.Controls.SetChildIndex(this.dateTimePickerDateFrom, 0);
			this.Controls.SetChildIndex(this.dateTimePickerDateTo, 0);
			this.Controls.SetChildIndex(this.comboBoxBackType, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.comboBoxTimeZone, 0);
			this.Controls.SetChildIndex(this.pictureBox1, 0);
			this.Controls.SetChildIndex(this.buttonAnchor1, 0);
			this.Controls.SetChildIndex(this.buttonAnchor2, 0);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

		private System.Windows.Forms.ComboBox comboBoxTimeZone;
		private System.Windows.Forms.ComboBox comboBoxBackType;
		private System.Windows.Forms.DateTimePicker dateTimePickerDateTo;
		private System.Windows.Forms.DateTimePicker dateTimePickerDateFrom;
		private System.Windows.Forms.Label labelTo;
		private System.Windows.Forms.Label labelFrom1;
		private System.Windows.Forms.Label labelFrom2;
		private System.Windows.Forms.DateTimePicker dateTimePickerBack;
		private DormeMex.windows.DataRange.TextBoxBackNumber textBoxBackNumber;
		private System.Windows.Forms.RadioButton radioButtonDateRange;
		private System.Windows.Forms.RadioButton radioButtonBack;
		private System.Windows.Forms.CheckBox checkBoxServerMode;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.CheckBox buttonAnchor1;
		private System.Windows.Forms.CheckBox buttonAnchor2;
		private System.Windows.Forms.ImageList imageListAnchor;
    }
}
