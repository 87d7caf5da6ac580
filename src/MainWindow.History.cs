/*
 * Manages the main window's navigation tabs and the signed-in user's audit history list, and
 * routes clicks from E-E-A-T cards and the landing URL box. RefreshHistoryGridAsync checks
 * GoogleAuthService for sign-in, fetches entries from HistoryService and rebuilds every row from
 * scratch. Each row's buttons carry their HistoryEntry in Tag, which the click handlers read back.
 * Deleting or clearing calls HistoryService and then awaits the same refresh, so the badge count
 * and rows are rebuilt from a fresh fetch. Opening an entry either renders its cached report or
 * starts a new audit, and both paths reset the shared _activeTabId to the overview section.
 */
using HtmlAgilityPack;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using Clipboard = System.Windows.Clipboard;
using Point = System.Windows.Point;

namespace Ultimate_SEO_Checker;

public partial class MainWindow : Window
{
    /// <summary>
    /// Maps a section id to its navigation button. Any id not listed, including null, which the
    /// discard arm also matches, falls back to NavTabOverview, so callers always get the overview
    /// tab rather than nothing for an unknown section. The issues id is matched exactly as
    /// "issues-groups", without the "section-" prefix the other ids use.
    /// </summary>
    private Button? GetTabButtonById(string targetId)
    {
        return targetId switch
        {
            "section-overview" => NavTabOverview,
            "issues-groups" => NavTabIssues,
            "section-onpage" => NavTabOnPage,
            "section-keywords" => NavTabKeywords,
            "section-technical" => NavTabTechnical,
            "section-performance" => NavTabPerformance,
            "section-security" => NavTabSecurity,
            "section-mobile" => NavTabMobile,
            "section-advanced" => NavTabAdvanced,
            "section-eeat" => NavTabEeat,
            "section-history" => NavTabHistory,
            _ => NavTabOverview
        };
    }

    /// <summary>
    /// Every tab is enabled whatever isUnlocked says; the flag only picks the
    /// tooltip and lock icon. Signed-out users can still open each tab and see the locked prompt
    /// there.
    /// </summary>
    private void UpdateNavTabLocks(bool isUnlocked)
    {
        // NavTabOverview is not in this list, so this method never changes its state or tooltip;
        // only the ten listed tabs get lock icons.
        var allNavTabPairs = new[]
        {
            (NavTabIssues, LockIconIssues),
            (NavTabOnPage, LockIconOnpage),
            (NavTabKeywords, LockIconKeywords),
            (NavTabTechnical, LockIconTechnical),
            (NavTabPerformance, LockIconPerformance),
            (NavTabSecurity, LockIconSecurity),
            (NavTabMobile, LockIconMobile),
            (NavTabAdvanced, LockIconAdvanced),
            (NavTabEeat, LockIconEeat),
            (NavTabHistory, LockIconHistory)
        };

        foreach (var (navTab, lockIcon) in allNavTabPairs)
        {
            // Each control is null-checked on its own, so a missing tab still lets its lock icon
            // update, and the reverse.
            if (navTab != null)
            {
                navTab.IsEnabled = true;
                navTab.Opacity = 1.0;
                // A null tooltip removes the hint entirely once unlocked, rather than leaving an
                // empty tooltip.
                navTab.ToolTip = isUnlocked ? null : "Click to view diagnostics (Sign in with Google to unlock full details)";
                navTab.Cursor = System.Windows.Input.Cursors.Hand;
            }

            if (lockIcon != null)
            {
                // Collapsed rather than Hidden, so an unlocked tab takes no layout space for the
                // icon.
                lockIcon.Visibility = isUnlocked ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Starts the refresh without awaiting it, for callers that cannot await. Code that must act
    /// after the rows are rebuilt should await RefreshHistoryGridAsync instead, as the delete and
    /// clear handlers do.
    /// </summary>
    private void RefreshHistoryGrid()
    {
        _ = RefreshHistoryGridAsync();
    }

    /// <summary>
    /// Rebuilds the whole history panel: it handles the signed-out state, shows a loading panel
    /// only when there are no rows yet, fetches the entries, updates the badge, then replaces every
    /// row. The method awaits once, and WPF resumes on the UI thread afterwards, so the control
    /// updates that follow are made on that thread.
    /// </summary>
    private async Task RefreshHistoryGridAsync()
    {
        // Signed-out state: the badge reads 0 and clear is hidden. The previous user's rows are
        // dropped and the table hidden; only the signed-out panel, with its sign-in button, shows.
        if (!GoogleAuthService.Instance.IsSignedIn)
        {
            BadgeHistoryText.Text = "0";
            // The badge background is reset to the same colour used in the signed-in branch, so
            // both states look alike apart from the count.
            if (BadgeHistoryBorder != null) BadgeHistoryBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d7abb"));
            if (ClearHistoryBtn != null) ClearHistoryBtn.Visibility = Visibility.Collapsed;
            HistoryListPanel?.Children.Clear();
            if (HistoryTableContainer != null) HistoryTableContainer.Visibility = Visibility.Collapsed;
            if (HistoryEmptyStatePanel != null) HistoryEmptyStatePanel.Visibility = Visibility.Collapsed;
            if (HistoryLoadingPanel != null) HistoryLoadingPanel.Visibility = Visibility.Collapsed;
            if (HistorySignedOutStatePanel != null) HistorySignedOutStatePanel.Visibility = Visibility.Visible;
            return;
        }

        if (HistorySignedOutStatePanel != null) HistorySignedOutStatePanel.Visibility = Visibility.Collapsed;
        if (ClearHistoryBtn != null) ClearHistoryBtn.Visibility = Visibility.Visible;
        
        if (HistoryLoadingPanel != null)
        {
            // The loading panel only appears when the list is empty. On a refresh after a delete,
            // the old rows stay visible until the new fetch returns instead of flashing to a
            // spinner.
            if (HistoryListPanel == null || HistoryListPanel.Children.Count == 0)
            {
                HistoryLoadingPanel.Visibility = Visibility.Visible;
            }
        }

        var entries = await HistoryService.Instance.FetchHistoryFromDatabaseAsync();

        if (HistoryLoadingPanel != null)
        {
            // The loading panel is hidden before the null checks below, so it cannot stay visible
            // even when the method returns early.
            HistoryLoadingPanel.Visibility = Visibility.Collapsed;
        }

        // The badge shows the number of entries returned. For example, three entries give "3", and
        // an empty list gives "0".
        BadgeHistoryText.Text = entries.Count.ToString();
        if (BadgeHistoryBorder != null) BadgeHistoryBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d7abb"));

        // The badge is already updated at this point. If any of the three containers is missing,
        // the row area is left untouched.
        if (HistoryListPanel == null || HistoryEmptyStatePanel == null || HistoryTableContainer == null)
            return;

        // Rows are cleared before being re-added, so repeated refreshes never duplicate entries.
        HistoryListPanel.Children.Clear();
        if (entries.Count == 0)
        {
            HistoryTableContainer.Visibility = Visibility.Collapsed;
            HistoryEmptyStatePanel.Visibility = Visibility.Visible;
        }
        else
        {
            HistoryEmptyStatePanel.Visibility = Visibility.Collapsed;
            HistoryTableContainer.Visibility = Visibility.Visible;

            // The theme is read once per refresh. Rows built here keep these colours until the
            // next refresh rebuilds them, even if the theme changes in between.
            bool isDark = ThemeManager.Instance.IsDarkTheme;
            string historyBorderHex = isDark ? "#163761" : "#8d8d8d";

            foreach (var entry in entries)
            {
                // Each entry becomes a bordered card holding a five-column grid: URL, date, score
                // badge, pass/warn/fail counts and actions.
                var row = new Border
                {
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(historyBorderHex)),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(6),
                    Margin = new Thickness(0, 4, 0, 4),
                    Padding = new Thickness(16, 12, 16, 12),
                    Background = Brushes.Transparent,
                    Cursor = System.Windows.Input.Cursors.Hand
                };
                string normalBg = isDark ? "#071a35" : "#ffffff";
                string hoveredBg = isDark ? "#0c2447" : "#f1f5f9";
                string hoveredBorder = isDark ? "#38bdf8" : "#0284c7";
                // The hover helper gets the row's normal and hovered background and border
                // colours. The border colour matches the one set on the row just above, so leaving
                // hover returns the row to its built look.
                AnimationHelper.AttachTableRowHover(row, normalBg, hoveredBg, historyBorderHex, hoveredBorder, -1, 1.0);
                var grid = new Grid();
                // Star widths are relative: the total is 2.4+1.6+1.3+1.8+1.2 = 8.3, so the URL
                // column gets 2.4/8.3, about 29% of the row width, and the actions column about
                // 14%.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.4, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.6, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) });

                // The button's Tag holds the entry itself, so HistoryItemUrl_Click gets the URL
                // and cached report without searching the list.
                var urlButton = new Button
                {
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(0),
                    Cursor = System.Windows.Input.Cursors.Hand,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Tag = entry
                };
                urlButton.Click += HistoryItemUrl_Click;
                // CharacterEllipsis cuts long URLs with "…" inside their column instead of pushing
                // the other columns aside.
                var urlText = new TextBlock
                {
                    Text = entry.Url,
                    FontSize = 13,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2563eb")),
                    TextTrimming = TextTrimming.CharacterEllipsis
                };
                urlButton.Content = urlText;
                Grid.SetColumn(urlButton, 0);
                grid.Children.Add(urlButton);

                var dateText = new TextBlock
                {
                    Text = entry.FormattedDate,
                    FontSize = 12.5,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#64748b")),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                Grid.SetColumn(dateText, 1);
                grid.Children.Add(dateText);

                // One colour from the score drives both the badge border and the score text. The
                // light background comes from a separate helper that also takes the theme.
                string hexColor = GetScoreColorHex(entry.OverallScore);
                var scoreBadge = new Border
                {
                    Background = GetScoreLightBgBrush(entry.OverallScore, isDark),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hexColor)),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(12),
                    Padding = new Thickness(10, 3, 10, 3),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                var scoreText = new TextBlock
                {
                    Text = $"{entry.OverallScore}/100",
                    FontSize = 11.5,
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hexColor))
                };
                scoreBadge.Child = scoreText;
                Grid.SetColumn(scoreBadge, 2);
                grid.Children.Add(scoreBadge);

                var passBreakdown = new TextBlock
                {
                    FontSize = 12,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                // The three counts are Runs in one TextBlock, so each part gets its own colour
                // while staying on a single line. For example, 12, 3 and 1 render as "12 Pass · 3
                // Warn · 1 Fail".
                passBreakdown.Inlines.Add(new Run($"{entry.PassedCount} Pass") { FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#16a34a")) });
                passBreakdown.Inlines.Add(new Run(" · ") { Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#94a3b8")) });
                passBreakdown.Inlines.Add(new Run($"{entry.WarningCount} Warn") { FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d97706")) });
                passBreakdown.Inlines.Add(new Run(" · ") { Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#94a3b8")) });
                passBreakdown.Inlines.Add(new Run($"{entry.FailedCount} Fail") { FontWeight = FontWeights.Bold, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dc2626")) });
                Grid.SetColumn(passBreakdown, 3);
                grid.Children.Add(passBreakdown);

                var actionStackPanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                string viewBgNormal = isDark ? "#0a2246" : "#ffffff";
                string viewBorderNormal = isDark ? "#163a69" : "#cbd5e1";
                string viewFgNormal = isDark ? "#f1f5f9" : "#1e293b";
                string viewBgHover = isDark ? "#133d76" : "#f1f5f9";
                string viewBorderHover = isDark ? "#38bdf8" : "#94a3b8";
                string viewFgHover = isDark ? "#ffffff" : "#0f172a";

                var viewText = new TextBlock
                {
                    Text = "View Report →",
                    FontSize = 11.5,
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewFgNormal))
                };
                var viewBtn = new Button
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewBgNormal)),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewBorderNormal)),
                    BorderThickness = new Thickness(1),
                    Padding = new Thickness(12, 5, 12, 5),
                    Margin = new Thickness(0, 0, 6, 0),
                    Cursor = System.Windows.Input.Cursors.Hand,
                    Tag = entry
                };
                // An implicit Style keyed on the Border type, placed in this button's resources,
                // applies to Border elements inside the button that take implicit styles, such as
                // the one in its default template. This gives the button rounded corners without a
                // custom template.
                viewBtn.Resources.Add(typeof(Border), new Style(typeof(Border)) { Setters = { new Setter(Border.CornerRadiusProperty, new CornerRadius(6)) } });
                viewBtn.Content = viewText;
                // Hover is done by hand with fresh brushes on enter and leave. The leave handler
                // uses the same normal colours as the initial setup, so the button returns exactly
                // to how it was built.
                viewBtn.MouseEnter += (s, e) =>
                {
                    viewBtn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewBgHover));
                    viewBtn.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewBorderHover));
                    viewText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewFgHover));
                };
                viewBtn.MouseLeave += (s, e) =>
                {
                    viewBtn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewBgNormal));
                    viewBtn.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewBorderNormal));
                    viewText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(viewFgNormal));
                };
                // The View button shares the URL button's handler, and both carry the same entry
                // in Tag, so either click opens the same report.
                viewBtn.Click += HistoryItemUrl_Click;
                actionStackPanel.Children.Add(viewBtn);

                string delBgNormal = isDark ? "#231219" : "#ffffff";
                string delBorderNormal = isDark ? "#4d1620" : "#fecaca";
                string delFgNormal = isDark ? "#f87171" : "#ef4444";
                string delBgHover = isDark ? "#3d141e" : "#fee2e2";
                string delBorderHover = isDark ? "#ef4444" : "#f87171";
                string delFgHover = isDark ? "#fca5a5" : "#dc2626";

                var delText = new TextBlock
                {
                    Text = "✕",
                    FontSize = 11.5,
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delFgNormal)),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                // A fixed 26×26 size with zero padding keeps the "✕" glyph centred in a square
                // button.
                var delBtn = new Button
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delBgNormal)),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delBorderNormal)),
                    BorderThickness = new Thickness(1),
                    Width = 26,
                    Height = 26,
                    Padding = new Thickness(0),
                    Cursor = System.Windows.Input.Cursors.Hand,
                    ToolTip = "Delete this audit from history",
                    Tag = entry
                };
                delBtn.Resources.Add(typeof(Border), new Style(typeof(Border)) { Setters = { new Setter(Border.CornerRadiusProperty, new CornerRadius(6)) } });
                delBtn.Content = delText;
                delBtn.MouseEnter += (s, e) =>
                {
                    delBtn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delBgHover));
                    delBtn.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delBorderHover));
                    delText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delFgHover));
                };
                delBtn.MouseLeave += (s, e) =>
                {
                    delBtn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delBgNormal));
                    delBtn.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delBorderNormal));
                    delText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(delFgNormal));
                };
                // Delete reads the entry from Tag, like the view path, and asks for confirmation
                // before calling the service.
                delBtn.Click += HistoryItemDelete_Click;
                actionStackPanel.Children.Add(delBtn);

                Grid.SetColumn(actionStackPanel, 4);
                grid.Children.Add(actionStackPanel);

                row.Child = grid;
                HistoryListPanel.Children.Add(row);
            }
        }
    }

    /// <summary>
    /// Opens a history entry. If it has stored report JSON that deserializes to a report, the
    /// dashboard is rendered from that JSON with no network audit. Empty JSON, JSON that yields
    /// null, or any exception thrown during deserialization falls through to running a new audit of
    /// the entry's URL.
    /// </summary>
    private void HistoryItemUrl_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button b && b.Tag is HistoryEntry entry)
        {
            if (!string.IsNullOrWhiteSpace(entry.ReportJson))
            {
                try
                {
                    SeoReport? cachedReport = System.Text.Json.JsonSerializer.Deserialize<SeoReport>(entry.ReportJson);
                    if (cachedReport != null)
                    {
                        // The cached report becomes the current report before rendering, so later
                        // actions on the dashboard use it.
                        _currentReport = cachedReport;
                        RenderDashboardReport(cachedReport);
                        // The tab id is set before the section is shown and the overview button
                        // marked active, keeping the three in step.
                        _activeTabId = "section-overview";
                        ShowTabSection("section-overview");
                        SetActiveNavTab(NavTabOverview);
                        ShowDashboardView();
                        return;
                    }
                }
                catch
                {
                    // Fallback to full audit
                }
            }

            // No usable cached report, run full audit
            _activeTabId = "section-overview";
            // Starts a new audit using only the stored URL; the failed cached JSON is not used
            // further.
            StartAudit(entry.Url);
        }
    }

    /// <summary>
    /// Confirms, disables the clicked button so a second click cannot fire another delete while the
    /// request runs, deletes by Id, then rebuilds the list.
    /// </summary>
    private async void HistoryItemDelete_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button b && b.Tag is HistoryEntry entry)
        {
            var result = MessageBox.Show(
                $"Are you sure you want to delete this audit for '{entry.Url}' from your history?",
                "Delete History Entry",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                b.IsEnabled = false;
                await HistoryService.Instance.DeleteEntryAsync(entry.Id);
                // The refresh replaces this row with a new button, so the disabled one is not
                // re-enabled here.
                await RefreshHistoryGridAsync();
            }
        }
    }

    /// <summary>
    /// Clears every entry after a Yes answer. The button is disabled only while the service call
    /// and refresh run.
    /// </summary>
    private async void ClearHistory_Click(object sender, RoutedEventArgs e)
    {
        var result = MessageBox.Show(
            "Are you sure you want to clear all audit history?",
            "Clear History",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question);

        if (result == MessageBoxResult.Yes)
        {
            if (ClearHistoryBtn != null) ClearHistoryBtn.IsEnabled = false;
            try
            {
                await HistoryService.Instance.ClearAllAsync();
                await RefreshHistoryGridAsync();
            }
            finally
            {
                // The finally block re-enables the button whether the clear and refresh succeed or
                // throw.
                if (ClearHistoryBtn != null) ClearHistoryBtn.IsEnabled = true;
            }
        }
    }

    /// <summary>
    /// Switches to the E-E-A-T tab if it is not already active, then scrolls the target element
    /// into view. Without a target, only the tab switch happens.
    /// </summary>
    private void NavigateToEeatSection(FrameworkElement? targetElement, object sender, RoutedEventArgs e)
    {
        // 1. Switch to the E-E-A-T Tab if we are not already active there
        if (_activeTabId != "section-eeat")
        {
            _activeTabId = "section-eeat";
            ShowTabSection("section-eeat");
            SetActiveNavTab(NavTabEeat);
        }

        // 2. Scroll precisely into position
        if (targetElement != null)
        {
            // The scroll is deferred to Loaded priority, so it runs after the newly shown section
            // has gone through layout. Calling BringIntoView at once could target an element that
            // has no position yet.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                targetElement.BringIntoView();
            }));
        }
    }

    private void ViewFullEeatAudit_Click(object sender, RoutedEventArgs e)
    {
        NavigateToEeatSection(EeatDimensionCardsStart, sender, e);
    }

    private void OverviewEeatDialCard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Prefers the E-E-A-T dial card as the scroll target, and falls back to the start of the
        // dimension cards when that element is null.
        NavigateToEeatSection(SectionEeatDialCard ?? EeatDimensionCardsStart, sender, e);
    }

    private void EeatExpCard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // The Exp card scrolls to the start of the dimension cards, not to a section of its own.
        NavigateToEeatSection(EeatDimensionCardsStart, sender, e);
    }

    private void EeatExtCard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // The Ext card scrolls to the expertise section.
        NavigateToEeatSection(eeatExpertiseSctn, sender, e);
    }

    private void EeatAuthCard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        NavigateToEeatSection(eeatAuthoritativenessSctn, sender, e);
    }

    private void EeatTrustCard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        NavigateToEeatSection(eeatTrustworthinessSctn, sender, e);
    }

    private void LandingAudit_Click(object sender, RoutedEventArgs e)
    {
        // The raw text box contents are passed on unchanged; any trimming or checking of the URL
        // is left to StartAudit.
        StartAudit(LandingUrlInput.Text);
    }

    private void LandingUrlInput_KeyDown(object sender, KeyEventArgs e)
    {
        // Only Enter starts an audit, so it behaves like clicking the landing audit button; other
        // keys type normally.
        if (e.Key == Key.Enter)
        {
            StartAudit(LandingUrlInput.Text);
        }
    }
}
