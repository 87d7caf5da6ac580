/*
 * Drives the main window's startup and its response to sign-in state. When the window loads, the
 * code wires card hover effects and the profile popup placement, fills header and footer text, and
 * then picks the first view. A signed-in user gets the last saved report, a fresh audit of the
 * latest history URL, or the landing page. Auth changes come back through OnAuthStateChanged,
 * which re-applies tab locks, overlays, the avatar and the profile dropdown. ShowLandingView and
 * ShowScanningView swap the top-level grids, and _activeTabId and _currentReport are the state
 * these paths share.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Custom placement callback for the profile popup. WPF measures the returned point from
        /// the target's top-left corner. The popup's right edge sits 4 px past the avatar's right
        /// edge and its top sits 8 px below the avatar's bottom. Example: a 40x40 avatar and a
        /// 260x300 popup give hOffset = (40 - 260) + 4 = -216 and vOffset = 48. The popup then
        /// spans x -216..44. PopupPrimaryAxis.None states no preferred axis for WPF to use if it
        /// has to move the popup back on screen.
        /// </summary>
        private CustomPopupPlacement[] ProfileDropdown_CustomPlacement(Size popupSize, Size targetSize, Point offset)
        {
            double hOffset = (targetSize.Width - popupSize.Width) + 4;
            double vOffset = targetSize.Height + 8;
            return new[] { new CustomPopupPlacement(new Point(hOffset, vOffset), PopupPrimaryAxis.None) };
        }

        /// <summary>
        /// Loaded handler. Hover wiring comes first, so every card already has its effect before
        /// CheckInitialView may render a saved report or start an audit. The settings sync is the
        /// last step, after the first view has been chosen.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AttachStaticCardHovers();
            // The popup is placed only when both elements exist. The offsets are zeroed because
            // the callback alone decides the position, and any offset would shift the point it
            // returns.
            if (ProfileDropdownPopup != null && ProfileAvatarBtn != null)
            {
                ProfileDropdownPopup.PlacementTarget = ProfileAvatarBtn;
                ProfileDropdownPopup.Placement = PlacementMode.Custom;
                ProfileDropdownPopup.CustomPopupPlacementCallback = ProfileDropdown_CustomPlacement;
                ProfileDropdownPopup.HorizontalOffset = 0;
                ProfileDropdownPopup.VerticalOffset = 0;
            }
            
            this.Title = "Talvorix SEO Checker - Diagnostic & Audit Dashboard";
            if (HeaderAppNameText != null) HeaderAppNameText.Text = "Talvorix SEO Checker";
            if (FooterAppNameText != null) FooterAppNameText.Text = $"Copyright © {DateTime.Now.Year} Talvorix SEO Checker. All rights reserved.";
            if (FooterAppVersionText != null) FooterAppVersionText.Text = "v1.0.5";
            
            // The parent company name is set as text and its address as a tooltip, on both the
            // link text and its surrounding border.
            if (parentCoLink != null)
            {
                parentCoLink.Text = "Talvorix Norrivio Pvt. Ltd.";
                parentCoLink.ToolTip = "https://www.melvidor.example";
            }
            if (parentCoBorder != null)
            {
                parentCoBorder.ToolTip = "https://www.melvidor.example";
            }

            // The badge colours are updated before CheckInitialView, so the sidebar is already
            // coloured when a report or scan is shown.
            UpdateSidebarBadgeColors();
            CheckInitialView();
            Services.AppSettingsManager.Instance.SyncFromApiAsync(false);
        }

        /// <summary>
        /// Attaches lift-and-border hover animations to every static card in the window. Each
        /// element is null-checked, so any card missing from the layout is skipped. The theme
        /// accent hexes are read once here, so every colour passed in reflects the theme that is
        /// active at the time of this call. Cards that pass normalBorderHex: null give no resting
        /// border colour. Cards that pass the same value for hover and normal keep one border
        /// colour in both states.
        /// </summary>
        private void AttachStaticCardHovers()
        {
            // Each accent pair is (dark theme, light theme). The value is chosen by IsDarkTheme at
            // this moment.
            bool isDark = Services.ThemeManager.Instance.IsDarkTheme;
            string accentBlue = isDark ? "#38bdf8" : "#0284c7";
            string accentGreen = isDark ? "#10b981" : "#16a34a";
            string accentTeal = isDark ? "#00f59b" : "#059669";
            string accentAmber = isDark ? "#facc15" : "#d97706";
            string accentWarning = isDark ? "#f59e0b" : "#d97706";

            string goodBorder = isDark ? "#10b981" : "#16a34a";

            // Performance Lighthouse Cards
            if (PerfLcpCard != null)
                Services.AnimationHelper.AttachCardHover(PerfLcpCard, 
                    liftY: -3,
                    hoverBorderHex: accentGreen, normalBorderHex: goodBorder);
            
            if (PerfInpCard != null)
                Services.AnimationHelper.AttachCardHover(PerfInpCard, 
                    liftY: -3,
                    hoverBorderHex: accentGreen, normalBorderHex: goodBorder);

            if (PerfClsCard != null)
                Services.AnimationHelper.AttachCardHover(PerfClsCard, 
                    liftY: -3,
                    hoverBorderHex: accentGreen, normalBorderHex: goodBorder);

            // Overview Core Web Vitals Cards
            if (OverviewLcpCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewLcpCard, liftY: -2,
                    hoverBorderHex: accentWarning, normalBorderHex: null);

            if (OverviewClsCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewClsCard, liftY: -2,
                    hoverBorderHex: "#ef4444", normalBorderHex: null);

            if (OverviewInpCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewInpCard, liftY: -2,
                    hoverBorderHex: accentGreen, normalBorderHex: null);

            // Each E-E-A-T card gets the colour of its score when a report is loaded, through
            // GetScoreColorHex. Without a report, the card's current solid border colour is
            // reused; Color.ToString() gives an "#AARRGGBB" string. A fixed hex is used only when
            // the card or its solid brush is missing.
            string hoverExpHex = _currentReport != null ? GetScoreColorHex(_currentReport.EeatExperience) : (OverviewEeatExpCard?.BorderBrush as SolidColorBrush)?.Color.ToString() ?? "#ff0000";
            string hoverExtHex = _currentReport != null ? GetScoreColorHex(_currentReport.EeatExpertise) : (OverviewEeatExtCard?.BorderBrush as SolidColorBrush)?.Color.ToString() ?? "#f97316";
            string hoverAuthHex = _currentReport != null ? GetScoreColorHex(_currentReport.EeatAuthoritativeness) : (OverviewEeatAuthCard?.BorderBrush as SolidColorBrush)?.Color.ToString() ?? "#f97316";
            string hoverTrustHex = _currentReport != null ? GetScoreColorHex(_currentReport.EeatTrustworthiness) : (OverviewEeatTrustCard?.BorderBrush as SolidColorBrush)?.Color.ToString() ?? "#f97316";

            // Overview EEAT Cards
            if (OverviewEeatDialCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewEeatDialCard, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            // Hover and normal get the same score colour, so the border keeps its score hue and
            // the hover adds only the lift.
            if (OverviewEeatExpCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewEeatExpCard, liftY: -3,
                    hoverBorderHex: hoverExpHex, normalBorderHex: hoverExpHex);

            if (OverviewEeatExtCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewEeatExtCard, liftY: -3,
                    hoverBorderHex: hoverExtHex, normalBorderHex: hoverExtHex);

            if (OverviewEeatTrustCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewEeatTrustCard, liftY: -3,
                    hoverBorderHex: hoverTrustHex, normalBorderHex: hoverTrustHex);

            if (OverviewEeatAuthCard != null)
                Services.AnimationHelper.AttachCardHover(OverviewEeatAuthCard, liftY: -3,
                    hoverBorderHex: hoverAuthHex, normalBorderHex: hoverAuthHex);

            // Sidebar EEAT Cards
            if (SectionEeatDialCard != null)
                Services.AnimationHelper.AttachCardHover(SectionEeatDialCard, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (SectionEeatExpCard != null)
                Services.AnimationHelper.AttachCardHover(SectionEeatExpCard, liftY: -3,
                    hoverBorderHex: hoverExpHex, normalBorderHex: hoverExpHex);

            if (SectionEeatExtCard != null)
                Services.AnimationHelper.AttachCardHover(SectionEeatExtCard, liftY: -3,
                    hoverBorderHex: hoverExtHex, normalBorderHex: hoverExtHex);

            if (SectionEeatTrustCard != null)
                Services.AnimationHelper.AttachCardHover(SectionEeatTrustCard, liftY: -3,
                    hoverBorderHex: hoverTrustHex, normalBorderHex: hoverTrustHex);

            if (SectionEeatAuthCard != null)
                Services.AnimationHelper.AttachCardHover(SectionEeatAuthCard, liftY: -3,
                    hoverBorderHex: hoverAuthHex, normalBorderHex: hoverAuthHex);

            // Sub-Tab EEAT Pills
            if (EeatPill1 != null)
                Services.AnimationHelper.AttachCardHover(EeatPill1, -2, 1.0,
                    accentGreen, null,
                    "#132422", "#f0fdf4",
                    "#1b3b33", "#bbf7d0");

            if (EeatPill2 != null)
                Services.AnimationHelper.AttachCardHover(EeatPill2, -2, 1.0,
                    isDark ? "#6366f1" : "#6366f1", null,
                    "#161f38", "#eef2ff",
                    "#223157", "#c7d2fe");

            if (EeatPill3 != null)
                Services.AnimationHelper.AttachCardHover(EeatPill3, -2, 1.0,
                    accentWarning, null,
                    "#282218", "#fffbeb",
                    "#4d3b1e", "#fde68a");

            if (eeatHead != null)
                Services.AnimationHelper.AttachCardHover(eeatHead, -3, 1.0,
                    accentGreen, null,
                    "#0b1a2b", "#ffffff",
                    "#162a42", "#e2e8f0");

            // Chart Cards
            if (overCircleChart != null)
                Services.AnimationHelper.AttachCardHover(overCircleChart, liftY: -3,
                    hoverBorderHex: accentTeal, normalBorderHex: null);

            if (overSevenPillChart != null)
                Services.AnimationHelper.AttachCardHover(overSevenPillChart, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (overRadarChart != null)
                Services.AnimationHelper.AttachCardHover(overRadarChart, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            // Score Cards
            if (oveSeoSco != null)
                Services.AnimationHelper.AttachCardHover(oveSeoSco, liftY: -2,
                    hoverBorderHex: accentGreen, normalBorderHex: null);

            if (oveEeatSco != null)
                Services.AnimationHelper.AttachCardHover(oveEeatSco, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (ovePassSco != null)
                Services.AnimationHelper.AttachCardHover(ovePassSco, liftY: -2,
                    hoverBorderHex: accentGreen, normalBorderHex: null);

            if (oveWarSco != null)
                Services.AnimationHelper.AttachCardHover(oveWarSco, liftY: -2,
                    hoverBorderHex: accentWarning, normalBorderHex: null);

            if (oveFailSco != null)
                Services.AnimationHelper.AttachCardHover(oveFailSco, liftY: -2,
                    hoverBorderHex: "#ef4444", normalBorderHex: null);

            if (oveTestSco != null)
                Services.AnimationHelper.AttachCardHover(oveTestSco, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (oveSizeSco != null)
                Services.AnimationHelper.AttachCardHover(oveSizeSco, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            // Unified Roadmap & Corrections Cards
            if (ovePrioFix != null)
                Services.AnimationHelper.AttachCardHover(ovePrioFix, liftY: -3,
                    hoverBorderHex: accentWarning, normalBorderHex: null);

            if (oveVitaFix != null)
                Services.AnimationHelper.AttachCardHover(oveVitaFix, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (oveSrcSc != null)
                Services.AnimationHelper.AttachCardHover(oveSrcSc, liftY: -3,
                    hoverBorderHex: accentGreen, normalBorderHex: null);

            // Methodology Card
            if (ScoringMethodologyCard != null)
                Services.AnimationHelper.AttachCardHover(ScoringMethodologyCard, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            // Sidebar Category Section Cards
            if (sectionOnPageHeader != null)
                Services.AnimationHelper.AttachCardHover(sectionOnPageHeader, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (sectionTechHeader != null)
                Services.AnimationHelper.AttachCardHover(sectionTechHeader, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (sectionPerformanceHeader != null)
                Services.AnimationHelper.AttachCardHover(sectionPerformanceHeader, liftY: -3,
                    hoverBorderHex: accentGreen, normalBorderHex: null);

            if (performanceChartContainer != null)
                Services.AnimationHelper.AttachCardHover(performanceChartContainer, liftY: -3,
                    hoverBorderHex: accentAmber, normalBorderHex: null);

            // General Expanders
            if (SecurityTestsPanelHeader != null)
                Services.AnimationHelper.AttachCardHover(SecurityTestsPanelHeader, liftY: -3,
                    hoverBorderHex: isDark ? "#0284c7" : "#0369a1", normalBorderHex: null);

            if (MobileTestsPanelHeader != null)
                Services.AnimationHelper.AttachCardHover(MobileTestsPanelHeader, liftY: -3,
                    hoverBorderHex: accentWarning, normalBorderHex: null);

            if (AdvancedTestsPanelHeader != null)
                Services.AnimationHelper.AttachCardHover(AdvancedTestsPanelHeader, liftY: -3,
                    hoverBorderHex: "#7c3aed", normalBorderHex: null);

            if (onPageGglSrcSeo != null)
                Services.AnimationHelper.AttachCardHover(onPageGglSrcSeo, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPageOpnGrph != null)
                Services.AnimationHelper.AttachCardHover(onPageOpnGrph, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPageTwitterSeo != null)
                Services.AnimationHelper.AttachCardHover(onPageTwitterSeo, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPageTagHierarchy != null)
                Services.AnimationHelper.AttachCardHover(onPageTagHierarchy, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            // On-Page Header Tiles
            if (onPgeH1 != null)
                Services.AnimationHelper.AttachCardHover(onPgeH1, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPgeH2 != null)
                Services.AnimationHelper.AttachCardHover(onPgeH2, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPgeH3 != null)
                Services.AnimationHelper.AttachCardHover(onPgeH3, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPgeH4 != null)
                Services.AnimationHelper.AttachCardHover(onPgeH4, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPgeH5 != null)
                Services.AnimationHelper.AttachCardHover(onPgeH5, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (onPgeH6 != null)
                Services.AnimationHelper.AttachCardHover(onPgeH6, liftY: -2,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            // Unauthenticated Landing Page Feature Highlight Cards
            if (LandingHighlightCard1 != null)
                Services.AnimationHelper.AttachCardHover(LandingHighlightCard1, liftY: -3,
                    hoverBorderHex: accentBlue, normalBorderHex: null);

            if (LandingHighlightCard2 != null)
                Services.AnimationHelper.AttachCardHover(LandingHighlightCard2, liftY: -3,
                    hoverBorderHex: accentGreen, normalBorderHex: null);

            if (LandingHighlightCard3 != null)
                Services.AnimationHelper.AttachCardHover(LandingHighlightCard3, liftY: -3,
                    hoverBorderHex: accentWarning, normalBorderHex: null);

            if (LandingHighlightCard4 != null)
                Services.AnimationHelper.AttachCardHover(LandingHighlightCard4, liftY: -3,
                    hoverBorderHex: "#8b5cf6", normalBorderHex: null);
        }

        /// <summary>
        /// Chooses the first view after load or after sign-in. A signed-in user with a saved last
        /// report that has a URL gets that report rendered at once, with no new scan. Otherwise the
        /// newest history entry's URL starts a fresh audit. With no usable URL, or when signed out,
        /// the landing page is shown.
        /// </summary>
        private void CheckInitialView()
        {
            if (GoogleAuthService.Instance.IsSignedIn)
            {
                // A report with a blank URL counts as missing, so it falls through to the history
                // lookup instead of rendering an empty dashboard.
                var lastReport = HistoryService.Instance.LoadLastReport();
                if (lastReport != null && !string.IsNullOrWhiteSpace(lastReport.Url))
                {
                    _currentReport = lastReport;
                    // Order matters here. The report is rendered and the history grid refreshed
                    // before the tab is set and the dashboard shown, so the view appears already
                    // filled.
                    RenderDashboardReport(_currentReport);
                    RefreshHistoryGrid();
                    _activeTabId = "section-overview";
                    ShowDashboardView();
                }
                else
                {
                    // FirstOrDefault takes the first entry in the order HistoryService keeps. An
                    // empty history gives null, and that leads to the landing page.
                    var lastUrl = HistoryService.Instance.Entries.FirstOrDefault()?.Url;
                    if (!string.IsNullOrWhiteSpace(lastUrl))
                    {
                        // The tab is set before StartAudit, so whatever shows the finished audit
                        // opens on the overview section.
                        _activeTabId = "section-overview";
                        StartAudit(lastUrl);
                    }
                    else
                    {
                        ShowLandingView();
                    }
                }
            }
            else
            {
                ShowLandingView();
            }
        }

        /// <summary>
        /// Callback for auth state changes. The work is done inside Dispatcher.Invoke, which runs
        /// it on the UI thread and waits for it, so the controls can be touched whatever thread
        /// raises the event. The initial view is re-chosen only while the landing page is visible,
        /// so a sign-in never replaces a dashboard or scan that is already on screen.
        /// </summary>
        private void OnAuthStateChanged(UserProfile user)
        {
            Dispatcher.Invoke(() =>
            {
                // The sign-in spinner is cleared before the UI is rebuilt, so it stops whether the
                // change was a sign-in or a sign-out.
                SetSignInLoading(false);
                UpdateAuthUi();
                if (user.IsSignedIn && LandingGrid.Visibility == Visibility.Visible)
                {
                    CheckInitialView();
                }
            });
        }

        /// <summary>
        /// Brings every auth-dependent control into line with GoogleAuthService's current state. It
        /// sets the header and footer badges, the avatar, the tooltip, the tab locks and the
        /// overlays, then re-shows the active tab. Both branches default an empty _activeTabId to
        /// the overview and then call ShowTabSection and SetActiveNavTab. The tab content is
        /// therefore redrawn under its new lock state on every call.
        /// </summary>
        private void UpdateAuthUi()
        {
            bool isSignedIn = Services.GoogleAuthService.Instance.IsSignedIn;
            var user = Services.GoogleAuthService.Instance.CurrentUser;

            // The header badges and the bottom status show only while signed in; when signed out
            // they are collapsed.
            var authVis = isSignedIn ? Visibility.Visible : Visibility.Collapsed;
            if (headerProSuite != null) headerProSuite.Visibility = authVis;
            if (headerProSuiteBorder != null) headerProSuiteBorder.Visibility = authVis;
            if (btmActvSts != null) btmActvSts.Visibility = authVis;

            if (isSignedIn)
            {
                // The tooltip uses the user's name as it is, so an empty name still shows the
                // suffix.
                ApplyUserAvatar(user, true);
                if (ProfileAvatarBtn != null)
                    ProfileAvatarBtn.ToolTip = $"{user.Name} (Account Profile)";
                // Signing in unlocks the nav tabs and hides the three unlock overlays. Signing out
                // only locks the tabs and leaves the overlays as they were.
                UpdateNavTabLocks(true);
                if (OverviewUnlockPromptBorder != null) OverviewUnlockPromptBorder.Visibility = Visibility.Collapsed;
                if (DetailedSectionsOverlay != null) DetailedSectionsOverlay.Visibility = Visibility.Collapsed;
                if (UnlockOverlayBorder != null) UnlockOverlayBorder.Visibility = Visibility.Collapsed;
                
                if (string.IsNullOrEmpty(_activeTabId))
                {
                    _activeTabId = "section-overview";
                }
                
                ShowTabSection(_activeTabId);
                SetActiveNavTab(GetTabButtonById(_activeTabId));
            }
            else
            {
                ApplyUserAvatar(user, false);
                if (ProfileAvatarBtn != null)
                    ProfileAvatarBtn.ToolTip = "Account & Sign In";
                UpdateNavTabLocks(false);
                
                if (string.IsNullOrEmpty(_activeTabId))
                {
                    _activeTabId = "section-overview";
                }
                
                ShowTabSection(_activeTabId);
                SetActiveNavTab(GetTabButtonById(_activeTabId));
            }

            // UpdateProfileDropdownData applies the avatar again from the service state, then the
            // history grid is refreshed for the new user state.
            UpdateProfileDropdownData();
            RefreshHistoryGridAsync();
        }

        /// <summary>
        /// Chooses between three avatar forms in both the header button and the dropdown: a vector
        /// icon when signed out, initials text, or the profile picture in an ellipse. Each change
        /// is applied to both places, so they always show the same form. When the picture is used,
        /// the initials are still written to the text elements, so they are ready if the download
        /// fails.
        /// </summary>
        private void ApplyUserAvatar(UserProfile user, bool isSignedIn)
        {
            if (!isSignedIn)
            {
                if (UserAvatarEllipse != null) UserAvatarEllipse.Visibility = Visibility.Collapsed;
                if (UserAvatarText != null) UserAvatarText.Visibility = Visibility.Collapsed;
                if (UserAvatarVector != null) UserAvatarVector.Visibility = Visibility.Visible;

                if (DropdownAvatarEllipse != null) DropdownAvatarEllipse.Visibility = Visibility.Collapsed;
                if (DropdownAvatarText != null) DropdownAvatarText.Visibility = Visibility.Collapsed;
                if (DropdownAvatarVector != null) DropdownAvatarVector.Visibility = Visibility.Visible;
                return;
            }

            if (UserAvatarVector != null) UserAvatarVector.Visibility = Visibility.Collapsed;
            if (DropdownAvatarVector != null) DropdownAvatarVector.Visibility = Visibility.Collapsed;

            // Blank initials fall back to a fixed two-letter string, so the text element is never
            // shown empty.
            string initials = !string.IsNullOrWhiteSpace(user.Initials) ? user.Initials : "RR";
            if (UserAvatarText != null) UserAvatarText.Text = initials;
            if (DropdownAvatarText != null) DropdownAvatarText.Text = initials;

            if (!string.IsNullOrWhiteSpace(user.PictureUrl))
            {
                try
                {
                    // BitmapCacheOption.OnLoad makes WPF read the whole image at load time. If the
                    // image is fetched remotely, IsDownloading is true after EndInit and the
                    // result arrives by event. A cached or local image is ready at once and goes
                    // to the else branch.
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(user.PictureUrl, UriKind.Absolute);
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    // While the download runs, only the vectors have been collapsed, and the text
                    // and ellipse keep their earlier visibility. One of the two handlers below
                    // then decides between picture and initials.
                    if (bitmap.IsDownloading)
                    {
                        // The download events are marshalled through Dispatcher.Invoke before any
                        // control is touched. The same bitmap object fills both ellipses through
                        // separate ImageBrush instances.
                        bitmap.DownloadCompleted += (s, e) =>
                        {
                            Dispatcher.Invoke(() =>
                            {
                                if (UserAvatarVector != null) UserAvatarVector.Visibility = Visibility.Collapsed;
                                if (UserAvatarText != null) UserAvatarText.Visibility = Visibility.Collapsed;
                                if (UserAvatarEllipse != null)
                                {
                                    UserAvatarEllipse.Fill = new System.Windows.Media.ImageBrush(bitmap);
                                    UserAvatarEllipse.Visibility = Visibility.Visible;
                                }

                                if (DropdownAvatarVector != null) DropdownAvatarVector.Visibility = Visibility.Collapsed;
                                if (DropdownAvatarText != null) DropdownAvatarText.Visibility = Visibility.Collapsed;
                                if (DropdownAvatarEllipse != null)
                                {
                                    DropdownAvatarEllipse.Fill = new System.Windows.Media.ImageBrush(bitmap);
                                    DropdownAvatarEllipse.Visibility = Visibility.Visible;
                                }
                            });
                        };
                        // A failed download falls back to the initials in both places and hides
                        // the ellipses.
                        bitmap.DownloadFailed += (s, e) =>
                        {
                            Dispatcher.Invoke(() =>
                            {
                                if (UserAvatarVector != null) UserAvatarVector.Visibility = Visibility.Collapsed;
                                if (UserAvatarEllipse != null) UserAvatarEllipse.Visibility = Visibility.Collapsed;
                                if (UserAvatarText != null) UserAvatarText.Visibility = Visibility.Visible;

                                if (DropdownAvatarVector != null) DropdownAvatarVector.Visibility = Visibility.Collapsed;
                                if (DropdownAvatarEllipse != null) DropdownAvatarEllipse.Visibility = Visibility.Collapsed;
                                if (DropdownAvatarText != null) DropdownAvatarText.Visibility = Visibility.Visible;
                            });
                        };
                    }
                    else
                    {
                        if (UserAvatarVector != null) UserAvatarVector.Visibility = Visibility.Collapsed;
                        if (UserAvatarText != null) UserAvatarText.Visibility = Visibility.Collapsed;
                        if (UserAvatarEllipse != null)
                        {
                            UserAvatarEllipse.Fill = new System.Windows.Media.ImageBrush(bitmap);
                            UserAvatarEllipse.Visibility = Visibility.Visible;
                        }

                        if (DropdownAvatarVector != null) DropdownAvatarVector.Visibility = Visibility.Collapsed;
                        if (DropdownAvatarText != null) DropdownAvatarText.Visibility = Visibility.Collapsed;
                        if (DropdownAvatarEllipse != null)
                        {
                            DropdownAvatarEllipse.Fill = new System.Windows.Media.ImageBrush(bitmap);
                            DropdownAvatarEllipse.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch
                {
                    if (UserAvatarVector != null) UserAvatarVector.Visibility = Visibility.Collapsed;
                    if (UserAvatarEllipse != null) UserAvatarEllipse.Visibility = Visibility.Collapsed;
                    if (UserAvatarText != null) UserAvatarText.Visibility = Visibility.Visible;

                    if (DropdownAvatarVector != null) DropdownAvatarVector.Visibility = Visibility.Collapsed;
                    if (DropdownAvatarEllipse != null) DropdownAvatarEllipse.Visibility = Visibility.Collapsed;
                    if (DropdownAvatarText != null) DropdownAvatarText.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (UserAvatarVector != null) UserAvatarVector.Visibility = Visibility.Collapsed;
                if (UserAvatarEllipse != null) UserAvatarEllipse.Visibility = Visibility.Collapsed;
                if (UserAvatarText != null) UserAvatarText.Visibility = Visibility.Visible;

                if (DropdownAvatarVector != null) DropdownAvatarVector.Visibility = Visibility.Collapsed;
                if (DropdownAvatarEllipse != null) DropdownAvatarEllipse.Visibility = Visibility.Collapsed;
                if (DropdownAvatarText != null) DropdownAvatarText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fills the profile dropdown from the current user. A null DropdownAvatarText returns
        /// before anything else, including the avatar update, and is used as the sign that the
        /// dropdown's content is not available. When signed out, the fixed guest texts are shown,
        /// the sign-in button and disclaimer are visible, and logout is hidden. When signed in, the
        /// reverse holds.
        /// </summary>
        private void UpdateProfileDropdownData()
        {
            if (DropdownAvatarText == null) return;

            var user = Services.GoogleAuthService.Instance.CurrentUser;
            bool isSignedIn = Services.GoogleAuthService.Instance.IsSignedIn;

            ApplyUserAvatar(user, isSignedIn);

            if (isSignedIn)
            {
                DropdownUserNameText.Text = !string.IsNullOrWhiteSpace(user.Name) ? user.Name : "User";
                // Normalises the plan label. A blank plan becomes "Standard Plan Active". "Free
                // Plan" is renamed to "Standard Plan" in any case, and check marks are removed. A
                // bare "Standard Plan" or "PRO ACTIVE" then becomes "Standard Plan Active". For
                // example, "free plan ✓" becomes "Standard Plan ✓", then "Standard Plan", then
                // "Standard Plan Active". A label such as "Team Plan" passes through unchanged.
                var planText = !string.IsNullOrWhiteSpace(user.Plan) ? user.Plan : "Standard Plan Active";
                if (planText.Contains("Free Plan", System.StringComparison.OrdinalIgnoreCase)) planText = planText.Replace("Free Plan", "Standard Plan", System.StringComparison.OrdinalIgnoreCase);
                planText = planText.Replace("✓", "").Trim();
                if (planText.Equals("Standard Plan", System.StringComparison.OrdinalIgnoreCase) || planText.Equals("PRO ACTIVE", System.StringComparison.OrdinalIgnoreCase))
                {
                    planText = "Standard Plan Active";
                }
                DropdownPlanText.Text = planText;
                DropdownNameDetail.Text = !string.IsNullOrWhiteSpace(user.Name) ? user.Name : "User";
                // Each blank profile field gets a fixed placeholder, so no detail row is left
                // empty.
                DropdownCountryText.Text = !string.IsNullOrWhiteSpace(user.CountryName) ? user.CountryName : "India";
                DropdownEmailText.Text = !string.IsNullOrWhiteSpace(user.Email) ? user.Email : "Not specified";
                DropdownMobileText.Text = !string.IsNullOrWhiteSpace(user.Mobile) ? user.Mobile : "Not specified";

                DropdownLogoutBtn.Visibility = Visibility.Visible;
                DropdownSignInBtn.Visibility = Visibility.Collapsed;
                if (DropdownDisclaimerCard != null) DropdownDisclaimerCard.Visibility = Visibility.Collapsed;
            }
            else
            {
                DropdownUserNameText.Text = "Guest User";
                DropdownPlanText.Text = "Free Guest Mode";
                DropdownNameDetail.Text = "Guest User";
                DropdownCountryText.Text = "Not specified";
                DropdownEmailText.Text = "Not signed in";
                DropdownMobileText.Text = "Not specified";

                DropdownLogoutBtn.Visibility = Visibility.Collapsed;
                DropdownSignInBtn.Visibility = Visibility.Visible;
                if (DropdownDisclaimerCard != null) DropdownDisclaimerCard.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shows only the landing grid. The scan grid, dashboard, sticky nav, sub-header toolbar,
        /// header search and both overlays are hidden. The toolbar's effect is cleared and hit
        /// testing is turned back on, so it is usable again when a later view shows it.
        /// </summary>
        private void ShowLandingView()
        {
            LandingGrid.Visibility = Visibility.Visible;
            ScanningGrid.Visibility = Visibility.Collapsed;
            DashboardScrollViewer.Visibility = Visibility.Collapsed;
            StickyNavBar.Visibility = Visibility.Collapsed;
            
            if (TopSubHeaderToolbar != null)
            {
                TopSubHeaderToolbar.Visibility = Visibility.Collapsed;
                TopSubHeaderToolbar.Effect = null;
                TopSubHeaderToolbar.IsHitTestVisible = true;
            }

            if (HeaderSearchContainer != null)
            {
                HeaderSearchContainer.Visibility = Visibility.Collapsed;
            }

            if (DetailedSectionsOverlay != null)
            {
                DetailedSectionsOverlay.Visibility = Visibility.Collapsed;
            }

            if (TopSubHeaderOverlay != null)
            {
                TopSubHeaderOverlay.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Switches to the scanning grid with the same chrome reset as ShowLandingView. It then
        /// shows the target URL and starts the progress display at 5 percent. The bar value and the
        /// percent text are set together, so they agree before the first real progress update. The
        /// step list is rebuilt last.
        /// </summary>
        private void ShowScanningView(string url)
        {
            LandingGrid.Visibility = Visibility.Collapsed;
            ScanningGrid.Visibility = Visibility.Visible;
            DashboardScrollViewer.Visibility = Visibility.Collapsed;
            StickyNavBar.Visibility = Visibility.Collapsed;
            
            if (TopSubHeaderToolbar != null)
            {
                TopSubHeaderToolbar.Visibility = Visibility.Collapsed;
                TopSubHeaderToolbar.Effect = null;
                TopSubHeaderToolbar.IsHitTestVisible = true;
            }

            if (HeaderSearchContainer != null)
            {
                HeaderSearchContainer.Visibility = Visibility.Collapsed;
            }

            if (DetailedSectionsOverlay != null)
            {
                DetailedSectionsOverlay.Visibility = Visibility.Collapsed;
            }

            if (TopSubHeaderOverlay != null)
            {
                TopSubHeaderOverlay.Visibility = Visibility.Collapsed;
            }
            
            ScanningUrlText.Text = url;
            ScanningProgressBar.Value = 5;
            ScanningPercentText.Text = "5%";
            InitScanningStepsPlaceholders();
        }

        /// <summary>
        /// Clears the steps panel before adding rows, so repeated scans never stack old rows. One
        /// placeholder row is added for each entry of AuditStepsList, in list order, and the list
        /// is scrolled back to the top for the new run.
        /// </summary>
        private void InitScanningStepsPlaceholders()
        {
            ScanningStepsPanel.Children.Clear();
            foreach (var step in AuditStepsList)
            {
                Border stepRow = CreateStepPlaceholder(step);
                ScanningStepsPanel.Children.Add(stepRow);
            }
            if (ScanningStepsScrollViewer != null)
            {
                ScanningStepsScrollViewer.ScrollToTop();
            }
        }
    }
}
