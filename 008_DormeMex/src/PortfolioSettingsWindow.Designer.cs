namespace DormeMex
{
	partial class PortfolioSettingsWindow
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.panel2 = new System.Windows.Forms.Panel();
			this.labelTotalPositionSize = new System.Windows.Forms.Label();
			this.textBoxTotalPositionSize = new DormeMex.windows.PortfolioSettings.TotalPositionSize();
			this.labelPositionSize = new System.Windows.Forms.Label();
			this.textBoxPositionSize = new DormeMex.windows.PortfolioSettings.PositionSize();
			this.labelInitialCapital = new System.Windows.Forms.Label();
			this.textBoxInitialCapital = new DormeMex.windows.PortfolioSettings.InitialPortfolioCapital();
			this.groupBoxPotentialLoss = new System.Windows.Forms.GroupBox();
			this.radioButtonAbsolute = new System.Windows.Forms.RadioButton();
			this.textBoxAbsoluteMaxPotentialLoss = new DormeMex.windows.PortfolioSettings.AbsoluteMaxPotentialLoss();
			this.radioButtonRelative = new System.Windows.Forms.RadioButton();
			this.textBoxMaxPotentialLoss = new DormeMex.windows.PortfolioSettings.MaxPotentialLoss();
			this.labelMarginValue = new System.Windows.Forms.Label();
			this.textBoxMarginValue = new DormeMex.windows.PortfolioSettings.MarginValue();
			this.panel2.SuspendLayout();
			this.groupBoxPotentialLoss.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.labelTotalPositionSize);
			this.panel2.Controls.Add(this.textBoxTotalPositionSize);
			this.panel2.Controls.Add(this.labelPositionSize);
			this.panel2.Controls.Add(this.textBoxPositionSize);
			this.panel2.Controls.Add(this.labelInitialCapital);
			this.panel2.Controls.Add(this.textBoxInitialCapital);
			this.panel2.Controls.Add(this.groupBoxPotentialLoss);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(430, 210);
			this.panel2.TabIndex = 0;
			// 
			// labelTotalPositionSize
			// 
			this.labelTotalPositionSize.AutoSize = true;
			this.labelTotalPositionSize.Location = new System.Drawing.Point(12, 15);
			this.labelTotalPositionSize.Name = "labelTotalPositionSize";
			this.labelTotalPositionSize.Text = "Max total positions size, % of capital:";
			// 
			// textBoxTotalPositionSize
			// 
			this.textBoxTotalPositionSize.Location = new System.Drawing.Point(300, 12);
			this.textBoxTotalPositionSize.Name = "textBoxTotalPositionSize";
			this.textBoxTotalPositionSize.Size = new System.Drawing.Size(110, 20);
			this.textBoxTotalPositionSize.TabIndex = 1;
			// 
			// labelPositionSize
			// 
			this.labelPositionSize.AutoSize = true;
			this.labelPositionSize.Location = new System.Drawing.Point(12, 43);
			this.labelPositionSize.Name = "labelPositionSize";
			this.labelPositionSize.Text = "Max percent of risk capital per position:";
			// 
			// textBoxPositionSize
			// 
			this.textBoxPositionSize.Location = new System.Drawing.Point(300, 40);
			this.textBoxPositionSize.Name = "textBoxPositionSize";
			this.textBoxPositionSize.Size = new System.Drawing.Size(110, 20);
			this.textBoxPositionSize.TabIndex = 2;
			// 
			// labelInitialCapital
			// 
			this.labelInitialCapital.AutoSize = true;
			this.labelInitialCapital.Location = new System.Drawing.Point(12, 71);
			this.labelInitialCapital.Name = "labelInitialCapital";
			this.labelInitialCapital.Text = "Initial capital:";
			// 
			// textBoxInitialCapital
			// 
			this.textBoxInitialCapital.Location = new System.Drawing.Point(300, 68);
			this.textBoxInitialCapital.Name = "textBoxInitialCapital";
			this.textBoxInitialCapital.Size = new System.Drawing.Size(110, 20);
			this.textBoxInitialCapital.TabIndex = 3;
			// 
			// groupBoxPotentialLoss
			// 
			this.groupBoxPotentialLoss.Controls.Add(this.radioButtonAbsolute);
			this.groupBoxPotentialLoss.Controls.Add(this.textBoxAbsoluteMaxPotentialLoss);
			this.groupBoxPotentialLoss.Controls.Add(this.radioButtonRelative);
			this.groupBoxPotentialLoss.Controls.Add(this.textBoxMaxPotentialLoss);
			this.groupBoxPotentialLoss.Controls.Add(this.labelMarginValue);
			this.groupBoxPotentialLoss.Controls.Add(this.textBoxMarginValue);
			this.groupBoxPotentialLoss.Location = new System.Drawing.Point(6, 98);
			this.groupBoxPotentialLoss.Name = "groupBoxPotentialLoss";
			this.groupBoxPotentialLoss.Size = new System.Drawing.Size(416, 104);
			this.groupBoxPotentialLoss.TabIndex = 4;
			this.groupBoxPotentialLoss.TabStop = false;
			this.groupBoxPotentialLoss.Text = "Max potential loss per contract";
			// 
			// radioButtonAbsolute
			// 
			this.radioButtonAbsolute.AutoSize = true;
			this.radioButtonAbsolute.Location = new System.Drawing.Point(10, 22);
			this.radioButtonAbsolute.Name = "radioButtonAbsolute";
			this.radioButtonAbsolute.TabIndex = 0;
			this.radioButtonAbsolute.Text = "In money:";
			this.radioButtonAbsolute.UseVisualStyleBackColor = true;
			this.radioButtonAbsolute.CheckedChanged += new System.EventHandler(this.radioButtonMode_CheckedChanged);
			// 
			// textBoxAbsoluteMaxPotentialLoss
			// 
			this.textBoxAbsoluteMaxPotentialLoss.Location = new System.Drawing.Point(294, 20);
			this.textBoxAbsoluteMaxPotentialLoss.Name = "textBoxAbsoluteMaxPotentialLoss";
			this.textBoxAbsoluteMaxPotentialLoss.Size = new System.Drawing.Size(110, 20);
			this.textBoxAbsoluteMaxPotentialLoss.TabIndex = 1;
			// 
			// radioButtonRelative
			// 
			this.radioButtonRelative.AutoSize = true;
			this.radioButtonRelative.Location = new System.Drawing.Point(10, 48);
			this.radioButtonRelative.Name = "radioButtonRelative";
			this.radioButtonRelative.TabIndex = 2;
			this.radioButtonRelative.Text = "In percent of margin:";
			this.radioButtonRelative.UseVisualStyleBackColor = true;
			this.radioButtonRelative.CheckedChanged += new System.EventHandler(this.radioButtonMode_CheckedChanged);
			// 
			// textBoxMaxPotentialLoss
			// 
			this.textBoxMaxPotentialLoss.Location = new System.Drawing.Point(294, 46);
			this.textBoxMaxPotentialLoss.Name = "textBoxMaxPotentialLoss";
			this.textBoxMaxPotentialLoss.Size = new System.Drawing.Size(110, 20);
			this.textBoxMaxPotentialLoss.TabIndex = 3;
			// 
			// labelMarginValue
			// 
			this.labelMarginValue.AutoSize = true;
			this.labelMarginValue.Location = new System.Drawing.Point(26, 77);
			this.labelMarginValue.Name = "labelMarginValue";
			this.labelMarginValue.Text = "Margin per contract, %:";
			// 
			// textBoxMarginValue
			// 
			this.textBoxMarginValue.Location = new System.Drawing.Point(294, 74);
			this.textBoxMarginValue.Name = "textBoxMarginValue";
			this.textBoxMarginValue.Size = new System.Drawing.Size(110, 20);
			this.textBoxMarginValue.TabIndex = 4;
			// 
			// PortfolioSettingsWindow
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(440, 260);
			this.Controls.Add(this.panel2);
			this.Name = "PortfolioSettingsWindow";
			this.Text = "Portfolio Settings";
			this.groupBoxPotentialLoss.ResumeLayout(false);
			this.groupBoxPotentialLoss.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label labelTotalPositionSize;
		private DormeMex.windows.PortfolioSettings.TotalPositionSize textBoxTotalPositionSize;
		private System.Windows.Forms.Label labelPositionSize;
		private DormeMex.windows.PortfolioSettings.PositionSize textBoxPositionSize;
		private System.Windows.Forms.Label labelInitialCapital;
		private DormeMex.windows.PortfolioSettings.InitialPortfolioCapital textBoxInitialCapital;
		private System.Windows.Forms.GroupBox groupBoxPotentialLoss;
		private System.Windows.Forms.RadioButton radioButtonAbsolute;
		private DormeMex.windows.PortfolioSettings.AbsoluteMaxPotentialLoss textBoxAbsoluteMaxPotentialLoss;
		private System.Windows.Forms.RadioButton radioButtonRelative;
		private DormeMex.windows.PortfolioSettings.MaxPotentialLoss textBoxMaxPotentialLoss;
		private System.Windows.Forms.Label labelMarginValue;
		private DormeMex.windows.PortfolioSettings.MarginValue textBoxMarginValue;
	}
}
