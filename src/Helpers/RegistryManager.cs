using System;
using Microsoft.Win32;

namespace Ultimate_SEO_Checker.Helpers
{
    /// <summary>
    /// The app's own values under HKCU\Software\UltimateSEOChecker, and reads of system keys by
    /// path. Off Windows every call throws PlatformNotSupportedException; callers catch it.
    /// </summary>
    public static class RegistryManager
    {
        private const string AppKeyPath = @"Software\UltimateSEOChecker";

        /// <summary>
        /// With a backslash in the first argument it is a key path under HKLM and the second is
        /// the value name; otherwise the first is a value under the app key and the second its
        /// default.
        /// </summary>
        public static string? GetString(string nameOrPath, string? defaultOrValueName)
        {
            if (nameOrPath.Contains('\\'))
            {
                using var systemKey = Registry.LocalMachine.OpenSubKey(nameOrPath);
                return systemKey?.GetValue(defaultOrValueName ?? "")?.ToString();
            }
            using var key = Registry.CurrentUser.OpenSubKey(AppKeyPath);
            return key?.GetValue(nameOrPath)?.ToString() ?? defaultOrValueName;
        }

        public static int GetInt(string name, int defaultValue)
        {
            return GetInt(AppKeyPath, name, defaultValue, false);
        }

        public static int GetInt(string keyPath, string valueName, int defaultValue, bool localMachine)
        {
            using var key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(keyPath);
            var value = key?.GetValue(valueName);
            return value is int i ? i : int.TryParse(value?.ToString(), out var parsed) ? parsed : defaultValue;
        }

        public static void Set(string name, string value)
        {
            using var key = Registry.CurrentUser.CreateSubKey(AppKeyPath);
            key.SetValue(name, value, RegistryValueKind.String);
        }

        public static void Set(string name, int value)
        {
            using var key = Registry.CurrentUser.CreateSubKey(AppKeyPath);
            key.SetValue(name, value, RegistryValueKind.DWord);
        }

        public static bool Exists(string name)
        {
            using var key = Registry.CurrentUser.OpenSubKey(AppKeyPath);
            return key?.GetValue(name) != null;
        }

        public static void Delete(string name)
        {
            using var key = Registry.CurrentUser.OpenSubKey(AppKeyPath, true);
            key?.DeleteValue(name, false);
        }
    }
}
