/*
 * Edits the Greeks calculation settings for one product type under the default Greeks ID, kept in
 * a GreeksParameters object. The key given to the constructor is matched against the localized
 * names for Future, Stock and Index to pick product type 1, 2 or 3; any other key makes loading
 * and saving do nothing. GetGreeksSetting runs during construction, filling greeksParam from
 * MainContent.QuoteAdvAPI and copying it into the controls. The change handlers write control
 * values back into greeksParam, and SetGreeksSetting sends it back. The Loaded handler shows
 * whether the Greek engine is enabled.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using TCoreAPI;
using I4Framework;
using TCQuoteAdvAPILib;

namespace APPManager.SystemManager
{
    public partial class GreeksSettingPage1 : UserControl
    {
        /// <summary>
        /// Localized product name chosen by the caller. It decides the product type used by both
        /// loading and saving.
        /// </summary>
        public string key = "";
        /// <summary>
        /// Working copy shared by loading, the change handlers and saving. It holds the edited
        /// values between GetGreeksSetting and SetGreeksSetting.
        /// </summary>
        GreeksParameters greeksParam = new GreeksParameters();

        /// <summary>
        /// this widow used to setting Product 
        /// </summary>
        public GreeksSettingPage1(string param)
        {
            InitializeComponent();

            key = param;

            this.Loaded += new RoutedEventHandler(GreeksSettingPage1_Loaded);

            GetGreeksSetting();
        }
        void GreeksSettingPage1_Loaded(object sender, RoutedEventArgs e)
        {
            // A GreekEngineStatus of 0 shows Disabled; any other value shows Enabled.
            if(QuoteInfoPageEX.self.GreekEngineStatus == 0)
                this.text_status.Text = Func.GetResource("APPM.k30012", "Disabled").ToString();
            else
                this.text_status.Text = Func.GetResource("APPM.k30011", "Enabled").ToString();
        }


        public void SetGreeksSetting()
        {
            try
            {
                int productType = 0;
                // The key must equal the resource text exactly: Future gives 1, Stock 2, Index 3,
                // and anything else 0, which skips the call.
                if (key == Func.GetResource("SM.k149", "Future").ToString())
                    productType = 1;
                else if (key == Func.GetResource("SM.k150", "Stock").ToString())
                    productType = 2;
                else if (key == Func.GetResource("SM.k151", "Index").ToString())
                    productType = 3;

                if (productType > 0)
                {
                    // Sends the edited greeksParam for the default Greeks ID and this product
                    // type.
                    MainContent.QuoteAdvAPI.SetGreeksOptions(QuoteAccountEX.default_greeksID, productType, this.greeksParam);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }       
        }

        public void GetGreeksSetting()
        {
            try
            {
                int productType = 0;
                // Same mapping as SetGreeksSetting; the two must stay in step so that saving
                // targets the product type that was loaded.
                if (key == Func.GetResource("SM.k149", "Future").ToString())
                    productType = 1;
                else if (key == Func.GetResource("SM.k150", "Stock").ToString())
                    productType = 2;
                else if (key == Func.GetResource("SM.k151", "Index").ToString())
                    productType = 3;

                if (productType > 0)
                {
                    MainContent.QuoteAdvAPI.GetGreeksOptions(QuoteAccountEX.default_greeksID, productType, this.greeksParam);
                    // An empty GreeksName from the API is replaced with the default ID.
                    if (string.IsNullOrEmpty(this.greeksParam.GreeksName))
                        this.greeksParam.GreeksName = QuoteAccountEX.default_greeksID;
                    Func.SystemLogger(Define.LogStatus.Debug, this, "Model=" + greeksParam.Model);
                    Func.SystemLogger(Define.LogStatus.Debug, this, "UnderlyingType=" + greeksParam.UnderlyingType);
                    Func.SystemLogger(Define.LogStatus.Debug, this, "AveragedVolatility=" + greeksParam.AveragedVolatility);
                    Func.SystemLogger(Define.LogStatus.Debug, this, "VolatilityForCalculation=" + greeksParam.VolatilityForCalculation);
                    Func.SystemLogger(Define.LogStatus.Debug, this, "InterestRate=" + greeksParam.InterestRate);

                    // Each combo's SelectedIndex is the stored integer itself, so the item order
                    // in every combo must match the values the API uses.
                    this.comboBox_Model.SelectedIndex = this.greeksParam.Model;
                    this.comboBox_UnderlyingType.SelectedIndex = this.greeksParam.UnderlyingType;
                    this.comboBox_AveragedVolatility.SelectedIndex = this.greeksParam.AveragedVolatility;
                    this.comboBox_VolatilityForCalculation.SelectedIndex = this.greeksParam.VolatilityForCalculation;
                    // InterestRate is stored scaled by 10^10, so a stored 150000000 shows as
                    // 0.015.
                    this.textBox_InterestRate.Text = (greeksParam.InterestRate / 10000000000m).ToString();
                }                    
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void comboBox_Model_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Each selection handler writes its index straight into greeksParam. Nothing
                // reaches the API until SetGreeksSetting is called.
                this.greeksParam.Model = this.comboBox_Model.SelectedIndex;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }      
        }

        private void comboBox_UnderlyingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.greeksParam.UnderlyingType = this.comboBox_UnderlyingType.SelectedIndex;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }        
        }

        private void comboBox_AveragedVolatility_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.greeksParam.AveragedVolatility = this.comboBox_AveragedVolatility.SelectedIndex;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }         
        }

        private void comboBox_VolatilityForCalculation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.greeksParam.VolatilityForCalculation = this.comboBox_VolatilityForCalculation.SelectedIndex;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void textBox_InterestRate_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string content = this.textBox_InterestRate.Text;
                decimal d = 0m;
                // Valid text is scaled up and truncated to long, so 0.02 stores 200000000. Text
                // that does not parse, including an empty box, is replaced with the last stored
                // rate, which runs this handler again with valid text.
                if(decimal.TryParse(content, out d))
                    this.greeksParam.InterestRate = (long)(d * 10000000000m);
                else
                    this.textBox_InterestRate.Text = (greeksParam.InterestRate / 10000000000m).ToString();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }        
        }
    }
}
