/*
 * Edits the Count of the host data's BackInterval through an integer text box.
 */
using System;
using DormeMex.Properties;
using PMAdapterInterface.portfolio;



namespace DormeMex.windows.DataRange
{
    public class TextBoxBackNumber : Controls.IntTextBox<DataRangeWindow>
    {
        ISymbolsProperties data;

        #region FormControl members
        public override void Init(DataRangeWindow _host, PMAdapterInterface.environment.IEnvironment _env) {
            // Init must run before Load or Save, since both of them read data.
            data = _host.Data;
            base.Init(_host, _env);
        }

        public override void Save() {
            SBackInterval interv = data.BackInterval;
            // Rebuilds the interval, keeping BT and From and replacing only Count; for example,
            // the text "200" gives Count 200. Int32.Parse throws on non-numeric text.
            data.BackInterval = new SBackInterval(interv.BT, interv.From, Int32.Parse(Text));
        }

        public override void Load() {
            Text = data.BackInterval.Count.ToString();
        }

        public override void Validate() {
            // A disabled box is skipped, so empty or out-of-range text in it is not reported.
            if (!Enabled) return;
            VerifyTextBoxIsntEmty(Resources.dataRange_barsBack_Invalid);
            VerifyTextBoxValueRange(Resources.dataRange_barsBack_Value_Between);
        }
        #endregion
    }
}
