/*
 * Edits the data-range settings held in the portfolio manager's SymbolsCommonSettings, exposed as
 * Data. The constructor fills the controls from Data through LoadData, then subscribes to the main
 * form's Verifying event, whose handler validates the controls and only then writes them back
 * through SaveData. The two radio buttons choose either a back interval or a from/to date range,
 * and UpdateEnabled switches the matching controls on and off. Later edits raise a
 * WorkspaceSettingsChanged event, but only after the loaded flag is set at the end of loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PortfolioCommon;
using System.Globalization;
using System.Threading;
using DormeMex.commands;
using DormeMex.table;
using PMAdapterInterface;
using DormeMex.Common;
using DormeMex.Strings;
using DormeMex.windows;
using DormeMex.windows.DataRange;
using DormeMex.Properties;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace DormeMex
{
	public partial class DataRangeWindow : DockContentSpec, IDisposable
	{
		private MainForm mainForm;
		private ISymbolsProperties data;
		/// <summary>
		/// Display strings for the back-type combo; LoadData and SaveData convert between combo
		/// index and enum value through GetIndex and GetValueByIndex.
		/// </summary>
		private readonly EnumStringinized<SBackInterval.BackType> backTypeNames = 
			new EnumStringinized<SBackInterval.BackType>(new string[] { ResourceStr.BarsBackInterval, ResourceStr.DaysBackInterval });
		private readonly EnumStringinized<TimeZoneMode> timeZoneModes =
			new EnumStringinized<TimeZoneMode>(new string[] { ResourceStr.LocalTimeZone, ResourceStr.ExchangeTimeZone });

		public DataRangeWindow(MainForm _mainForm)
		{
			Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentUICulture;

			InitializeComponent();
			BindCommandsToMenus(_mainForm);
			mainForm = _mainForm;
			data = mainForm.PortfolioManager.SymbolsCommonSettings;

			SetDateTimePickerFormat(dateTimePickerBack);
			SetDateTimePickerFormat(dateTimePickerDateFrom);
			SetDateTimePickerFormat(dateTimePickerDateTo);
			
			// Has to run before LoadData, which calls textBoxBackNumber.Load and, through
			// PostLoad, textBoxBackNumber.PostLoad.
			textBoxBackNumber.Init(this, mainForm.Environment);
			
			LoadData();
			// Dispose removes this handler again, so the main form stops calling into the window
			// once it is disposed.
			mainForm.Verifying += OnVerifying;

			Icon = Icon.FromHandle(Resources.datarange_tab.GetHicon());
		}

		private void BindCommandsToMenus(MainForm _mainForm)
		{
			InitGlobalHotKeys(_mainForm);
		}
		
		/// <summary>
		/// A VerifyingException is shown through OnError with the control it names and then
		/// rethrown so the caller sees the failure; SaveData runs only when both checks pass, so
		/// invalid input never reaches Data.
		/// </summary>
		private void OnVerifying()
		{
			try
			{
				textBoxBackNumber.Validate();
				VerifyFromToInterval();
			}
			catch (VerifyingException e)
			{
				OnError(e.Message, e.Control);
				throw;
			}

			SaveData();
		}

		/// <summary>
		/// Checked only in date-range mode, and equal dates pass. For example, From = 10 March and
		/// To = 9 March gives dateTo &lt; dateFrom and throws, naming the From picker.
		/// </summary>
		private void VerifyFromToInterval()
		{
			if (radioButtonDateRange.Checked)
			{
				DateTime dateFrom = dateTimePickerDateFrom.Value;
				DateTime dateTo = dateTimePickerDateTo.Value;
				if (dateTo < dateFrom)
				{
					throw new VerifyingException(Resources.dataRange_FromTo, dateTimePickerDateFrom);
				}
			}
		}

		private void LoadData()
		{
			// Setting the radio buttons fires their CheckedChanged handlers, which call
			// UpdateEnabled; loaded is still false until PostLoad at the end, so nothing raises a
			// change event while the controls are filled.
			radioButtonBack.Checked = Data.IntervalType == IntervalType.Back;
			radioButtonDateRange.Checked = Data.IntervalType == IntervalType.Date;
			textBoxBackNumber.Load();

			comboBoxBackType.Items.AddRange(backTypeNames);
			comboBoxBackType.SelectedIndex = backTypeNames.GetIndex(Data.BackInterval.BT);
			dateTimePickerBack.Value = Data.BackInterval.From;
			
			dateTimePickerDateFrom.Value = Data.DateInterval.From;
			dateTimePickerDateTo.Value = Data.DateInterval.To;

			comboBoxTimeZone.Items.AddRange(timeZoneModes);
			comboBoxTimeZone.SelectedIndex = timeZoneModes.GetIndex(Data.TimeZone);

			checkBoxServerMode.Checked = (Data.ServerMode == DataServerMode.OnLine);

			buttonAnchor1.Checked = Data.AnchorBackInterval;
			buttonAnchor2.Checked = Data.AnchorDateInterval;
			// In imageListAnchor, index 1 is the pin icon and 0 the unpin icon, so the icon
			// follows the anchor flag.
			buttonAnchor1.ImageIndex = Data.AnchorBackInterval ? 1 : 0;
			buttonAnchor2.ImageIndex = Data.AnchorDateInterval ? 1 : 0;
			
			UpdateEnabled();
			PostLoad();
		}

		private bool loaded;
		private void PostLoad()
		{
			// to prevent first blank workspace saving to Environment
			loaded = true;
			textBoxBackNumber.PostLoad();
		}

		/// <summary>
		/// textBoxBackNumber is saved only when enabled, that is, in back mode. The back interval's
		/// count is not read from a control; it is copied from Data.BackInterval as it stands after
		/// textBoxBackNumber.Save has run.
		/// </summary>
		public void SaveData()
		{
			Data.IntervalType = radioButtonBack.Checked ? IntervalType.Back : IntervalType.Date;
			if (textBoxBackNumber.Enabled) textBoxBackNumber.Save();
			Data.BackInterval = new SBackInterval(backTypeNames.GetValueByIndex(comboBoxBackType.SelectedIndex), dateTimePickerBack.Value, Data.BackInterval.Count);
			Data.DateInterval = new SDateInterval(dateTimePickerDateFrom.Value, dateTimePickerDateTo.Value);
			Data.TimeZone = timeZoneModes.GetValueByIndex(comboBoxTimeZone.SelectedIndex);
			Data.ServerMode = checkBoxServerMode.Checked ? DataServerMode.OnLine : DataServerMode.Offline;
			Data.AnchorBackInterval = buttonAnchor1.Checked;
			Data.AnchorDateInterval = buttonAnchor2.Checked;
		}

		#region Helpers

		private void SetDateTimePickerFormat(DateTimePicker control)
		{
			control.Format = DateTimePickerFormat.Short;
		}
		#endregion

		public bool ReleaseSymbols	{	get { return checkBoxServerMode.Checked;  }  }

		public ISymbolsProperties Data { get	{	return data;	} }
		
		private void button1_Click(object sender, EventArgs e)
		{
			mainForm.CloseWorkspace();
			mainForm.CreateWorkspace(WspCreateType.New);
		}

		/// <summary>
		/// Back-interval controls follow radioButtonBack and date-range controls follow
		/// radioButtonDateRange, and only one anchor button is visible at a time; switching mode is
		/// itself reported as a settings change.
		/// </summary>
		public void UpdateEnabled()
		{
			#region обновляем доступность компонентов
			{
				textBoxBackNumber.Enabled  = radioButtonBack.Checked;
				comboBoxBackType.Enabled   = radioButtonBack.Checked;
				dateTimePickerBack.Enabled = radioButtonBack.Checked;
				labelFrom1.Enabled         = radioButtonBack.Checked;

				dateTimePickerDateFrom.Enabled = radioButtonDateRange.Checked;
				dateTimePickerDateTo.Enabled   = radioButtonDateRange.Checked;
				labelFrom2.Enabled     = radioButtonDateRange.Checked;
				labelTo.Enabled        = radioButtonDateRange.Checked;

				buttonAnchor1.Visible = radioButtonBack.Checked;
				buttonAnchor2.Visible = !radioButtonBack.Checked;
			} 
			#endregion

			SendWorkspaceChanged();
		}

		private void SendWorkspaceChanged()
		{
			if (loaded)
			{
				mainForm.Environment.EventsGenerators.GetGenerator(EventsID.WorkspaceSettingsChanged).Generate(null);
			}
		}

		#region Event Processing

		/// <summary>
		/// Switching mode fires CheckedChanged on both radio buttons, one unchecking and one
		/// checking, so UpdateEnabled runs twice per switch.
		/// </summary>
		private void radioButtonBack_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}
		private void radioButtonDateRange_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			List<GridRangeOwned> ranges = new List<GridRangeOwned>();
			ranges.Add(new GridRangeOwned(GridTabID.DataRange, new GridRange(new GridRC(0, 3), new GridRC(1, 4))));
			ranges.Add(new GridRangeOwned(GridTabID.MoneyManagement, new GridRange(new GridRC(1, 3), new GridRC(1, 4))));
			mainForm.Environment.EventsGenerators.GetGenerator(EventsID.StringsRange).Generate(ranges); // выделение строки в таблице опций
		}

		public void Dispose()
		{ 
			textBoxBackNumber.Dispose();
			mainForm.Verifying -= OnVerifying;
			base.Dispose();
		}

		private void comboBoxBackType_SelectedIndexChanged(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
		}

		private void dateTimePickerDateFrom_ValueChanged(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
		}

		private void dateTimePickerBack_ValueChanged(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
		}

		private void dateTimePickerDateTo_ValueChanged(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
		}

		private void comboBoxTimeZone_SelectedIndexChanged(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
		}

		private void checkBoxServerMode_CheckedChanged(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
		}

		/// <summary>
		/// By the time Click fires, the check box has already toggled Checked; the image index
		/// flips to match, e.g. (1 + 1) % 2 = 0 goes from pin to unpin and (0 + 1) % 2 = 1 back
		/// again.
		/// </summary>
		private void buttonAnchor1_Click(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
			buttonAnchor1.ImageIndex = (buttonAnchor1.ImageIndex + 1) % 2;
		}

		private void buttonAnchor2_Click(object sender, EventArgs e)
		{
			SendWorkspaceChanged();
			buttonAnchor2.ImageIndex = (buttonAnchor2.ImageIndex + 1) % 2;
		}
		#endregion
	}
}
