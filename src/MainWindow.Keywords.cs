/*
 * Fills the keyword section of the window from an SEO report, in four parts: a bar chart of at
 * most ten top keywords, a cloud of at most 45 word chips, a presence matrix with one row per
 * keyword, and a plain list of related keywords. Each target panel is cleared before it is filled,
 * so calling the method again replaces earlier output instead of appending to it. Cloud, matrix
 * and related-list colours depend on ThemeManager's dark-theme flag, which is read at render time.
 * Hover effects for bars, chips and matrix rows are attached through AnimationHelper.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;
using System.Web;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// MostCommonKeywords and KeywordCloud are passed to LINQ Take with no null check, so both
        /// must be non-null. KeywordMatrix and RelatedKeywords are checked for null, and the code
        /// skips them when they are missing.
        /// </summary>
        private void RenderKeywordAnalysis(SeoReport report)
        {
            CommonKeywordsBarsPanel.Children.Clear();
            var topKeywords = report.MostCommonKeywords.Take(10).ToList();
            // The largest count among the shown keywords is the 100% reference, so bars are scaled
            // relative to each other and not to any absolute total. Clamping it to at least 1
            // keeps the division below away from zero. For an empty list it is 1 and the loop does
            // not run.
            int maxCount = topKeywords.Count > 0 ? Math.Max(1, topKeywords.Max(k => k.Count)) : 1;

            for (int i = 0; i < topKeywords.Count; i++)
            {
                var keyword = topKeywords[i];
                // This is the count as a percentage of the largest. For example, 30 against a
                // maximum of 40 gives 75.
                double ratio = (double)keyword.Count / maxCount * 100;
                // The percentage is rounded and then clamped to the 18 to 100 range, so even rare
                // words get a bar wide enough to show their label. For example, 5 against 40 gives
                // 12.5, which Math.Round makes 12, and the floor then raises it to 18.
                double fillWidth = Math.Max(18, Math.Min(100, Math.Round(ratio)));
                // Because fillWidth is at most 100, this value is never negative. The two values
                // always add up to 100.
                double remainderWidth = Math.Max(0, 100 - fillWidth);

                // The row has a fixed 42-pixel column that holds the right-aligned count and a
                // star column that holds the bar, so every bar starts at the same x position.
                var row = new Grid { Margin = new Thickness(0, 4, 0, 4) };
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(42) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var countLabel = new TextBlock
                {
                    Text = keyword.Count.ToString(),
                    FontSize = 11.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#64748b")),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 8, 0)
                };
                Grid.SetColumn(countLabel, 0);

                var barBackground = new Border
                {
                    Height = 26,
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e6f7f5")),
                    CornerRadius = new CornerRadius(6),
                    ClipToBounds = true,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

                var barGrid = new Grid();
                // Both columns are star-sized, so the grid divides its width in the ratio
                // fillWidth to remainderWidth. With 75 and 25, the fill takes three quarters of
                // the track. When the remainder is 0, the second column takes no space.
                barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(fillWidth, GridUnitType.Star) });
                barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(remainderWidth, GridUnitType.Star) });

                var barFill = new Border
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#008779")),
                    CornerRadius = new CornerRadius(6),
                    Height = 26,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

                // The word is drawn inside the fill, not beside it. When the fill is narrow,
                // character-ellipsis trimming cuts the word instead of letting it overflow.
                var barText = new TextBlock
                {
                    Text = keyword.Word,
                    Foreground = Brushes.White,
                    FontSize = 11.5,
                    FontWeight = FontWeights.SemiBold,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(12, 0, 8, 0),
                    TextTrimming = TextTrimming.CharacterEllipsis
                };
                barFill.Child = barText;
                Grid.SetColumn(barFill, 0);
                barGrid.Children.Add(barFill);

                // The bar grid sits inside the light background Border, which is placed in column
                // 1 next to the count label.
                barBackground.Child = barGrid;
                Grid.SetColumn(barBackground, 1);

                row.Children.Add(countLabel);
                row.Children.Add(barBackground);
                // The hover helper gets the row, the fill and the track, so it can react to the
                // whole row while styling the bar parts.
                Services.AnimationHelper.AttachKeywordBarHover(row, barFill, barBackground);
                CommonKeywordsBarsPanel.Children.Add(row);
            }

            KeywordCloudWrapPanel.Children.Clear();
            // At most 45 chips are built. The order is the order of report.KeywordCloud.
            var cloudWords = report.KeywordCloud.Take(45).ToList();
            bool cloudDark = ThemeManager.Instance.IsDarkTheme;
            foreach (var item in cloudWords)
            {
                // Font size rises in tiers of count: 20 and above gives 19, 14 to 19 gives 15.5,
                // 10 to 13 gives 14, 7 to 9 gives 12.5, and anything lower gives 11.5. For
                // example, a count of 12 gives 14.0.
                double baseSize = item.Count >= 20 ? 19.0 : (item.Count >= 14 ? 15.5 : (item.Count >= 10 ? 14.0 : (item.Count >= 7 ? 12.5 : 11.5)));
                // Weight uses coarser tiers than size: 20 and above is ExtraBold, 10 to 19 is
                // Bold, and anything lower is SemiBold. A count of 8 is therefore SemiBold at
                // 12.5.
                var baseWeight = item.Count >= 20 ? FontWeights.ExtraBold : (item.Count >= 10 ? FontWeights.Bold : FontWeights.SemiBold);

                var chipBorder = new Border
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(cloudDark ? "#0b1e3b" : "#f8fafc")),
                    BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(cloudDark ? "#163761" : "#e2e8f0")),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(14),
                    Padding = new Thickness(10, 5, 10, 5),
                    Margin = new Thickness(3, 3, 4, 3)
                };

                var innerPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };

                innerPanel.Children.Add(new TextBlock
                {
                    Text = item.Word,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(cloudDark ? "#ffffff" : "#1c2f5a")),
                    FontSize = baseSize,
                    FontWeight = baseWeight,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 6, 0)
                });

                // The count badge sits to the right of the word and uses the theme's paired
                // background and text colours.
                var badgeNumber = new Border
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(cloudDark ? "#064e3b" : "#ccfbf1")),
                    CornerRadius = new CornerRadius(8),
                    Padding = new Thickness(5, 1, 5, 1),
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new TextBlock
                    {
                        Text = item.Count.ToString(),
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(cloudDark ? "#34d399" : "#0d9488")),
                        FontSize = 10,
                        FontWeight = FontWeights.Bold
                    }
                };
                innerPanel.Children.Add(badgeNumber);

                chipBorder.Child = innerPanel;
                // AttachChipHover gets only the outer border, so the whole chip, word and badge
                // together, is the hover target.
                Services.AnimationHelper.AttachChipHover(chipBorder);
                KeywordCloudWrapPanel.Children.Add(chipBorder);
            }

            // The matrix panel is cleared before the null and empty check, so rows from an earlier
            // report disappear even when the new report has no matrix.
            KeywordMatrixRowsPanel.Children.Clear();
            if (report.KeywordMatrix != null && report.KeywordMatrix.Count > 0)
            {
                bool matrixDark = ThemeManager.Instance.IsDarkTheme;
                foreach (var item in report.KeywordMatrix)
                {
                    var row = new Grid { Margin = new Thickness(0, 4, 0, 4) };
                    // There are seven columns: the keyword in a wider 2.4-star column, then six
                    // mark columns. The description column is slightly wider at 1.2 stars.
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.4, GridUnitType.Star) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    var wordText = new TextBlock
                    {
                        Text = item.Word,
                        FontSize = 12.5,
                        FontWeight = FontWeights.SemiBold,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(matrixDark ? "#ffffff" : "#1c2f5a")),
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(2, 6, 0, 6)
                    };
                    Grid.SetColumn(wordText, 0);
                    row.Children.Add(wordText);

                    // Each boolean flag becomes a mark from CreatePassFailMark. The order of the
                    // marks (title, description, H1, headings, body, URL) is fixed by the column
                    // indices 1 to 6 given to Grid.SetColumn.
                    var titleMark = CreatePassFailMark(item.InTitle);
                    Grid.SetColumn(titleMark, 1);
                    row.Children.Add(titleMark);

                    var descriptionMark = CreatePassFailMark(item.InDescription);
                    Grid.SetColumn(descriptionMark, 2);
                    row.Children.Add(descriptionMark);

                    var h1Mark = CreatePassFailMark(item.InH1);
                    Grid.SetColumn(h1Mark, 3);
                    row.Children.Add(h1Mark);

                    var headingsMark = CreatePassFailMark(item.InHeadings);
                    Grid.SetColumn(headingsMark, 4);
                    row.Children.Add(headingsMark);

                    var bodyMark = CreatePassFailMark(item.InBody);
                    Grid.SetColumn(bodyMark, 5);
                    row.Children.Add(bodyMark);

                    var urlMark = CreatePassFailMark(item.InUrl);
                    Grid.SetColumn(urlMark, 6);
                    row.Children.Add(urlMark);

                    // Only the bottom edge has thickness, which draws a single divider line under
                    // each row.
                    var rowBorder = new Border
                    {
                        BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(matrixDark ? "#163966" : "#e2e8f0")),
                        BorderThickness = new Thickness(0, 0, 0, 1),
                        Padding = new Thickness(4, 2, 4, 2),
                        Child = row
                    };
                    // The hover helper gets a base colour, a hover colour, a border colour and an
                    // accent colour, each chosen for the current theme. The base border colour is
                    // the same one used for rowBorder above.
                    Services.AnimationHelper.AttachTableRowHover(
                        rowBorder,
                        matrixDark ? "#071a35" : "#ffffff",
                        matrixDark ? "#0c2447" : "#f1f5f9",
                        matrixDark ? "#163966" : "#e2e8f0",
                        matrixDark ? "#38bdf8" : "#0284c7",
                        -1,
                        1);
                    KeywordMatrixRowsPanel.Children.Add(rowBorder);
                }
            }
            // The related list is cleared and then refilled from report.RelatedKeywords. A null
            // list leaves the panel empty, and each string, including empty ones, becomes its own
            // bold TextBlock.
            RelatedKeywordsPanel.Children.Clear();
            if (report.RelatedKeywords != null)
            {
                bool relatedDark = ThemeManager.Instance.IsDarkTheme;
                foreach (var item in report.RelatedKeywords)
                {
                    var textBlock = new TextBlock
                    {
                        Text = item,
                        FontSize = 12,
                        FontWeight = FontWeights.Bold,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(relatedDark ? "#ffffff" : "#1c2f5a")),
                        Margin = new Thickness(0, 0, 20, 8),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    RelatedKeywordsPanel.Children.Add(textBlock);
                }
            }
        }
    }
}
