/*
 * Text boxes on the portfolio settings window, each bound to one field of the window's
 * IPortfolioProperties object. Load writes that field into Text, Validate checks the text is
 * non-empty and inside its range and throws VerifyingException otherwise, and Save parses Text
 * back into the field. Save uses double.Parse without its own check, so it depends on Validate
 * having passed first. Init must run before Load, Save or Validate, since they read data.
 */
using System;
using DormeMex.Common;
using DormeMex.Controls;
using PortfolioCommon;
using PMAdapterInterface.portfolio;
using PMAdapterInterface.environment;


namespace DormeMex.windows.PortfolioSettings
{
    public class DoubleTextBox_PortfolioSettingsWindow: DoubleTextBox<PortfolioSettingsWindow>
    {
        protected const double MIN_PERCENT = 0.0;
        protected const double MAX_PERCENT = 100.0;
        
        /// <summary>
        /// The host's properties object; Save writes into it directly.
        /// </summary>
        protected IPortfolioProperties data;

        /// <summary>
        /// data is taken from the host before base.Init, so it is set before any base
        /// initialisation.
        /// </summary>
        public override void Init(PortfolioSettingsWindow _host, IEnvironment _env)
        {         
            data = _host.Data;

            base.Init(_host, _env); 
        }
    }

    public class TotalPositionSize : DoubleTextBox_PortfolioSettingsWindow
    {        
        public override void Save()
        {
            data.TotalPositionSize = double.Parse(Text);
        }

        public override void Load()
        {
            Text = data.TotalPositionSize.ToString();
        }

        public override void Validate()
        {
            VerifyTextBoxIsntEmty(Properties.Resources.enterTheNumber);
            
            if (!ValidateOpenLeftInterval(MIN_PERCENT, MAX_PERCENT))
            {
                throw new VerifyingException(String.Format("The max total positions size must be greater than {0} and less than or equal to {1}.", MIN_PERCENT, MAX_PERCENT), this);
            }
        }
    }
    
        
    /// <summary>
    /// Its upper bound is the value of another text box, which must be supplied through
    /// SetContextControl before Validate runs.
    /// </summary>
    public class PositionSize: DoubleTextBox_PortfolioSettingsWindow
    {        
        System.Windows.Forms.TextBox control;

        public void SetContextControl(System.Windows.Forms.TextBox _control)
        {
            control = _control;
        }

        public override void Save()
        {
            data.PositionSize = double.Parse(Text);
        }

        public override void Load()
        {
            Text = data.PositionSize.ToString();
        }

        public override void Validate()
        {
            VerifyTextBoxIsntEmty(Properties.Resources.enterTheNumber);

            // Parsed with no guard, so an empty or unparsable context box throws FormatException
            // here, not VerifyingException. With the context box at "25", "25" passes and "0" or
            // "30" fails.
            double x = double.Parse(control.Text);

            if (!ValidateOpenLeftInterval(MIN_PERCENT, x)) 
            {
                throw new VerifyingException(String.Format("The max percent of risk capital per position must be greater than {0} and less than or equal to max total positions size = {1}.", MIN_PERCENT, x), this);
            }
        }
    }    
    
    public class InitialPortfolioCapital: DoubleTextBox_PortfolioSettingsWindow
    {        
        public override void Save()
        {
            data.InitialCapital = double.Parse(Text);
        }

        public override void Load()
        {
            Text = data.InitialCapital.ToString();
        }

        /// <summary>
        /// Accepts 0 &lt; x ≤ 1e12: "0" fails, "1000000000000" passes.
        /// </summary>
        public override void Validate()
        {
            VerifyTextBoxIsntEmty(Properties.Resources.enterTheNumber);

            if (!ValidateOpenLeftInterval(0, 1e+12))
            {
                throw new VerifyingException(String.Format("The initial capital must be greater than {0} and less than or equal to {1:F0}.", 0, 1e+12), this);
            }
        }
    }    
}
