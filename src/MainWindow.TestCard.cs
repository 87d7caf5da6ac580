/*
 * Builds the expandable result cards for individual SEO checks and fills the on-page search-result
 * preview from a finished report. CreateTestCard turns a test's status string into a badge
 * background and an accent color. It builds a four-column header and a collapsible body from
 * whichever text fields are non-blank, then wires a header click that shows or hides the body with
 * an opacity animation. RenderOnPageSerpPreview copies report text into named preview controls,
 * using fixed sample text when a field is blank. It also derives an indexable or blocked verdict
 * from three test ids and grades title and description lengths against fixed ranges. Both methods
 * read ThemeManager.Instance.IsDarkTheme to choose between light and dark hex colors.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System.Windows.Media.Effects;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns a detached Border; the caller must add it to a visual tree. When isOpen is true
        /// the body starts visible, and the outer border and chevron start in their highlighted,
        /// open style, so a card can be created already expanded.
        /// </summary>
        private Border CreateTestCard(SeoTestResult test, bool isOpen = false)
        {
            // Read once here, so every brush set during construction keeps the theme that was
            // active when the card was built. The click handler below reads the theme again, so
            // only the chevron and outer border follow a later theme change.
            bool darkTheme = ThemeManager.Instance.IsDarkTheme;

            // The border color and thickness follow isOpen so they match what the click handler
            // sets: 1.5 with the accent color when open, and 1.2 with the neutral color when
            // closed.
            var outerBorder = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#071a35" : "#ffffff")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isOpen ? (darkTheme ? "#38bdf8" : "#0284c7") : (darkTheme ? "#163761" : "#e2e8f0"))),
                BorderThickness = new Thickness(isOpen ? 1.5 : 1.2),
                CornerRadius = new CornerRadius(10),
                Margin = new Thickness(0, 0, 0, 10),
                ClipToBounds = false
            };

            var panel = new StackPanel();

            // Only this header area is clickable, through the MouseDown handler near the end. The
            // transparent background lets clicks land on empty space between the children, not
            // only on the drawn text and shapes.
            var headerBorder = new Border
            {
                Background = Brushes.Transparent,
                Padding = new Thickness(16, 14, 18, 14),
                Cursor = Cursors.Hand
            };

            // The columns are the status icon, the name and value stack, the severity badge and
            // the chevron. Only column 1 is star-sized, so it takes the leftover width, and the
            // value text's ellipsis trimming depends on that limited width.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Dynamic state colors
            string badgeBg;
            string accentColor;
            // Status values are compared as exact lowercase strings. Any other value, including
            // null, falls to the default grey-toned pair instead of throwing.
            switch (test.Status)
            {
                case "passed": badgeBg = "#dcfce7"; break;
                case "warning": badgeBg = "#fef3c7"; break;
                case "failed": badgeBg = "#fee2e2"; break;
                case "unable-to-check": badgeBg = "#f3e8ff"; break;
                default: badgeBg = "#f1f5f9"; break;
            }

            // A second switch on the same four status strings supplies the foreground accent. It
            // is used for the icon stroke, the badge text, and (through the shared accent) matches
            // badgeBg's choice of case.
            switch (test.Status)
            {
                case "passed": accentColor = "#15803d"; break;
                case "warning": accentColor = "#d97706"; break;
                case "failed": accentColor = "#dc2626"; break;
                case "unable-to-check": accentColor = "#7c3aed"; break;
                default: accentColor = "#64748b"; break;
            }

            // Icon Circle Container
            var iconCircle = new Border
            {
                Width = 28,
                Height = 28,
                CornerRadius = new CornerRadius(14),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(badgeBg)),
                Margin = new Thickness(0, 0, 14, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            UIElement iconElement;
            // The three known statuses get a stroked vector icon sized to sit inside the 28-pixel
            // circle. Stretch.Uniform scales each path's 24-unit coordinates down to the given
            // Width and Height.
            if (test.Status == "warning")
            {
                // The geometry is a rounded triangle with a short vertical bar and a dot, drawn
                // only by its stroke.
                iconElement = new System.Windows.Shapes.Path
                {
                    Data = System.Windows.Media.Geometry.Parse("M10.29 3.86L1.82 18a2 2 0 0 0 1.71 3h16.94a2 2 0 0 0 1.71-3L13.71 3.86a2 2 0 0 0-3.42 0z M12 9v4 M12 17h.01"),
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentColor)),
                    StrokeThickness = 2.2,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                    Width = 14,
                    Height = 14,
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
            }
            else if (test.Status == "failed")
            {
                // Two crossing diagonal strokes form a cross for failed checks.
                iconElement = new System.Windows.Shapes.Path
                {
                    Data = System.Windows.Media.Geometry.Parse("M18 6L6 18 M6 6l12 12"),
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentColor)),
                    StrokeThickness = 2.6,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                    Width = 12,
                    Height = 12,
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
            }
            else if (test.Status == "passed")
            {
                // A single polyline forms a check mark for passed checks.
                iconElement = new System.Windows.Shapes.Path
                {
                    Data = System.Windows.Media.Geometry.Parse("M20 6L9 17l-5-5"),
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentColor)),
                    StrokeThickness = 2.6,
                    StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                    StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                    Width = 13,
                    Height = 13,
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
            }
            else
            {
                // Statuses without a path icon use a text glyph: "?" for unable-to-check and "⊘"
                // for every other unrecognised status.
                iconElement = new TextBlock
                {
                    Text = test.Status == "unable-to-check" ? "?" : "⊘",
                    FontSize = 12.5,
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentColor)),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }

            iconCircle.Child = iconElement;
            Grid.SetColumn(iconCircle, 0);

            // Info stack (Name + details)
            var infoPanel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            // The name and the status pill sit side by side on one line; the optional value line
            // is stacked beneath them inside infoPanel.
            var headerTitlePanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            
            // Bold check name
            var nameText = new TextBlock
            {
                Text = test.Name,
                FontSize = 13.5,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#ffffff" : "#0f172a")),
                VerticalAlignment = VerticalAlignment.Center
            };
            headerTitlePanel.Children.Add(nameText);

            // Status pill
            var statusPill = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(badgeBg)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(6, 1.5, 6, 1.5),
                Margin = new Thickness(8, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            // StatusBadgeText is shown as given, so its wording comes from the model rather than
            // from the status switch above.
            var badgeText = new TextBlock
            {
                Text = test.StatusBadgeText,
                FontSize = 10.0,
                FontWeight = FontWeights.ExtraBold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(accentColor))
            };
            statusPill.Child = badgeText;
            headerTitlePanel.Children.Add(statusPill);

            infoPanel.Children.Add(headerTitlePanel);

            // Small URL/Value snippet beneath title
            if (!string.IsNullOrWhiteSpace(test.Value))
            {
                // The value line is added only when test.Value has visible characters, so cards
                // without a value have a single-line header.
                var detailText = new TextBlock
                {
                    Text = test.Value,
                    FontSize = 12,
                    FontFamily = new FontFamily("Consolas, Segoe UI Mono, monospace"),
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#8fa0b5" : "#475569")),
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Margin = new Thickness(0, 3, 0, 0)
                };
                infoPanel.Children.Add(detailText);
            }
            Grid.SetColumn(infoPanel, 1);

            // Severity label pill
            string severityStr = (test.Severity ?? "low").ToUpper();
            // A null Severity is shown as "LOW", and any other value is upper-cased as it is, for
            // example "high" becomes "HIGH". The badge colors depend only on the theme, not on the
            // severity value.
            var issueSeverityBadge = new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#092244" : "#f1f5f9")),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#163761" : "#e2e8f0")),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(8, 3, 8, 3),
                Margin = new Thickness(12, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            var severityText = new TextBlock
            {
                Text = severityStr,
                FontSize = 10,
                FontWeight = FontWeights.ExtraBold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#8fa0b5" : "#475569"))
            };
            issueSeverityBadge.Child = severityText;
            Grid.SetColumn(issueSeverityBadge, 2);

            // Chevron icon container
            string initChevronData = isOpen ? "M6 15l6-6 6 6" : "M6 9l6 6 6-6";
            // The open state uses an upward chevron path (M6 15l6-6 6 6) in the accent color, and
            // the closed state uses a downward one (M6 9l6 6 6-6) in a muted color. The click
            // handler swaps between exactly these two paths.
            string initChevronStroke = isOpen ? (darkTheme ? "#38bdf8" : "#0284c7") : (darkTheme ? "#8fa0b5" : "#64748b");
            var chevronPath = new System.Windows.Shapes.Path
            {
                Data = System.Windows.Media.Geometry.Parse(initChevronData),
                Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(initChevronStroke)),
                StrokeThickness = 2.2,
                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                Width = 14,
                Height = 14,
                Stretch = System.Windows.Media.Stretch.Uniform,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 2, 0)
            };

            Grid.SetColumn(chevronPath, 3);

            // Grid.SetColumn was set on each child beforehand; the order of adding them does not
            // affect their column placement.
            grid.Children.Add(iconCircle);
            grid.Children.Add(infoPanel);
            grid.Children.Add(issueSeverityBadge);
            grid.Children.Add(chevronPath);
            headerBorder.Child = grid;
            panel.Children.Add(headerBorder);

            // Body panel (expandable)
            var bodyBorder = new Border
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                CornerRadius = new CornerRadius(0, 0, 8, 8),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#163761" : "#e2e8f0")),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#05152e" : "#f8fafc")),
                Padding = new Thickness(18, 16, 18, 18),
                Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed
            };

            // Each of the three body sections is added only when its source text is non-blank. If
            // all three are blank, the expanded body shows only its padding and top divider.
            var bodyStack = new StackPanel();

            // 1. Why This Matters Section
            if (!string.IsNullOrWhiteSpace(test.Description))
            {
                // The description section is labelled as the reason the check matters and wraps
                // freely within the card width.
                var whyPanel = new StackPanel { Margin = new Thickness(0, 0, 0, 14) };
                whyPanel.Children.Add(new TextBlock
                {
                    Text = "WHY THIS MATTERS",
                    FontSize = 11,
                    FontWeight = FontWeights.ExtraBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#38bdf8" : "#0284c7")),
                    Margin = new Thickness(0, 0, 0, 4)
                });
                whyPanel.Children.Add(new TextBlock
                {
                    Text = test.Description,
                    FontSize = 12.5,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#93c5fd" : "#334155")),
                    TextWrapping = TextWrapping.Wrap,
                    LineHeight = 18
                });
                bodyStack.Children.Add(whyPanel);
            }

            // 2. Remediation Section (Highlighted)
            if (!string.IsNullOrWhiteSpace(test.Recommendation) && test.Recommendation != "No changes needed.")
            {
                // The section is skipped when Recommendation is blank or exactly "No changes
                // needed." (case-sensitive). Otherwise, passed tests get a green palette and every
                // other status, including warning, failed and unknown, gets an amber one.
                bool isPassed = test.Status == "passed";
                string actionBgHex = darkTheme ? (isPassed ? "#062e26" : "#2b2008") : (isPassed ? "#f0fdf4" : "#fffbeb");
                string actionBorderHex = isPassed ? "#10b981" : "#f59e0b";
                string actionHeadingHex = darkTheme ? (isPassed ? "#10b981" : "#f59e0b") : (isPassed ? "#15803d" : "#b45309");
                string actionTextHex = darkTheme ? (isPassed ? "#a7f3d0" : "#fde68a") : (isPassed ? "#166534" : "#92400e");

                // The left border is 4 pixels against 1 elsewhere, which draws a colored bar down
                // the left edge of the fix-it box.
                var remBorder = new Border
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(actionBgHex)),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(actionBorderHex)),
                    BorderThickness = new Thickness(4, 1, 1, 1),
                    CornerRadius = new CornerRadius(8),
                    Margin = new Thickness(0, 0, 0, 14),
                    ClipToBounds = true
                };
                var remGrid = new Grid();
                
                var remContent = new StackPanel { Margin = new Thickness(14, 10, 14, 10) };
                remContent.Children.Add(new TextBlock
                {
                    Text = "How to fix it",
                    FontSize = 12,
                    FontWeight = FontWeights.ExtraBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(actionHeadingHex)),
                    Margin = new Thickness(0, 0, 0, 3)
                });
                remContent.Children.Add(new TextBlock
                {
                    Text = test.Recommendation,
                    FontSize = 12.5,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(actionTextHex)),
                    TextWrapping = TextWrapping.Wrap,
                    LineHeight = 17
                });

                remGrid.Children.Add(remContent);
                remBorder.Child = remGrid;
                bodyStack.Children.Add(remBorder);
            }

            // 3. Raw results table block
            if (!string.IsNullOrWhiteSpace(test.Details))
            {
                // Details text is rendered in a monospace font and wraps, so long raw output stays
                // inside the card instead of widening it.
                var detailsStack = new StackPanel();
                detailsStack.Children.Add(new TextBlock
                {
                    Text = "DETECTED DETAILS",
                    FontSize = 11,
                    FontWeight = FontWeights.ExtraBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#38bdf8" : "#0284c7")),
                    Margin = new Thickness(0, 0, 0, 6)
                });

                var detailsBorder = new Border
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#030d1d" : "#f1f5f9")),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#163761" : "#cbd5e1")),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(8),
                    Padding = new Thickness(14, 12, 14, 12)
                };
                
                var detailsText = new TextBlock
                {
                    Text = test.Details,
                    FontFamily = new FontFamily("Consolas, Segoe UI Mono, monospace"),
                    FontSize = 11.5,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(darkTheme ? "#93c5fd" : "#0f172a")),
                    LineHeight = 17,
                    TextWrapping = TextWrapping.Wrap
                };
                
                detailsBorder.Child = detailsText;
                detailsStack.Children.Add(detailsBorder);
                bodyStack.Children.Add(detailsStack);
            }

            bodyBorder.Child = bodyStack;
            panel.Children.Add(bodyBorder);

            // Hover animation using AnimationHelper
            string initialCardBorder = isOpen ? (darkTheme ? "#38bdf8" : "#0284c7") : (darkTheme ? "#163761" : "#e2e8f0");
            // The hover helper receives the border color from creation time plus a callback that
            // reports whether the body is currently visible. This lets it check the open state at
            // hover time, not at build time.
            var accentHex = darkTheme ? "#38bdf8" : "#0284c7";
            AnimationHelper.AttachIssueCardHover(outerBorder, () => bodyBorder.Visibility == Visibility.Visible, initialCardBorder, accentHex);

            // Header click open/collapse with animation
            headerBorder.MouseDown += (s, e) =>
            {
                // Body visibility is the only open and closed state the card keeps. It is checked
                // on each click, so any mouse button on the header toggles the card.
                if (bodyBorder.Visibility == Visibility.Visible)
                {
                    // Closing
                    chevronPath.Data = System.Windows.Media.Geometry.Parse("M6 9l6 6 6-6");
                    // The theme is re-read on every click, so the chevron and outer border use the
                    // current theme's colors even if the theme changed after the card was built.
                    bool isDark = ThemeManager.Instance.IsDarkTheme;
                    chevronPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#8fa0b5" : "#64748b"));
                    outerBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#163761" : "#e2e8f0"));
                    outerBorder.BorderThickness = new Thickness(1.2);
                    
                    // The body fades to opacity 0 first and is collapsed only in the completion
                    // callback. Collapsing it right away would hide it before the fade could be
                    // seen. The chevron and border switch to the closed style immediately, without
                    // animation.
                    AnimationHelper.AnimateDouble(bodyBorder, UIElement.OpacityProperty, 0.0, 0.18, 0.0, null, (_, _) =>
                    {
                        bodyBorder.Visibility = Visibility.Collapsed;
                    });
                }
                else
                {
                    // Expanding
                    bodyBorder.Visibility = Visibility.Visible;
                    // Visibility is set to Visible before the animation starts, so the body takes
                    // layout space and the fade is visible from its first frame.
                    chevronPath.Data = System.Windows.Media.Geometry.Parse("M6 15l6-6 6 6");
                    bool isDark = ThemeManager.Instance.IsDarkTheme;
                    chevronPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#38bdf8" : "#0284c7"));
                    outerBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#38bdf8" : "#0284c7"));
                    outerBorder.BorderThickness = new Thickness(1.5);
                    
                    // Slight fade in for the body only
                    bodyBorder.Opacity = 0.0;
                    // Opacity is forced to 0 just before this call because a card that started
                    // closed still has the default opacity of 1. Without the reset, the first
                    // expand would start fully opaque and show no fade. After a close, opacity is
                    // already 0.
                    AnimationHelper.AnimateDouble(bodyBorder, UIElement.OpacityProperty, 1.0, 0.22, 0.0, AnimationHelper.DefaultCubicEase, null);
                }
            };

            // The header and body panel are attached last; the click handler captures these same
            // element references, so it stays valid after the method returns.
            outerBorder.Child = panel;
            return outerBorder;
        }

        // SERP Toolbox preview
        private void RenderOnPageSerpPreview(SeoReport report)
        {
            // A blank report title, description or URL is replaced with fixed sample text, so the
            // preview and the length checks below always have non-empty strings to work with.
            string finalTitle = !string.IsNullOrWhiteSpace(report.Title) ? report.Title : "Garroren Bags | Custom Jute & Cotton Eco-Friendly Bag Manufacturer";
            string finalDesc = !string.IsNullOrWhiteSpace(report.Description) ? report.Description : "Explore the premium handcrafted eco-friendly bags collections of Garroren Overseas. Custom Jute, Cotton, Juco, Denim, and canvas bags manufactured under one roof with global delivery.";
            string finalUrl = !string.IsNullOrWhiteSpace(report.Url) ? report.Url : "https://garroren.com/";

            // These named controls are used without null checks, while the styling block at the
            // end checks several controls for null before using them.
            OnPageSerpUrlText.Text = finalUrl;
            OnPageSerpTitleText.Text = finalTitle;
            OnPageSerpDescText.Text = finalDesc;

            // Indexability Check
            bool isIndexable = !report.Tests.Any(t => (t.Id == "disallow-directive" || t.Id == "robots-meta" || t.Id == "noindex") && t.Status == "failed");
            bool darkTheme = ThemeManager.Instance.IsDarkTheme;
            
            // The page counts as blocked if any test with id disallow-directive, robots-meta or
            // noindex has status "failed". For example, a failed robots-meta test gives "Blocked
            // ✗", while a warning on noindex still gives "Indexable ✓".
            OnPageSerpIndexText.Text = isIndexable ? "Indexable ✓" : "Blocked ✗";
            // Text, background and border colors all choose between a green and a red set, each
            // with separate light and dark hex values.
            OnPageSerpIndexText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isIndexable ? (darkTheme ? "#34d399" : "#16a34a") : (darkTheme ? "#f87171" : "#dc2626")));
            OnPageSerpIndexBadge.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isIndexable ? (darkTheme ? "#062e26" : "#ecfdf5") : (darkTheme ? "#331018" : "#fef2f2")));
            OnPageSerpIndexBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isIndexable ? (darkTheme ? "#0d5f4e" : "#bbf7d0") : (darkTheme ? "#7f1d1d" : "#fca5a5")));

            // Title Length Check (Optimal: 45 - 65 chars)
            int tLen = finalTitle.Trim().Length;
            // The trimmed title length is graded as optimal when it falls between 45 and 65
            // inclusive. For example, 50 gives " (Optimal)", 30 gives " (Too short)", and 70 gives
            // " (Too long)".
            bool isTitleOptimal = tLen >= 45 && tLen <= 65;
            string tStatus = isTitleOptimal ? " (Optimal)" : (tLen < 45 ? " (Too short)" : " (Too long)");
            // The counter shows the length over a fixed 60, independent of the 45–65 range used
            // for grading. For example, a 62-character title shows "62 / 60 chars" and is still
            // graded optimal.
            OnPageSerpTitleLenVal.Text = $"{tLen} / 60 chars";
            // The count is green when optimal and amber for both too short and too long; the
            // suffix text below tells those two cases apart.
            OnPageSerpTitleLenVal.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isTitleOptimal ? "#16a34a" : "#d97706"));
            OnPageSerpTitleLenStatus.Text = tStatus;

            // Description Length Check (Optimal: 120 - 160 chars)
            int dLen = finalDesc.Trim().Length;
            // The trimmed description length is graded as optimal between 120 and 160 inclusive.
            // For example, 100 gives " (Too short)", 140 gives " (Optimal)", and 161 gives " (Too
            // long)".
            bool isDescOptimal = dLen >= 120 && dLen <= 160;
            string dStatus = isDescOptimal ? " (Optimal)" : (dLen < 120 ? " (Too short)" : " (Too long)");
            // Here the displayed maximum of 160 equals the upper bound of the optimal range, so
            // "160 / 160 chars" is still optimal.
            OnPageSerpDescLenVal.Text = $"{dLen} / 160 chars";
            OnPageSerpDescLenVal.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDescOptimal ? "#16a34a" : "#d97706"));
            OnPageSerpDescLenStatus.Text = dStatus;

            // The length boxes and labels are restyled from theme resources on every render.
            // FindResource throws when a key is not found in the element's resource lookup, so
            // these four keys must be defined in scope.
            if (OnPageSerpTitleLenBorder != null)
            {
                // These brushes come from resources rather than hex strings, so their colors
                // follow the resource dictionary instead of the darkTheme flag read above.
                OnPageSerpTitleLenBorder.Background = (Brush)FindResource("ThemeSubCardBgBrush");
                OnPageSerpTitleLenBorder.BorderBrush = (Brush)FindResource("ThemeSubCardBorderBrush");
            }
            if (OnPageSerpDescLenBorder != null)
            {
                OnPageSerpDescLenBorder.Background = (Brush)FindResource("ThemeSubCardBgBrush");
                OnPageSerpDescLenBorder.BorderBrush = (Brush)FindResource("ThemeSubCardBorderBrush");
            }
            if (OnPageSerpTitleLenLabel != null)
            {
                OnPageSerpTitleLenLabel.Foreground = (Brush)FindResource("ThemeTextPrimaryBrush");
            }
            if (OnPageSerpDescLenLabel != null)
            {
                OnPageSerpDescLenLabel.Foreground = (Brush)FindResource("ThemeTextPrimaryBrush");
            }
            // This overrides the status suffix's foreground with the secondary text brush. The
            // grading color on the status therefore comes only from the numeric count beside it.
            if (OnPageSerpTitleLenStatus != null)
            {
                OnPageSerpTitleLenStatus.Foreground = (Brush)FindResource("ThemeTextSecondaryBrush");
            }
            if (OnPageSerpDescLenStatus != null)
            {
                OnPageSerpDescLenStatus.Foreground = (Brush)FindResource("ThemeTextSecondaryBrush");
            }
        }
    }
}
