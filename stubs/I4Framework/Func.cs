// Stand-in for I4Framework.Func (the shell library's services): in-process message bus, in-memory
// property stores, resource lookup through Application resources, a log written to Trace.
// The real shell persists properties, owns the pages and loads the skins; none of that is rebuilt here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using static I4Framework.Define;

namespace I4Framework
{
    public static partial class Func
    {
        static readonly object gate = new object();
        // group name -> registered receivers (each has a public OnFrameworkMessageEx method)
        static readonly Dictionary<string, List<object>> groups = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> commonProps = new Dictionary<string, object>();
        static readonly Dictionary<string, object> appProps = new Dictionary<string, object>();
        static readonly Dictionary<string, string> permanentData = new Dictionary<string, string>();
        static readonly Dictionary<string, string> globalPermanentData = new Dictionary<string, string>();

        // ---- message bus ----
        /// <summary>Adds receiver to group. Every caller passes false (or nothing) as the flag,
        /// so the stand-in gives it no meaning.</summary>
        public static void RegisterMessage(object receiver, string group, bool flag = false)
        {
            lock (gate)
            {
                if (!groups.TryGetValue(group, out List<object> list))
                    groups[group] = list = new List<object>();
                if (receiver != null && !list.Contains(receiver)) list.Add(receiver);
            }
        }

        public static void UnRegisterMessage(object receiver, string group)
        {
            lock (gate)
            {
                if (groups.TryGetValue(group, out List<object> list)) list.Remove(receiver);
            }
        }

        /// <summary>Delivers MsgData to every receiver registered for group, calling its
        /// OnFrameworkMessageEx(object sender, MessageType, object MsgData, object Group).</summary>
        public static void SendMessage(object sender, MessageType msgType, object msgData, string group)
        {
            object[] receivers;
            lock (gate)
            {
                if (group == null || !groups.TryGetValue(group, out List<object> list)) return;
                receivers = list.ToArray();
            }
            foreach (object r in receivers)
            {
                MethodInfo m = r.GetType().GetMethod("OnFrameworkMessageEx", BindingFlags.Public | BindingFlags.Instance);
                if (m == null) continue;
                try { m.Invoke(r, new object[] { sender, msgType, msgData, group }); }
                catch (TargetInvocationException ex) { SystemLogger(LogStatus.ERROR, r, ex.InnerException?.ToString()); }
            }
        }

        // ---- property stores (kept in memory) ----
        static object Get<T>(Dictionary<string, T> d, string key, T def) { lock (gate) return d.TryGetValue(key, out T v) ? v : def; }
        static void Set<T>(Dictionary<string, T> d, string key, T value) { lock (gate) d[key] = value; }

        public static object GetAppCommonProperty(string key, object defaultValue) => Get(commonProps, key, defaultValue);
        public static void SetAppCommonProperty(string key, object value, bool save = false, object owner = null) => Set(commonProps, key, value);
        public static object GetAppProperty(string key, object defaultValue) => Get(appProps, key, defaultValue);
        public static void SetAppProperty(string key, object value) => Set(appProps, key, value);
        public static string GetAppPermanentData(string key, string defaultValue) => (string)Get(permanentData, key, defaultValue);
        public static void SetAppPermanentData(string key, string value) => Set(permanentData, key, value);
        public static string GetAppGlobalPermanentData(string key, string defaultValue = "", bool reload = false) => (string)Get(globalPermanentData, key, defaultValue);
        public static void SetAppGlobalPermanentData(string key, string value) => Set(globalPermanentData, key, value);

        // ---- resources ----
        /// <summary>The skin/string resource under key from the application's resources; else the
        /// default, or the key itself when no default is given.</summary>
        public static object GetResource(string key, object defaultValue = null)
        {
            object res = Application.Current?.TryFindResource(key);
            return res ?? defaultValue ?? key;
        }

        // ---- log ----
        public static void SystemLogger(LogStatus status, object sender, object message)
        {
            string text = message is string[] lines ? string.Join(Environment.NewLine, lines) : message?.ToString();
            Trace.WriteLine("[" + status + "] " + sender?.GetType().Name + ": " + text);
        }
        public static void SystemLogger(LogStatus status, string message) => SystemLogger(status, null, message);
        public static void SystemLogger(object sender, string message) => SystemLogger(LogStatus.INFO, sender, message);
    }
}
