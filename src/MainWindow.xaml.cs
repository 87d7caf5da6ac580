/*
 * Sets up the application's main window: the constructor builds the layout, shrinks the window to
 * fit the screen's work area, applies the current theme and sign-in state, and subscribes to
 * theme, authentication, window-state and window-move events. Moving the window closes the profile
 * dropdown.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Interop;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Microsoft.Win32;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        private string _activeFilter = "all";
        private string _searchQuery = "";
        private string _activeTabId = "section-overview";
        private SeoReport? _currentReport;
        private Button? _activeNavTab;
        private Point _headerMouseDownPoint;
        private bool _isHeaderDragPotential;
        private bool _hasEvaluatedRatingOnClose;

        /// <summary>
        /// Win32 system-metric indices, a monitor lookup flag, DWM corner-preference values and a
        /// window message id, for use with the imported functions below.
        /// </summary>
        private const int SM_CXFRAME = 32;
        private const int SM_CYFRAME = 33;
        private const int SM_CXPADDEDBORDER = 92;
        private const uint MONITOR_DEFAULTTONEAREST = 2u;
        private const int DWMWA_WINDOW_CORNER_PREFERENCE = 33;
        private const int DWMWCP_DONOTROUND = 1;
        private const int DWMWCP_ROUND = 2;
        private const int WM_GETMINMAXINFO = 36;

        [DllImport("user32.dll")]
        private static extern nint MonitorFromWindow(nint hwnd, uint dwFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetMonitorInfo(nint hMonitor, ref MONITORINFO lpmi);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int DwmSetWindowAttribute(nint hwnd, int dwAttribute, ref int pvAttribute, int cbAttribute);

        public MainWindow()
        {
            InitializeComponent();
            BuildLayout();

            // A window within 24 px of the work area shrinks to 32 px less, with a floor of 540 ×
            // 960; for a 1040 px-high work area, a 1030 px height becomes 1008. Any exception is
            // swallowed, so sizing never stops construction.
            try
            {
                double workAreaH = SystemParameters.WorkArea.Height;
                double workAreaW = SystemParameters.WorkArea.Width;
                if (Height > workAreaH - 24.0)
                {
                    Height = Math.Max(540.0, workAreaH - 32.0);
                }

                if (Width > workAreaW - 24.0)
                {
                    Width = Math.Max(960.0, workAreaW - 32.0);
                }
            }
            catch { }

            // Subscribing before Initialize means any ThemeChanged that Initialize raises reaches
            // OnThemeChanged; UpdateThemeUi then applies the current theme either way.
            ThemeManager.Instance.ThemeChanged += OnThemeChanged;
            ThemeManager.Instance.Initialize();
            UpdateThemeUi(ThemeManager.Instance.IsDarkTheme);
            StateChanged += MainWindow_StateChanged;
            LocationChanged += MainWindow_LocationChanged;
            GoogleAuthService.Instance.AuthStateChanged += OnAuthStateChanged;
            UpdateAuthUi();
            Loaded += MainWindow_Loaded;
        }

        private void MainWindow_LocationChanged(object? sender, EventArgs e)
        {
            // WPF popups don't follow their owner window, so the open dropdown is closed rather
            // than left at its old screen position.
            if (ProfileDropdownPopup != null && ProfileDropdownPopup.IsOpen)
            {
                ProfileDropdownPopup.IsOpen = false;
            }
        }
    }
}
