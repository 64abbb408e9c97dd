// Stand-in for I4Framework.Prop (the shell library's global properties). The shell fills these;
// here they are plain settable statics with local defaults.
using System;
using System.Windows;
using System.Windows.Controls;

namespace I4Framework
{
    public static partial class Prop
    {
        public static Window MainWindow { get; set; }
        public static Page MainPage { get; set; }
        public static string AppRootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public static string AppDictionariesRPath { get; set; } = "Dictionaries/";
        public static string AppDictionariesAPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory + "Dictionaries/";
        /// <summary>The user's folder, which the shell owns: created when it is handed out.</summary>
        public static string AppUsersRootPath
        {
            get { System.IO.Directory.CreateDirectory(appUsersRootPath); return appUsersRootPath; }
            set { appUsersRootPath = value; }
        }
        static string appUsersRootPath = AppDomain.CurrentDomain.BaseDirectory + "Users/";
        public static string AppGlobalRootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public static string AppCulture { get; set; } = "zh-TW";
        public static string AppVersion { get; set; } = "";
    }
}
