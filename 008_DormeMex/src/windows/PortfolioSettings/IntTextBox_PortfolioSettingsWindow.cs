/*
 * Settings text boxes for the margin and potential-loss values per contract, each reading and
 * writing one mode of a rule object on the portfolio properties. MarginValue is integer-only and
 * uses a closed 0 to 100 range; the two potential-loss boxes accept decimals. Each Validate
 * returns at once when the box is disabled, so a disabled box never blocks saving; Save still
 * parses its text. Relative and absolute potential loss share one PotentialLossPerCtrct object,
 * written under different modes.
 */
using System;
using DormeMex.Common;
using PortfolioCommon;
using DormeMex.Controls;
using PMAdapterInterface.portfolio;
using PMAdapterInterface.environment;
using static PMAdapterInterface.portfolio.PotentialLossRules;

namespace DormeMex.windows.PortfolioSettings
{
    /// <summary>
    /// Derives from IntTextBox directly, so it declares its own limits, data field and Init instead
    /// of inheriting them from the double base.
    /// </summary>
    public class MarginValue : IntTextBox<PortfolioSettingsWindow>
    {
        protected const int MIN_PERCENT = 0;
        protected const int MAX_PERCENT = 100;
        
        protected IPortfolioProperties data;

        public override void Init(PortfolioSettingsWindow _host, IEnvironment _env)
        {         
            data = _host.Data;

            base.Init(_host, _env); 
        }

        public override void Save()
        {
            // The validated integer text is parsed as double because the rule stores a double
            // value.
            data.MarginPerCtrct.SetValue(EPotLossPerCntrctMode.Relative, double.Parse(Text));
        }

        public override void Load()
        {
            Text = data.MarginPerCtrct.GetValue(EPotLossPerCntrctMode.Relative).ToString();
        }

        public override void Validate()
        {
            if (!this.Enabled)
                return;

            VerifyTextBoxIsntEmty(Properties.Resources.enterTheNumber);

            if (!ValidateInterval(MIN_PERCENT, MAX_PERCENT))
            {
                throw new VerifyingException(String.Format("The entered value must be within the range from {0} to {1} inclusive.", MIN_PERCENT, MAX_PERCENT), this);
            }
        }
    }

    /// <summary>
    /// Stores the Absolute mode of the same potential-loss rule that MaxPotentialLoss stores in
    /// Relative mode.
    /// </summary>
    public class AbsoluteMaxPotentialLoss: DoubleTextBox_PortfolioSettingsWindow
    {        
        public override void Save()
        {
            data.PotentialLossPerCtrct.SetValue(EPotLossPerCntrctMode.Absolute, double.Parse(Text));
        }

        public override void Load()
        {
            Text = data.PotentialLossPerCtrct.GetValue(EPotLossPerCntrctMode.Absolute).ToString();
        }

        public override void Validate()
        {
            if (!this.Enabled)
                return;

            VerifyTextBoxIsntEmty(Properties.Resources.enterTheNumber);

            // Closed range 0.001 to 1e29: "0.0005" fails, "0.001" passes.
            if (!ValidateInterval(0.001, 1e+29))
            {
                throw new VerifyingException(String.Format("The entered value must be greater than 0."), this);
            }
        }
    }
    
    /// <summary>
    /// Relative mode with an open left bound: "0" fails, "0.5" and "100" pass, "100.5" fails.
    /// </summary>
    public class MaxPotentialLoss: DoubleTextBox_PortfolioSettingsWindow
    {        
        public override void Save()
        {
            data.PotentialLossPerCtrct.SetValue(EPotLossPerCntrctMode.Relative, double.Parse(Text));
        }

        public override void Load()
        {
            Text = data.PotentialLossPerCtrct.GetValue(EPotLossPerCntrctMode.Relative).ToString();
        }

        public override void Validate()
        {
            if (!this.Enabled)
                return;

            VerifyTextBoxIsntEmty(Properties.Resources.enterTheNumber);

            if (!ValidateOpenLeftInterval(MIN_PERCENT, MAX_PERCENT))
            {
                throw new VerifyingException(String.Format("The max potential lost must be greater than {0} and less than or equal to {1}.", MIN_PERCENT, MAX_PERCENT), this);
            }
        }
    }
}
