/*
 * Stores and fetches a signal list object in the Windows Forms clipboard under one custom format
 * name. Only data saved by SaveRawDataToClipboard is seen by the other two methods.
 */
using System;
using System.Windows.Forms;

namespace PortfolioCommon.Signals {

  //общее внутрипрограммное clipborad "сигналов"
  public sealed class SignalListBuffer {
    private static string signals_list_format_string =
      "AlviZo SignalList Clipboard Format Name 1.0";
    public static void SaveRawDataToClipboard(object signal_list) {
      Clipboard.SetData(signals_list_format_string, signal_list);
    }
    public static bool IsMeInClipboard() {
      bool im_in = false;
      try {
        // Any exception from the clipboard query is swallowed and reported as false.
        im_in = Clipboard.ContainsData(signals_list_format_string);
      } catch (Exception) {
      }
      return im_in;
    } //IsMeInClipBoard
    public static object RestoreRawDataFromClipBoard() {
      return Clipboard.GetData(signals_list_format_string);
    }
  } //SignalListBuffer
} //PortfolioCommon.Signals
