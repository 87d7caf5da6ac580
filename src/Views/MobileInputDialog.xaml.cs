/*
 * Shows a modal dialog that collects a mobile number together with a country, whose phone code and
 * expected digit count drive both formatting and validation. Once the window has loaded, it
 * fetches the countries from GoogleAuthService, picks a default and selects it. Only after that
 * does it put any initial number in the box, so formatting and validation see that country. Typing
 * strips the text to digits, formats numbers for phone code 1, and switches the input between a
 * normal, valid or error look. Saving repeats the checks, sends the trimmed text and country id to
 * GoogleAuthService, and closes with DialogResult true only when that call reports success.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker.Views
{
    public partial class MobileInputDialog : Window
    {
        /// <summary>
        /// The country that validation and saving use; it is set only through SelectCountry, and
        /// stays null if loading fails or returns nothing.
        /// </summary>
        private Country? _selectedCountry;
        /// <summary>
        /// Set while MobileInput_TextChanged rewrites the text itself, so the TextChanged event
        /// raised by that rewrite returns at once instead of formatting again.
        /// </summary>
        private bool _isFormatting = false;
        /// <summary>
        /// Full fetched list, kept so the search box can filter it and the popup can restore it; it
        /// is replaced only by a non-empty fetch.
        /// </summary>
        private List<Country> _allCountries = new List<Country>();

        /// <summary>
        /// Set only after a successful save, to the trimmed text as typed, formatting characters
        /// included.
        /// </summary>
        public string ResultMobile { get; private set; } = string.Empty;
        /// <summary>
        /// Updated on every country selection as well as on save, so it can hold a value even when
        /// the dialog is cancelled.
        /// </summary>
        public int? ResultCountryId { get; private set; }
        public Country? SelectedCountry => _selectedCountry;

        public MobileInputDialog(string initialMobile = "", int? initialCountryId = null)
        {
            InitializeComponent();

            // The overlay is shown on the owner only when the owner is the MainWindow, and the
            // Closed handler below hides it the same way. The initial number is assigned after the
            // countries load so that the TextChanged handler formats and validates it against the
            // chosen country.
            Loaded += async (s, e) =>
            {
                if (Owner is MainWindow window)
                {
                    window.ShowModalOverlay();
                }

                await LoadCountriesAsync(initialCountryId);

                if (!string.IsNullOrWhiteSpace(initialMobile))
                {
                    MobileInput.Text = initialMobile;
                    MobileInput.SelectAll();
                }
                MobileInput.Focus();
            };

            Closed += (s, e) =>
            {
                if (Owner is MainWindow window)
                {
                    window.HideModalOverlay();
                }
            };
        }

        /// <summary>
        /// Chooses the default country in a fixed order: the preferred id, then the system region,
        /// then the signed-in user's saved CountryId, then US, then India, and finally the first
        /// entry. A null or empty fetch leaves the list and the selection as they were, and any
        /// exception shows an error under the input.
        /// </summary>
        private async Task LoadCountriesAsync(int? preferredCountryId)
        {
            try
            {
                var fetched = await GoogleAuthService.Instance.FetchCountriesAsync();
                if (fetched != null && fetched.Count > 0)
                {
                    _allCountries = fetched;
                    CountryListBox.ItemsSource = _allCountries;

                    // 1. Target best match based on preferred ID
                    Country? target = null;
                    // A null id becomes 0, and ids of 0 or below skip the lookup.
                    int targetId = preferredCountryId.GetValueOrDefault();
                    if (targetId > 0)
                    {
                        target = _allCountries.Find(c => c.Id == targetId);
                    }

                    // 2. If no preferred ID, match the system region
                    if (target == null)
                    {
                        try
                        {
                            RegionInfo region = RegionInfo.CurrentRegion;
                            string sysIso = region.TwoLetterISORegionName;
                            string sysName = region.EnglishName;
                            // The two-letter ISO region code is matched against ShortName first,
                            // and the English region name against Name only when that fails. Any
                            // exception while reading the region is swallowed, and the next step
                            // runs.
                            target = _allCountries.Find(c => !string.IsNullOrWhiteSpace(c.ShortName) && c.ShortName.Equals(sysIso, StringComparison.OrdinalIgnoreCase))
                                  ?? _allCountries.Find(c => !string.IsNullOrWhiteSpace(c.Name) && c.Name.Equals(sysName, StringComparison.OrdinalIgnoreCase));
                        }
                        catch
                        {
                        }
                    }

                    // 3. Otherwise use the user's saved CountryId
                    if (target == null)
                    {
                        int userCountryId = GoogleAuthService.Instance.CurrentUser.CountryId.GetValueOrDefault();
                        if (userCountryId > 0)
                        {
                            target = _allCountries.Find(c => c.Id == userCountryId);
                        }
                    }

                    // 4. Fallback to US or India as defaults
                    if (target == null)
                    {
                        target = _allCountries.Find(c => c.ShortName.Equals("US", StringComparison.OrdinalIgnoreCase) || c.Name.Equals("United States", StringComparison.OrdinalIgnoreCase))
                              ?? _allCountries.Find(c => c.ShortName.Equals("IN", StringComparison.OrdinalIgnoreCase) || c.Name.Equals("India", StringComparison.OrdinalIgnoreCase))
                              ?? _allCountries[0];
                    }

                    SelectCountry(target);
                }
            }
            catch (Exception ex)
            {
                SetErrorState($"Could not load countries: {ex.Message}");
            }
        }

        /// <summary>
        /// Every way of picking a country ends here: the result id, the selector text, the flag,
        /// closing the popup, focusing the number box and revalidating the digits already typed.
        /// </summary>
        private void SelectCountry(Country country)
        {
            _selectedCountry = country;
            ResultCountryId = country.Id;
            
            SelectedCountryCodeText.Text = country.SelectorDisplay;

            if (!string.IsNullOrWhiteSpace(country.FlagUrl))
            {
                try
                {
                    // CacheOption OnLoad makes the image read its data when it is created. A
                    // malformed address makes the Uri constructor throw, and the catch then clears
                    // the flag instead of failing the selection.
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(country.FlagUrl, UriKind.Absolute);
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    SelectedCountryFlagBrush.ImageSource = bitmap;
                }
                catch
                {
                    SelectedCountryFlagBrush.ImageSource = null;
                }
            }
            else
            {
                SelectedCountryFlagBrush.ImageSource = null;
            }

            CountryPopup.IsOpen = false;
            MobileInput.Focus();
            
            // Revalidate current digits
            ValidateCurrentInput(System.Text.RegularExpressions.Regex.Replace(MobileInput.Text ?? string.Empty, @"\D", ""));
        }

        /// <summary>
        /// A click arriving within 200 ms of any popup close is ignored, so a close followed at
        /// once by this click leaves the popup closed instead of toggling it open again.
        /// </summary>
        private void CountrySelectorBtn_Click(object sender, RoutedEventArgs e)
        {
            // Debounce: if the popup was closed fractions of a second ago,
            // do not re-open it.
            long now = Environment.TickCount64;
            if (now - _lastClosedTimestamp < 200)
            {
                return;
            }

            if (CountryPopup.IsOpen)
            {
                CountryPopup.IsOpen = false;
            }
            else
            {
                OpenCountryPopup();
            }
        }

        /// <summary>
        /// Down, Up, Enter or Space on the selector always opens the popup, even if it is already
        /// open, and marks the key handled.
        /// </summary>
        private void CountrySelectorBtn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Enter || e.Key == Key.Space)
            {
                e.Handled = true;
                OpenCountryPopup();
            }
        }

        private void OpenCountryPopup()
        {
            // Retrieve actual rendering width of the input area
            double parentWidth = UnifiedInputBorder.ActualWidth;
            // Matches the popup to the rendered input width. Before layout, ActualWidth is 0, so
            // 476 is used.
            CountryPopupBorder.Width = parentWidth > 0 ? parentWidth : 476; // fallback
            
            CountryPopup.IsOpen = true;
        }

        /// <summary>
        /// Each opening resets the search to empty, shows the full list and highlights the current
        /// country. Focus moves to the search box through the dispatcher at Input priority, after
        /// the popup has been shown.
        /// </summary>
        private void CountryPopup_Opened(object sender, EventArgs e)
        {
            CountrySearchBox.Text = string.Empty;
            CountrySearchPlaceholder.Visibility = Visibility.Visible;
            CountryListBox.ItemsSource = _allCountries;

            if (_selectedCountry != null)
            {
                CountryListBox.SelectedItem = _selectedCountry;
                CountryListBox.ScrollIntoView(_selectedCountry);
            }

            // Async focus to give popup window stable rendering time
            Dispatcher.BeginInvoke(new Action(() =>
            {
                CountrySearchBox.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        // Timestamp of when the popup was last closed, to debounce close-then-reopen click sequences
        private long _lastClosedTimestamp = 0;

        private void CountryPopup_Closed(object sender, EventArgs e)
        {
            // Read by CountrySelectorBtn_Click for the 200 ms debounce.
            _lastClosedTimestamp = Environment.TickCount64;
        }

        /// <summary>
        /// Filters by case-insensitive substring on Name or ShortName, or on the digits of
        /// PhoneCode. For example, "44" keeps any country whose phone code contains 44, whatever
        /// its name. A blank query restores the full list.
        /// </summary>
        private void CountrySearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string query = CountrySearchBox.Text.Trim();
            CountrySearchPlaceholder.Visibility = string.IsNullOrEmpty(query) ? Visibility.Visible : Visibility.Collapsed;

            if (string.IsNullOrWhiteSpace(query))
            {
                CountryListBox.ItemsSource = _allCountries;
                return;
            }

            var filtered = _allCountries.FindAll(c =>
                c.Name.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                c.ShortName.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                c.PhoneCode.ToString().Contains(query));

            CountryListBox.ItemsSource = filtered;
        }

        private void CountrySearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Close popup and return focus to mobile input if ESCAPE is pressed
                CountryPopup.IsOpen = false;
                MobileInput.Focus();
                e.Handled = true;
                return;
            }

            // Down moves focus into the list and selects the first row only when nothing is
            // selected yet, so an existing highlight such as the current country is kept.
            if (e.Key == Key.Down)
            {
                // Move down to list and select first item if needed
                if (CountryListBox.HasItems)
                {
                    CountryListBox.Focus();
                    if (CountryListBox.SelectedIndex < 0)
                    {
                        CountryListBox.SelectedIndex = 0;
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Enter)
            {
                // Enter picks the first row of the list as currently filtered, not the highlighted
                // row. With the query "ind", that is whichever matching country comes first in the
                // fetched order.
                if (CountryListBox.HasItems)
                {
                    var c = CountryListBox.Items[0] as Country;
                    if (c != null)
                    {
                        SelectCountry(c);
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// The click target is usually a text or border inside the row template, so the code walks
        /// up to the enclosing ListBoxItem and takes its DataContext as the country. Clicks outside
        /// any row fall through unhandled.
        /// </summary>
        private void CountryListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Check if user clicked an item
            var depObj = e.OriginalSource as DependencyObject;
            if (depObj != null)
            {
                var listBoxItem = FindVisualParent<ListBoxItem>(depObj);
                if (listBoxItem != null)
                {
                    if (listBoxItem.DataContext is Country c)
                    {
                        SelectCountry(c);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the given element to the first T, the element itself
        /// included; null when there is none.
        /// </summary>
        private static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject? current = child;
            while (current != null && current is not T)
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current as T;
        }

        /// <summary>
        /// Enter or Space selects the highlighted row and does nothing when no row is highlighted.
        /// Escape closes the popup and hands focus back to the number box.
        /// </summary>
        private void CountryListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                var selectedItem = CountryListBox.SelectedItem as Country;
                if (selectedItem != null)
                {
                    SelectCountry(selectedItem);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Escape)
            {
                CountryPopup.IsOpen = false;
                MobileInput.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The placeholder follows the raw text, while validation uses only the digits.
        /// </summary>
        private void MobileInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isFormatting) return;

            string text = MobileInput.Text;
            MobilePlaceholderText.Visibility = string.IsNullOrEmpty(text) ? Visibility.Visible : Visibility.Collapsed;

            // Extract digits
            string digits = System.Text.RegularExpressions.Regex.Replace(text, @"\D", "");

            // Auto-format if US (phone code 1)
            if (_selectedCountry?.PhoneCode == 1 && digits.Length <= 10 && !text.Contains("+"))
            {
                _isFormatting = true;
                string formatted = FormatUsPhone(digits);
                int oldCaret = MobileInput.CaretIndex;
                MobileInput.Text = formatted;
                
                int diff = formatted.Length - text.Length;
                MobileInput.CaretIndex = Math.Min(formatted.Length, Math.Max(0, oldCaret + diff));
                _isFormatting = false;
            }

            ValidateCurrentInput(digits);
        }

        /// <summary>
        /// Builds the US layout from the digits step by step: "415" gives "(415", "41555" gives
        /// "(415) 55", and "4155551234" gives "(415) 555-1234". The last group is capped at 4
        /// digits.
        /// </summary>
        private string FormatUsPhone(string digits)
        {
            if (digits.Length == 0) return "";
            if (digits.Length <= 3) return "(" + digits;
            if (digits.Length <= 6) return "(" + digits.Substring(0, 3) + ") " + digits.Substring(3);
            return $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6, Math.Min(4, digits.Length - 6))}";
        }

        /// <summary>
        /// Compares the digit count with the country's PhoneLength. Empty input shows the neutral
        /// look, and a missing or non-positive length accepts any count. With a PhoneLength of 10,
        /// 9 digits report too short, 11 too long, and exactly 10 show the check icon.
        /// </summary>
        private void ValidateCurrentInput(string digits)
        {
            if (string.IsNullOrEmpty(digits))
            {
                SetNormalState();
                return;
            }

            int expectedLen = _selectedCountry?.PhoneLength ?? 0;
            if (expectedLen <= 0)
            {
                SetValidState();
                return;
            }

            if (digits.Length < expectedLen)
            {
                SetErrorState($"Invalid phone number | {digits}: too short");
            }
            else if (digits.Length > expectedLen)
            {
                SetErrorState("Invalid phone number | too long");
            }
            else
            {
                SetValidState();
            }
        }

        private bool _hasError = false;

        /// <summary>
        /// Clears the error flag before UpdateBorderBrush, because that method leaves the border
        /// alone while an error is flagged.
        /// </summary>
        private void SetNormalState()
        {
            _hasError = false;
            UpdateBorderBrush();
            UnifiedInputBorder.Background = (Brush)FindResource("ThemeInputBgBrush");
            ValidCheckIcon.Visibility = Visibility.Collapsed;
            ErrorMessageText.Visibility = Visibility.Collapsed;
            SubtextHint.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Uses fixed colours instead of theme resources: a red border, and a background chosen by
        /// ThemeManager's dark flag. These stay until a normal or valid state replaces them.
        /// </summary>
        private void SetErrorState(string message)
        {
            _hasError = true;
            UnifiedInputBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f87171"));
            bool isDark = Ultimate_SEO_Checker.Services.ThemeManager.Instance.IsDarkTheme;
            UnifiedInputBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#231116" : "#fef2f2"));
            ValidCheckIcon.Visibility = Visibility.Collapsed;
            ErrorMessageText.Text = message;
            ErrorMessageText.Visibility = Visibility.Visible;
            SubtextHint.Visibility = Visibility.Collapsed;
        }

        private void SetValidState()
        {
            _hasError = false;
            UpdateBorderBrush();
            UnifiedInputBorder.Background = (Brush)FindResource("ThemeInputBgBrush");
            ValidCheckIcon.Visibility = Visibility.Visible;
            ErrorMessageText.Visibility = Visibility.Collapsed;
            SubtextHint.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns early while an error is shown, so focus changes do not replace the red border.
        /// Otherwise the border is highlighted while the number box holds keyboard focus, and uses
        /// the theme brush when it does not.
        /// </summary>
        private void UpdateBorderBrush()
        {
            if (_hasError) return;

            if (MobileInput.IsKeyboardFocusWithin)
            {
                UnifiedInputBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#38bdf8"));
            }
            else
            {
                UnifiedInputBorder.BorderBrush = (Brush)FindResource("ThemeInputBorderBrush");
            }
        }

        private void MobileInput_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateBorderBrush();
        }

        private void MobileInput_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateBorderBrush();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void MobileInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && SaveBtn.IsEnabled)
            {
                // Enter in the number field submits through the same path as the Save button, with
                // the same checks, and does nothing while that button is disabled by a save.
                Save_Click(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                // Escape first closes an open popup. Only when the popup is already closed does it
                // cancel the dialog.
                if (CountryPopup.IsOpen)
                {
                    CountryPopup.IsOpen = false;
                }
                else
                {
                    Cancel_Click(sender, e);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // Open dropdown on Down/Up arrows if at start of text input
                if (Keyboard.Modifiers == ModifierKeys.Alt || MobileInput.CaretIndex == 0)
                {
                    e.Handled = true;
                    OpenCountryPopup();
                }
            }
        }

        /// <summary>
        /// Checks run in order: digits present, digit count against PhoneLength, then a selected
        /// country with a positive id. The first failure shows its message and stops. The saved
        /// value is the trimmed raw text, not just the digits, so "(415) 555-1234" is sent with its
        /// punctuation.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            string raw = MobileInput.Text.Trim();
            string digits = System.Text.RegularExpressions.Regex.Replace(raw, @"\D", "");

            // Empty mobile field check
            if (string.IsNullOrWhiteSpace(digits))
            {
                SetErrorState("Please enter your mobile number.");
                MobileInput.Focus();
                return;
            }

            int expectedLen = _selectedCountry?.PhoneLength ?? 0;
            if (expectedLen > 0)
            {
                if (digits.Length < expectedLen)
                {
                    SetErrorState($"Invalid phone number | {digits}: too short");
                    MobileInput.Focus();
                    return;
                }
                if (digits.Length > expectedLen)
                {
                    SetErrorState("Invalid phone number | too long");
                    MobileInput.Focus();
                    return;
                }
            }

            // Strict country requirement check: User MUST select a country
            if (_selectedCountry == null || _selectedCountry.Id <= 0)
            {
                SetErrorState("Please select your country / region.");
                return;
            }

            // Save input values before accessing them across async yield boundaries
            int selectedCountryId = _selectedCountry.Id;

            // Disabling the button also blocks Enter in the number box, because
            // MobileInput_KeyDown checks SaveBtn.IsEnabled. This prevents a second save while one
            // is awaited.
            SaveBtn.IsEnabled = false;
            SaveBtn.Content = "Saving...";
            
            try
            {
                bool success = await GoogleAuthService.Instance.UpdateMobileAsync(raw, selectedCountryId);

                if (success)
                {
                    ResultMobile = raw;
                    ResultCountryId = selectedCountryId;
                    // Setting DialogResult is what makes the caller's ShowDialog return true.
                    DialogResult = true;
                    Close();
                }
                else
                {
                    SetErrorState("Could not save to database. Please check connection and try again.");
                }
            }
            catch (Exception ex)
            {
                SetErrorState($"Save failed: {ex.Message}");
            }
            finally
            {
                // Runs on every path, including after a successful Close, so a failed attempt
                // leaves the button ready for another try.
                SaveBtn.IsEnabled = true;
                SaveBtn.Content = "Save Mobile Number";
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }
        private void HeaderPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not actually held, so the handler checks the
            // button state and also ignores any exception.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                try { DragMove(); } catch { }
            }
        }

        private void PrivacyPolicy_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // UseShellExecute hands the web address to the system's default handler, and any
                // failure to launch it is ignored.
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://www.vendor-site.example/privacy-policy/ultimate-seo-checker/windows",
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
            }
            catch { }
        }

        private void TermsOfService_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same launch as the privacy link, for the terms page.
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://www.vendor-site.example/terms-and-conditions/ultimate-seo-checker/windows",
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
            }
            catch { }
        }
    }
}
