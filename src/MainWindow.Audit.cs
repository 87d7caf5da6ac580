/*
 * Runs a website audit from the main window and shows its progress. StartAudit normalises the URL,
 * resets engine state and result panels, shows the scanning view, then awaits the engine's
 * analysis. Meanwhile a progress callback turns each reported step into a checked row in
 * ScanningStepsPanel. Pending rows are Borders tagged "PLACEHOLDER" that carry their step text in
 * DataContext; UpdateOrAddLoadedStep swaps them for completed rows, and
 * CleanupRemainingPlaceholders drops any left over. On success the report is rendered, recorded in
 * history and the dashboard shown; any exception shows an error and returns to the landing view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds a pending step row, dimmed to 0.55 opacity with a hollow circle marker. The
        /// "PLACEHOLDER" Tag and the step text in DataContext are exactly what
        /// UpdateOrAddLoadedStep and CleanupRemainingPlaceholders test for, so both must stay set
        /// this way. Colours are picked from the theme once, at creation.
        /// </summary>
        private Border CreateStepPlaceholder(string stepText)
        {
            var isDark = ThemeManager.Instance.IsDarkTheme;
            var border = new Border
            {
                Tag = "PLACEHOLDER",
                DataContext = stepText,
                Background = new SolidColorBrush(isDark ? (Color)ColorConverter.ConvertFromString("#071a35") : (Color)ColorConverter.ConvertFromString("#f8fafc")),
                BorderBrush = new SolidColorBrush(isDark ? (Color)ColorConverter.ConvertFromString("#143560") : (Color)ColorConverter.ConvertFromString("#e2e8f0")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(12, 6, 12, 6),
                Margin = new Thickness(0, 3, 0, 3),
                Opacity = 0.55
            };

            var sp = new StackPanel { Orientation = Orientation.Horizontal };
            sp.Children.Add(new TextBlock
            {
                Text = "○",
                Foreground = new SolidColorBrush(isDark ? (Color)ColorConverter.ConvertFromString("#64748b") : (Color)ColorConverter.ConvertFromString("#94a3b8")),
                Margin = new Thickness(0, 0, 8, 0),
                FontWeight = FontWeights.Bold,
                FontSize = 12,
                VerticalAlignment = VerticalAlignment.Center
            });
            sp.Children.Add(new TextBlock
            {
                Text = stepText,
                Foreground = new SolidColorBrush(isDark ? (Color)ColorConverter.ConvertFromString("#64748b") : (Color)ColorConverter.ConvertFromString("#94a3b8")),
                FontSize = 12.5,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            });
            border.Child = sp;
            return border;
        }

        /// <summary>
        /// Builds a completed step row with a check mark. It has no Tag, so placeholder searches
        /// and cleanup pass over it and it stays in the panel.
        /// </summary>
        private Border CreateLoadedStepItem(string stepText)
        {
            var isDark = ThemeManager.Instance.IsDarkTheme;
            var border = new Border
            {
                Background = new SolidColorBrush(isDark ? (Color)ColorConverter.ConvertFromString("#092244") : (Color)ColorConverter.ConvertFromString("#ffffff")),
                BorderBrush = new SolidColorBrush(isDark ? (Color)ColorConverter.ConvertFromString("#174378") : (Color)ColorConverter.ConvertFromString("#e2e8f0")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(12, 6, 12, 6),
                Margin = new Thickness(0, 3, 0, 3)
            };

            var sp = new StackPanel { Orientation = Orientation.Horizontal };
            sp.Children.Add(new TextBlock
            {
                Text = "✓",
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#34d399" : "#16a34a")),
                Margin = new Thickness(0, 0, 8, 0),
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center
            });
            sp.Children.Add(new TextBlock
            {
                Text = stepText,
                Foreground = new SolidColorBrush(isDark ? (Color)ColorConverter.ConvertFromString("#f1f5f9") : (Color)ColorConverter.ConvertFromString("#0f172a")),
                FontSize = 12.5,
                VerticalAlignment = VerticalAlignment.Center
            });
            border.Child = sp;
            return border;
        }

        /// <summary>
        /// Marks a step done by putting a completed row where a matching placeholder was, falling
        /// back to the first pending placeholder, or appending when none remain.
        /// </summary>
        private void UpdateOrAddLoadedStep(string stepText)
        {
            var loadedItem = CreateLoadedStepItem(stepText);

            // 1. Search for an exact or partial match placeholder
            int matchIndex = -1;
            for (int i = 0; i < ScanningStepsPanel.Children.Count; i++)
            {
                if (ScanningStepsPanel.Children[i] is Border b && b.Tag as string == "PLACEHOLDER")
                {
                    var placeholderText = b.DataContext as string;
                    if (placeholderText != null)
                    {
                        // Matching ignores case and accepts either text containing the other, e.g.
                        // step "Checking images" matches placeholder "Checking images and alt
                        // text". The first match in panel order wins. An empty step text is
                        // contained in every string, so it matches the first placeholder.
                        if (string.Equals(placeholderText, stepText, StringComparison.OrdinalIgnoreCase) ||
                            placeholderText.Contains(stepText, StringComparison.OrdinalIgnoreCase) ||
                            stepText.Contains(placeholderText, StringComparison.OrdinalIgnoreCase))
                        {
                            matchIndex = i;
                            break;
                        }
                    }
                }
            }

            // 2. If no match, find the FIRST pending placeholder
            if (matchIndex == -1)
            {
                // When the step text matches nothing, the earliest pending placeholder is consumed
                // anyway. For example, with placeholders [A, B, C] and step "X", A becomes a
                // completed "X" row, so pending rows still shrink one per step.
                for (int i = 0; i < ScanningStepsPanel.Children.Count; i++)
                {
                    if (ScanningStepsPanel.Children[i] is Border b && b.Tag as string == "PLACEHOLDER")
                    {
                        matchIndex = i;
                        break;
                    }
                }
            }

            // 3. Perform replacement
            if (matchIndex != -1)
            {
                // Removing and inserting at the same index keeps the completed row in the
                // placeholder's position.
                ScanningStepsPanel.Children.RemoveAt(matchIndex);
                ScanningStepsPanel.Children.Insert(matchIndex, loadedItem);
            }
            else
            {
                ScanningStepsPanel.Children.Add(loadedItem);
            }

            // Scrolls the panel so the newest completed step is visible.
            loadedItem.BringIntoView();
        }

        private void CleanupRemainingPlaceholders()
        {
            // Walks backwards so each RemoveAt only shifts indices that have already been visited.
            for (int i = ScanningStepsPanel.Children.Count - 1; i >= 0; i--)
            {
                if (ScanningStepsPanel.Children[i] is Border b && b.Tag as string == "PLACEHOLDER")
                {
                    ScanningStepsPanel.Children.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Switches from the landing or scanning view to the dashboard. The toolbar and search
        /// container are null-checked; the other elements are used directly.
        /// </summary>
        private void ShowDashboardView()
        {
            LandingGrid.Visibility = Visibility.Collapsed;
            ScanningGrid.Visibility = Visibility.Collapsed;
            
            DashboardScrollViewer.Visibility = Visibility.Visible;
            StickyNavBar.Visibility = Visibility.Visible;
            if (TopSubHeaderToolbar != null) TopSubHeaderToolbar.Visibility = Visibility.Visible;
            if (HeaderSearchContainer != null) HeaderSearchContainer.Visibility = Visibility.Visible;

            DashboardScrollViewer.ScrollToTop();
            UpdateAuthUi();
            
            // With no active tab id, both the shown section and the highlighted nav button fall
            // back to "section-overview".
            ShowTabSection(_activeTabId ?? "section-overview");
            SetActiveNavTab(GetTabButtonById(_activeTabId ?? "section-overview"));
        }

        /// <summary>
        /// Empties every results panel and the radar canvas so a new report starts from blank
        /// panels. Any exception is swallowed, and panels after the one that threw keep their
        /// contents.
        /// </summary>
        private void ClearDynamicUiPanels()
        {
            try
            {
                CategoryScoresPanel?.Children.Clear();
                PriorityFixesPanel?.Children.Clear();
                ImageAuditRowsPanel?.Children.Clear();
                CommonKeywordsBarsPanel?.Children.Clear();
                KeywordCloudWrapPanel?.Children.Clear();
                KeywordMatrixRowsPanel?.Children.Clear();
                OnPageTestsPanel?.Children.Clear();
                TechnicalTestsPanel?.Children.Clear();
                PerformanceTestsPanel?.Children.Clear();
                SecurityTestsPanel?.Children.Clear();
                MobileTestsPanel?.Children.Clear();
                AdvancedTestsPanel?.Children.Clear();
                RadarCanvas?.Children.Clear();
            }
            catch { }
        }

        private async void StartAudit(string rawUrl)
        {
            // A blank or whitespace-only URL stops the audit before any state is reset.
            string url = rawUrl.Trim();
            if (string.IsNullOrWhiteSpace(url))
            {
                MessageBox.Show("Please enter a website URL to audit.", "URL Required", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                url = "https://" + url;
            }

            // Engine caches, the previous report and the panels are all reset before the scanning
            // view appears, so nothing from an earlier audit carries over.
            SeoEngineService.Instance.ClearCachesAndState();
            _currentReport = null;
            ClearDynamicUiPanels();

            ShowScanningView(url);
            // Gives the scanning view 300 ms on screen before analysis begins.
            await Task.Delay(300);

            // Progress<T> created here posts each report back to the captured UI context, so the
            // handler can update controls directly. The bar's colour follows the same score
            // colouring as results, and its value animates over 0.35 seconds.
            var progress = new Progress<(int percentage, string step)>(p =>
            {
                ScanningProgressBar.Foreground = GetScoreColorBrush(p.percentage);

                AnimationHelper.AnimateProgressBar(ScanningProgressBar, p.percentage, 0.35, 0);

                ScanningPercentText.Text = $"{p.percentage}%";
                UpdateOrAddLoadedStep(p.step);
            });

            try
            {
                // Any exception thrown by the analysis skips every following step and lands in the
                // catch below.
                _currentReport = await SeoEngineService.Instance.AnalyzeWebsiteAsync(url, progress);
                
                // Leftover placeholders are removed before rendering, so only steps the engine
                // actually reported stay listed.
                CleanupRemainingPlaceholders();

                RenderDashboardReport(_currentReport);

                // Records the summary counts together with the full report. Then the report is
                // saved as the last one, and the history grid is refreshed to include the new
                // entry.
                await HistoryService.Instance.AddEntryAsync(
                    _currentReport.Url,
                    _currentReport.OverallScore,
                    _currentReport.Grade.Label,
                    _currentReport.PassedCount,
                    _currentReport.WarningCount,
                    _currentReport.FailedCount,
                    _currentReport);

                HistoryService.Instance.SaveLastReport(_currentReport);

                await RefreshHistoryGridAsync();

                // Every successful audit opens on the overview tab, whatever tab was active
                // before.
                _activeTabId = "section-overview";
                ShowDashboardView();
            }
            catch (Exception ex)
            {
                // On failure, the exception message is shown and the landing view is restored
                // instead of a partial dashboard.
                MessageBox.Show($"Failed to audit website: {ex.Message}", "Audit Error", MessageBoxButton.OK, MessageBoxImage.Error);
                ShowLandingView();
            }
        }
    }
}
