// Plain stand-in for BugSlayerClientNET.BSClientNET, the client of a crash-reporting service (not rebuilt):
// Activate() sends nothing anywhere; it writes each unhandled exception of the process to standard error,
// so a crash still leaves a trace. It changes no exception handling.
using System;

namespace BugSlayerClientNET
{
	public static class BSClientNET
	{
		private static bool active;

		public static void Activate()
		{
			if (active)
				return;
			active = true;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Console.Error.WriteLine("Unhandled exception" + (e.IsTerminating ? " (terminating)" : "") + ": " + e.ExceptionObject);
		}
	}
}
