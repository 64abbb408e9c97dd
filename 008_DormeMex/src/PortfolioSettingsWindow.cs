using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using DormeMex.Common;
using DormeMex.Properties;
using DormeMex.windows;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using static PMAdapterInterface.portfolio.PotentialLossRules;

namespace DormeMex
{
	/// <summary>
	/// Dock window that edits the portfolio's money-management settings (IPortfolioProperties) in
	/// place, in the manner of DataRangeWindow: the boxes are loaded once, checked when the main
	/// form verifies, and written back by SaveData. All controls sit in panel2, whose bottom edge
	/// MainForm uses to size the default layout.
	/// </summary>
	public partial class PortfolioSettingsWindow : DockContentSpec, IDisposable
	{
		private MainForm mainForm;
		private IPortfolioProperties data;
		private bool loaded;

		public PortfolioSettingsWindow(MainForm _mainForm)
		{
			Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentUICulture;

			InitializeComponent();
			InitGlobalHotKeys(_mainForm);
			mainForm = _mainForm;
			data = mainForm.PortfolioManager.PortfolioProperties;

			textBoxTotalPositionSize.Init(this, mainForm.Environment);
			textBoxPositionSize.Init(this, mainForm.Environment);
			textBoxInitialCapital.Init(this, mainForm.Environment);
			textBoxAbsoluteMaxPotentialLoss.Init(this, mainForm.Environment);
			textBoxMaxPotentialLoss.Init(this, mainForm.Environment);
			textBoxMarginValue.Init(this, mainForm.Environment);
			// The per-position size may not exceed the total positions size.
			textBoxPositionSize.SetContextControl(textBoxTotalPositionSize);

			LoadData();
			mainForm.Verifying += OnVerifying;

			Icon = Icon.FromHandle(Resources.properties_tab.GetHicon());
		}

		public IPortfolioProperties Data { get { return data; } }

		/// <summary>
		/// The total size is checked before the per-position size, which is bounded by it. The first
		/// failure is reported on its box and stops the save.
		/// </summary>
		private void OnVerifying()
		{
			try
			{
				textBoxTotalPositionSize.Validate();
				textBoxPositionSize.Validate();
				textBoxInitialCapital.Validate();
				textBoxAbsoluteMaxPotentialLoss.Validate();
				textBoxMaxPotentialLoss.Validate();
				textBoxMarginValue.Validate();
			}
			catch (VerifyingException e)
			{
				OnError(e.Message, e.Control);
				throw;
			}

			SaveData();
		}

		private void LoadData()
		{
			radioButtonAbsolute.Checked = Data.PotentialLossPerCtrct.Current == EPotLossPerCntrctMode.Absolute;
			radioButtonRelative.Checked = Data.PotentialLossPerCtrct.Current == EPotLossPerCntrctMode.Relative;

			textBoxTotalPositionSize.Load();
			textBoxPositionSize.Load();
			textBoxInitialCapital.Load();
			textBoxAbsoluteMaxPotentialLoss.Load();
			textBoxMaxPotentialLoss.Load();
			textBoxMarginValue.Load();

			UpdateEnabled();

			textBoxTotalPositionSize.PostLoad();
			textBoxPositionSize.PostLoad();
			textBoxInitialCapital.PostLoad();
			textBoxAbsoluteMaxPotentialLoss.PostLoad();
			textBoxMaxPotentialLoss.PostLoad();
			textBoxMarginValue.PostLoad();
			loaded = true;
		}

		/// <summary>
		/// Disabled boxes were not verified, so only the enabled loss boxes are written.
		/// </summary>
		public void SaveData()
		{
			textBoxTotalPositionSize.Save();
			textBoxPositionSize.Save();
			textBoxInitialCapital.Save();

			Data.PotentialLossPerCtrct.Current = radioButtonAbsolute.Checked ? EPotLossPerCntrctMode.Absolute : EPotLossPerCntrctMode.Relative;
			if (textBoxAbsoluteMaxPotentialLoss.Enabled) textBoxAbsoluteMaxPotentialLoss.Save();
			if (textBoxMaxPotentialLoss.Enabled) textBoxMaxPotentialLoss.Save();
			if (textBoxMarginValue.Enabled) textBoxMarginValue.Save();
		}

		/// <summary>
		/// The money box is used in the absolute mode; the percent-of-margin box and the margin it
		/// refers to in the relative mode.
		/// </summary>
		private void UpdateEnabled()
		{
			textBoxAbsoluteMaxPotentialLoss.Enabled = radioButtonAbsolute.Checked;
			textBoxMaxPotentialLoss.Enabled = radioButtonRelative.Checked;
			textBoxMarginValue.Enabled = radioButtonRelative.Checked;
			labelMarginValue.Enabled = radioButtonRelative.Checked;
		}

		private void radioButtonMode_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
			if (loaded)
			{
				mainForm.Environment.EventsGenerators.GetGenerator(EventsID.Portfolio_editing).Generate(null);
			}
		}

		public new void Dispose()
		{
			textBoxTotalPositionSize.Dispose();
			textBoxPositionSize.Dispose();
			textBoxInitialCapital.Dispose();
			textBoxAbsoluteMaxPotentialLoss.Dispose();
			textBoxMaxPotentialLoss.Dispose();
			textBoxMarginValue.Dispose();
			mainForm.Verifying -= OnVerifying;
			base.Dispose();
		}
	}
}
