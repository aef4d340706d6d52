// Stand-in for the host framework's static helpers: app settings, resources, the message bus
// between windows, and the system log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using I4Framework.Define;

namespace I4Framework.Define
{
    public enum MessageType
    {
        Add,
        MessageBus,
        SendMessage
    }

    public enum LogStatus
    {
        Error,
        error = Error,
        SelectLog
    }
}

namespace I4Framework
{
    public static class Func
    {
        private static readonly ConcurrentDictionary<string, object> appCommonProperties = new ConcurrentDictionary<string, object>();
        private static readonly ConcurrentDictionary<string, string> appGlobalPermanentData = new ConcurrentDictionary<string, string>();

        // Receivers registered per message group, with whether each takes its own messages.
        private static readonly Dictionary<string, List<KeyValuePair<object, bool>>> receivers = new Dictionary<string, List<KeyValuePair<object, bool>>>();

        #region Settings
        /// <summary>
        /// The app setting stored under key, or defaultValue when none is stored.
        /// </summary>
        public static object GetAppCommonProperty(string key, string defaultValue)
        {
            object value;
            if (appCommonProperties.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetAppCommonProperty(string key, object value)
        {
            appCommonProperties[key] = value;
        }

        /// <summary>
        /// The permanent value stored under key, or defaultValue when none is stored; with
        /// storeDefault the default is stored as the value.
        /// </summary>
        public static string GetAppGlobalPermanentData(string key, string defaultValue, bool storeDefault)
        {
            if (storeDefault)
            {
                return appGlobalPermanentData.GetOrAdd(key, defaultValue);
            }
            string value;
            if (appGlobalPermanentData.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }
        #endregion

        /// <summary>
        /// The application resource under key (strings, styles), or fallback when there is none.
        /// </summary>
        public static object GetResource(string key, object fallback)
        {
            Application application = Application.Current;
            if (application != null && application.Resources.Contains(key))
            {
                return application.Resources[key];
            }
            return fallback;
        }

        #region Message bus
        /// <summary>
        /// Registers receiver for the messages of group; it receives them through its method
        /// OnFrameworkMessageEx(object sender, MessageType type, object data, object group).
        /// </summary>
        public static void RegisterMessage(object receiver, string group, bool receiveOwnMessages)
        {
            lock (receivers)
            {
                List<KeyValuePair<object, bool>> list;
                if (!receivers.TryGetValue(group, out list))
                {
                    list = new List<KeyValuePair<object, bool>>();
                    receivers[group] = list;
                }
                list.RemoveAll(r => ReferenceEquals(r.Key, receiver));
                list.Add(new KeyValuePair<object, bool>(receiver, receiveOwnMessages));
            }
        }

        public static void UnRegisterMessage(object receiver, string group)
        {
            lock (receivers)
            {
                List<KeyValuePair<object, bool>> list;
                if (receivers.TryGetValue(group, out list))
                {
                    list.RemoveAll(r => ReferenceEquals(r.Key, receiver));
                }
            }
        }

        /// <summary>
        /// Delivers the message to every receiver registered for group.
        /// </summary>
        public static void SendMessage(object sender, MessageType type, object data, string group)
        {
            KeyValuePair<object, bool>[] current;
            lock (receivers)
            {
                List<KeyValuePair<object, bool>> list;
                if (!receivers.TryGetValue(group, out list))
                {
                    return;
                }
                current = list.ToArray();
            }
            foreach (KeyValuePair<object, bool> receiver in current)
            {
                if (ReferenceEquals(receiver.Key, sender) && !receiver.Value)
                {
                    continue;
                }
                MethodInfo method = receiver.Key.GetType().GetMethod("OnFrameworkMessageEx",
                    new Type[] { typeof(object), typeof(MessageType), typeof(object), typeof(object) });
                if (method != null)
                {
                    method.Invoke(receiver.Key, new object[] { sender, type, data, group });
                }
            }
        }
        #endregion

        public static void SystemLogger(LogStatus status, object sender, params string[] messages)
        {
            string source = sender == null ? "" : sender.GetType().Name + ": ";
            Trace.WriteLine("[" + status + "] " + source + string.Join(" ", messages));
        }
    }
}
