/*
 * Draws the score visuals of an SEO report and routes clicks on overview elements to the right
 * tab. RenderRadarChart turns each category score into a point on a seven-axis radar on
 * RadarCanvas, then passes the data polygon and its marker dots to AnimationHelper. The dial
 * methods pass a percentage and colour to AnimationHelper.AnimateDialArc with fixed geometry
 * arguments. CreateDefaultReport gives a zero-score report whose category keys match the ones the
 * radar and GetCategoryIconVisual look up. The navigation handlers set _activeTabId, then call
 * ShowTabSection and SetActiveNavTab in that order; the issue-count handlers also reset the search
 * text and the filter before switching tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow
    {
        /// <summary>
        /// Clears the canvas first, so calling this again replaces the chart instead of stacking a
        /// second one on it. Drawing order is grid rings, then axes and labels, then marker dots,
        /// with the data polygon inserted under the dots at the end.
        /// </summary>
        private void RenderRadarChart(SeoReport report)
        {
            RadarCanvas.Children.Clear();
            // With a 66 px radius around (110,110), the outer ring reaches from 44 to 176 on each
            // axis.
            Point center = new Point(110, 110);
            double maxRadius = 66.0;

            // Each tuple holds the key matched against CategoryScore.Key, the axis label, and X/Y
            // pixel offsets added to the axis tip to place the label. Array order sets axis order,
            // going clockwise from the top.
            var categories = new[]
            {
                ("onpage", "On-Page", -22.0, -18.0),
                ("technical", "Tech", 6.0, -8.0),
                ("performance", "Perf", 6.0, -6.0),
                ("security", "Security", -16.0, 6.0),
                ("mobile", "Mobile", -28.0, 6.0),
                ("advanced", "Schema", -44.0, -6.0),
                ("eeat", "E-E-A-T", -42.0, -8.0)
            };

            // Seven categories give axes 2π/7 apart, about 51.4° each.
            int count = categories.Length;
            bool isDark = ThemeManager.Instance.IsDarkTheme;

            // 1. Draw background concentric polygons (3 levels: 33%, 66%, 100%)
            foreach (double level in new[] { 0.33, 0.66, 1.0 })
            {
                // Each ring is a polygon with its corners on the axes rather than a circle, so it
                // lines up with the axis lines and the data polygon.
                var polygon = new Polygon
                {
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#163761" : "#cbd5e1")),
                    StrokeThickness = 1.0,
                    Fill = Brushes.Transparent
                };

                for (int i = 0; i < count; i++)
                {
                    // Subtracting π/2 puts index 0 straight up, because screen Y grows downward
                    // and sin(−π/2) is −1. Example: i = 0 gives −90°, and at level 1.0 the corner
                    // lands at (110, 44).
                    double angle = (2 * Math.PI / count) * i - Math.PI / 2;
                    // Example: level 0.33 on the top axis gives y = 110 − 66 × 0.33 ≈ 88.2, so the
                    // inner ring sits about 22 px from the centre.
                    double x = center.X + maxRadius * level * Math.Cos(angle);
                    double y = center.Y + maxRadius * level * Math.Sin(angle);
                    polygon.Points.Add(new Point(x, y));
                }
                RadarCanvas.Children.Add(polygon);
            }

            // 2. Draw axis lines and category texts
            for (int i = 0; i < count; i++)
            {
                // Uses the same angle formula as the rings, so each axis line ends exactly on an
                // outer-ring corner.
                double angle = (2 * Math.PI / count) * i - Math.PI / 2;
                double x = center.X + maxRadius * Math.Cos(angle);
                double y = center.Y + maxRadius * Math.Sin(angle);

                var axisLine = new Line
                {
                    X1 = center.X, Y1 = center.Y,
                    X2 = x, Y2 = y,
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#163761" : "#cbd5e1")),
                    StrokeThickness = 1.0
                };
                RadarCanvas.Children.Add(axisLine);

                // Only the label and offsets are used here; the key is read again from the same
                // array when scores are looked up.
                var (key, label, offsetX, offsetY) = categories[i];
                var textBlock = new TextBlock
                {
                    Text = label,
                    FontSize = 10.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#8fa0b5" : "#475569"))
                };

                // Canvas.SetLeft and SetTop place the label's top-left corner, so the offsets push
                // text clear of the tip. Example: On-Page's tip at (110,44) puts its label at
                // (88,26).
                Canvas.SetLeft(textBlock, x + offsetX);
                Canvas.SetTop(textBlock, y + offsetY);
                RadarCanvas.Children.Add(textBlock);
            }

            // 3. Draw animated data polygon
            var dataPolygon = new Polygon
            {
                Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00e5ff")),
                StrokeThickness = 2.0,
                Fill = new SolidColorBrush(Color.FromArgb(40, 0, 229, 255))
            };

            var markerEllipses = new List<Ellipse>();

            for (int i = 0; i < count; i++)
            {
                var def = categories[i];
                // A category missing from the report gets 50, so the axis is drawn at half radius
                // instead of throwing an error.
                int score = report.Categories
                    .FirstOrDefault(c => c.Key == def.Item1)?.Score ?? 50;

                // Dividing by 100.0 keeps the result fractional; the clamp to [0.12, 1.0] keeps a
                // zero score off the centre and an over-100 score inside the outer ring. Example:
                // score 80 gives 0.8, a 52.8 px radius; score 0 gives 0.12, about 7.9 px.
                double radiusRatio = Math.Max(0.12, Math.Min(1.0, score / 100.0));
                double angle = (2 * Math.PI / count) * i - Math.PI / 2;
                
                double px = center.X + maxRadius * radiusRatio * Math.Cos(angle);
                double py = center.Y + maxRadius * radiusRatio * Math.Sin(angle);

                dataPolygon.Points.Add(new Point(px, py));

                // Add marker ellipse dots for each measurement
                var marker = new Ellipse
                {
                    Width = 6,
                    Height = 6,
                    Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00e5ff")),
                    Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDark ? "#071a35" : "#ffffff")),
                    StrokeThickness = 1.0,
                    Cursor = Cursors.Hand
                };

                // The marker is 6×6, so moving it back by 3 on each axis centres the dot on the
                // polygon corner.
                Canvas.SetLeft(marker, px - 3);
                Canvas.SetTop(marker, py - 3);
                RadarCanvas.Children.Add(marker);
                markerEllipses.Add(marker);
            }
            
            // The polygon goes in just before the markers, so the dots are drawn on top of it and
            // take the hover.
            RadarCanvas.Children.Insert(RadarCanvas.Children.Count - markerEllipses.Count, dataPolygon);
            
            // Execute cinematic growth animations
            AnimationHelper.AnimateRadarChart(RadarCanvas, dataPolygon, markerEllipses, center, 0.75);
        }

        /// <summary>
        /// If the arc carries a DropShadowEffect, its glow colour is first set from the percentage
        /// through GetScoreLightColor; otherwise only the animation runs.
        /// </summary>
        private void UpdateOverallDialArc(double percentage, string colorHex)
        {
            if (OverallScoreDialArc.Effect is System.Windows.Media.Effects.DropShadowEffect shadowEffect)
            {
                shadowEffect.Color = GetScoreLightColor(percentage);
            }
            AnimationHelper.AnimateDialArc(OverallScoreDialArc, ScoreNumText, percentage, colorHex, 58.0, 68.0, 68.0, 0.95, 0.0);
        }

        /// <summary>
        /// Known keys return an 18×18 Grid holding a Path; any other key returns a bullet TextBlock
        /// with the same right margin, so rows line up either way. The brush colour depends only on
        /// isDark.
        /// </summary>
        private static FrameworkElement GetCategoryIconVisual(string key, bool isDark)
        {
            var brush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(isDark ? "#94a3b8" : "#475569"));
            var grid = new Grid
            {
                Width = 18,
                Height = 18,
                Margin = new Thickness(0, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            // With Stretch.Uniform, each geometry is scaled to the Width and Height set in its
            // case while keeping its aspect ratio, so the coordinate ranges of the path data do
            // not matter.
            var path = new Path
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Stretch = Stretch.Uniform
            };

            // Matching is case-insensitive, so "OnPage" selects the same icon as "onpage"; a null
            // key throws here.
            switch (key.ToLowerInvariant())
            {
                case "onpage":
                    // Premium Page Document with folded corner
                    path.Data = Geometry.Parse("M 4,2 L 11,2 L 15,6 L 15,18 L 4,18 Z M 11,2 L 11,6 L 15,6 M 7,10 L 12,10 M 7,13 L 12,13");
                    path.Stroke = brush;
                    path.StrokeThickness = 1.6;
                    path.StrokeStartLineCap = PenLineCap.Round;
                    path.StrokeEndLineCap = PenLineCap.Round;
                    path.Fill = Brushes.Transparent;
                    path.Width = 14;
                    path.Height = 15;
                    break;

                case "technical":
                    // Premium Setting Gear (Lucide style)
                    path.Data = Geometry.Parse("M 12,15 A 3,3 0 1 1 12,9 A 3,3 0 0 1 12,15 M 19.4,13 C 19.4,12.7 19.5,12.3 19.5,12 C 19.5,11.7 19.4,11.3 19.4,11 L 21.5,9.3 C 21.7,9.1 21.8,8.8 21.6,8.6 L 19.6,5.1 C 19.5,4.9 19.2,4.8 19,4.9 L 16.5,5.9 C 16,5.5 15.4,5.2 14.8,5 L 14.4,2.4 C 14.4,2.2 14.2,2 13.9,2 L 10.1,2 C 9.8,2 9.6,2.2 9.6,2.4 L 9.2,5 C 8.6,5.2 8,5.5 7.5,5.9 L 5,4.9 C 4.8,4.8 4.5,4.9 4.4,5.1 L 2.4,8.6 C 2.2,8.8 2.3,9.1 2.5,9.3 L 4.6,11 C 4.6,11.3 4.5,11.7 4.5,12 C 4.5,12.3 4.6,12.7 4.6,13 L 2.5,14.7 C 2.3,14.9 2.2,15.2 2.4,15.4 L 4.4,18.9 C 4.5,19.1 4.8,19.2 5,19.1 L 7.5,18.1 C 8,18.5 8.6,18.8 9.2,19 L 9.6,21.6 C 9.6,21.8 9.8,22 10.1,22 L 13.9,22 C 14.2,22 14.4,21.8 14.4,21.6 L 14.8,19 C 15.4,18.8 16,18.5 16.5,18.1 L 19,19.1 C 19.2,19.2 19.5,19.1 19.6,18.9 L 21.6,15.4 C 21.8,15.2 21.7,14.9 21.5,14.7 Z");
                    path.Stroke = brush;
                    path.StrokeThickness = 1.5;
                    path.Fill = Brushes.Transparent;
                    path.Width = 15;
                    path.Height = 15;
                    break;

                case "performance":
                    // Premium Lightning bolt (Lucide "Bolt" / "Zap")
                    path.Data = Geometry.Parse("M 9,2 L 3,11 L 8,11 L 7,18 L 13,9 L 8,9 Z");
                    path.Fill = brush;
                    path.Width = 13;
                    path.Height = 15;
                    break;

                case "security":
                    // Premium Shield outline
                    path.Data = Geometry.Parse("M 12,2 L 4,5 L 4,11 C 4,16.5 7.4,21.6 12,23 C 16.6,21.6 20,16.5 20,11 L 20,5 Z");
                    path.Stroke = brush;
                    path.StrokeThickness = 1.6;
                    path.Fill = Brushes.Transparent;
                    path.Width = 13;
                    path.Height = 15;
                    break;

                case "mobile":
                    // Premium Smartphone outline
                    path.Data = Geometry.Parse("M 6,2 L 14,2 C 15.1,2 16,2.9 16,4 L 16,20 C 16,21.1 15.1,22 14,22 L 6,22 C 4.9,22 4,21.1 4,20 L 4,4 C 4,2.9 4.9,2 6,2 Z M 9,19 L 11,19");
                    path.Stroke = brush;
                    path.StrokeThickness = 1.6;
                    path.StrokeStartLineCap = PenLineCap.Round;
                    path.StrokeEndLineCap = PenLineCap.Round;
                    path.Fill = Brushes.Transparent;
                    path.Width = 12;
                    path.Height = 16;
                    break;

                case "advanced":
                    // Premium Stacked layers / Schema graph
                    path.Data = Geometry.Parse("M 12,2 L 2,7 L 12,12 L 22,7 Z M 2,12 L 12,17 L 22,12 M 2,17 L 12,22 L 22,17");
                    path.Stroke = brush;
                    path.StrokeThickness = 1.6;
                    path.StrokeStartLineCap = PenLineCap.Round;
                    path.StrokeEndLineCap = PenLineCap.Round;
                    path.Fill = Brushes.Transparent;
                    path.Width = 15;
                    path.Height = 15;
                    break;

                case "eeat":
                    // Premium Shield split down the middle
                    path.Data = Geometry.Parse("M 12,2 L 4,5 L 4,11 C 4,16.5 7.4,21.6 12,23 C 16.6,21.6 20,16.5 20,11 L 20,5 Z M 12,2 L 12,23");
                    path.Stroke = brush;
                    path.StrokeThickness = 1.6;
                    path.Fill = Brushes.Transparent;
                    path.Width = 13;
                    path.Height = 15;
                    break;

                default:
                    // Returns straight away, so the Grid built above is not used for unknown keys.
                    return new TextBlock
                    {
                        Text = "●",
                        Foreground = brush,
                        FontSize = 12,
                        Margin = new Thickness(0, 0, 10, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    };
            }

            grid.Children.Add(path);
            return grid;
        }

        private static SeoReport CreateDefaultReport()
        {
            // The category weights add up to 100 (three at 20 and four at 10). Because every radar
            // key is present with score 0, each axis is drawn at the 0.12 minimum ratio rather
            // than the fallback of 50.
            return new SeoReport
            {
                Url = "",
                OverallScore = 0,
                PassedCount = 0,
                WarningCount = 0,
                FailedCount = 0,
                UnableCount = 0,
                Grade = new SeoGrade { Label = "N/A", Color = "#64748b", Background = "#f1f5f9", Border = "#cbd5e1" },
                EeatOverallScore = 0,
                HtmlSizeBytes = 0,
                Categories = new List<CategoryScore>
                {
                    new CategoryScore { Key = "onpage", Name = "On-Page SEO", Icon = "📄", Score = 0, Weight = 20 },
                    new CategoryScore { Key = "technical", Name = "Technical SEO", Icon = "⚙\uFE0F", Score = 0, Weight = 20 },
                    new CategoryScore { Key = "performance", Name = "Performance & Core Web Vitals", Icon = "⚡", Score = 0, Weight = 20 },
                    new CategoryScore { Key = "security", Name = "Security & Protocols", Icon = "🔒", Score = 0, Weight = 10 },
                    new CategoryScore { Key = "mobile", Name = "Mobile Usability", Icon = "📱", Score = 0, Weight = 10 },
                    new CategoryScore { Key = "advanced", Name = "Advanced & Schema", Icon = "🧩", Score = 0, Weight = 10 },
                    new CategoryScore { Key = "eeat", Name = "E-E-A-T Signals", Icon = "🛡\uFE0F", Score = 0, Weight = 10 }
                }
            };
        }

        /// <summary>
        /// BringIntoView asks the enclosing scroll host to scroll until the card is visible; the
        /// tab stays as it is.
        /// </summary>
        private void HowScoreCalculated_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Bring the methodology card into view
            ScoringMethodologyCard.BringIntoView();
        }

        private void OveEeatSco_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The tab id is stored before the section is shown, the same order the other
            // tab-switch handlers follow.
            _activeTabId = "section-eeat";
            ShowTabSection("section-eeat");
            SetActiveNavTab(NavTabEeat);
        }

        /// <summary>
        /// Clears any text search before applying the filter, so the chosen status filter acts on
        /// all tests, then opens the issues tab.
        /// </summary>
        private void NavigateToIssuesWithFilter(string filterTag, object sender, RoutedEventArgs routedEvent = null)
        {
            // Clear search box
            if (TestSearchBox != null && !string.IsNullOrEmpty(TestSearchBox.Text))
            {
                TestSearchBox.Clear();
            }
            _searchQuery = string.Empty;

            // The handlers below pass "all", "passed", "warning" or "failed"; the pill styles are
            // refreshed before the list is filtered again.
            _activeFilter = filterTag;
            UpdateFilterPillStyles();
            ApplyIssuesFilter();

            // Navigate to tab
            _activeTabId = "issues-groups";
            ShowTabSection("issues-groups");
            SetActiveNavTab(NavTabIssues);
        }

        private void OveTestSco_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the total-tests figure shows every test, the same as the View All Issues
            // button.
            NavigateToIssuesWithFilter("all", sender, e);
        }

        private void OvePassSco_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NavigateToIssuesWithFilter("passed", sender, e);
        }

        private void OveWarSco_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NavigateToIssuesWithFilter("warning", sender, e);
        }

        private void OveFailSco_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            NavigateToIssuesWithFilter("failed", sender, e);
        }

        private void ViewAllIssues_Click(object sender, RoutedEventArgs e)
        {
            NavigateToIssuesWithFilter("all", sender, e);
        }

        private void ViewFullPerformance_Click(object sender, RoutedEventArgs e)
        {
            // Opens the performance section without changing any issue filter or search state.
            _activeTabId = "section-performance";
            ShowTabSection("section-performance");
            SetActiveNavTab(NavTabPerformance);
        }

        private void ViewFullSnippet_Click(object sender, RoutedEventArgs e)
        {
            // The snippet preview is shown in the on-page section, so this opens that tab.
            _activeTabId = "section-onpage";
            ShowTabSection("section-onpage");
            SetActiveNavTab(NavTabOnPage);
        }
        private void UpdateDialArc(System.Windows.Shapes.Path arcPath, double percentage, string colorHex)
        {
            // A null arc is skipped silently, and null is passed for the score text so only the
            // arc animates.
            if (arcPath == null) return;
            AnimationHelper.AnimateDialArc(arcPath, null, percentage, colorHex, 41.0, 45.0, 45.0, 0.95, 0.0);
        }

        private void UpdateEeatDialArc(double percentage, string colorHex)
        {
            // Both E-E-A-T dials, on the overview and in the section, get the same value and
            // colour so they always match.
            AnimationHelper.AnimateDialArc(OverviewEeatDialArc, OverviewEeatDialScoreText, percentage, colorHex, 41.0, 45.0, 45.0, 0.95, 0.0);
            AnimationHelper.AnimateDialArc(SectionEeatDialArc, SectionEeatDialScoreText, percentage, colorHex, 41.0, 45.0, 45.0, 0.95, 0.0);
        }

        /// <summary>
        /// Rebuilds the panel from scratch with one card per test, in the order the sequence gives;
        /// an empty sequence leaves the panel empty.
        /// </summary>
        private void PopulateCategoryCards(System.Windows.Controls.StackPanel panel, IEnumerable<SeoTestResult> tests)
        {
            panel.Children.Clear();
            foreach (var test in tests)
            {
                var card = CreateTestCard(test, false);
                panel.Children.Add(card);
            }
        }
    }
}
