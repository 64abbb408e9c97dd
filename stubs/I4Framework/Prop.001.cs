// Stand-in for I4Framework.Prop (the shell library's global properties): what the app manager (001)
// reads. The shell fills these; here they are settable statics with local defaults.
using System;
using System.IO;

namespace I4Framework
{
    public static partial class Prop
    {
        /// <summary>The command line the shell was started with, without the program name.</summary>
        public static string[] CommandLineArguments { get; set; } = StartArguments();
        /// <summary>The shell's application id (the system name it runs under).</summary>
        public static string AppID { get; set; } = "";
        /// <summary>The folder of the current culture's resources (sounds, texts), ending with a separator.</summary>
        public static string AppCulturePath { get; set; } = AppDomain.CurrentDomain.BaseDirectory + "Dictionaries/";
        /// <summary>The folder of the shared component files, ending with a separator.</summary>
        public static string CommonComPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>The shell's executable file name.</summary>
        public static string FinalExeName { get; set; } = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
        /// <summary>Whether the shell shows its main window once the components are ready.</summary>
        public static bool IsShowMainWindow { get; set; } = true;

        static string[] StartArguments()
        {
            string[] all = Environment.GetCommandLineArgs();
            string[] rest = new string[Math.Max(0, all.Length - 1)];
            Array.Copy(all, 1, rest, 0, rest.Length);
            return rest;
        }
    }
}
