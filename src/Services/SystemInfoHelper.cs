/*
 * Supplies text describing the device: its machine name, a readable Windows version, and its MAC
 * and IP addresses taken from NetworkHelper. The name and version methods catch every exception
 * and fall back to fixed text, so they return a string rather than throw.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Ultimate_SEO_Checker.Helpers;

namespace Ultimate_SEO_Checker.Services
{
    public static class SystemInfoHelper
    {
        public static string GetDeviceName()
        {
            try
            {
                // An empty or whitespace machine name, or an exception, gives "Windows Desktop
                // App".
                if (!string.IsNullOrWhiteSpace(Environment.MachineName))
                    return Environment.MachineName;
            }
            catch { }
            return "Windows Desktop App";
        }

        public static string GetWindowsVersion()
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    string productName = RegistryManager.GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
                    string displayVersion = RegistryManager.GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion");
                    string currentBuildStr = RegistryManager.GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");
                    // A build number of 22000 or higher is named Windows 11. For example, "Windows
                    // 10 Pro" on such a build becomes "Windows 11 Pro", and the DisplayVersion is
                    // added in parentheses when present.
                    if (int.TryParse(currentBuildStr, out int buildNumber) && buildNumber >= 22000)
                    {
                        if (!string.IsNullOrEmpty(productName) && productName.Contains("Windows 10"))
                        {
                            productName = productName.Replace("Windows 10", "Windows 11");
                        }
                        else if (string.IsNullOrEmpty(productName) || !productName.Contains("Windows 11"))
                        {
                            productName = "Windows 11";
                        }
                    }

                    // An empty product name, or any OS other than Windows, falls through to the
                    // runtime's OS description. If that also throws, the result is "Windows
                    // Desktop".
                    if (!string.IsNullOrWhiteSpace(productName))
                    {
                        return !string.IsNullOrWhiteSpace(displayVersion)
                            ? $"{productName} ({displayVersion})"
                            : productName;
                    }
                }
            }
            catch { }

            try
            {
                return RuntimeInformation.OSDescription;
            }
            catch { }
            return "Windows Desktop";
        }

        public static string GetMacAddress()
        {
            return NetworkHelper.GetMacAddress();
        }

        public static string GetIpAddress()
        {
            return NetworkHelper.GetIPAddress();
        }
    }
}
