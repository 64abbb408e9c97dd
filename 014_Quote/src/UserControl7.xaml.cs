/*
 * Runs one quote tile in a panel of tiles. The tile holds one symbol, subscribes to it over a
 * quote connection, and formats each incoming stock, future or option quote into the bound
 * CustomData. A symbol reaches the tile when it is dropped from another list or when another tile
 * is dragged onto it. In a drag between tiles the target writes its own values into the shared
 * drag data, so the two tiles swap contents. A drag that ends with no effect empties the source
 * tile. Each change of symbol or quantity is reported to UserControl5.self, mostly through the
 * dispatcher. The connection is opened on a worker thread when the first symbol arrives, and the
 * connected message then subscribes the current symbol.
 */
namespace Quote
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Media;
    using Xceed.Wpf.Toolkit;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using I4Framework;
    using static I4Framework.Define;
    using I4Framework.Utilities;
    using TCoreAPI;
    using TQuote;
    using TCQuoteWrapperAPILib;

    /// <summary>
    /// UserControl7.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl7 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set as the DataContext in the constructor, so every displayed value (name, prices,
        /// colours, visibilities) is written here rather than into the controls.
        /// </summary>
        public CustomData CD = new CustomData();
        /// <summary>
        /// Last quantity reported through ChangeNum, starting at 1. MouseMove and
        /// numberBox_ValueChanged compare against it so the same quantity is never reported twice
        /// in a row.
        /// </summary>
        private int num = 1;
        private string groupID = string.Empty;
        public string m_name = "";
        /// <summary>
        /// An empty string marks an empty tile. Most handlers return early on it, and ClearData
        /// leaves an already empty tile untouched.
        /// </summary>
        public string m_symbol = "";
        /// <summary>
        /// Stays null until ConnectQuoteAPI assigns it on its worker thread. Connect tests it to
        /// avoid reconnecting, SubQuote returns while it is null, and ClearData skips
        /// unsubscribing.
        /// </summary>
        TCQuoteAPIEx QuoteAPI;
        public Point startPoint;
        /// <summary>
        /// Set on left button down and cleared when a move arrives with the button released, or
        /// when DoDragDrop returns. A drag can only start while it is true.
        /// </summary>
        public bool isDragging = false;
        public bool isRemoving = false;
        /// <summary>
        /// Set only by the connected message in QuoteAPI_OnCommandMsg. Until then, AddIdFromOther
        /// starts a connection instead of subscribing directly.
        /// </summary>
        private bool isConnected = false;
        public int children_index;
        /// <summary>
        /// Static, so it is built once by the first tile that is not a drag image and then shared
        /// by all tiles. It is shown during a drag whenever the current effect is not Move.
        /// </summary>
        private static Cursor Cursor_Trash;
        /// <summary>
        /// Rebuilt from the tile's own appearance at the start of each drag and shown while the
        /// effect is Move.
        /// </summary>
        private Cursor Cursor_self;
        /// <summary>
        /// True while the pointer is over numberBox, so that pressing and moving there edits the
        /// quantity instead of starting a drag.
        /// </summary>
        private bool doNotMove = false;
        /// <summary>
        /// Shared by every tile, so only one tile at a time carries the focused border style. Each
        /// focusing path restyles the previous holder before replacing it.
        /// </summary>
        public static UserControl7 FocusedUserControl = null;
        /// <summary>
        /// Set when a disconnect message arrives while the tile holds a symbol.
        /// </summary>
        private bool AfterDisconnected = false;
        /// <summary>
        /// Stays false until the first symbol-lookup update arrives. After that, AddIdFromOther
        /// validates each new symbol immediately through SymbolCheck.
        /// </summary>
        private bool bSymbolCheck = false;
        /// <summary>
        /// Symbols whose alert was last reported active by an UpdateAlertStatus message. Each tile
        /// keeps its own list, and the list decides whether the alert icon shows for m_symbol.
        /// </summary>
        private List<string> alert_symbol = new List<string>();
        /// <summary>
        /// Background used for an empty or not-yet-quoted tile when the AppExtendedResources
        /// property is "Dark".
        /// </summary>
        private SolidColorBrush darkcolor = (SolidColorBrush)new BrushConverter().ConvertFrom("#1d1d1d");
        public UserControl7(bool isDragImage = false)
        {
            this.InitializeComponent();
            Func.LoadResourceDictionary("pack://application:,,,/Quote;component/Styles.xaml");
            this.AllowDrop = true;
            this.DataContext = CD;

            // A drag-image instance returns before any handler, cursor or message is set up. It
            // only displays CD with the placeholder hidden and reacts to nothing.
            if (isDragImage)
            {
                CD.TempVisibility = Visibility.Hidden;
                return;
            }

            this.buyButton.Click += this.buyButton_Click;
            this.sellButton.Click += this.sellButton_Click;

            // Unset, these default to "1" (Convert.ToInt16 of "" throws and no tile could be made).
            int show_name = Convert.ToInt16(Func.GetAppProperty("ShowName", "1"));
            int show_id = Convert.ToInt16(Func.GetAppProperty("ShowID", "1"));

            // Down, move and up together drive both focusing and dragging. The numberBox enter and
            // leave handlers switch dragging off while the pointer is over the quantity box.
            this.MouseLeftButtonDown += this.UserControl7_MouseLeftButtonDown;
            this.MouseMove += this.UserControl7_MouseMove;
            this.MouseLeave += this.UserControl7_MouseLeave;
            this.DragOver += this.UserControl7_DragOver;
            this.DragEnter += this.UserControl7_DragEnter;
            this.DragLeave += this.UserControl7_DragLeave;
            this.numberBox.MouseEnter += this.numberBox_MouseEnter;
            this.numberBox.MouseLeave += this.numberBox_MouseLeave;
            this.MouseLeftButtonUp += this.UserControl7_MouseLeftButtonUp;

            // Only the first constructed tile builds the trash cursor, scaling a 72-pixel image at
            // 96 DPI.
            if (Cursor_Trash == null)
            {
                var img = new Image()
                {
                    Source = Func.GetBitmapImage(this, "trash_can.png", true),
                    Height = 72
                };

                Cursor_Trash = CursorHelper.CreateCursor(img, 0, 0, 96, 96);
            }

            // OnFrameworkMessageEx switches on these two group names: one clears the shared focus
            // border, the other updates alert state.
            Func.RegisterMessage(this, "QuoteCustomClearBorder");

            // 注冊訊息
            Func.RegisterMessage(this, "UpdateAlertStatus");
        }

        /// <summary>
        /// Hides the message canvas, which MouseMove shows while the button is up and text_msg has
        /// text.
        /// </summary>
        private void UserControl7_MouseLeave(object sender, MouseEventArgs e)
        {
            this.canvas_msg.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Validates m_symbol against the lookup service. An unknown symbol removes the tile from
        /// the list and clears it. A known one sets the name, attaches the context menu and records
        /// the tile. Both outcomes save the layout.
        /// </summary>
        private void SymbolCheck()
        {
            if (m_symbol == "")
            {
                return;
            }

            // The first result entry is comma-separated. Field 0 is recorded as the id and field 1
            // as the display name, so a found entry must contain at least one comma.
            var symbol = Quote.SymbolLookup(QuoteAPI, 0, m_symbol);

            string str = "SymbolCheck " + m_symbol + ":";

            if (symbol.Count() > 0)
            {
                str += symbol[0];
            }

            Func.SystemLogger(LogStatus.Info, this, str);

            // No results, or a first entry containing "(null)" in any letter case, counts as
            // unknown.
            if (symbol.Count() == 0 || symbol[0].ToLower().Contains("(null)"))
            {
                try
                {
                    // The list changes and the clearing are queued on the dispatcher in a fixed
                    // order: remove from the list, clear, then save, so the saved layout no longer
                    // holds this tile.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                        UserControl5.self.RemoveIdIntoList(this.children_index);

                        this.ClearData();

                        UserControl5.self.SaveCustom();

                        this.isRemoving = false;
                    }));
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
            else
            {
                var ss = symbol[0].Split(',');
                m_name = ss[1];
                CD.Name = m_name;

                // The context menu is attached only to a recognized symbol, so item1_Click can
                // only be reached from such a tile.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                    this.MyGrid.ContextMenu = this.CreateContentMenu();
                    
                    UserControl5.self.AddIdIntoList(children_index, ss[0], m_name);

                    UserControl5.self.SaveCustom();

                }));
            }
        }

        /// <summary>
        /// Every lookup update switches on immediate validation for later symbol changes, and
        /// checks the current symbol now if there is one.
        /// </summary>
        private void QuoteAPI_OnSymbolLookupUpdate()
        {
            Func.SystemLogger(LogStatus.Info, this, "QuoteAPI_OnSymbolLookupUpdate");

            if (m_symbol != "")
            {
                bSymbolCheck = true;

                SymbolCheck();
            }
        }

        /// <summary>
        /// Sends the sell-side selection with the ask price. The tile is focused even when it is
        /// empty.
        /// </summary>
        private void sellButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;

                this.MakeThisFocused();

                if (m_symbol == "")
                {
                    return;
                }

                var outputObject = new TCoreAPI.DataObject();

                outputObject.Symbol = m_symbol;

                outputObject.SecurityName = this.nameLabel.Text;

                // Rejoins the two halves that OnQuoteData split apart. For example, AskPrice1 "12"
                // with AskPrice2 "1/4" gives "12 1/4"; with no second part it gives just "12".
                outputObject.Price = CD.AskPrice1 + (CD.AskPrice2 != "" ? " " + CD.AskPrice2 : "");

                outputObject.Qty = this.numberBox.Value.ToString();

                // Side "1" goes with the ask price here. buyButton_Click sends Side "2" with the
                // bid price and the ShowOrderBox message type instead of ShowSelectedValue.
                outputObject.Side = "1";

                Func.SendMessage(this, MessageType.ShowSelectedValue, outputObject, "OrderBox_QuoteMonitor");
            }
            catch(Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends the buy-side order data with the bid price. The focus handling is the same steps
        /// as MakeThisFocused, written inline.
        /// </summary>
        private void buyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;

                if (FocusedUserControl != null)
                {
                    FocusedUserControl.backBorder.Style = Func.GetResource("CustomPanelBorderStyle_NotFocused") as Style;
                }

                FocusedUserControl = this;

                FocusedUserControl.backBorder.Style = Func.GetResource("CustomPanelBorderStyle_Focused") as Style;

                if (m_symbol == "")
                {
                    return;
                }

                var outputObject = new TCoreAPI.DataObject();

                outputObject.Symbol = m_symbol;

                outputObject.SecurityName = this.nameLabel.Text;

                outputObject.Price = CD.BidPrice1 + (CD.BidPrice2 != "" ? " " + CD.BidPrice2 : "");

                outputObject.Qty = this.numberBox.Value.ToString();

                outputObject.Side = "2";

                Func.SendMessage(this, MessageType.ShowOrderBox, outputObject, "OrderBox_QuoteMonitor");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Any left click on the tile moves the shared focus here. For a filled tile it then
        /// broadcasts the symbol and name to two message groups.
        /// </summary>
        private void UserControl7_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (FocusedUserControl != null)
                {
                    FocusedUserControl.backBorder.Style = Func.GetResource("CustomPanelBorderStyle_NotFocused") as Style;
                }

                FocusedUserControl = this;

                FocusedUserControl.backBorder.Style = Func.GetResource("CustomPanelBorderStyle_Focused") as Style;

                if (m_symbol == "")
                {
                    return;
                }

                var outputObject = new TCoreAPI.DataObject();

                outputObject.Symbol = this.m_symbol;

                outputObject.SecurityName = this.m_name;

                Func.SendMessage(this, MessageType.ShowSelectedValue, outputObject, "QuoteCustomChangeSymbol");

                Func.SendMessage(this, MessageType.ShowSelectedValue, outputObject, "I4_ChangeSymbol");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void numberBox_MouseLeave(object sender, MouseEventArgs e)
        {
            doNotMove = false;
        }

        /// <summary>
        /// Paired with numberBox_MouseLeave to hold doNotMove true only while the pointer is inside
        /// the quantity box.
        /// </summary>
        private void numberBox_MouseEnter(object sender, MouseEventArgs e)
        {
            doNotMove = true;
        }

        // 警示事件
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Func.SendMessage(this, MessageType.ShowForm, null, "AlertLog");
        }

        private void UserControl7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Position relative to the window root, which MouseMove compares against the same
            // reference.
            this.startPoint = e.GetPosition(null);
            this.isDragging = true;
        }
        
        /// <summary>
        /// Does two jobs. First it reads numberBox text, clamps it and reports the quantity. Then,
        /// unless the pointer is over numberBox, it shows the message or starts a drag once the
        /// pointer has moved far enough with the button held.
        /// </summary>
        private void UserControl7_MouseMove(object sender, MouseEventArgs e)
        {
            int newnum = 0;

            // Text "150000" becomes "99999" and text "-3" becomes "0", without updating num. The
            // next move parses "99999" as a new value and reports it. Text "25" is accepted at
            // once, with num set to 25.
            if (int.TryParse(this.numberBox.Text, out newnum))
            {
                if (num != newnum)
                {
                    if (newnum <= 0)
                    {
                        this.numberBox.Text = "0";
                    }
                    else if (newnum > 99999)
                    {
                        this.numberBox.Text = "99999";
                    }
                    else
                    {
                        num = newnum;

                        // Setting Value after num is updated makes numberBox_ValueChanged see an
                        // equal num and return, so ChangeNum is queued only once.
                        this.numberBox.Value = num;

                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() => {
                            UserControl5.self.ChangeNum(children_index, newnum);
                        }));
                    }
                }
            }

            if (doNotMove)
            {
                return;
            }

            // With the button up, no drag can be in progress, so the message canvas is shown (if
            // there is text) and the drag flag is reset.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                if (text_msg.Text != "")
                {
                    this.canvas_msg.Visibility = Visibility.Visible;
                }

                this.isDragging = false;

                return;
            }

            var mousePos = e.GetPosition(null);

            var diff = this.startPoint - mousePos;

            if (this.isDragging && m_symbol != "")
            {
                // Each axis is compared with the system minimum drag distance, so a small jitter
                // during a click does not start a drag.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    try
                    {
                        this.canvas_msg.Visibility = Visibility.Hidden;

                        // RemoveFromPanel identifies the payload as coming from a tile, and drop
                        // targets accept only it. The a_ keys carry this tile's symbol, name and
                        // quantity to the target.
                        var dragData = new System.Windows.DataObject();

                        dragData.SetData("RemoveFromPanel", this.GetHashCode());

                        dragData.SetData("a_symbol", m_symbol);

                        dragData.SetData("a_name", m_name);

                        dragData.SetData("a_num", this.numberBox.Value);

                        Cursor_self = CursorHelper.CreateCursor(this, 0, 0, 96, 96);

                        // The feedback handler is attached only for the duration of this drag.
                        // DoDragDrop returns only after the drop, and then the handler is removed.
                        GiveFeedbackEventHandler GiveFeedbackEvent = new GiveFeedbackEventHandler(DragSource_GiveFeedback);

                        this.GiveFeedback += GiveFeedbackEvent;

                        DragDropEffects de = DragDrop.DoDragDrop(this, dragData, DragDropEffects.Move);

                        this.GiveFeedback -= GiveFeedbackEvent;

                        this.isDragging = false;

                        // No effect means the drop landed where no tile kept the Move effect,
                        // which is treated as throwing the tile away: it is removed from the list,
                        // cleared and the layout saved.
                        if (de == DragDropEffects.None)
                        {
                            UserControl7 uc = sender as UserControl7;

                            UserControl5.self.RemoveIdIntoList(children_index);

                            uc.ClearData();

                            UserControl5.self.SaveCustom();

                            this.isRemoving = false;
                        }
                        else if (de == DragDropEffects.Move &&
                                 dragData.GetDataPresent("b_symbol") &&
                                 dragData.GetData("b_symbol").ToString() != m_symbol)
                        {
                            // The target tile wrote its own values as b_ data on DragEnter. Taking
                            // them completes the swap, since the target took the a_ values in
                            // UserControl_Drop.
                            AddIdFromOther(dragData.GetData("b_symbol").ToString(), 
                                           dragData.GetData("b_name").ToString(),
                                           Convert.ToInt32(dragData.GetData("b_num").ToString()));

                            // When the target was empty, this tile now holds nothing and is also
                            // removed from the list.
                            if (m_symbol == "")
                            {
                                UserControl5.self.RemoveIdIntoList(children_index);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the tile image while the effect is Move and the trash cursor otherwise. Disabling
        /// default cursors keeps the system from replacing them.
        /// </summary>
        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            try
            {
                if (e.Effects == DragDropEffects.Move)
                {
                    Mouse.SetCursor(Cursor_self);
                }
                else
                {
                    Mouse.SetCursor(Cursor_Trash);
                }

                e.UseDefaultCursors = false;

                e.Handled = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts only one connection attempt per tile lifetime from the null test. The worker
        /// thread assigns QuoteAPI and hooks the events.
        /// </summary>
        private void Connect()
        {
            if (QuoteAPI != null)
            {
                return;
            }

            new Thread(ConnectQuoteAPI).Start();
        }

        /// <summary>
        /// Connect's thread body: the same join as TQuoteUC (connection status and quotes), plus the
        /// symbol-lookup updates that turn on SymbolCheck. The connected message subscribes m_symbol.
        /// </summary>
        private void ConnectQuoteAPI()
        {
            try
            {
                QuoteAPI = Quote.Conn();
                QuoteAPI.OnCommandMsg += new _ITCQuoteAPIExEvents_OnCommandMsgEventHandler(QuoteAPI_OnCommandMsg);
                QuoteAPI.OnQuoteData += new _ITCQuoteAPIExEvents_OnQuoteDataEventHandler(QuoteAPI_OnQuoteData);
                QuoteAPI.OnSymbolLookupUpdate += QuoteAPI_OnSymbolLookupUpdate;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Accepts only tile payloads as Move. Other drags are left to default handling.
        /// </summary>
        private void UserControl7_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("RemoveFromPanel"))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
        }

        private void UserControl7_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("RemoveFromPanel"))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;

                if (sender != e.OriginalSource)
                {
                    // The target writes its own values into the shared drag data so the source can
                    // pick them up after the drop. Entering the source tile's own children writes
                    // its own symbol, which the inequality check after the drag in
                    // UserControl7_MouseMove then ignores.
                    e.Data.SetData("b_symbol", m_symbol);
                    e.Data.SetData("b_name", m_name);
                    e.Data.SetData("b_num", this.numberBox.Value);
                }
            }
        }

        /// <summary>
        /// Leaving a tile marks the effect None, so a drag released outside every tile reports None
        /// to the source.
        /// </summary>
        private void UserControl7_DragLeave(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("RemoveFromPanel"))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles three payload kinds: a Data item, a TQuoteMouseEvents item, or another tile
        /// whose symbol differs from this one. The tile is focused afterwards even if nothing was
        /// taken.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("AddToPanel"))
            {
                Data s = e.Data.GetData("AddToPanel") as Data;

                // Drops from outside the panel keep this tile's current quantity, while tile drags
                // carry their own a_num.
                AddIdFromOther(s.Symbol, s.C1, (int)this.numberBox.Value);
            }
            else if (e.Data.GetDataPresent("AddToPanelT"))
            {
                TQuoteMouseEvents s = e.Data.GetData("AddToPanelT") as TQuoteMouseEvents;

                AddIdFromOther(s.strSymbol, s.strName, (int)this.numberBox.Value);
            }
            else if (e.Data.GetDataPresent("RemoveFromPanel") && 
                     e.Data.GetDataPresent("a_symbol") && 
                     e.Data.GetData("a_symbol").ToString() != m_symbol)
            {
                AddIdFromOther(e.Data.GetData("a_symbol").ToString(), 
                               e.Data.GetData("a_name").ToString(), 
                               Convert.ToInt32(e.Data.GetData("a_num").ToString()));
            }
            
            this.MakeThisFocused();
        }

        /// <summary>
        /// Restyles the previous focus holder as not focused, then makes this tile the single
        /// focused one.
        /// </summary>
        private void MakeThisFocused()
        {
            if (FocusedUserControl != null)
            {
                FocusedUserControl.backBorder.Style = Func.GetResource("CustomPanelBorderStyle_NotFocused") as Style;
            }

            FocusedUserControl = this;

            FocusedUserControl.backBorder.Style = Func.GetResource("CustomPanelBorderStyle_Focused") as Style;
        }

        /// <summary>
        /// Builds a menu with one item that opens a chart through item1_Click. If loading the icon
        /// throws, the error is logged and a menu without that item is returned.
        /// </summary>
        public ContextMenu CreateContentMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            try
            {
                MenuItem item1 = new MenuItem();

                item1.Header = "开启" + Func.GetResource("Quote.k48").ToString();

                Image img = new Image();

                img.Source = Func.GetImageFromFile(this, 
                                                   Prop.AppDictionariesRPath + "Images/MultiCharts.png", 
                                                   System.Drawing.Imaging.ImageFormat.Png,
                                                   true);

                img.Height = 16;
                img.Width = 16;

                item1.Icon = img;
                item1.Tag = "1";
                item1.FontSize = 14;//字體
                item1.Click += this.item1_Click;
                contextMenu.Items.Add(item1);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            return contextMenu;
        }

        private void item1_Click(object sender, RoutedEventArgs e)
        {
            object topicData = null;

            // Publishes the MCOPENCHART topic with the symbol after GetRealSymbolString has
            // rewritten it.
            QuoteAPI.TopicPublish("MCOPENCHART", 1, GetRealSymbolString(this.m_symbol), ref topicData);
        }

        /// <summary>
        /// Does nothing on an empty tile. Otherwise it unsubscribes the held symbol (when
        /// connected), blanks the identity and every quote field, and shows the placeholder again.
        /// </summary>
        public void ClearData()
        {
            if (m_symbol == "")
            {
                return;
            }

            if (QuoteAPI != null)
            {
                TCoreAPI.Quote.UnSubSymbol(QuoteAPI, 1, m_symbol);
            }

            m_name = "";
            m_symbol = "";
            // The empty background follows the theme: dark colour under "Dark", transparent
            // otherwise.
            CD.BgColor = Func.GetAppCommonProperty("AppExtendedResources", "").ToString() == "Dark" ? darkcolor : Brushes.Transparent;
            CD.Id = "";
            CD.Name = "";
            CD.Time = "";
            CD.Price = "";
            CD.Percent = "";
            CD.Change = "";
            CD.Volume = "";
            CD.BidPrice1 = "";
            CD.BidPrice2 = "";
            CD.BidVolume = "";
            CD.AskPrice1 = "";
            CD.AskPrice2 = "";
            CD.AskVolume = "";
            CD.TempVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Picks the background from the change text: "NO_DATA" gives the dark or white brush, a ▲
        /// gives red, a ▼ gives green, and anything else, including an empty zero-change string,
        /// gives gray.
        /// </summary>
        private void ChangeBgColor(string value)
        {
            if (value == "NO_DATA")
            {
                CD.BgColor = Func.GetAppCommonProperty("AppExtendedResources", "").ToString() == "Dark" ? darkcolor : Func.GetResource("CustomBorderBackgroundWhiteBrush") as SolidColorBrush;
            }
            else if (value.IndexOf("▲") >= 0)
            {
                CD.BgColor = Func.GetResource("CustomBorderBackgroundRedBrush") as SolidColorBrush;
            }
            else if (value.IndexOf("▼") >= 0)
            {
                CD.BgColor = Func.GetResource("CustomBorderBackgroundGreenBrush") as SolidColorBrush;
            }
            else
            {
                CD.BgColor = Func.GetResource("CustomBorderBackgroundGrayBrush") as SolidColorBrush;
            }
        }

        /// <summary>
        /// Loads a new symbol, name and quantity into the tile, replacing whatever it held. An
        /// empty symbol leaves the tile empty, and the list update is queued either way.
        /// </summary>
        public void AddIdFromOther(string symbol, string name, int num)
        {
            // Clearing first unsubscribes the previous symbol while m_symbol still holds it.
            ClearData();

            if (symbol != "")
            {
                CD.TempVisibility = Visibility.Hidden;

                CD.Name = name;

                // The neutral background stays until the first quote recolours the tile.
                ChangeBgColor("NO_DATA");

                this.numberBox.Value = num;

                CD.BuySellEnable = true;
            }

            m_symbol = symbol;
            m_name = name;

            // Once lookups are available, an unknown symbol is removed at once rather than waiting
            // for a quote.
            if (bSymbolCheck)
            {
                SymbolCheck();
            }

            // Deferred to ContextIdle. An empty symbol records an empty slot. Otherwise the tile
            // subscribes at once if connected, or starts a connection; the connect message in
            // QuoteAPI_OnCommandMsg then subscribes m_symbol.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() => {

                if (symbol == "")
                {
                    this.MyGrid.ContextMenu = null;
                    UserControl5.self.AddIdIntoList(children_index, "", "");
                }
                else
                {
                    if (isConnected)
                    {
                        SubQuote(symbol);
                    }
                    else
                    {
                        Connect();
                    }
                }
            }));
        }

        /// <summary>
        /// Subscribes the symbol whether or not the lookup knows it, and records the tile in the
        /// list, with an empty name for unknown symbols. The list update and save run on the
        /// dispatcher.
        /// </summary>
        private void SubQuote(string symbol)
        {
            try
            {
                if (QuoteAPI == null)
                {
                    return;
                }

                var symbol_name = Quote.SymbolLookup(QuoteAPI, 0, symbol);

                if (symbol_name.Count() == 0 || symbol_name[0].ToLower().Contains("(null)"))
                {
                    Quote.SubSymbol(QuoteAPI, 1, symbol);

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {

                        UserControl5.self.AddIdIntoList(children_index, symbol, "");

                        UserControl5.self.SaveCustom();

                    }));
                }
                else
                {
                    var ss = symbol_name[0].Split(',');
                    // Updates m_name only. CD.Name keeps the name supplied when the symbol was
                    // added.
                    m_name = ss[1];

                    Quote.SubSymbol(QuoteAPI, 1, symbol);

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {

                        UserControl5.self.AddIdIntoList(children_index, symbol, m_name);

                        UserControl5.self.SaveCustom();

                    }));
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Type 2 messages report connection state: code 1 marks the tile connected and subscribes
        /// the held symbol, and code 0 records a disconnect if a symbol is held.
        /// </summary>
        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            if (MsgType == 2)
            {
                if (MsgCode == 0)
                {
                    if (m_symbol != "")
                    {
                        AfterDisconnected = true;
                    }
                }
                else if (MsgCode == 1)
                {
                    isConnected = true;

                    // With an empty m_symbol, SubQuote still runs its lookup and records the tile
                    // with empty values.
                    SubQuote(m_symbol);
                }
            }
        }

        /// <summary>
        /// Only data type 1 is formatted, and security types 1, 2 and 3 are cast to stock, future
        /// and option quotes. Each branch fills the same CD fields. Futures add a sub-id and the
        /// trade-button switch, and options add strike and call/put to the id. Any exception is
        /// logged and the display keeps its previous values.
        /// </summary>
        private void QuoteAPI_OnQuoteData(int SecurityType, int DataType, object QuoteData)
        {
            try
            {
                if (DataType == 1)
                {
                    if (SecurityType == 1)
                    {
                        #region

                        var quote = (QuoteDataStock)QuoteData;

                        // An empty CD.Name means the tile was cleared after subscribing, so the
                        // symbol that the quote carries is unsubscribed and the quote dropped.
                        if (CD.Name == "")
                        {
                            Quote.UnSubSymbol(QuoteAPI, 1, quote.Symbol);
                            return;
                        }

                        // Get Date/Time ( GMT to local time )
                        var date = quote.TradeDate.ToString();
                        var time = "";

                        try
                        {
                            if (date.Length >= 8)
                            {
                                date = date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2);
                            }

                            // FilledTime is read as hhmmss: 93045 gives 9, 30 and 45, formatted as
                            // "09:30:45".
                            time = String.Format("{0:00}:{1:00}:{2:00}", quote.FilledTime / 10000 % 100, quote.FilledTime / 100 % 100, quote.FilledTime % 100);

                            // The eight-digit trade date becomes yyyy/MM/dd, and the combined
                            // value is treated as UTC and shifted to local time. If parsing fails,
                            // the time shows as empty.
                            var dateTime = DateTime.SpecifyKind(DateTime.Parse(date + " " + time), DateTimeKind.Utc);

                            var localDateTime = dateTime.ToLocalTime();

                            date = localDateTime.ToShortDateString();
                            time = localDateTime.TimeOfDay.ToString();
                        }
                        catch (Exception)
                        {
                            time = "";
                        }

                        var exchange = quote.Exchange;

                        var name = quote.SecurityName;

                        string change = "";

                        // long.MinValue means no change value, which leaves change empty. Zero
                        // also gives an empty string, so ChangeBgColor falls to gray.
                        if (quote.Change != long.MinValue)
                        {
                            change = quote.Change < 0 ? string.Format("▼{0}", Util.ConvertToDisplay(quote.Symbol, Math.Abs(quote.Change))) : quote.Change > 0 ? string.Format("▲{0}", Util.ConvertToDisplay(quote.Symbol, quote.Change)) : "";
                        }

                        var percent = "0.00%";

                        // The percentage is change over reference price. For example, change 150
                        // over reference 10000 gives "(1.50%)". A zero reference shows "-", and a
                        // missing value keeps "0.00%".
                        if (quote.Change != long.MinValue && quote.ReferencePrice != long.MinValue)
                        {
                            if (quote.ReferencePrice == 0)
                            {
                                percent = "-";
                            }
                            else
                            {
                                percent = string.Format("({0:0.00}%)", (double)quote.Change / (double)quote.ReferencePrice * 100);
                            }
                        }

                        // The id is the fourth dot-separated part. For example, "A.B.C.D.E" gives
                        // id "D". A symbol with fewer than four parts throws here, and the
                        // exception is logged.
                        var symbols = quote.Symbol.Split('.');

                        var id = symbols[3];

                        if (symbols.Length >= 5)
                        {
                            var subid = symbols[4];
                        }

                        // Zero or long.MinValue prices show as empty text.
                        var bid = quote.Bid == 0 || quote.Bid == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.Bid);
                        var bid2 = "";

                        var ask = quote.Ask == 0 || quote.Ask == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.Ask);
                        var ask2 = "";

                        // A display value containing "/" is split at the first space. For example,
                        // "12 1/4" gives "12" and "1/4", shown in separate fields and rejoined by
                        // the buttons.
                        if (bid.Contains("/"))
                        {
                            var bidsplit = bid.Split(' ');
                            bid = bidsplit[0];
                            bid2 = bidsplit[1];
                        }

                        if (ask.Contains("/"))
                        {
                            var asksplit = ask.Split(' ');
                            ask = asksplit[0];
                            ask2 = asksplit[1];
                        }

                        CD.Id = id;
                        CD.Time = time;
                        CD.Price = quote.TradingPrice == 0 || quote.TradingPrice == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.TradingPrice);
                        CD.Percent = percent;
                        CD.Change = change;
                        CD.Volume = "Vol: " + quote.TradeQuantity;
                        CD.BidPrice1 = bid;
                        CD.AskPrice1 = ask;
                        CD.BidPrice2 = bid2;
                        CD.AskPrice2 = ask2;

                        CD.BidVolume = "Vol: " + quote.BidVolume;
                        CD.AskVolume = "Vol: " + quote.AskVolume;

                        // The ▲ or ▼ prefix built above is what selects the red or green
                        // background.
                        ChangeBgColor(change);

                        // The alert icon is refreshed on each quote as well as on each
                        // UpdateAlertStatus message.
                        if (alert_symbol.Contains(m_symbol))
                        {
                            CD.AlertVisibility = Visibility.Visible;
                        }
                        else
                        {
                            CD.AlertVisibility = Visibility.Collapsed;
                        }

                        // Hides the empty-tile placeholder once real data is shown.
                        CD.TempVisibility = Visibility.Hidden;

                        #endregion
                    }
                    else if (SecurityType == 2)
                    {
                        #region

                        // Same formatting as the stock branch, plus a sub-id in the id and the
                        // trade-button switch below.
                        var quote = (QuoteDataFuture)QuoteData;

                        if (CD.Name == "")
                        {
                            Quote.UnSubSymbol(QuoteAPI, 1, quote.Symbol);
                            return;
                        }

                        // Get Date/Time ( GMT to local time )
                        var date = quote.TradeDate.ToString();
                        var time = "";

                        try
                        {
                            if (date.Length >= 8)
                            {
                                date = date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2);
                            }

                            time = String.Format("{0:00}:{1:00}:{2:00}", quote.FilledTime / 10000 % 100, quote.FilledTime / 100 % 100, quote.FilledTime % 100);

                            var dateTime = DateTime.SpecifyKind(DateTime.Parse(date + " " + time), DateTimeKind.Utc);

                            var localDateTime = dateTime.ToLocalTime();

                            date = localDateTime.ToShortDateString();
                            time = localDateTime.TimeOfDay.ToString();
                        }
                        catch (Exception)
                        {
                            time = "";
                        }

                        var exchange = quote.Exchange;

                        string name = quote.SecurityName;

                        string change = "";

                        if (quote.Change != long.MinValue)
                        {
                            change = quote.Change < 0 ? string.Format("▼{0}", Util.ConvertToDisplay(quote.Symbol, Math.Abs(quote.Change))) : quote.Change > 0 ? string.Format("▲{0}", Util.ConvertToDisplay(quote.Symbol, quote.Change)) : "";
                        }

                        var percent = "0.00%";

                        if (quote.Change != long.MinValue && quote.ReferencePrice != long.MinValue)
                        {
                            if (quote.ReferencePrice == 0)
                            {
                                percent = "-";
                            }
                            else
                            {
                                percent = string.Format("({0:0.00}%)", (double)quote.Change / (double)quote.ReferencePrice * 100);
                            }
                        }

                        var symbols = quote.Symbol.Split('.');

                        var id = symbols[3];

                        // For example, "A.B.C.D.E" gives "E". With only four parts the sub-id is
                        // empty, and the id ends in a space.
                        var subid = symbols.Length >= 5 ? symbols[4] : "";

                        var bid = quote.Bid == 0 || quote.Bid == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.Bid);
                        var bid2 = "";

                        var ask = quote.Ask == 0 || quote.Ask == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.Ask);
                        var ask2 = "";

                        if (bid.Contains("/"))
                        {
                            var bidsplit = bid.Split(' ');
                            bid = bidsplit[0];
                            bid2 = bidsplit[1];
                        }

                        if (ask.Contains("/"))
                        {
                            var asksplit = ask.Split(' ');
                            ask = asksplit[0];
                            ask2 = asksplit[1];
                        }



                        CD.Id = id + " " + subid;
                        CD.Time = time;
                        CD.Price = quote.TradingPrice == 0 || quote.TradingPrice == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.TradingPrice);
                        CD.Percent = percent;
                        CD.Change = change;
                        CD.Volume = "Vol: " + quote.TradeQuantity;
                        CD.BidPrice1 = bid;
                        CD.AskPrice1 = ask;
                        CD.BidPrice2 = bid2;
                        CD.AskPrice2 = ask2;

                        CD.BidVolume = "Vol: " + quote.BidVolume;
                        CD.AskVolume = "Vol: " + quote.AskVolume;

                        ChangeBgColor(change);

                        if (alert_symbol.Contains(m_symbol))
                        {
                            CD.AlertVisibility = Visibility.Visible;
                        }
                        else
                        {
                            CD.AlertVisibility = Visibility.Collapsed;
                        }

                        // A month of "0" or empty disables the buy and sell buttons, and any other
                        // month enables them.
                        if (quote.Month == "0" || quote.Month == "")
                        {
                            CD.BuySellEnable = false;
                        }
                        else
                        {
                            CD.BuySellEnable = true;
                        }

                        CD.TempVisibility = Visibility.Hidden;

                        #endregion
                    }
                    else if (SecurityType == 3)
                    {
                        #region

                        // Same formatting as the future branch, but without the trade-button
                        // switch.
                        var quote = (QuoteDataOption)QuoteData;

                        if (CD.Name == "")
                        {
                            Quote.UnSubSymbol(QuoteAPI, 1, quote.Symbol);
                            return;
                        }

                        // Get Date/Time ( GMT to local time )
                        var date = quote.TradeDate.ToString();
                        var time = "";

                        try
                        {
                            if (date.Length >= 8)
                            {
                                date = date.Substring(0, 4) + "/" + date.Substring(4, 2) + "/" + date.Substring(6, 2);
                            }

                            time = String.Format("{0:00}:{1:00}:{2:00}", quote.FilledTime / 10000 % 100, quote.FilledTime / 100 % 100, quote.FilledTime % 100);

                            var dateTime = DateTime.SpecifyKind(DateTime.Parse(date + " " + time), DateTimeKind.Utc);

                            var localDateTime = dateTime.ToLocalTime();

                            date = localDateTime.ToShortDateString();
                            time = localDateTime.TimeOfDay.ToString();
                        }
                        catch (Exception)
                        {
                            time = "";
                        }

                        var exchange = quote.Exchange;

                        string name = quote.SecurityName;

                        string change = "";

                        if (quote.Change != long.MinValue)
                        {
                            change = quote.Change < 0 ? string.Format("▼{0}", Util.ConvertToDisplay(quote.Symbol, Math.Abs(quote.Change))) : quote.Change > 0 ? string.Format("▲{0}", Util.ConvertToDisplay(quote.Symbol, quote.Change)) : "";
                        }

                        var percent = "0.00%";

                        if (quote.Change != long.MinValue && quote.ReferencePrice != long.MinValue)
                        {
                            if (quote.ReferencePrice == 0)
                            {
                                percent = "-";
                            }
                            else
                            {
                                percent = string.Format("({0:0.00}%)", (double)quote.Change / (double)quote.ReferencePrice * 100);
                            }
                        }

                        var symbols = quote.Symbol.Split('.');

                        var id = symbols[3];

                        var subid = symbols.Length >= 5 ? symbols[4] : "";

                        var bid = quote.Bid == 0 || quote.Bid == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.Bid);
                        var bid2 = "";

                        var ask = quote.Ask == 0 || quote.Ask == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.Ask);
                        var ask2 = "";

                        if (bid.Contains("/"))
                        {
                            var bidsplit = bid.Split(' ');
                            bid = bidsplit[0];
                            bid2 = bidsplit[1];
                        }

                        if (ask.Contains("/"))
                        {
                            var asksplit = ask.Split(' ');
                            ask = asksplit[0];
                            ask2 = asksplit[1];
                        }

                        // The id joins id, sub-id and the formatted strike price, then appends
                        // CallPut directly with no space.
                        CD.Id = id + " " + subid + " " + Util.ConvertToDisplay(quote.Symbol, quote.StrikePrice) + quote.CallPut;
                        CD.Time = time;
                        CD.Price = quote.TradingPrice == 0 || quote.TradingPrice == long.MinValue ? "" : Util.ConvertToDisplay(quote.Symbol, quote.TradingPrice);
                        CD.Percent = percent;
                        CD.Change = change;
                        CD.Volume = "Vol: " + quote.TradeQuantity;
                        CD.BidPrice1 = bid;
                        CD.AskPrice1 = ask;
                        CD.BidPrice2 = bid2;
                        CD.AskPrice2 = ask2;

                        CD.BidVolume = "Vol: " + quote.BidVolume;
                        CD.AskVolume = "Vol: " + quote.AskVolume;

                        ChangeBgColor(change);

                        if (alert_symbol.Contains(m_symbol))
                        {
                            CD.AlertVisibility = Visibility.Visible;
                        }
                        else
                        {
                            CD.AlertVisibility = Visibility.Collapsed;
                        }

                        CD.TempVisibility = Visibility.Hidden;

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Drops the first two characters of each dot-separated part longer than five characters,
        /// unless the whole symbol contains "TC.S". For example, "X.ABCDEFG" becomes "X.CDEFG".
        /// </summary>
        private string GetRealSymbolString(string symbol)
        {
            string ret = "";
            var splitSymbol = symbol.Split('.');

            for(int i = 0; i < splitSymbol.Count(); i++)
            {
                if (splitSymbol[i].Length > 5 && !symbol.Contains("TC.S"))
                {
                    splitSymbol[i] = splitSymbol[i].Substring(2);
                }

                ret += (i == 0 ? "" : ".") + splitSymbol[i];
            }

            return ret;
        }

        #region Message Handle
        /// <summary>
        /// Any tile receiving QuoteCustomClearBorder clears the shared focus. Each tile receiving
        /// UpdateAlertStatus updates its own alert list.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            switch (Group.ToString())
            {
                case "QuoteCustomClearBorder":
                    {
                        // Clearing both the style and the shared reference leaves no tile focused
                        // until the next click.
                        if (FocusedUserControl != null)
                        {
                            FocusedUserControl.backBorder.Style = Func.GetResource("CustomPanelBorderStyle_NotFocused") as Style;
                            FocusedUserControl = null;
                        }
                    }
                    break;
                case "UpdateAlertStatus":
                    {
                        if (MsgType == MessageType.ShowSelectedValue)
                        {
                            // Expects a string array of at least four entries, with the symbol at
                            // index 2 and a numeric state at index 3. Anything shorter, or not a
                            // string array, is ignored.
                            var s = MsgData as string[];

                            if (s == null || s.GetLength(0) < 4)
                            {
                                return;
                            }

                            var symbol = s[2];

                            // State 2 adds the symbol once, and any other state removes it. For
                            // example, "2" then "0" for the same symbol leaves the list as it was.
                            if (Convert.ToInt32(s[3]) == 2)
                            {
                                if (!alert_symbol.Contains(symbol))
                                {
                                    alert_symbol.Add(symbol);
                                }
                            }
                            else
                            {
                                if (alert_symbol.Contains(symbol))
                                {
                                    alert_symbol.Remove(symbol);
                                }
                            }

                            if (alert_symbol.Contains(m_symbol))
                            {
                                CD.AlertVisibility = Visibility.Visible;
                            }
                            else
                            {
                                CD.AlertVisibility = Visibility.Collapsed;
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Reports a changed spinner value through ChangeNum at Background priority. A null value,
        /// or one equal to num, such as the value MouseMove just set, is ignored.
        /// </summary>
        private void numberBox_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.numberBox.Value == null)
            {
                return;
            }

            int newnum = Convert.ToInt32(this.numberBox.Value.ToString());

            if (num == newnum)
            {
                return;
            }

            num = newnum;

            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() => {
                UserControl5.self.ChangeNum(children_index, newnum);
            }));
        }
    }
}
