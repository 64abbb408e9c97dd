/*
 * Starts the application only when the shutdown guard reports that no other instance answered its
 * named event. On that path it activates the BSClientNET client, enables visual styles and runs
 * MainForm until it closes. The empty catch swallows any exception that escapes startup or the
 * message loop, so the process simply exits.
 */
using System;
using System.Windows.Forms;
using PortfolioManagerAdapter;
using PortfolioCommon;
using DormeMex.Strings;
using tsServerShutdownGuard;
using DormeMex;
using BugSlayerClientNET;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using System.Runtime.Serialization.Formatters.Binary;
using DormeMex.Common;

namespace DormeMex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                if (tsServerShutdownGuard.tsServerShutdownGuard.CheckTsServerIsDown())
                {
                    BSClientNET.Activate();

                    Application.EnableVisualStyles();
                    // WinForms requires this call before any window is created, so it must stay
                    // ahead of the MainForm construction.
                    Application.SetCompatibleTextRenderingDefault(false);

                    Application.Run(new MainForm());
                }
            }
            catch
            {
            }
        }
    }
}
