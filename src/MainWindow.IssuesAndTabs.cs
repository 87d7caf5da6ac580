/*
 * Builds the E-E-A-T signal cards, filters and sorts the issues list, and switches dashboard tabs
 * for the main window. The filter pills and the search box write `_activeFilter` and
 * `_searchQuery`, and both then lead to `ApplyIssuesFilter`. That method rebuilds
 * `IssuesTestCardsPanel` from `_currentReport.Tests` each time it runs. A navigation click first
 * restyles the tab buttons through `SetActiveNavTab` and then calls `ShowTabSection`.
 * `ShowTabSection` shows one section container and, when the user is not signed in, blurs the
 * detailed areas and covers them with overlays. The E-E-A-T card builder picks every color from
 * the item's status and the current theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.Net.Sockets;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using HtmlAgilityPack;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Maps the item to one of three looks: "passed", "warning", or anything else, which
        /// includes "failed" and any unknown status and is drawn as failed. Status is compared
        /// case-insensitively but must not be null, because `Equals` is called on it directly. Each
        /// color has a dark-theme and a light-theme hex value. The card is built new on every call
        /// and nothing is cached.
        /// </summary>
        private Border CreateEeatSignalCard(EeatCheckItem item)
        {
            bool isDark = ThemeManager.Instance.IsDarkTheme;
            bool isPassed = item.Status.Equals("passed", StringComparison.OrdinalIgnoreCase);
            bool isWarning = item.Status.Equals("warning", StringComparison.OrdinalIgnoreCase);

            // This full-strength status color is not used for the resting border. It is only
            // passed to the hover hookup, while the card at rest shows the muted tone below.
            string outerBorderHex = isPassed ? "#10b981" : (isWarning ? "#f59e0b" : "#ef4444");
            string outerMutedBorderHex = isDark
                ? (isPassed ? "#1b3b33" : (isWarning ? "#4d3b1e" : "#451a1a"))
                : (isPassed ? "#bbf7d0" : (isWarning ? "#fde68a" : "#fca5a5"));

            string circleBgHex = isDark
                ? (isPassed ? "#062e26" : (isWarning ? "#2b2008" : "#331018"))
                : (isPassed ? "#dcfce7" : (isWarning ? "#fffbeb" : "#fee2e2"));
            string circleBorderHex = isDark
                ? (isPassed ? "#0d5f4e" : (isWarning ? "#78490a" : "#7f1d1d"))
                : (isPassed ? "#86efac" : (isWarning ? "#fde68a" : "#fca5a5"));
            string circleFgHex = isDark
                ? (isPassed ? "#34d399" : (isWarning ? "#fbbf24" : "#f87171"))
                : (isPassed ? "#16a34a" : (isWarning ? "#d97706" : "#dc2626"));

            string badgeBgHex = isDark
                ? (isPassed ? "#062e26" : (isWarning ? "#2b2008" : "#331018"))
                : (isPassed ? "#ecfdf5" : (isWarning ? "#fffbeb" : "#fef2f2"));
            string badgeBorderHex = isDark
                ? (isPassed ? "#0d5f4e" : (isWarning ? "#78490a" : "#7f1d1d"))
                : (isPassed ? "#a7f3d0" : (isWarning ? "#fde68a" : "#fca5a5"));
            string badgeFgHex = isDark
                ? (isPassed ? "#34d399" : (isWarning ? "#fbbf24" : "#f87171"))
                : (isPassed ? "#047857" : (isWarning ? "#b45309" : "#b91c1c"));

            string badgeText = isPassed ? "PASSED" : (isWarning ? "WARNING" : "FAILED");
            string circleIcon = isPassed ? "✓" : (isWarning ? "⚠" : "✕");
            // Each glyph gets its own font size so all three look centered in the 20-pixel circle.
            // The warning glyph is also moved up by one pixel through a negative top margin.
            double iconFontSize = isPassed ? 10.5 : (isWarning ? 10.0 : 9.0);
            int iconTopMargin = isWarning ? -1 : 0;

            // The top border is 4 thick and the other sides are 1, which gives a status-colored
            // strip along the top. ColorConverter reads the eight-digit dark background as
            // #AARRGGBB, so its first pair sets opacity. The light background is fully opaque.
            Border card = new Border
            {
                Background = isDark ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1f295fa6")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9f9f9")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(outerMutedBorderHex)),
                BorderThickness = new Thickness(1, 4, 1, 1),
                CornerRadius = new CornerRadius(12),
                ClipToBounds = true,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            StackPanel cardStack = new StackPanel();
            StackPanel contentPanel = new StackPanel { Margin = new Thickness(16, 14, 16, 16) };

            // Header Row
            Grid headerGrid = new Grid { Margin = new Thickness(0, 0, 0, 10) };
            // The star column takes the width left after the badge's Auto column. A long name
            // therefore wraps inside column 0, and the badge stays at the right edge.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            StackPanel iconNameStack = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

            // Status Check-Circle Icon
            Border circleIconBorder = new Border
            {
                Width = 20,
                Height = 20,
                CornerRadius = new CornerRadius(10),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(circleBgHex)),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(circleBorderHex)),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock
                {
                    Text = circleIcon,
                    FontSize = iconFontSize,
                    FontWeight = FontWeights.ExtraBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(circleFgHex)),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, iconTopMargin, 0, 0)
                }
            };

            // `FindResource` reads the brush once at build time instead of linking a dynamic
            // reference. A card that already exists keeps this brush until it is built again, and
            // a missing key throws.
            TextBlock nameTxt = new TextBlock
            {
                Text = item.Name,
                FontSize = 13.5,
                FontWeight = FontWeights.ExtraBold,
                Foreground = (Brush)FindResource("ThemeTextPrimaryBrush"),
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            };
            // The status circle is added before the name so it sits to the left in the horizontal
            // stack.
            iconNameStack.Children.Add(circleIconBorder);
            iconNameStack.Children.Add(nameTxt);

            Grid.SetColumn(iconNameStack, 0);

            Border badge = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(badgeBgHex)),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(badgeBorderHex)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(8, 2, 8, 2),
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock
                {
                    Text = badgeText,
                    FontSize = 9.5,
                    FontWeight = FontWeights.ExtraBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(badgeFgHex))
                }
            };
            // Column 1 is the Auto column, so the badge is only as wide as its text plus 8 pixels
            // of padding on each side.
            Grid.SetColumn(badge, 1);

            headerGrid.Children.Add(iconNameStack);
            headerGrid.Children.Add(badge);
            contentPanel.Children.Add(headerGrid);

            // Found Value Pill
            string evPillBgHex = isDark ? "#061833" : "#f8fafc";
            string evPillBorderHex = isDark ? "#163761" : "#e2e8f0";
            string evPillLabelHex = isDark ? "#94a3b8" : "#64748b";
            string evPillValHex = isDark ? "#38bdf8" : "#1c2f5a";

            Border evPill = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(evPillBgHex)),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(evPillBorderHex)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(8, 5, 8, 5),
                Margin = new Thickness(0, 0, 0, 10)
            };

            // Label and value sit side by side. A long value stays on one line here because
            // neither TextBlock sets wrapping.
            StackPanel evStack = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            evStack.Children.Add(new TextBlock
            {
                Text = "DETECTED: ",
                FontSize = 10.5,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(evPillLabelHex)),
                VerticalAlignment = VerticalAlignment.Center
            });
            // A null, empty or whitespace-only value shows "None" instead of an empty pill. For
            // example, a value of "  " displays "None".
            evStack.Children.Add(new TextBlock
            {
                Text = string.IsNullOrWhiteSpace(item.Value) ? "None" : item.Value,
                FontSize = 11,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily("Consolas, Segoe UI Mono, monospace"),
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(evPillValHex)),
                VerticalAlignment = VerticalAlignment.Center
            });
            evPill.Child = evStack;
            contentPanel.Children.Add(evPill);

            // Description Text
            TextBlock descTxt = new TextBlock
            {
                Text = item.Description,
                FontSize = 12,
                Foreground = (Brush)FindResource("ThemeTextPrimaryBrush"),
                TextWrapping = TextWrapping.Wrap,
                LineHeight = 17,
                Margin = new Thickness(0, 0, 0, 8)
            };
            // The description is always added, even for passed items. Only the recommendation
            // block below depends on status.
            contentPanel.Children.Add(descTxt);

            // Recommendation Section
            if (!isPassed && !string.IsNullOrWhiteSpace(item.Recommendation) && !item.Recommendation.Equals("No changes needed.", StringComparison.OrdinalIgnoreCase))
            {
                // Reached only for warning or failed items whose recommendation is not blank and
                // is not the phrase "No changes needed." in any letter case. Both non-passed
                // states use the same amber palette here.
                string recBgHex = isDark ? "#2b2008" : "#fffdf0";
                string recBorderHex = isDark ? "#78490a" : "#fde68a";
                string recLabelHex = isDark ? "#fbbf24" : "#b45309";
                string recTxtHex = isDark ? "#fde68a" : "#78350f";

                Border recommendationBorder = new Border
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(recBgHex)),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(recBorderHex)),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(6),
                    Padding = new Thickness(10, 8, 10, 8),
                    Margin = new Thickness(0, 4, 0, 0)
                };
                // The text wraps with a fixed 16-pixel line height so the bold label and the
                // recommendation flow as one paragraph.
                TextBlock recommendationTxt = new TextBlock
                {
                    FontSize = 11.5,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(recTxtHex)),
                    TextWrapping = TextWrapping.Wrap,
                    LineHeight = 16
                };
                // Two Runs share one TextBlock, so only the "Recommended Fix: " label gets the
                // heavier weight and its own color. The recommendation text wraps straight on from
                // the label.
                recommendationTxt.Inlines.Add(new System.Windows.Documents.Run("Recommended Fix: ")
                {
                    FontWeight = FontWeights.ExtraBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(recLabelHex))
                });
                recommendationTxt.Inlines.Add(new System.Windows.Documents.Run(item.Recommendation));
                recommendationBorder.Child = recommendationTxt;
                contentPanel.Children.Add(recommendationBorder);
            }

            // `contentPanel` is wrapped in an outer stack that becomes the card's only child.
            cardStack.Children.Add(contentPanel);

            // Hook up Framework Hover Animations
            AnimationHelper.AttachCardHover(card,
                -3.5,
                1.008,
                outerBorderHex, outerMutedBorderHex,
                "#1f295fa6", "#f9f9f9",
                isPassed ? "#1b3b33" : (isWarning ? "#4d3b1e" : "#451a1a"),
                outerMutedBorderHex);

            // The hover hookup gets the card before its child is assigned. It is passed the full
            // and muted status colors, the same dark and light backgrounds the card uses at rest,
            // and the dark-theme muted border chosen by status.
            card.Child = cardStack;

            return card;
        }

        /// <summary>
        /// Rebuilds the whole issues list from the current report using the status pill and the
        /// search text. It is called again whenever either of these changes, so it must be safe to
        /// run repeatedly. It clears the panel first and never adds cards to what is already there.
        /// </summary>
        private void ApplyIssuesFilter()
        {
            // With no report loaded, it returns before the panel is cleared, so whatever is
            // already shown stays in place.
            if (_currentReport == null) return;

            // The `Where` clauses below run lazily. They read `_activeFilter` and `_searchQuery`
            // only when `ToList` enumerates them, which happens later in this same call.
            IEnumerable<SeoTestResult> filtered = _currentReport.Tests;

            // 1. Filter by Status
            if (_activeFilter != "all")
            {
                filtered = filtered.Where(t => t.Status.Equals(_activeFilter, StringComparison.OrdinalIgnoreCase));
            }

            // 2. Filter by Search Query
            if (!string.IsNullOrWhiteSpace(_searchQuery))
            {
                // A test is kept when the query appears case-insensitively in any of these five
                // fields, checked in order until one matches. Every field must be non-null,
                // because `Contains` is called on each one directly.
                filtered = filtered.Where(t =>
                    t.Name.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase) ||
                    t.Description.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase) ||
                    t.Recommendation.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase) ||
                    t.Id.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase) ||
                    t.Value.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase));
            }

            // 3. Clear container and assemble results
            IssuesTestCardsPanel.Children.Clear();
            // The filtered sequence is turned into a list once, so the count check and the sort do
            // not run the filters a second time.
            List<SeoTestResult> resultsList = filtered.ToList();

            // The empty state uses fixed white and green colors, not theme brushes. It is shown
            // both when no tests exist and when the filters remove every test.
            if (resultsList.Count == 0)
            {
                Border emptyState = new Border
                {
                    Background = Brushes.White,
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e2e8f0")),
                    BorderThickness = new Thickness(1.5),
                    CornerRadius = new CornerRadius(12),
                    Padding = new Thickness(24),
                    Margin = new Thickness(0, 8, 0, 8),
                    Child = new TextBlock
                    {
                        Text = "✓ Zero diagnostic issues found matching filter criteria!",
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#16a34a")),
                        FontSize = 13.5,
                        FontWeight = FontWeights.Bold,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                    }
                };
                IssuesTestCardsPanel.Children.Add(emptyState);
            }
            else
            {
                // Sort: problems first (failed, warning), then by severity within each group
                var sortedResults = resultsList
                    .OrderBy(t => (t.Status == "failed" || t.Status == "warning") ? 0 : 1)
                    .ThenBy(t => t.Severity.Equals("high", StringComparison.OrdinalIgnoreCase) ? 0
                               : t.Severity.Equals("medium", StringComparison.OrdinalIgnoreCase) ? 1 : 2)
                    .ToList();


                // `OrderBy` and `ThenBy` are stable, so tests with equal keys keep report order.
                // The status key uses exact case-sensitive `==`, unlike the filter above, and any
                // severity other than high or medium ranks as 2. For example, passed/high gets key
                // (1,0), failed/low gets (0,2) and warning/high gets (0,0), so they sort as
                // warning/high, failed/low, passed/high.
                for (int idx = 0; idx < sortedResults.Count; idx++)
                {
                    // Every card starts collapsed.
                    IssuesTestCardsPanel.Children.Add(CreateTestCard(sortedResults[idx], isOpen: false));
                }
            }
        }



        /// <summary>
        /// Only Button senders whose Tag is a string take effect. Any other sender is ignored and
        /// the list is not touched.
        /// </summary>
        private void FilterPill_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is string tag)
            {
                // The button's Tag is compared case-insensitively against each test's Status,
                // except the value "all", which must match exactly to skip status filtering.
                _activeFilter = tag;

                // Style active state
                UpdateFilterPillStyles();

                // Refresh inner filtered tests list
                if (TestSearchBox != null && !string.IsNullOrEmpty(TestSearchBox.Text))
                {
                    TestSearchBox.Clear(); // Trigger TextChanged handler which triggers ApplyIssuesFilter
                }
                else
                {
                    // The search box is already empty, so clearing it would raise no TextChanged
                    // event. The list is refreshed directly instead.
                    ApplyIssuesFilter();
                }
            }
        }

        /// <summary>
        /// Runs on every keystroke and rebuilds the issues list each time.
        /// </summary>
        private void TestSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SearchPlaceholderText != null)
            {
                // The placeholder checks the untrimmed text. Typing only spaces hides the
                // placeholder, but the trimmed query is then empty, so no search filtering is
                // applied.
                SearchPlaceholderText.Visibility = string.IsNullOrEmpty(TestSearchBox.Text)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            // Trimming means " meta " and "meta" match the same tests.
            _searchQuery = TestSearchBox.Text.Trim();
            ApplyIssuesFilter();
        }

        /// <summary>
        /// The button's Tag carries the section id that `ShowTabSection` maps to a container. The
        /// tab is restyled before its section is shown.
        /// </summary>
        private void NavTab_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is string targetId)
            {
                SetActiveNavTab(btn);
                ShowTabSection(targetId);
            }
        }

        /// <summary>
        /// Stores the id, collapses all eleven section containers, and then shows the one that
        /// matches. An unknown id leaves every container collapsed. Even then, the lock handling
        /// and the scroll reset below still run.
        /// </summary>
        private void ShowTabSection(string targetId)
        {
            _activeTabId = targetId;

            // Hide all sections
            SectionOverviewContainer.Visibility = Visibility.Collapsed;
            SectionIssuesContainer.Visibility = Visibility.Collapsed;
            SectionOnPageContainer.Visibility = Visibility.Collapsed;
            SectionKeywordsContainer.Visibility = Visibility.Collapsed;
            SectionTechnicalContainer.Visibility = Visibility.Collapsed;
            SectionPerformanceContainer.Visibility = Visibility.Collapsed;
            SectionSecurityContainer.Visibility = Visibility.Collapsed;
            SectionMobileContainer.Visibility = Visibility.Collapsed;
            SectionAdvancedContainer.Visibility = Visibility.Collapsed;
            SectionEeatContainer.Visibility = Visibility.Collapsed;
            SectionHistoryContainer.Visibility = Visibility.Collapsed;

            // Show target section
            var targetContainer = targetId switch
            {
                "section-overview" => SectionOverviewContainer,
                "issues-groups" => SectionIssuesContainer,
                "section-onpage" => SectionOnPageContainer,
                "section-keywords" => SectionKeywordsContainer,
                "section-technical" => SectionTechnicalContainer,
                "section-performance" => SectionPerformanceContainer,
                "section-security" => SectionSecurityContainer,
                "section-mobile" => SectionMobileContainer,
                "section-advanced" => SectionAdvancedContainer,
                "section-eeat" => SectionEeatContainer,
                "section-history" => SectionHistoryContainer,
                _ => null
            };

            if (targetContainer != null)
            {
                targetContainer.Visibility = Visibility.Visible;
            }

            // Sign-in state is read once per call. The blur and overlays are therefore only
            // re-evaluated when this method runs.
            bool isSignedIn = GoogleAuthService.Instance.IsSignedIn;

            // The overview tab hides the whole detailed-sections area and resets its blur and hit
            // testing. A signed-out user sees the unlock prompt on the overview instead.
            if (targetId == "section-overview")
            {
                // Hide locked overlay over detailed sections
                if (DetailedSectionsOverlay != null)
                {
                    DetailedSectionsOverlay.Visibility = Visibility.Collapsed;
                }
                if (UnlockOverlayBorder != null)
                {
                    UnlockOverlayBorder.Visibility = Visibility.Collapsed;
                }
                if (DetailedSectionsHostGrid != null)
                {
                    DetailedSectionsHostGrid.Visibility = Visibility.Collapsed;
                }
                // The blur is removed and clicks are re-enabled even while the grid is hidden. A
                // blur left over from an earlier signed-out visit therefore does not stay attached
                // here.
                if (DetailedSectionsGrid != null)
                {
                    DetailedSectionsGrid.Effect = null;
                    DetailedSectionsGrid.IsHitTestVisible = true;
                    DetailedSectionsGrid.Visibility = Visibility.Collapsed;
                }

                // Re-enable top sub-header sticky toolbar strip
                if (TopSubHeaderToolbar != null)
                {
                    TopSubHeaderToolbar.Effect = null;
                    TopSubHeaderToolbar.IsHitTestVisible = true;
                }
                if (TopSubHeaderOverlay != null)
                {
                    TopSubHeaderOverlay.Visibility = Visibility.Collapsed;
                }

                if (OverviewUnlockPromptBorder != null)
                {
                    OverviewUnlockPromptBorder.Visibility = isSignedIn ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            else
            {
                // Every tab other than the overview shows the detailed host grid. Sign-in state
                // then decides whether that grid is usable or locked behind overlays.
                if (OverviewUnlockPromptBorder != null)
                {
                    OverviewUnlockPromptBorder.Visibility = Visibility.Collapsed;
                }

                if (DetailedSectionsHostGrid != null)
                {
                    DetailedSectionsHostGrid.Visibility = Visibility.Visible;
                }
                if (DetailedSectionsGrid != null)
                {
                    DetailedSectionsGrid.Visibility = Visibility.Visible;
                }

                // Signed in: every overlay is hidden, and the grid and toolbar have no effect and
                // accept input again.
                if (isSignedIn)
                {
                    // Unlocked: Hide locked overlay over detailed sections
                    if (DetailedSectionsOverlay != null)
                    {
                        DetailedSectionsOverlay.Visibility = Visibility.Collapsed;
                    }
                    if (UnlockOverlayBorder != null)
                    {
                        UnlockOverlayBorder.Visibility = Visibility.Collapsed;
                    }

                    // Clear blur, unblock interactions
                    if (DetailedSectionsGrid != null)
                    {
                        DetailedSectionsGrid.Effect = null;
                        DetailedSectionsGrid.IsHitTestVisible = true;
                    }

                    // Re-enable top sub-header sticky toolbar strip
                    if (TopSubHeaderToolbar != null)
                    {
                        TopSubHeaderToolbar.Effect = null;
                        TopSubHeaderToolbar.IsHitTestVisible = true;
                    }
                    if (TopSubHeaderOverlay != null)
                    {
                        TopSubHeaderOverlay.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Show blur pane overlay over detailed sections
                    if (DetailedSectionsGrid != null)
                    {
                        // A blur of radius 18 with Performance rendering bias hides the content.
                        // Turning off hit testing stops clicks from reaching the blurred controls
                        // behind the overlays.
                        DetailedSectionsGrid.Effect = new BlurEffect { Radius = 18, RenderingBias = RenderingBias.Performance };
                        DetailedSectionsGrid.IsHitTestVisible = false;
                    }

                    // Show sticky top sub-header toolbar overlay over extracted detailed metrics
                    if (TopSubHeaderToolbar != null)
                    {
                        // The sticky toolbar is blurred and disabled in the same way, and its own
                        // overlay is shown just after.
                        TopSubHeaderToolbar.Effect = new BlurEffect { Radius = 18, RenderingBias = RenderingBias.Performance };
                        TopSubHeaderToolbar.IsHitTestVisible = false;
                    }
                    if (TopSubHeaderOverlay != null)
                    {
                        TopSubHeaderOverlay.Visibility = Visibility.Visible;
                    }

                    if (DetailedSectionsOverlay != null)
                    {
                        DetailedSectionsOverlay.Visibility = Visibility.Visible;
                    }
                    if (UnlockOverlayBorder != null)
                    {
                        UnlockOverlayBorder.Visibility = Visibility.Visible;
                    }
                }
            }

            // The entrance animation runs only when the id matched a container. It starts after
            // visibility and lock state have been set.
            if (targetContainer != null)
            {
                AnimationHelper.AnimateEntranceFadeUp(targetContainer, 0, 14, 0.32);
            }

            // Refresh history when its section is shown
            if (targetId == "section-history")
            {
                // The history refresh is started without being awaited, so this method goes on to
                // reset the scroll without waiting for it.
                RefreshHistoryGridAsync();
            }

            // Reset scroll to top of window on tab switch
            DashboardScrollViewer.ScrollToTop();
        }

        /// <summary>
        /// A null button falls back to the overview tab. The chosen button is stored in
        /// `_activeNavTab` before any styling happens.
        /// </summary>
        private void SetActiveNavTab(Button activeBtn)
        {
            if (activeBtn == null) activeBtn = NavTabOverview;
            _activeNavTab = activeBtn;

            // The array lists all eleven navigation buttons. Null entries are skipped, so a
            // missing button gets no style.
            Button[] navTabs = new[]
            {
                NavTabOverview, NavTabIssues, NavTabOnPage, NavTabKeywords,
                NavTabTechnical, NavTabPerformance, NavTabSecurity, NavTabMobile, NavTabAdvanced, NavTabEeat, NavTabHistory
            };

            foreach (var tab in navTabs)
            {
                if (tab != null)
                {
                    if (tab == activeBtn)
                    {
                        // Active gradient (Cyan to Blue)
                        LinearGradientBrush activeGradient = new LinearGradientBrush
                        {
                            StartPoint = new Point(0, 0),
                            EndPoint = new Point(1, 1),
                            GradientStops = new GradientStopCollection
                            {
                                new GradientStop((Color)ColorConverter.ConvertFromString("#00c8ff"), 0.0),
                                new GradientStop((Color)ColorConverter.ConvertFromString("#0066ee"), 1.0)
                            }
                        };

                        // Apply high-contrast premium gradient button style
                        tab.Style = (Style)FindResource("NavTabActiveBtn");
                        // These local values are set after the Style is assigned. Local values
                        // take precedence over style setters, so the gradient, white text and no
                        // border win over `NavTabActiveBtn`.
                        tab.Background = activeGradient;
                        tab.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        tab.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        tab.BorderThickness = new Thickness(0);
                        tab.FontWeight = FontWeights.Bold;

                        // Glowing cyan drop shadow effect on active tab
                        tab.Effect = new DropShadowEffect
                        {
                            BlurRadius = 12,
                            ShadowDepth = 1,
                            Color = (Color)ColorConverter.ConvertFromString("#00b4f8"),
                            Opacity = 0.45
                        };
                    }
                    else
                    {
                        // Reset to standard clean NavTabBtn styles
                        tab.Style = (Style)FindResource("NavTabBtn");
                        // Clearing the local values left by an earlier active state lets the
                        // `NavTabBtn` setters apply again. Without this, a tab that was active
                        // before would keep its gradient, bold weight and glow after the `Style`
                        // swap.
                        tab.ClearValue(Control.BackgroundProperty);
                        tab.ClearValue(Control.ForegroundProperty);
                        tab.ClearValue(Control.BorderBrushProperty);
                        tab.ClearValue(Control.BorderThicknessProperty);
                        tab.ClearValue(Control.FontWeightProperty);
                        tab.ClearValue(UIElement.EffectProperty);
                    }
                }
            }
        }
    }
}
