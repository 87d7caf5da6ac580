/*
 * Handles the main window's interactions outside the audit engine: starting audits from the header
 * box, the Enter key and the landing chips, rescanning, copying and exporting the current report,
 * the Google sign-in flow, dragging the window by its custom header, and theme switching. Most
 * handlers read or change shared window state: `_currentReport` feeds rescans, copies, exports and
 * theme repaints, and `_activeTabId` chooses which section is shown. `SignIn_Click` wraps the
 * sign-in call between `SetSignInLoading(true)` and `SetSignInLoading(false)`, which show and hide
 * the overlay and start and stop its looping animations. Header dragging is a three-step sequence:
 * mouse-down arms `_isHeaderDragPotential`, mouse-move turns it into a real drag once past a
 * threshold, and mouse-up disarms it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HtmlAgilityPack;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    /// <summary>
    /// Header & Landing Handlers, Report Actions, Landing Page Auth & Dropdown Handlers, Custom Window Dragging, Theme Toggle Handlers.
    /// </summary>
    public partial class MainWindow
    {
        #region Header & Landing Handlers

        /// <summary>
        /// Passes the header box text to StartAudit exactly as typed; nothing is trimmed or checked
        /// here.
        /// </summary>
        private void HeaderSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            StartAudit(HeaderUrlInput.Text);
        }

        private void HeaderUrlInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the Enter key starts an audit; every other key falls through to normal text
            // entry.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                StartAudit(HeaderUrlInput.Text);
            }
        }

        private void Brand_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the brand area returns to the landing view whether or not a report is on
            // screen.
            ShowLandingView();
        }

        /// <summary>
        /// Click handler for the suggestion chips on the landing screen. Reads the
        /// target URL from the chip's Tag, populates the landing URL box, and starts
        /// an audit for it.
        /// </summary>
        private void SuggestionChip_Click(object sender, RoutedEventArgs e)
        {
            // A sender that is not a Button, or a chip whose Tag is not a string, is silently
            // ignored.
            if (sender is not System.Windows.Controls.Button chipBtn) return;
            if (chipBtn.Tag is not string urlTag) return;
            LandingUrlInput.Text = urlTag;
            StartAudit(urlTag);
        }
        #endregion

        #region Report Actions

        private void Rescan_Click(object sender, RoutedEventArgs e)
        {
            string? target = !string.IsNullOrWhiteSpace(_currentReport?.Url) ? _currentReport.Url : HeaderUrlInput.Text;
            if (!string.IsNullOrWhiteSpace(target))
            {
                // Resetting the tab before the audit makes the fresh result open on the overview
                // section rather than on the tab last viewed.
                _activeTabId = "section-overview";
                StartAudit(target);
            }
        }

        private void CopySummary_Click(object sender, RoutedEventArgs e)
        {
            if (_currentReport != null)
            {
                // Builds a five-line plain-text summary joined with \n, using the score, grade
                // label, pass/warn/fail counts, title and formatted date from the current report.
                string summary = $"SEO Audit Summary for {_currentReport.Url}\n" +
                                 $"Overall Score: {_currentReport.OverallScore}/100 ({_currentReport.Grade.Label})\n" +
                                 $"Passed: {_currentReport.PassedCount} | Warnings: {_currentReport.WarningCount} | Failed: {_currentReport.FailedCount}\n" +
                                 $"Title: {_currentReport.Title}\n" +
                                 $"Generated: {_currentReport.FormattedDate}";
                System.Windows.Clipboard.SetText(summary);
                System.Windows.MessageBox.Show("SEO report summary copied to clipboard!", "Copied", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ExportJson_Click(object sender, RoutedEventArgs e)
        {
            if (_currentReport != null)
            {
                var dialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "JSON Files (*.json)|*.json",
                    FileName = $"seo-report-{new Uri(_currentReport.Url).Host}.json"
                };
                // ShowDialog returns a nullable bool; only an explicit true (the user chose Save)
                // writes the file, while Cancel or closing the dialog does nothing.
                if (dialog.ShowDialog() == true)
                {
                    // Serializes the whole report object with indentation; WriteAllText replaces
                    // any existing file at the chosen path.
                    string jsonContent = System.Text.Json.JsonSerializer.Serialize(_currentReport, new System.Text.Json.JsonSerializerOptions { WriteIndented = true });
                    System.IO.File.WriteAllText(dialog.FileName, jsonContent);
                    System.Windows.MessageBox.Show("Report exported successfully!", "Export", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        #endregion

        #region Landing Page Auth & Dropdown Handlers

        /// <summary>
        /// Shows or hides the body overlay and disables or re-enables every sign-in entry point at
        /// the same time, so no second sign-in can be started while one is pending. Calling it
        /// twice with false is harmless, because it only sets the same values again and clears
        /// animations.
        /// </summary>
        private void SetSignInLoading(bool isLoading)
        {
            if (isLoading)
            {
                BodyLoadingOverlay.Visibility = Visibility.Visible;
                if (DropdownSignInBtn != null) DropdownSignInBtn.IsEnabled = false;
                // The avatar button is disabled only when nobody is signed in, so it stays usable
                // for an already signed-in user. The false branch re-enables it unconditionally.
                if (ProfileAvatarBtn != null && !GoogleAuthService.Instance.IsSignedIn) ProfileAvatarBtn.IsEnabled = false;
                if (topOverlaySignInBtn != null) topOverlaySignInBtn.IsEnabled = false;
                OverlaySignInBtn.IsEnabled = false;
                StartSignInSpinner();
            }
            else
            {
                BodyLoadingOverlay.Visibility = Visibility.Collapsed;
                if (DropdownSignInBtn != null) DropdownSignInBtn.IsEnabled = true;
                if (ProfileAvatarBtn != null) ProfileAvatarBtn.IsEnabled = true;
                if (topOverlaySignInBtn != null) topOverlaySignInBtn.IsEnabled = true;
                OverlaySignInBtn.IsEnabled = true;
                StopSignInSpinner();
            }
        }

        /// <summary>
        /// Starts five looping animations that never end on their own; they run until
        /// StopSignInSpinner removes them. The outer ring turns clockwise once every 0.95 s and the
        /// inner ring counter-clockwise once every 1.5 s, so the two rings visibly drift against
        /// each other.
        /// </summary>
        private void StartSignInSpinner()
        {
            var outerRingSpin = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new Duration(TimeSpan.FromSeconds(0.95)),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever,
            };
            BodyLoadingSpinnerRotate?.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, outerRingSpin);

            var innerRingSpin = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 360,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(1.5)),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever,
            };
            BodyLoadingInnerRotate?.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, innerRingSpin);

            // The same animation drives both ScaleX and ScaleY, so the logo pulses uniformly
            // between 94% and 106%. With AutoReverse, one full grow-and-shrink cycle takes 1.7 s.
            var logoScale = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0.94,
                To = 1.06,
                AutoReverse = true,
                Duration = new Duration(TimeSpan.FromSeconds(0.85)),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever,
            };
            GoogleLogoScale?.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, logoScale);
            GoogleLogoScale?.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, logoScale);

            // The shimmer slides from -100 to 320 every 1.6 s. Without AutoReverse it jumps back
            // to -100 each time, so it always sweeps in one direction.
            var shimmerAnim = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = -100,
                To = 320,
                Duration = new Duration(TimeSpan.FromSeconds(1.6)),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever,
            };
            ShimmerProgressTranslate?.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, shimmerAnim);

            // The status dot fades between 35% and full opacity; with AutoReverse one full cycle
            // takes 1.4 s.
            var dotPulse = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0.35,
                To = 1,
                AutoReverse = true,
                Duration = new Duration(TimeSpan.FromSeconds(0.7)),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever,
            };
            PulsingStatusDot?.BeginAnimation(System.Windows.UIElement.OpacityProperty, dotPulse);
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the animation from the property, so each value
        /// returns to its base value instead of freezing on the current frame.
        /// </summary>
        private void StopSignInSpinner()
        {
            BodyLoadingSpinnerRotate?.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
            BodyLoadingInnerRotate?.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, null);
            GoogleLogoScale?.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, null);
            GoogleLogoScale?.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, null);
            ShimmerProgressTranslate?.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, null);
            PulsingStatusDot?.BeginAnimation(System.Windows.UIElement.OpacityProperty, null);
        }

        private void CancelSignIn_Click(object sender, RoutedEventArgs e)
        {
            // Asks the auth service to abandon the pending sign-in, then clears the overlay
            // immediately instead of waiting for the pending call to finish.
            GoogleAuthService.Instance.CancelCurrentSignIn();
            SetSignInLoading(false);
        }

        private void BringAppToFront()
        {
            // Runs through Dispatcher.Invoke so it can be called from any thread. A minimized
            // window is restored first, because Activate alone does not un-minimize it.
            Dispatcher.Invoke(() => 
            {
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }
                this.Activate();
                // Setting Topmost to true and then straight back to false raises the window above
                // other windows without leaving it pinned on top.
                this.Topmost = true;
                this.Topmost = false;
                this.Focus();
            });
        }

        private async void SignIn_Click(object sender, RoutedEventArgs e)
        {
            SetSignInLoading(true);
            // Yielding lets the dispatcher render the overlay and start the spinner before the
            // sign-in call begins.
            await Task.Yield();
            try
            {
                bool success = await GoogleAuthService.Instance.SignInWithGoogleAsync();
                // The overlay is cleared as soon as the result arrives, so the mobile-number
                // dialog that may follow is not shown beneath the loading overlay.
                SetSignInLoading(false);

                if (success)
                {
                    BringAppToFront();
                    UpdateAuthUi();
                    // A signed-in user with no mobile number is prompted modally. This relies on
                    // CurrentUser being set whenever sign-in reports success.
                    if (string.IsNullOrWhiteSpace(GoogleAuthService.Instance.CurrentUser.Mobile))
                    {
                        // The modal overlay dims the main window while the dialog is open.
                        ShowModalOverlay();
                        try
                        {
                            var mobileDialog = new Views.MobileInputDialog("") { Owner = this };
                            mobileDialog.ShowDialog();
                        }
                        finally
                        {
                            // The finally block hides the modal overlay even if the dialog throws.
                            HideModalOverlay();
                        }
                    }
                    // UpdateAuthUi is called again after the dialog closes, so the header reflects
                    // the user state at that moment.
                    UpdateAuthUi();

                    // The initial view is re-evaluated only while the landing screen is visible; a
                    // report already on screen is left alone.
                    if (LandingGrid.Visibility == Visibility.Visible)
                    {
                        CheckInitialView();
                    }
                }
            }
            finally
            {
                // Guarantees the overlay and its animations are cleared even when the sign-in call
                // throws.
                SetSignInLoading(false);
            }
        }

        /// <summary>
        /// Public and dispatched to the UI thread, so other windows and background code can dim
        /// this window; a missing overlay element is skipped.
        /// </summary>
        public void ShowModalOverlay()
        {
            Dispatcher.Invoke(() => 
            {
                if (ModalDialogOverlay != null) ModalDialogOverlay.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Counterpart of ShowModalOverlay, with the same threading and null handling.
        /// </summary>
        public void HideModalOverlay()
        {
            Dispatcher.Invoke(() => 
            {
                if (ModalDialogOverlay != null) ModalDialogOverlay.Visibility = Visibility.Collapsed;
            });
        }

        private void SignOut_Click(object sender, RoutedEventArgs e)
        {
            // Signs out, refreshes the auth-dependent UI, then returns to the landing view, in
            // that order.
            GoogleAuthService.Instance.SignOut();
            UpdateAuthUi();
            ShowLandingView();
        }

        #endregion

        #region Custom Window Dragging

        private void Header_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Presses that start on a button, text box, popup or text element are left to that
            // control, so header controls keep working and never start a drag.
            if (IsInteractiveControl(e.OriginalSource as DependencyObject)) return;

            // A double-click toggles maximize and disarms the pending drag, so the movement after
            // the second click does not also drag the window.
            if (e.ClickCount == 2)
            {
                _isHeaderDragPotential = false;
                ToggleMaximize();
                e.Handled = true;
                return;
            }

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Stores the press point in window-relative DIPs; mouse-move compares against it
                // to decide when a real drag begins.
                _headerMouseDownPoint = e.GetPosition(this);
                _isHeaderDragPotential = true;
            }
        }

        private void Header_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isHeaderDragPotential && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                System.Windows.Point currentPos = e.GetPosition(this);
                System.Windows.Vector moveVec = currentPos - _headerMouseDownPoint;
                
                // Movement of 6 DIPs or less on both axes still counts as a click. Example: an
                // offset of (4, 5) does nothing, while (7, 0) starts the drag.
                if (Math.Abs(moveVec.X) > 6 || Math.Abs(moveVec.Y) > 6)
                {
                    _isHeaderDragPotential = false;
                    // A maximized window cannot be dragged as is, so it is restored first and
                    // repositioned under the cursor before DragMove takes over.
                    if (this.WindowState == WindowState.Maximized)
                    {
                        PresentationSource? source = PresentationSource.FromVisual(this);
                        double dpiX = 1.0, dpiY = 1.0;
                        if (source?.CompositionTarget != null)
                        {
                            // TransformToDevice gives device pixels per DIP, and PointToScreen
                            // returns device pixels, so dividing converts the cursor to DIPs for
                            // Left and Top. Example: at 150% scaling, M11 is 1.5 and screen X 1500
                            // becomes 1000 DIPs.
                            dpiX = source.CompositionTarget.TransformToDevice.M11;
                            dpiY = source.CompositionTarget.TransformToDevice.M22;
                        }

                        System.Windows.Point screenPos = this.PointToScreen(currentPos);
                        double mouseXInDips = screenPos.X / dpiX;
                        double mouseYInDips = screenPos.Y / dpiY;

                        // Records how far across the maximized window the cursor sat, clamped to
                        // 5%–95% so the cursor never lands on the very edge of the restored
                        // window. Math.Max guards against a zero width.
                        double relativeX = currentPos.X / Math.Max(this.ActualWidth, 1);
                        if (relativeX < 0.05) relativeX = 0.05;
                        if (relativeX > 0.95) relativeX = 0.95;

                        this.WindowState = WindowState.Normal;
                        // Width is NaN when it was never set explicitly, so 1240 is used as the
                        // restored width in that case.
                        double normalWidth = this.Width > 0 && !double.IsNaN(this.Width) ? this.Width : 1240;

                        // Keeps the cursor at the same relative spot on the restored window.
                        // Example: cursor X 1000 DIPs, relativeX 0.5 and width 1240 give Left =
                        // 1000 − 620 = 380. Top sits 20 DIPs above the cursor and never goes below
                        // 0.
                        this.Left = mouseXInDips - (normalWidth * relativeX);
                        this.Top = Math.Max(0, mouseYInDips - 20);
                    }
                    
                    // DragMove throws when the left button is no longer down; the exception is
                    // swallowed, so the window simply does not move.
                    try { this.DragMove(); } catch { }
                }
            }
        }

        private void Header_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing the button disarms any pending drag, so a later mouse-move with no fresh
            // press cannot start one.
            _isHeaderDragPotential = false;
        }

        /// <summary>
        /// Walks up from the clicked element and returns true as soon as any ancestor is one of the
        /// listed interactive or text types. The walk stops at the window or the header border, so
        /// nothing above the header is tested.
        /// </summary>
        private bool IsInteractiveControl(DependencyObject? element)
        {
            while (element != null && element != this && element != AppHeaderBorder)
            {
                if (element is Button || element is System.Windows.Controls.TextBox || element is System.Windows.Controls.Primitives.Popup ||
                    element is TextBlock || element is System.Windows.Documents.Inline || element is System.Windows.Documents.TextElement)
                {
                    return true;
                }
                try
                {
                    // Visual and Visual3D nodes are walked through the visual tree. Content
                    // elements such as text runs have no visual parent, so their logical Parent is
                    // used, and LogicalTreeHelper covers everything else.
                    if (element is System.Windows.Media.Visual || element is System.Windows.Media.Media3D.Visual3D)
                    {
                        element = System.Windows.Media.VisualTreeHelper.GetParent(element);
                    }
                    else
                    {
                        if (element is FrameworkContentElement fce)
                        {
                            element = fce.Parent;
                        }
                        else
                        {
                            element = System.Windows.LogicalTreeHelper.GetParent(element);
                        }
                    }
                }
                catch
                {
                    // Any failure while walking ends the search and reports the element as not
                    // interactive, which lets the drag go ahead.
                    break;
                }
            }
            return false;
        }

        #endregion

        #region Theme Toggle Handlers

        private void ThemeToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only flips the theme; the window itself is repainted by UpdateThemeUi when the
            // theme-changed event reaches OnThemeChanged.
            ThemeManager.Instance.ToggleTheme();
        }

        private void OnThemeChanged(object? sender, bool isDark)
        {
            // Dispatcher.Invoke makes UpdateThemeUi run on the UI thread whichever thread raised
            // the event.
            Dispatcher.Invoke(() => 
            {
                UpdateThemeUi(isDark);
            });
        }

        /// <summary>
        /// FindResource returns the brush that exists at the time of the call, and a property
        /// assigned that way does not follow later dictionary changes. So every element painted
        /// here has to be reassigned on each theme switch, and an element added later must be added
        /// here too.
        /// </summary>
        private void UpdateThemeUi(bool isDark)
        {
            if (SunIconViewbox != null && MoonIconViewbox != null)
            {
                // The sun is shown in dark mode and the moon in light mode, so the icon shows the
                // theme a click switches to, matching the tooltip below.
                SunIconViewbox.Visibility = isDark ? Visibility.Visible : Visibility.Collapsed;
                MoonIconViewbox.Visibility = isDark ? Visibility.Collapsed : Visibility.Visible;
            }

            if (ThemeSunIconPath != null)
            {
                ThemeSunIconPath.Fill = (Brush)FindResource("ThemeSunIconBrush");
            }
            if (ThemeMoonIconPath != null)
            {
                ThemeMoonIconPath.Fill = (Brush)FindResource("ThemeMoonIconBrush");
            }
            if (UserProfileIconPath != null)
            {
                UserProfileIconPath.Fill = (Brush)FindResource("ThemeProfileIconBrush");
            }
            if (DropdownProfileIconPath != null)
            {
                DropdownProfileIconPath.Fill = (Brush)FindResource("ThemeProfileIconBrush");
            }

            if (ThemeToggleBtn != null)
            {
                ThemeToggleBtn.ToolTip = isDark ? "Switch to Light Theme" : "Switch to Dark Theme";
            }

            // Re-runs the state-dependent styling for the nav tabs, filter pills and card hovers,
            // which read the current theme's brushes.
            SetActiveNavTab(_activeNavTab);
            UpdateFilterPillStyles();
            AttachStaticCardHovers();

            AnimationHelper.RefreshAllThemeAwareElements(isDark);

            if (UnlockOverlayBorder != null)
            {
                UnlockOverlayBorder.Background = (Brush)FindResource("ThemeCardBgBrush");
                UnlockOverlayBorder.BorderBrush = (Brush)FindResource("ThemeCardBorderBrush");
            }
            if (DetailedSectionsOverlayBackdrop != null)
            {
                DetailedSectionsOverlayBackdrop.Background = (Brush)FindResource("ThemeModalOverlayBgBrush");
            }
            if (ModalDialogOverlay != null)
            {
                ModalDialogOverlay.Background = (Brush)FindResource("ThemeModalOverlayBgBrush");
            }
            if (BodyLoadingOverlay != null)
            {
                BodyLoadingOverlay.Background = (Brush)FindResource("ThemeModalOverlayBgBrush");
            }
            if (ovrlyTtl != null) ovrlyTtl.Foreground = (Brush)FindResource("ThemeTextPrimaryBrush");
            if (ovrlySub != null) ovrlySub.Foreground = (Brush)FindResource("ThemeTextSecondaryBrush");
            if (ovrlyIcn != null) ovrlyIcn.Fill          = (Brush)FindResource("ThemeOverlayLockFgBrush");
            if (ovrlyIcnBorder != null)
            {
                ovrlyIcnBorder.Background = (Brush)FindResource("ThemeOverlayLockBgBrush");
                ovrlyIcnBorder.BorderBrush = (Brush)FindResource("ThemeOverlayLockBorderBrush");
            }

            if (ovrlyOverviewTtl != null) ovrlyOverviewTtl.Foreground = (Brush)FindResource("ThemeTextPrimaryBrush");
            if (ovrlyOverviewSub != null) ovrlyOverviewSub.Foreground = (Brush)FindResource("ThemeTextSecondaryBrush");
            if (ovrlyOverviewIcn != null) ovrlyOverviewIcn.Fill          = (Brush)FindResource("ThemeOverlayLockFgBrush");
            if (ovrlyOverviewIcnBorder != null)
            {
                ovrlyOverviewIcnBorder.Background = (Brush)FindResource("ThemeOverlayLockBgBrush");
                ovrlyOverviewIcnBorder.BorderBrush = (Brush)FindResource("ThemeOverlayLockBorderBrush");
            }
            if (DetailedSectionsOverlayBackdrop != null)
            {
                DetailedSectionsOverlayBackdrop.Background = (Brush)FindResource("ThemeModalOverlayBgBrush");
            }
            if (TopSubHeaderOverlayBackdrop != null)
            {
                TopSubHeaderOverlayBackdrop.Background = (Brush)FindResource("ThemeModalOverlayBgBrush");
            }
            if (issueSrcInptSctn != null)
            {
                issueSrcInptSctn.Background = (Brush)FindResource("ThemeIssueSearchBgBrush");
                issueSrcInptSctn.BorderBrush = (Brush)FindResource("ThemeIssueSearchBorderBrush");
            }
            if (OnPageSerpTitleLenBorder != null)
            {
                OnPageSerpTitleLenBorder.Background = (Brush)FindResource("ThemeSubCardBgBrush");
                OnPageSerpTitleLenBorder.BorderBrush = (Brush)FindResource("ThemeSubCardBorderBrush");
            }
            if (OnPageSerpDescLenBorder != null)
            {
                OnPageSerpDescLenBorder.Background = (Brush)FindResource("ThemeSubCardBgBrush");
                OnPageSerpDescLenBorder.BorderBrush = (Brush)FindResource("ThemeSubCardBorderBrush");
            }
            if (OnPageSerpTitleLenLabel != null) OnPageSerpTitleLenLabel.Foreground = (Brush)FindResource("ThemeTextPrimaryBrush");
            if (OnPageSerpDescLenLabel != null) OnPageSerpDescLenLabel.Foreground = (Brush)FindResource("ThemeTextPrimaryBrush");
            if (OnPageSerpTitleLenStatus != null) OnPageSerpTitleLenStatus.Foreground = (Brush)FindResource("ThemeTextSecondaryBrush");
            if (OnPageSerpDescLenStatus != null) OnPageSerpDescLenStatus.Foreground = (Brush)FindResource("ThemeTextSecondaryBrush");
            // With no report loaded, the status badges get fixed placeholder colors, one hex pair
            // per theme. When a report exists this block is skipped, because re-rendering the
            // report further down recolors them from its results.
            if (_currentReport == null)
            {
                if (OnPageSerpIndexBadge != null && OnPageSerpIndexText != null)
                {
                    OnPageSerpIndexBadge.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#062e26" : "#ecfdf5"));
                    OnPageSerpIndexBadge.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#0d5f4e" : "#bbf7d0"));
                    OnPageSerpIndexText.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#34d399" : "#16a34a"));
                }
                if (HeadingH1StatusBadge != null && HeadingH1StatusText != null)
                {
                    HeadingH1StatusBadge.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#2b2008" : "#fffbeb"));
                    HeadingH1StatusBadge.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#78490a" : "#fde68a"));
                    HeadingH1StatusText.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#fbbf24" : "#d97706"));
                }
                if (ImageAuditStatusBadge != null && ImageAuditStatusText != null)
                {
                    ImageAuditStatusBadge.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#2b2008" : "#fffbeb"));
                    ImageAuditStatusBadge.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#78490a" : "#fde68a"));
                    ImageAuditStatusText.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#fbbf24" : "#d97706"));
                }
                if (ImageStatMissingBorder != null && ImageStatMissingText != null)
                {
                    ImageStatMissingBorder.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#331018" : "#fef2f2"));
                    ImageStatMissingBorder.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#7f1d1d" : "#fca5a5"));
                    ImageStatMissingText.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#f87171" : "#dc2626"));
                }
                if (ImageStatResponsiveBorder != null)
                {
                    ImageStatResponsiveBorder.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#082c2e" : "#f0fdfa"));
                    ImageStatResponsiveBorder.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#0f595c" : "#99f6e4"));
                }
                if (ImageStatResponsiveRatio != null) ImageStatResponsiveRatio.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#2dd4bf" : "#0d9488"));
                if (ImageStatResponsiveLabel != null) ImageStatResponsiveLabel.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#2dd4bf" : "#0d9488"));
                if (ImageStatModernBorder != null)
                {
                    ImageStatModernBorder.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#0a2246" : "#e8eef6"));
                    ImageStatModernBorder.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#163a69" : "#c2d4ea"));
                }
                if (ImageStatModernRatio != null) ImageStatModernRatio.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#38bdf8" : "#0b2243"));
                if (ImageStatModernLabel != null) ImageStatModernLabel.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#38bdf8" : "#0b2243"));
            }
            if (AuditHistoryHeaderIconBorder != null)
            {
                AuditHistoryHeaderIconBorder.Background = (Brush)FindResource("ThemeHistoryIconBgBrush");
                AuditHistoryHeaderIconBorder.BorderBrush = (Brush)FindResource("ThemeHistoryIconBorderBrush");
            }
            if (AuditHistoryHeaderIconPath != null)
            {
                AuditHistoryHeaderIconPath.Fill = (Brush)FindResource("ThemeHistoryIconFgBrush");
            }

            // Reapplies the issue filter and re-renders the whole report, so colors derived from
            // its results are rebuilt for the new theme.
            if (_currentReport != null)
            {
                ApplyIssuesFilter();
                RenderDashboardReport(_currentReport);
            }
            if (_activeTabId == "section-history")
            {
                // The history refresh task is discarded, so the theme switch does not wait for it
                // to finish.
                _ = RefreshHistoryGridAsync();
            }
        }
        #endregion
    }
}
