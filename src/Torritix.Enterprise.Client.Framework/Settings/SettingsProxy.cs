/*
 * Exposes optional public static hooks named OnAdding, OnAdded, OnRemoving and OnRemoved, declared
 * on the settings type, separately for each TSettings type. Each public wrapper calls its hook if
 * one was found and otherwise does nothing.
 */
using System;
using System.Reflection;
using Torritix.Obviria.Configuration;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal static class SettingsProxy<TSettings> where TSettings : Config<TSettings>, IConfig, new()
    {
        private static readonly Action _OnAdding;
        private static readonly Action _OnAdded;
        private static readonly Action _OnRemoving;
        private static readonly Action _OnRemoved;

        /// <summary>
        /// Runs once per closed TSettings type before first use. Binding to Action needs a
        /// parameterless void method, so a hook with another signature throws here and surfaces as
        /// a TypeInitializationException.
        /// </summary>
        static SettingsProxy()
        {
            // Without FlattenHierarchy, only static methods declared on TSettings itself are
            // found, not ones inherited from Config<TSettings>.
            foreach (var type in typeof(TSettings).GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                switch (type.Name)
                {
                    case "OnAdding":
                        _OnAdding = (Action)type.CreateDelegate(typeof(Action));
                        break;
                    case "OnAdded":
                        _OnAdded = (Action)type.CreateDelegate(typeof(Action));
                        break;
                    case "OnRemoving":
                        _OnRemoving = (Action)type.CreateDelegate(typeof(Action));
                        break;
                    case "OnRemoved":
                        _OnRemoved = (Action)type.CreateDelegate(typeof(Action));
                        break;
                }
            }
        }

        public static void OnAdding()
        {
            _OnAdding?.Invoke();
        }

        public static void OnAdded()
        {
            _OnAdded?.Invoke();
        }

        public static void OnRemoving()
        {
            _OnRemoving?.Invoke();
        }

        public static void OnRemoved()
        {
            _OnRemoved?.Invoke();
        }
    }
}
