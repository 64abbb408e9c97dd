/*
 * User control that, on its first load, settles a product type, stores it in the static
 * ToggleButtons.productType and adds a hidden ToggleButtons for the account to its grid. It then
 * broadcasts the type as OrderManager_ChangeProductType. Every constructor passes through Init,
 * with defaults of an empty account and type 0.
 */
namespace Order
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using I4Framework;

    public partial class OrderReport : UserControl
    {
        string account = "";
        int productType = 0;
        public OrderReport(string acc = "", int product_type = 0)
        {
            Init(acc, product_type);
        }
        public OrderReport(string acc = "")
        {
            Init(acc, 0);
        }
        public OrderReport()
        {
            Init("", 0);
        }
        void Init(string acc, int product_type)
        {

            this.InitializeComponent();

            account = acc;
            productType = product_type;
            this.Loaded += new RoutedEventHandler(OrderReport_Loaded);
            // Set here as well as on load, so the static value holds from construction on.
            ToggleButtons.productType = product_type;
        }
        bool isFirstLoad = true;
        void OrderReport_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; the flag stops a
            // second ToggleButtons from being added.
            if (isFirstLoad)
            {
                isFirstLoad = false;

                //设置产品类型
                int product_type = productType;
                // A missing or non-integer Tag keeps the constructor's product_type.
                if (Tag != null)
                {
                    int i = 0;
                    if (int.TryParse(Tag.ToString(), out i))
                    {
                        product_type = i;
                    }
                }
                // Assigned before the ToggleButtons instance is created, so the type is already in
                // place when it is built.
                ToggleButtons.productType = product_type;

                var ob = new ToggleButtons(account);
                ob.Visibility = Visibility.Collapsed;
                grid.Children.Add(ob);
                Func.SendMessage(this, Define.MessageType.Info, product_type, "OrderManager_ChangeProductType");
            }

        }
    }
}
