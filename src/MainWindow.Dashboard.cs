/*
 * Fills the main window's results dashboard from one SeoReport in a single pass. It starts with
 * the header text, the overall score badge and dial, and the category rows with their bars. Then
 * come the top priority fixes, the Core Web Vitals mini bars, the SERP preview, the filter counts,
 * and the sidebar and section badges. It ends with the E-E-A-T overview cards, several sub-section
 * renderers, the per-category test panels and the issues filter. Colours come from each score
 * through GetScoreColorHex and its brush helpers, and the theme flag read at the start picks light
 * or dark variants. Most surfaces are overwritten from the new report. Panels are cleared and
 * refilled, so nothing from an earlier report survives there, except where a category key is
 * missing.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Ultimate_SEO_Checker.Views;


namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds every dashboard surface from one report, so it must run on the UI thread. Each
        /// category row, priority-fix row and badge is rebuilt here rather than updated in place,
        /// so calling it again for a new report replaces the previous one.
        /// </summary>
        private void RenderDashboardReport(SeoReport report)
        {
            // The theme flag is read once at the start, so every light or dark choice in this pass
            // uses the same palette. The SolidColorBrush objects built here are fixed colours, so
            // they do not follow a later theme change on their own.
            bool dark = ThemeManager.Instance.IsDarkTheme;
            
            // A null Url becomes an empty string rather than leaving the previous report's URL in
            // the meta text.
            MetaAuditedUrlText.Text = report.Url ?? string.Empty;
            // The timestamp is hidden when there is no URL, so an empty report shows no generation
            // date.
            MetaTimestampText.Text = string.IsNullOrWhiteSpace(report.Url) ? string.Empty : $"Generated: {report.FormattedDate}";
            // The header input is set straight from Url, so whitespace stays as it is. With Url "
            // " the header shows "  " while the landing input below is emptied.
            HeaderUrlInput.Text = report.Url ?? string.Empty;
            // The landing input gets the URL only when it has visible characters. Otherwise it is
            // cleared, so a blank report does not keep the previous address there.
            if (!string.IsNullOrWhiteSpace(report.Url))
            {
                LandingUrlInput.Text = report.Url;
            }
            else
            {
                LandingUrlInput.Text = string.Empty;
            }
            
            // Circular score
            ScoreNumText.Text = report.OverallScore.ToString();
            // A null grade label shows as empty text beside the number.
            ScoreGradeLabel.Text = report.Grade.Label ?? string.Empty;
            
            // The hex string depends only on the overall score. It is parsed twice to give the
            // badge border and the label text separate brush objects. The same score-to-hex lookup
            // feeds the dial arc below.
            var gradeColor = GetScoreColorHex(report.OverallScore);
            ScoreGradeBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(gradeColor));
            ScoreGradeLabel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(gradeColor));
            
            // Unlike the border and text, the badge fill depends on both the score and the theme.
            // GetScoreLightBgBrush receives the dark flag to choose a tint that suits the
            // background.
            ScoreGradeBadge.Background = GetScoreLightBgBrush(report.OverallScore, dark);

            // Update gauge active arc
            UpdateOverallDialArc(report.OverallScore, GetScoreColorHex(report.OverallScore));

            // Stats
            StatFailedText.Text = report.FailedCount.ToString();
            // These three counts are also written to the overview cards and the filter buttons
            // further down, so the figures agree across tabs.
            StatWarningText.Text = report.WarningCount.ToString();
            StatPassedText.Text = report.PassedCount.ToString();

            // Category progress bars
            CategoryScoresPanel.Children.Clear();
            // The stagger index gives each category bar a delay of 0.05 s times its position. With
            // six categories, the last bar starts 0.25 s after the first.
            int animIndex = 0;
            foreach (var cat in report.Categories)
            {
                // Each category row has three columns. A fixed 205 px column holds the icon and
                // name, a star column holds the bar and takes the remaining width, and a fixed 55
                // px column holds the score. In a narrow panel, only the bar shrinks.
                var grid = new Grid { Margin = new Thickness(0, 5, 0, 5) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(205) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });

                var namePanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                // The icon is chosen by the category's key, while the text beside it shows its
                // display Name. Both must be present for the row to read correctly.
                namePanel.Children.Add(GetCategoryIconVisual(cat.Key, dark));
                namePanel.Children.Add(new TextBlock { 
                    Text = cat.Name, 
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? "#ffffff" : "#1e293b")), 
                    FontSize = 12.5, 
                    FontWeight = FontWeights.SemiBold, 
                    VerticalAlignment = VerticalAlignment.Center 
                });
                // The name panel sits in column 0. Without SetColumn every child would default to
                // column 0 and overlap.
                Grid.SetColumn(namePanel, 0);

                // One hex string per category colours both the bar fill and the "score/100" text.
                // A category at 45 and one at 92 therefore differ in both places at once.
                var scoreHex = GetScoreColorHex(cat.Score);
                var bar = new ProgressBar
                {
                    Minimum = 0,
                    Maximum = 100,
                    Value = 0, // Animate up
                    Height = 7,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(scoreHex)),
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? "#082042" : "#e9edf5")),
                    BorderThickness = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(10, 0, 14, 0)
                };
                // This implicit Border style is scoped to this bar's resources. It rounds the
                // bar's internal borders without touching any other Border in the window.
                bar.Resources.Add(typeof(Border), new Style(typeof(Border)) {
                    Setters = { new Setter(Border.CornerRadiusProperty, new CornerRadius(3.5)) }
                });
                // The bar goes in the flexible middle column, between the fixed name and score
                // columns.
                Grid.SetColumn(bar, 1);
                
                // Trigger smooth animation transition
                AnimationHelper.AnimateProgressBar(bar, cat.Score, 0.85, animIndex * 0.05);

                var valText = new TextBlock
                {
                    Text = $"{cat.Score}/100",
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(scoreHex)),
                    FontSize = 12,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // The score text sits in the right column and is right-aligned, so the "/100"
                // values line up across rows.
                Grid.SetColumn(valText, 2);

                grid.Children.Add(namePanel);
                grid.Children.Add(bar);
                grid.Children.Add(valText);
                grid.Cursor = Cursors.Hand;
                
                // Hover only dims the bar. The hand cursor is set, but no click handler is
                // attached to the row.
                grid.MouseEnter += (s, e) => { bar.Opacity = 0.82; };
                grid.MouseLeave += (s, e) => { bar.Opacity = 1.0; };
                
                // Rows are added in the order report.Categories lists them, so that order is the
                // on-screen order and the stagger order.
                CategoryScoresPanel.Children.Add(grid);
                animIndex++;
            }

            // Draw radar chart
            RenderRadarChart(report);

            // Dashboard overview cards statistics
            StatSeoScoreText.Text = $"{report.OverallScore} / 100";
            // The E-E-A-T composite is shown beside the SEO score on the same card row, in the
            // same "x / 100" form.
            StatEeatScoreText.Text = $"{report.EeatOverallScore} / 100";
            StatPassedCountText.Text = report.PassedCount.ToString();
            StatWarningCountText.Text = report.WarningCount.ToString();
            StatFailedCountText.Text = report.FailedCount.ToString();
            // Tests.Count counts every test, whatever its status. It can differ from the sum of
            // the passed, warning and failed counts when some tests are unable to run or not
            // applicable.
            StatTestsRunText.Text = report.Tests.Count.ToString();
            // FormattedHtmlSize is shown as the report provides it, with no formatting here.
            StatPageSizeText.Text = report.FormattedHtmlSize;

            // Overview-dashboard: Priority actions
            PriorityFixesPanel.Children.Clear();
            // Only the first three entries are shown. Their order comes from PriorityFixes as
            // given, so any ranking has to happen before this point.
            var topFixes = report.PriorityFixes.Take(3).ToList();
            // This branch runs when at least one fix exists. The else branch replaces the list
            // with a success message and hides the uplift badge.
            if (topFixes.Count > 0)
            {
                for (int i = 0; i < topFixes.Count; i++)
                {
                    var fix = topFixes[i];
                    // The first row gets a 2 px top margin and later rows get 8 px. This keeps the
                    // list tight against the card header but spaced between items.
                    var rowPanel = new StackPanel { Margin = new Thickness(0, i == 0 ? 2 : 8, 0, 4) };

                    var headerGrid = new Grid { Margin = new Thickness(0, 0, 0, 2) };
                    // The title takes the star column and the "View" button takes an Auto column.
                    // A long title therefore shrinks its own space and never pushes the button out
                    // of the row.
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                    // 1. Issue Title (with red dot on its left)
                    var titlePanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                    // Each title gets the same fixed red dot, whatever the fix's severity.
                    titlePanel.Children.Add(new Ellipse
                    {
                        Width = 6,
                        Height = 6,
                        Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ef4444")),
                        Margin = new Thickness(0, 0, 8, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    });
                    titlePanel.Children.Add(new TextBlock
                    {
                        Text = fix.Name,
                        FontWeight = FontWeights.Bold,
                        FontSize = 12.5,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? "#ffffff" : "#1c2f5a")),
                        VerticalAlignment = VerticalAlignment.Center
                    });
                    Grid.SetColumn(titlePanel, 0);

                    // 2. "View →" interactive button
                    var btnView = new Button
                    {
                        Content = "View →",
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? "#38bdf8" : "#0284c7")),
                        FontSize = 11.5,
                        FontWeight = FontWeights.Bold,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Cursor = Cursors.Hand,
                        Tag = fix.Id,
                        Padding = new Thickness(4, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    // The handler closes over this row's fix, so each button searches its own
                    // title. Setting the search text after switching tabs leaves the issues list
                    // filtered by that title when it appears.
                    btnView.Click += (s, e) =>
                    {
                        // Navigate to Issues & Checks and search the title
                        _activeTabId = "issues-groups";
                        // The tab id field, the visible section and the nav highlight are all set
                        // to the issues tab, so the three agree on which tab is active.
                        ShowTabSection("issues-groups");
                        SetActiveNavTab(NavTabIssues);
                        TestSearchBox.Text = fix.Name;
                    };
                    Grid.SetColumn(btnView, 1);

                    headerGrid.Children.Add(titlePanel);
                    headerGrid.Children.Add(btnView);
                    rowPanel.Children.Add(headerGrid);

                    // Issue description/advice
                    string msg = !string.IsNullOrEmpty(fix.Recommendation) ? fix.Recommendation : fix.Description;
                    // The advice text is indented 14 px so it lines up under the title text, past
                    // the 6 px dot and its 8 px margin.
                    rowPanel.Children.Add(new TextBlock
                    {
                        Text = msg,
                        FontSize = 11,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? "#8fa0b5" : "#475569")),
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(14, 0, 0, 0)
                    });

                    // Each finished row goes into the panel cleared above, so only this report's
                    // fixes are listed.
                    PriorityFixesPanel.Children.Add(rowPanel);
                }
                // Estimated uplift is 7 points per shown fix plus 8, clamped to 14..35. With at
                // most three fixes the result is 15, 22 or 29, so the 35 ceiling is never reached
                // here and the 14 floor only matters if the count were zero, which this branch
                // excludes.
                PriorityUpliftText.Text = $"+{Math.Min(35, Math.Max(14, topFixes.Count * 7 + 8))} pts gain";
                // The badge is shown again here because the else branch collapses it when a report
                // has no fixes.
                PriorityUpliftBadge.Visibility = Visibility.Visible;
            }
            else
            {
                // An empty fix list shows a green confirmation line in place of rows. Collapsing
                // the badge keeps an earlier report's uplift figure from showing.
                PriorityFixesPanel.Children.Add(new TextBlock
                {
                    Text = "✓ Excellent! No critical SEO issues detected on this webpage.",
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#16a34a")),
                    FontSize = 12.5,
                    FontWeight = FontWeights.SemiBold,
                    Margin = new Thickness(0, 10, 0, 10)
                });
                PriorityUpliftBadge.Visibility = Visibility.Collapsed;
            }

            // Overview-dashboard: Core Web Vitals Mini Grid
            bool isOptimal = report.OverallScore >= 80;
            bool isNeeds = report.OverallScore >= 60;
            CwvOverallStatusText.Text = isOptimal ? "Optimal ✓" : (isNeeds ? "Needs Tuning" : "Poor ⚠️");
            // Each pill colour is picked by theme first and then by tier, giving one of six fixed
            // hex strings for the fill, the border and the text.
            CwvOverallStatusPill.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? (isOptimal ? "#062e26" : (isNeeds ? "#092244" : "#2e1017")) : (isOptimal ? "#dcfce7" : (isNeeds ? "#e0f2fe" : "#fee2e2"))));
            CwvOverallStatusPill.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? (isOptimal ? "#10b981" : (isNeeds ? "#174378" : "#551624")) : (isOptimal ? "#86efac" : (isNeeds ? "#bae6fd" : "#fca5a5"))));
            CwvOverallStatusText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? (isOptimal ? "#10b981" : (isNeeds ? "#38bdf8" : "#f87171")) : (isOptimal ? "#15803d" : (isNeeds ? "#0284c7" : "#dc2626"))));

            // LCP
            LcpEstimatedText.Text = !string.IsNullOrWhiteSpace(report.LcpValue) ? report.LcpValue : "2.7s";
            // Any LcpStatus other than "GOOD" (case-insensitive) maps to 55, including unknown
            // values. A null LcpStatus would throw here, because Equals is called on it.
            double lcpScore = report.LcpStatus.Equals("GOOD", StringComparison.OrdinalIgnoreCase) ? 85 : 55;
            // The bar colour comes from the fixed tier score (85 or 55), not from the measured
            // value. Every GOOD status therefore looks the same.
            LcpProgressBar.Foreground = GetScoreColorBrush(lcpScore);
            // The three vitals bars use delays of 0.1, 0.15 and 0.2, so LCP, CLS and INP fill in
            // that order.
            AnimationHelper.AnimateProgressBar(LcpProgressBar, lcpScore, 0.85, 0.1);

            // CLS
            ClsEstimatedText.Text = !string.IsNullOrWhiteSpace(report.ClsValue) ? report.ClsValue : "0.37";
            // CLS maps a GOOD status (ignoring case) to 80 and anything else to 35. ClsStatus must
            // be non-null because Equals is called on it.
            double clsScore = report.ClsStatus.Equals("GOOD", StringComparison.OrdinalIgnoreCase) ? 80 : 35;
            ClsProgressBar.Foreground = GetScoreColorBrush(clsScore);
            AnimationHelper.AnimateProgressBar(ClsProgressBar, clsScore, 0.85, 0.15);

            // INP
            InpEstimatedText.Text = !string.IsNullOrWhiteSpace(report.InpValue) ? report.InpValue : "180ms";
            // INP has three tiers, where the other metrics have two: 90 for GOOD, 65 for
            // Needs Work, 40 for anything else. ClsStatus and InpStatus must be non-null
            // for the same reason as LcpStatus.
            double inpScore = report.InpStatus.Equals("GOOD", StringComparison.OrdinalIgnoreCase) ? 90 : (report.InpStatus.Equals("Needs Work", StringComparison.OrdinalIgnoreCase) ? 65 : 40);
            InpProgressBar.Foreground = GetScoreColorBrush(inpScore);
            AnimationHelper.AnimateProgressBar(InpProgressBar, inpScore, 0.85, 0.2);

            // Update Google SERP Preview
            SerpUrlText.Text = report.Url;
            // Empty title or description falls back to explanatory text. The URL line has no
            // fallback, so a null Url leaves it blank.
            SerpTitleText.Text = string.IsNullOrEmpty(report.Title) ? "No title specified" : report.Title;
            // As with the title, only a null or empty description triggers the fallback.
            // Whitespace-only text is shown as it is.
            SerpDescText.Text = string.IsNullOrEmpty(report.Description) ? "No meta description specified for this page. Search engines will automatically generate a snippet based on visible content." : report.Description;
            // The 60 shown here is only a display reference. Lengths above it are not flagged in
            // this method.
            SerpTitleLenText.Text = $"Title: {report.TitleLength}/60";

            // Issues & checks page updates
            FilterAllBtn.Content = $"All Tests ({report.Tests.Count})";
            // The filter labels read the same report counts as the stat cards, so the number on
            // each button matches the overview.
            FilterFailedBtn.Content = $"Failed ({report.FailedCount})";
            FilterWarningBtn.Content = $"Warnings ({report.WarningCount})";
            FilterPassedBtn.Content = $"Passed ({report.PassedCount})";
            FilterUnableBtn.Content = $"Unable ({report.UnableCount})";
            // Unable and N/A counts appear only on these filter buttons, not on the overview
            // cards.
            FilterNaBtn.Content = $"N/A ({report.NaCount})";

            // ========================================================
            // DYNAMIC SCORE & BADGE UPDATES
            // ========================================================
            BadgeIssuesText.Text = report.IssueCount.ToString();
            // Category lookups go by key. If a key is absent, the sidebar badge and section badge
            // both fall back to "--/100" text. The section badge's colours keep whatever the
            // previous report set.
            var onpageCat = report.Categories.FirstOrDefault(c => c.Key == "onpage");
            // Each category score is looked up once here, and the result is reused by the section
            // badge blocks below.
            BadgeOnpageText.Text = onpageCat != null ? $"{onpageCat.Score}/100" : "--/100";
            // The keywords badge shows how many entries KeywordMatrix holds, not a score, so it
            // has no "/100" suffix.
            BadgeKeywordsText.Text = report.KeywordMatrix.Count.ToString();
            var techCat = report.Categories.FirstOrDefault(c => c.Key == "technical");
            BadgeTechnicalText.Text = techCat != null ? $"{techCat.Score}/100" : "--/100";
            var perfCat = report.Categories.FirstOrDefault(c => c.Key == "performance");
            BadgePerformanceText.Text = perfCat != null ? $"{perfCat.Score}/100" : "--/100";
            var secCat = report.Categories.FirstOrDefault(c => c.Key == "security");
            BadgeSecurityText.Text = secCat != null ? $"{secCat.Score}/100" : "--/100";
            var mobCat = report.Categories.FirstOrDefault(c => c.Key == "mobile");
            BadgeMobileText.Text = mobCat != null ? $"{mobCat.Score}/100" : "--/100";
            var advCat = report.Categories.FirstOrDefault(c => c.Key == "advanced");
            BadgeAdvancedText.Text = advCat != null ? $"{advCat.Score}/100" : "--/100";
            // The E-E-A-T badge always shows a number because EeatOverallScore is read straight
            // from the report, with no lookup that could fail.
            BadgeEeatText.Text = $"{report.EeatOverallScore}/100";
            // The history count is read from the shared history service, not from the report, so
            // it reflects entries saved so far.
            BadgeHistoryText.Text = HistoryService.Instance.Entries.Count.ToString();

            // Update sidebar badges with color coding
            UpdateSidebarBadgeColors();
            
            // 1. OnPage Score
            if (onpageCat != null)
            {
                // Each of the six section blocks follows this pattern. The category score gives
                // one hex for the text and the border, and the theme-aware tint for the fill.
                string hex = GetScoreColorHex(onpageCat.Score);
                OnPageScoreBadge.Text = $"Score: {onpageCat.Score}/100";
                // The foreground is set only when the category exists, and the else branch changes
                // the text alone.
                OnPageScoreBadge.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                // The border elements are null-checked, unlike the badge text, so a layout without
                // them still renders the score text.
                if (OnPageScoreBorder != null)
                {
                    OnPageScoreBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                    OnPageScoreBorder.Background = GetScoreLightBgBrush(onpageCat.Score, dark);
                }
            }
            else
            {
                OnPageScoreBadge.Text = "Score: --/100";
            }

            // 2. Technical Score
            if (techCat != null)
            {
                // The same pattern as the on-page block, keyed on "technical".
                string hex = GetScoreColorHex(techCat.Score);
                TechnicalScoreBadge.Text = $"Score: {techCat.Score}/100";
                TechnicalScoreBadge.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                if (TechnicalScoreBorder != null)
                {
                    TechnicalScoreBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                    TechnicalScoreBorder.Background = GetScoreLightBgBrush(techCat.Score, dark);
                }
            }
            else
            {
                TechnicalScoreBadge.Text = "Score: --/100";
            }

            // 3. Performance Score
            if (perfCat != null)
            {
                // The same pattern, keyed on "performance".
                string hex = GetScoreColorHex(perfCat.Score);
                PerformanceScoreBadge.Text = $"Score: {perfCat.Score}/100";
                PerformanceScoreBadge.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                if (PerformanceScoreBorder != null)
                {
                    PerformanceScoreBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                    PerformanceScoreBorder.Background = GetScoreLightBgBrush(perfCat.Score, dark);
                }
            }
            else
            {
                PerformanceScoreBadge.Text = "Score: --/100";
            }

            // 4. Security Score
            if (secCat != null)
            {
                // The same pattern, keyed on "security".
                string hex = GetScoreColorHex(secCat.Score);
                SecurityScoreBadge.Text = $"Score: {secCat.Score}/100";
                SecurityScoreBadge.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                if (SecurityScoreBorder != null)
                {
                    SecurityScoreBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                    SecurityScoreBorder.Background = GetScoreLightBgBrush(secCat.Score, dark);
                }
            }
            else
            {
                SecurityScoreBadge.Text = "Score: --/100";
            }

            // 5. Mobile Score
            if (mobCat != null)
            {
                // The same pattern, keyed on "mobile".
                string hex = GetScoreColorHex(mobCat.Score);
                MobileScoreBadge.Text = $"Score: {mobCat.Score}/100";
                MobileScoreBadge.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                if (MobileScoreBorder != null)
                {
                    MobileScoreBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                    MobileScoreBorder.Background = GetScoreLightBgBrush(mobCat.Score, dark);
                }
            }
            else
            {
                MobileScoreBadge.Text = "Score: --/100";
            }

            // 6. Advanced Score
            if (advCat != null)
            {
                // The same pattern, keyed on "advanced".
                string hex = GetScoreColorHex(advCat.Score);
                AdvancedScoreBadge.Text = $"Score: {advCat.Score}/100";
                AdvancedScoreBadge.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                if (AdvancedScoreBorder != null)
                {
                    AdvancedScoreBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                    AdvancedScoreBorder.Background = GetScoreLightBgBrush(advCat.Score, dark);
                }
            }
            else
            {
                AdvancedScoreBadge.Text = "Score: --/100";
            }

            // ========================================================
            // DEDICATED E-E-A-T SECTION (RENDERING & ANIMATIONS)
            // ========================================================
            RenderEeatSection(report);

            // Overview E-E-A-T Composite Score Badge
            var eeatColorHex = GetScoreColorHex(report.EeatOverallScore);
            // EeatGrade must be non-null here, just as Grade must be for the main score.
            OverviewEeatCompositePillText.Text = $"{report.EeatGrade.Label} ({report.EeatOverallScore}/100)";
            // The composite badge uses the E-E-A-T score for both its tint and its border hex,
            // separate from the SEO score colours above.
            OverviewEeatCompositeBadge.Background = GetScoreLightBgBrush(report.EeatOverallScore, dark);
            OverviewEeatCompositeBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(eeatColorHex));
            OverviewEeatCompositePillText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(eeatColorHex));
            // The dial number, the pill and the arc share eeatColorHex, so the dial and its label
            // show the same colour tier.
            OverviewEeatDialScoreText.Text = report.EeatOverallScore.ToString();
            OverviewEeatDialPillText.Text = $"{report.EeatGrade.Label} E-E-A-T";
            OverviewEeatDialPillText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(eeatColorHex));
            OverviewEeatDialPillBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(eeatColorHex));
            OverviewEeatDialPillBorder.Background = GetScoreLightBgBrush(report.EeatOverallScore, dark);
            // This arc is the E-E-A-T counterpart of UpdateOverallDialArc above, given the
            // composite score and its hex.
            UpdateEeatDialArc(report.EeatOverallScore, eeatColorHex);

            // Overview Dashboard card updates
            // Experience
            OverviewEeatExpScoreText.Text = $"{report.EeatExperience}/100";
            // The grade text and its colour come from the report, while the score badge colours
            // are derived here from the number. The two follow separate rules and can fall in
            // different tiers.
            OverviewEeatExpGradeText.Text = report.EeatExpGradeLabel;
            // Grade colours come from the report as strings, so each must be a colour
            // ColorConverter can parse, or the conversion throws.
            OverviewEeatExpGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatExpGradeColor));
            var expColorHex = GetScoreColorHex(report.EeatExperience);
            OverviewEeatExpScoreBadge.Background = GetScoreLightBgBrush(report.EeatExperience, dark);
            OverviewEeatExpScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(expColorHex));
            OverviewEeatExpScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(expColorHex));
            // Shows passed over total checks for this pillar, for example "3/5 Passed". The counts
            // are printed as they are, so a total of 0 gives "0/0 Passed".
            OverviewEeatExpCountText.Text = $"{report.EeatExpPassed}/{report.EeatExpTotal} Passed";
            OverviewEeatExpProgress.Foreground = GetScoreColorBrush(report.EeatExperience);
            // The E-E-A-T card bars use delays of 0.10 to 0.25 s in 0.05 steps, so the four cards
            // fill in order.
            AnimationHelper.AnimateProgressBar(OverviewEeatExpProgress, report.EeatExperience, 0.85, 0.10);
            // The card outline takes the same score hex as the badge, so the whole card reflects
            // one tier.
            AnimationHelper.UpdateCardBorderColor(OverviewEeatExpCard, expColorHex);
            // The icon border is null-checked like the section borders above, while the other card
            // elements are used directly.
            if (OverviewEeatExpIconBorder != null)
            {
                OverviewEeatExpIconBorder.Background = GetScoreIconBrush(report.EeatExperience);
            }

            // Expertise
            OverviewEeatExtScoreText.Text = $"{report.EeatExpertise}/100";
            // Expertise repeats the Experience steps with its own score, label, colour string and
            // counts.
            OverviewEeatExtGradeText.Text = report.EeatExtGradeLabel;
            OverviewEeatExtGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatExtGradeColor));
            // The hex is derived from the Expertise score, independent of the grade colour string
            // set just above.
            var extColorHex = GetScoreColorHex(report.EeatExpertise);
            OverviewEeatExtScoreBadge.Background = GetScoreLightBgBrush(report.EeatExpertise, dark);
            OverviewEeatExtScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(extColorHex));
            OverviewEeatExtScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(extColorHex));
            OverviewEeatExtCountText.Text = $"{report.EeatExtPassed}/{report.EeatExtTotal} Passed";
            OverviewEeatExtProgress.Foreground = GetScoreColorBrush(report.EeatExpertise);
            // A delay of 0.15 places this bar second among the four pillar cards.
            AnimationHelper.AnimateProgressBar(OverviewEeatExtProgress, report.EeatExpertise, 0.85, 0.15);
            AnimationHelper.UpdateCardBorderColor(OverviewEeatExtCard, extColorHex);
            if (OverviewEeatExtIconBorder != null)
            {
                OverviewEeatExtIconBorder.Background = GetScoreIconBrush(report.EeatExpertise);
            }

            // Authority
            OverviewEeatAuthScoreText.Text = $"{report.EeatAuthoritativeness}/100";
            // Authority repeats the same steps with its own fields. EeatAuthGradeColor must also
            // parse as a colour.
            OverviewEeatAuthGradeText.Text = report.EeatAuthGradeLabel;
            OverviewEeatAuthGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatAuthGradeColor));
            var authColorHex = GetScoreColorHex(report.EeatAuthoritativeness);
            OverviewEeatAuthScoreBadge.Background = GetScoreLightBgBrush(report.EeatAuthoritativeness, dark);
            OverviewEeatAuthScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(authColorHex));
            OverviewEeatAuthScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(authColorHex));
            OverviewEeatAuthCountText.Text = $"{report.EeatAuthPassed}/{report.EeatAuthTotal} Passed";
            OverviewEeatAuthProgress.Foreground = GetScoreColorBrush(report.EeatAuthoritativeness);
            // A delay of 0.20 makes this the third pillar bar to fill.
            AnimationHelper.AnimateProgressBar(OverviewEeatAuthProgress, report.EeatAuthoritativeness, 0.85, 0.20);
            AnimationHelper.UpdateCardBorderColor(OverviewEeatAuthCard, authColorHex);
            if (OverviewEeatAuthIconBorder != null)
            {
                OverviewEeatAuthIconBorder.Background = GetScoreIconBrush(report.EeatAuthoritativeness);
            }

            // Trustworthiness
            OverviewEeatTrustScoreText.Text = $"{report.EeatTrustworthiness}/100";
            // Trustworthiness follows the same steps, and its grade colour string is parsed the
            // same way.
            OverviewEeatTrustGradeText.Text = report.EeatTrustGradeLabel;
            OverviewEeatTrustGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatTrustGradeColor));
            var trustColorHex = GetScoreColorHex(report.EeatTrustworthiness);
            OverviewEeatTrustScoreBadge.Background = GetScoreLightBgBrush(report.EeatTrustworthiness, dark);
            OverviewEeatTrustScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(trustColorHex));
            OverviewEeatTrustScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(trustColorHex));
            OverviewEeatTrustCountText.Text = $"{report.EeatTrustPassed}/{report.EeatTrustTotal} Passed";
            OverviewEeatTrustProgress.Foreground = GetScoreColorBrush(report.EeatTrustworthiness);
            // A delay of 0.25 makes this the last of the four pillar bars to fill.
            AnimationHelper.AnimateProgressBar(OverviewEeatTrustProgress, report.EeatTrustworthiness, 0.85, 0.25);
            AnimationHelper.UpdateCardBorderColor(OverviewEeatTrustCard, trustColorHex);
            if (OverviewEeatTrustIconBorder != null)
            {
                OverviewEeatTrustIconBorder.Background = GetScoreIconBrush(report.EeatTrustworthiness);
            }

            // Issues & checks page updates
            FilterAllBtn.Content = $"All Tests ({report.Tests.Count})";
            // These labels take the same counts as the earlier filter block, so both assignments
            // produce identical text.
            FilterFailedBtn.Content = $"Failed ({report.FailedCount})";
            FilterWarningBtn.Content = $"Warnings ({report.WarningCount})";
            FilterPassedBtn.Content = $"Passed ({report.PassedCount})";
            FilterUnableBtn.Content = $"Unable ({report.UnableCount})";
            FilterNaBtn.Content = $"N/A ({report.NaCount})";

            // Render sub-sections inside Pages tabs
            RenderOnPageSerpPreview(report);
            RenderSocialMediaTags(report);
            RenderHeadingHierarchy(report);
            RenderImageAuditTable(report);
            RenderKeywordAnalysis(report);
            // These renderers run after the badges and cards, so they fill the remaining tab
            // content.
            RenderPerformanceOverview(report);

            // Update category cards with matching test results
            PopulateCategoryCards(OnPageTestsPanel, report.Tests.Where(t => t.Category == "onpage"));
            // Tests are matched to panels by exact, case-sensitive Category strings, the same keys
            // used for the badge lookups. A test whose category matches none of the six keys
            // appears in no panel, though it still counts in Tests.Count.
            PopulateCategoryCards(TechnicalTestsPanel, report.Tests.Where(t => t.Category == "technical"));
            PopulateCategoryCards(PerformanceTestsPanel, report.Tests.Where(t => t.Category == "performance"));
            PopulateCategoryCards(SecurityTestsPanel, report.Tests.Where(t => t.Category == "security"));
            PopulateCategoryCards(MobileTestsPanel, report.Tests.Where(t => t.Category == "mobile"));
            // All six panels are filled before the issues filter runs next, so the filter starts
            // from this report's test lists.
            PopulateCategoryCards(AdvancedTestsPanel, report.Tests.Where(t => t.Category == "advanced"));

            // Apply the issues filter
            ApplyIssuesFilter();
        }
    }
}
