// Stand-in for I4Framework.Func (the shell library): the page registry, page switching, bitmap
// and resource-dictionary loading that the containers (005) use. The real shell creates the pages
// and owns the main frame; here the host fills Pages and ChangePage makes the named page current.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using static I4Framework.Define;

namespace I4Framework
{
    public static partial class Func
    {
        /// <summary>The shell's pages by name, in creation order (filled by the host).</summary>
        public static readonly List<KeyValuePair<string, Page>> Pages = new List<KeyValuePair<string, Page>>();

        public static List<string> GetPageNameList() => Pages.Select(p => p.Key).ToList();

        public static Page GetPageByName(string name) => Pages.FirstOrDefault(p => p.Key == name).Value;

        /// <summary>Makes the named page the main page and then calls finished(pageName).
        /// The slide animation (animate, forward) belongs to the shell's frame and is not drawn here.</summary>
        public static void ChangePage(string pageName, bool animate, bool forward, Delegate finished)
        {
            Page page = GetPageByName(pageName);
            if (page == null)
            {
                SystemLogger(LogStatus.ERROR, null, "[ChangePage] no page named " + pageName);
                return;
            }
            Prop.MainPage = page;
            if (Prop.MainWindow != null && Prop.MainWindow.Content is Frame frame)
                frame.Content = page;
            finished?.DynamicInvoke(pageName);
        }

        /// <summary>An image shipped as a resource of the owner's assembly under Images/.</summary>
        public static BitmapImage GetBitmapImage(object owner, string fileName, bool fromResource, bool freeze = false)
        {
            try
            {
                string asm = (owner ?? Application.Current).GetType().Assembly.GetName().Name;
                return LoadBitmap(new Uri("pack://application:,,,/" + asm + ";component/Images/" + fileName, UriKind.Absolute), freeze);
            }
            catch (Exception ex)
            {
                SystemLogger(LogStatus.ERROR, owner, ex.Message);
                return null;
            }
        }

        /// <summary>The image at uri, read whole at once (OnLoad), frozen when asked; shared by
        /// GetBitmapImage and GetImageFromFile, whose callers catch what it throws.</summary>
        private static BitmapImage LoadBitmap(Uri uri, bool freeze)
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.UriSource = uri;
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.EndInit();
            if (freeze) img.Freeze();
            return img;
        }

        /// <summary>Merges a resource dictionary (file path or pack URI) into the application's
        /// resources once, so GetResource finds its keys.</summary>
        public static void LoadResourceDictionary(string path)
        {
            if (Application.Current == null) return;
            Uri uri = new Uri(path, UriKind.RelativeOrAbsolute);
            var merged = Application.Current.Resources.MergedDictionaries;
            if (merged.Any(d => d.Source == uri)) return;
            merged.Add(new ResourceDictionary { Source = uri });
        }
    }
}
