/*
 * Switches the WPF application between the dark and light theme resource dictionaries through one
 * shared instance, and follows the Windows app theme setting. Initialize reads the system setting
 * and applies it. ToggleTheme and SetTheme mark a user override, and after that, system preference
 * changes are ignored for the rest of the run. ApplyTheme swaps the merged dictionary and then
 * raises ThemeChanged. Application.Current must exist before any theme is applied.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using Ultimate_SEO_Checker.Helpers;

namespace Ultimate_SEO_Checker.Services
{
    public class ThemeManager
    {
        /// <summary>
        /// Lazy creates the instance once, so the constructor subscribes to SystemEvents only once.
        /// </summary>
        private static readonly Lazy<ThemeManager> _instance = new Lazy<ThemeManager>(() => new ThemeManager());
        public static ThemeManager Instance => _instance.Value;

        /// <summary>
        /// Reads as dark until Initialize or another apply call runs.
        /// </summary>
        private bool _isDarkTheme = true;
        /// <summary>
        /// Once set, it is never cleared.
        /// </summary>
        private bool _hasUserOverridden = false;

        public bool IsDarkTheme => _isDarkTheme;

        /// <summary>
        /// Raised with the new dark flag after every ApplyTheme, even when the value did not change
        /// or the dictionary swap failed.
        /// </summary>
        public event EventHandler<bool> ThemeChanged;

        private ThemeManager()
        {
            try
            {
                SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            }
            catch { }
        }

        public void Initialize()
        {
            bool isDark = DetectSystemIsDarkTheme();
            ApplyTheme(isDark);
        }

        public bool DetectSystemIsDarkTheme()
        {
            try
            {
                // A missing value reads as 0 and is treated as dark, and an exception also gives
                // dark.
                int lightTheme = RegistryManager.GetInt(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", 0, false);
                return lightTheme == 0; // 0 = Dark Theme; 1 = Light Theme
            }
            catch { }
            return true;
        }

        public void ToggleTheme()
        {
            _hasUserOverridden = true;
            ApplyTheme(!_isDarkTheme);
        }

        public void SetTheme(bool isDark)
        {
            _hasUserOverridden = true;
            ApplyTheme(isDark);
        }

        /// <summary>
        /// Calling this directly does not set the override flag, so later system changes can still
        /// replace the theme.
        /// </summary>
        public void ApplyTheme(bool isDark)
        {
            _isDarkTheme = isDark;
            try
            {
                var themeUri = isDark
                    ? new Uri("Themes/DarkTheme.xaml", UriKind.Relative)
                    : new Uri("Themes/LightTheme.xaml", UriKind.Relative);

                // Setting Source loads the XAML, and this happens before anything is removed. So
                // if loading throws, the catch block leaves the current theme dictionaries in
                // place, although _isDarkTheme and the event already show the new value.
                var newTheme = new ResourceDictionary { Source = themeUri };

                // Clear out old theme dictionaries
                var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
                // Walks backwards so that RemoveAt does not shift entries not yet visited. Any
                // dictionary whose source path contains either file name is removed. The new theme
                // then goes in at index 0, which gives it the lowest precedence among the merged
                // dictionaries, so later dictionaries defining the same keys override it.
                for (int i = mergedDictionaries.Count - 1; i >= 0; i--)
                {
                    var dict = mergedDictionaries[i];
                    if (dict.Source != null && 
                        (dict.Source.OriginalString.Contains("DarkTheme.xaml") || 
                         dict.Source.OriginalString.Contains("LightTheme.xaml")))
                    {
                        mergedDictionaries.RemoveAt(i);
                    }
                }

                // Insert new theme at index 0
                mergedDictionaries.Insert(0, newTheme);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error applying theme: " + ex.Message);
            }

            ThemeChanged?.Invoke(this, _isDarkTheme);
        }

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only General preference changes are checked, and only while the user has not picked
            // a theme.
            if (!_hasUserOverridden && e.Category == UserPreferenceCategory.General)
            {
                // Re-check system color scheme preferences on main thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    bool isDark = DetectSystemIsDarkTheme();
                    // Skips applying when the system setting matches the current theme, so
                    // ThemeChanged is not raised for changes that make no difference.
                    if (isDark != _isDarkTheme)
                    {
                        ApplyTheme(isDark);
                    }
                });
            }
        }
    }
}
