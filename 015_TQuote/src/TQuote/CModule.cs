using System;
using System.Windows;
using System.Windows.Controls;
using I4Framework;
using static I4Framework.Define;

namespace TQuote
{
    /// <summary>
    /// The board's entry in the host: once the quote connection is up (TQuoteUC.TQuote_Loaded),
    /// AddMenuItem puts a "Go ATM" item for the board on the host main window's context menu,
    /// which marks and scrolls to the at-the-money strike again. May be called off the UI thread.
    /// </summary>
    public static class CModule
    {
        public static void AddMenuItem(TQuoteUC panel)
        {
            panel.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    Window window = Prop.MainWindow ?? Application.Current?.MainWindow;
                    if (window == null)
                        return;
                    if (window.ContextMenu == null)
                        window.ContextMenu = new ContextMenu();
                    foreach (object o in window.ContextMenu.Items)
                        if (o is MenuItem mi && mi.Tag == panel)
                            return;

                    MenuItem item = new MenuItem();
                    item.Header = Func.GetResource("OptionTrader.k0501", "Go ATM").ToString();
                    item.Tag = panel;
                    item.Click += (s, e) =>
                    {
                        Common.isScrollIntoView = false;
                        panel.SetATM();
                    };
                    window.ContextMenu.Items.Add(item);
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Error, panel, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }));
        }
    }
}
