/*
 * Drives the main window's custom chrome: title-bar buttons, maximize geometry, corner rounding,
 * close handling, the profile dropdown, external links, and score-based colors for the filter
 * pills and sidebar badges. OnSourceInitialized installs HwndMessageHook, which sends
 * WM_GETMINMAXINFO to WmGetMinMaxInfo so a maximized window covers the monitor work area plus the
 * frame border on each side. MainWindow_StateChanged then insets RootWindowBorder by that same
 * border and squares the corners, so content is not clipped by the off-screen frame. OnClosing can
 * show a rating dialog that cancels the close. The score color members only forward to
 * ScoreColorHelper.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text.Json;   
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Web;
using HtmlAgilityPack;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Helpers;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        // ----------------------------------------------------------------
        // Styles the search toolbar filter pills: the pill whose Tag
        // matches the active filter gets the active brushes, every other
        // pill gets the inactive brushes.
        // ----------------------------------------------------------------
        private void UpdateFilterPillStyles()
        {
            // A null entry in this array is skipped in the loop below.
            Button[] btns = new Button[] { FilterAllBtn, FilterFailedBtn, FilterWarningBtn, FilterPassedBtn, FilterUnableBtn, FilterNaBtn };
            // Look up the theme-reactive filter-pill brushes directly.
            Brush inactiveBg = (Brush)FindResource("ThemeFilterBtnInactiveBgBrush");
            Brush inactiveFg = (Brush)FindResource("ThemeFilterBtnInactiveFgBrush");
            Brush inactiveBr = (Brush)FindResource("ThemeFilterBtnInactiveBorderBrush");
            Brush activeBg = (Brush)FindResource("ThemeFilterBtnActiveBgBrush");
            Brush activeFg = (Brush)FindResource("ThemeFilterBtnActiveFgBrush");

            foreach (var b in btns)
            {
                if (b == null) continue;
                // A Tag that is not a string compares as null, so a pill counts as active only
                // when its string Tag equals _activeFilter.
                bool isActive = b.Tag as string == _activeFilter;
                if (isActive)
                {
                    b.Background = activeBg;
                    b.Foreground = activeFg;
                    // There is no active border resource; the active pill gets a transparent
                    // border in place of the inactive outline.
                    b.BorderBrush = Brushes.Transparent;
                }
                else
                {
                    b.Background = inactiveBg;
                    b.Foreground = inactiveFg;
                    b.BorderBrush = inactiveBr;
                }
            }
        }
        // ----------------------------------------------------------------
        // Window chrome (custom title bar) handlers
        // ----------------------------------------------------------------
        private void MinimizeBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MaximizeBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleMaximize();
        }

        private void ToggleMaximize()
        {
            // Toggles only between Maximized and Normal, so a click from any other state lands on
            // Maximized.
            WindowState = WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
        }


        /// <summary>
        /// Before the native handle exists, the handle is IntPtr.Zero and only the fallback branch
        /// below runs.
        /// </summary>
        public void CenterWindowOnCurrentScreen()
        {
            try
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                if (hwnd != IntPtr.Zero)
                {
                    // Picks the monitor nearest the window, so a window straddling two screens
                    // centers on the one it mostly sits on.
                    var monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
                    if (monitor != IntPtr.Zero)
                    {
                        var info = new MONITORINFO();
                        info.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
                        if (GetMonitorInfo(monitor, ref info))
                        {
                            var source = PresentationSource.FromVisual(this);
                            // rcWork is in device pixels while Left/Top are in device-independent
                            // units, so the work area is divided by the device transform scale;
                            // 1.0 is used when there is no composition target.
                            double dpiX = 1.0, dpiY = 1.0;
                            if (source?.CompositionTarget != null)
                            {
                                dpiX = source.CompositionTarget.TransformToDevice.M11;
                                dpiY = source.CompositionTarget.TransformToDevice.M22;
                            }

                            double workLeft = info.rcWork.Left / dpiX;
                            double workTop = info.rcWork.Top / dpiY;
                            double workWidth = (info.rcWork.Right - info.rcWork.Left) / dpiX;
                            double workHeight = (info.rcWork.Bottom - info.rcWork.Top) / dpiY;

                            // A NaN or non-positive Width (auto-sized) falls back to 1240x740. At
                            // 150% scaling a 2560-pixel work area is 1706.67 units wide, so Left
                            // becomes workLeft + (1706.67 - 1240) / 2 ≈ workLeft + 233.3.
                            double winWidth = Width > 0 && !double.IsNaN(Width) ? Width : 1240;
                            double winHeight = Height > 0 && !double.IsNaN(Height) ? Height : 740;

                            // Math.Max clamps the offset at 0, so a window larger than the work
                            // area is pinned to its top-left corner.
                            Left = workLeft + Math.Max(0, (workWidth - winWidth) / 2);
                            Top = workTop + Math.Max(0, (workHeight - winHeight) / 2);
                            // Returning here skips the fallback; any exception or failed lookup
                            // above falls through to it.
                            return;
                        }
                    }
                }
            }
            catch {}

            // Fallback to standard WPF screen dimensions
            try
            {
                // SystemParameters.WorkArea describes the primary display in device-independent
                // units, so this branch needs no DPI conversion.
                var workArea = SystemParameters.WorkArea;
                double winWidth = Width > 0 && !double.IsNaN(Width) ? Width : 1240;
                double winHeight = Height > 0 && !double.IsNaN(Height) ? Height : 740;
                Left = workArea.Left + Math.Max(0, (workArea.Width - winWidth) / 2);
                Top = workArea.Top + Math.Max(0, (workArea.Height - winHeight) / 2);
            }
            catch {}
        }

        private void ApplyWindowCornerPreference(bool round)
        {
            try
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                if (hwnd != IntPtr.Zero)
                {
                    int preference = round ? DWMWCP_ROUND : DWMWCP_DONOTROUND;
                    // The size argument 4 is the byte size of the int preference; the call's
                    // result is not checked, and exceptions are swallowed.
                    DwmSetWindowAttribute(hwnd, DWMWA_WINDOW_CORNER_PREFERENCE, ref preference, 4);
                }
            }
            catch {}
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The native handle exists from this point, so the hook and corner preference can be
            // applied here.
            base.OnSourceInitialized(e);
            try
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                if (hwnd != IntPtr.Zero)
                {
                    var source = HwndSource.FromHwnd(hwnd);
                    // The hook sees every window message; only WM_GETMINMAXINFO is acted on.
                    source?.AddHook(HwndMessageHook);
                }
            }
            catch {}

            // Apply initial rounded corners
            ApplyWindowCornerPreference(true);
        }

        private IntPtr HwndMessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Setting handled stops further processing of WM_GETMINMAXINFO once its structure has
            // been rewritten; all other messages pass through untouched.
            if (msg == WM_GETMINMAXINFO)
            {
                WmGetMinMaxInfo(hwnd, lParam);
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            try
            {
                // Reads the MINMAXINFO the system passed in lParam; it is written back at the end
                // even when the monitor lookup fails, leaving it unchanged.
                var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                var monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
                if (monitor != IntPtr.Zero)
                {
                    var info = new MONITORINFO();
                    info.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
                    if (GetMonitorInfo(monitor, ref info))
                    {
                        int borderWidth = GetSystemMetrics(SM_CXFRAME) + GetSystemMetrics(SM_CXPADDEDBORDER);
                        // Win32 has no vertical padded-border metric, so SM_CXPADDEDBORDER is
                        // added on both axes; 8 is used when the metrics sum to zero or less.
                        int borderHeight = GetSystemMetrics(SM_CYFRAME) + GetSystemMetrics(SM_CXPADDEDBORDER);
                        if (borderWidth <= 0) borderWidth = 8;
                        if (borderHeight <= 0) borderHeight = 8;

                        // ptMaxPosition is relative to the monitor's origin, so the work area is
                        // made relative to rcMonitor; a taskbar on the left or top shows up as a
                        // nonzero offset.
                        int workLeft = info.rcWork.Left - info.rcMonitor.Left;
                        int workTop = info.rcWork.Top - info.rcMonitor.Top;
                        int workWidth = info.rcWork.Right - info.rcWork.Left;
                        int workHeight = info.rcWork.Bottom - info.rcWork.Top;

                        // Shifting out by the border and growing by twice the border puts the
                        // resize frame off-screen. For a 1920x1040 work area at the origin with an
                        // 8-pixel border, the window is placed at (-8,-8) sized 1936x1056.
                        mmi.ptMaxPosition.X = workLeft - borderWidth;
                        mmi.ptMaxPosition.Y = workTop - borderHeight;
                        mmi.ptMaxSize.X = workWidth + (2 * borderWidth);
                        mmi.ptMaxSize.Y = workHeight + (2 * borderHeight);
                        // Making the max track size equal the maximized size stops drag-resizing
                        // beyond that extent.
                        mmi.ptMaxTrackSize.X = mmi.ptMaxSize.X;
                        mmi.ptMaxTrackSize.Y = mmi.ptMaxSize.Y;
                    }
                }
                Marshal.StructureToPtr(mmi, lParam, true);
            }
            catch {}
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // A minimize leaves the chrome as it was, so restoring shows the last normal or
            // maximized styling.
            if (WindowState != WindowState.Minimized)
            {
                bool isMax = WindowState == WindowState.Maximized;
                if (WindowMaximizeIcon != null)
                {
                    WindowMaximizeIcon.Text = isMax ? "❐" : "▢";
                }

                // Apply native frame margin/border adjustments
                if (RootWindowBorder != null)
                {
                    // Uses the same border metrics and fallback of 8 as WmGetMinMaxInfo so the
                    // margin offsets exactly the area pushed off-screen when maximized.
                    int borderX = GetSystemMetrics(SM_CXFRAME) + GetSystemMetrics(SM_CXPADDEDBORDER);
                    int borderY = GetSystemMetrics(SM_CYFRAME) + GetSystemMetrics(SM_CXPADDEDBORDER);
                    if (borderX <= 0) borderX = 8;
                    if (borderY <= 0) borderY = 8;

                    RootWindowBorder.Margin = isMax 
                        ? new Thickness(borderX, borderY, borderX, borderY) 
                        : new Thickness(0);
                    
                    // Square corners and no border when maximized; otherwise a radius of 10 and a
                    // 1-unit outline give the floating-window look.
                    RootWindowBorder.CornerRadius = isMax ? new CornerRadius(0) : new CornerRadius(10);
                    RootWindowBorder.BorderThickness = isMax ? new Thickness(0) : new Thickness(1);
                }

                if (AppHeaderBorder != null)
                {
                    // The header rounds only its top corners and the footer only its bottom
                    // corners, matching the root border in the normal state.
                    AppHeaderBorder.CornerRadius = isMax ? new CornerRadius(0) : new CornerRadius(6, 6, 0, 0);
                }

                if (AppFooterBorder != null)
                {
                    AppFooterBorder.CornerRadius = isMax ? new CornerRadius(0) : new CornerRadius(0, 0, 6, 6);
                }
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag prevents a second prompt once the user has let a close proceed;
            // ShouldPromptOnExit decides whether to prompt at all.
            if (!_hasEvaluatedRatingOnClose && Views.RatingDialog.ShouldPromptOnExit())
            {
                try
                {
                    var ratingDialog = new Views.RatingDialog
                    {
                        Owner = this
                    };
                    ratingDialog.ShowDialog();
                    
                    // Choosing CancelExit cancels this close and leaves the flag false, so the
                    // next close attempt prompts again.
                    if (ratingDialog.UserChoice == Views.RatingChoice.CancelExit)
                    {
                        e.Cancel = true;
                        _hasEvaluatedRatingOnClose = false;
                        // Returning skips base.OnClosing, so the Closing event is not raised for
                        // this cancelled attempt.
                        return;
                    }

                    _hasEvaluatedRatingOnClose = true;
                }
                catch (Exception ex)
                {
                    // A dialog failure is logged and the close continues as if no prompt were
                    // shown.
                    Helpers.AppLogger.LogError("MainWindow.OnClosing.RatingPrompt", ex);
                }
            }

            base.OnClosing(e);
        }
        // ----------------------------------------------------------------
        // Profile Avatar & Actions Handlers
        // ----------------------------------------------------------------
        private void ProfileAvatar_Click(object sender, RoutedEventArgs e)
        {
            // The dropdown data is refreshed before every toggle, including a toggle that closes
            // the popup.
            UpdateProfileDropdownData();
            if (ProfileDropdownPopup != null && ProfileAvatarBtn != null)
            {
                ProfileDropdownPopup.PlacementTarget = ProfileAvatarBtn;
                ProfileDropdownPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
                // Offsets are reset to zero so that ProfileDropdown_CustomPlacement alone decides
                // the popup position relative to the avatar.
                ProfileDropdownPopup.CustomPopupPlacementCallback = ProfileDropdown_CustomPlacement;
                ProfileDropdownPopup.HorizontalOffset = 0;
                ProfileDropdownPopup.VerticalOffset = 0;
                // Inverting IsOpen lets the same avatar click both open and close the dropdown.
                ProfileDropdownPopup.IsOpen = !ProfileDropdownPopup.IsOpen;
            }
        }

        private void DropdownLogout_Click(object sender, RoutedEventArgs e)
        {
            ProfileDropdownPopup.IsOpen = false;
            // The auth UI is refreshed only after SignOut, so it shows the signed-out state before
            // the landing view appears.
            Services.GoogleAuthService.Instance.SignOut();
            UpdateAuthUi();
            ShowLandingView();
        }

        private void DropdownSignIn_Click(object sender, RoutedEventArgs e)
        {
            ProfileDropdownPopup.IsOpen = false;
            // Forwards to the ordinary sign-in handler after closing the popup, so both entry
            // points share one sign-in path.
            SignIn_Click(sender, e);
        }

        private void OpenExternalUrl(string url)
        {
            // Null, empty or whitespace URLs are ignored.
            if (string.IsNullOrWhiteSpace(url)) return;
            // The shell launch runs on a thread-pool task so opening the default handler does not
            // block the UI thread; any launch failure is swallowed.
            Task.Run(() =>
            {
                try
                {
                    // UseShellExecute makes the shell open the URL with the system's default
                    // handler.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = url,
                        UseShellExecute = true
                    });
                }
                catch (Exception) { }
            });
        }

        private void PrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            // Marking the routed event handled keeps it from bubbling to parent elements after the
            // link is opened.
            e.Handled = true;
            OpenExternalUrl("https://www.publisher.example/privacy-policy/ultimate-seo-checker/windows");
        }

        private void TermsOfService_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            OpenExternalUrl("https://www.publisher.example/terms-and-conditions/ultimate-seo-checker/windows");
        }

        private void ParentCoLink_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            // The handler takes RoutedEventArgs, which mouse button event arguments derive from,
            // so it can be wired to MouseLeftButtonUp.
            e.Handled = true;
            OpenExternalUrl("https://www.publisher.example");
        }

        // Shared score color helpers, delegating to ScoreColorHelper.
        public static string GetScoreColorHex(double score) => Services.ScoreColorHelper.GetScoreColorHex(score);
        public static string GetScoreColorHex(int score) => Services.ScoreColorHelper.GetScoreColorHex(score);
        public static string GetScoreColorHex(string scoreText) => Services.ScoreColorHelper.GetScoreColorHex(scoreText);

        /// <summary>
        /// The double, int and string overloads let callers pass a numeric score or the badge text
        /// directly.
        /// </summary>
        public static string GetScoreColor(double score) => Services.ScoreColorHelper.GetScoreColor(score);
        public static string GetScoreColor(int score) => Services.ScoreColorHelper.GetScoreColor(score);
        public static string GetScoreColor(string scoreText) => Services.ScoreColorHelper.GetScoreColor(scoreText);

        public static SolidColorBrush GetScoreColorBrush(double score) => Services.ScoreColorHelper.GetScoreColorBrush(score);
        public static SolidColorBrush GetScoreColorBrush(int score) => Services.ScoreColorHelper.GetScoreColorBrush(score);
        public static SolidColorBrush GetScoreColorBrush(string scoreText) => Services.ScoreColorHelper.GetScoreColorBrush(scoreText);

        /// <summary>
        /// isDark defaults to false, so callers that omit it get the light-theme background.
        /// </summary>
        public static string GetScoreLightBgHex(double score, bool isDark = false) => Services.ScoreColorHelper.GetScoreLightBgHex(score, isDark);
        public static string GetScoreLightBgHex(int score, bool isDark = false) => Services.ScoreColorHelper.GetScoreLightBgHex(score, isDark);
        public static SolidColorBrush GetScoreLightBgBrush(double score, bool isDark = false) => Services.ScoreColorHelper.GetScoreLightBgBrush(score, isDark);
        public static SolidColorBrush GetScoreLightBgBrush(int score, bool isDark = false) => Services.ScoreColorHelper.GetScoreLightBgBrush(score, isDark);

        public static string GetScoreLightColorHex(double score) => Services.ScoreColorHelper.GetScoreLightColorHex(score);
        public static string GetScoreLightColorHex(int score) => Services.ScoreColorHelper.GetScoreLightColorHex(score);
        public static System.Windows.Media.Color GetScoreLightColor(double score) => Services.ScoreColorHelper.GetScoreLightColor(score);
        public static System.Windows.Media.Color GetScoreLightColor(int score) => Services.ScoreColorHelper.GetScoreLightColor(score);
        public static System.Windows.Media.Brush GetScoreIconBrush(double score) => Services.ScoreColorHelper.GetScoreIconBrush(score);
        public static System.Windows.Media.Brush GetScoreIconBrush(int score) => Services.ScoreColorHelper.GetScoreIconBrush(score);

        /// <summary>
        /// Recolors each score badge from the text it currently shows, so it should run after badge
        /// texts change.
        /// </summary>
        public void UpdateSidebarBadgeColors()
        {
            if (BadgeIssuesBorder != null && BadgeIssuesText != null)
                BadgeIssuesBorder.Background = GetScoreColorBrush(BadgeIssuesText.Text);
            if (BadgeOnpageBorder != null && BadgeOnpageText != null)
                BadgeOnpageBorder.Background = GetScoreColorBrush(BadgeOnpageText.Text);
            // The Keywords and History badges get a fixed color rather than a score-based one.
            if (BadgeKeywordsBorder != null)
                BadgeKeywordsBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d7abb"));
            if (BadgeTechnicalBorder != null && BadgeTechnicalText != null)
                BadgeTechnicalBorder.Background = GetScoreColorBrush(BadgeTechnicalText.Text);
            if (BadgePerformanceBorder != null && BadgePerformanceText != null)
                BadgePerformanceBorder.Background = GetScoreColorBrush(BadgePerformanceText.Text);
            if (BadgeSecurityBorder != null && BadgeSecurityText != null)
                BadgeSecurityBorder.Background = GetScoreColorBrush(BadgeSecurityText.Text);
            if (BadgeMobileBorder != null && BadgeMobileText != null)
                BadgeMobileBorder.Background = GetScoreColorBrush(BadgeMobileText.Text);
            if (BadgeAdvancedBorder != null && BadgeAdvancedText != null)
                BadgeAdvancedBorder.Background = GetScoreColorBrush(BadgeAdvancedText.Text);
            if (BadgeEeatBorder != null && BadgeEeatText != null)
                BadgeEeatBorder.Background = GetScoreColorBrush(BadgeEeatText.Text);
            if (BadgeHistoryBorder != null)
                BadgeHistoryBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d7abb"));
        }
    }
}
