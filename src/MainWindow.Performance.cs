/*
 * Fills the performance section of the window from a SeoReport. Three metric cards (LCP, INP, CLS)
 * each get a value, a status colour, a badge and a hover effect. Six request-type counts then
 * drive a pie chart on a canvas, a legend and a list of horizontal bars. The pie canvas, legend
 * panel and bars panel are cleared before they are rebuilt, so a repeat call replaces their
 * earlier contents. Colours are hex strings turned into brushes with ColorConverter, and the
 * dark-theme flag is read from ThemeManager while rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Ultimate_SEO_Checker.Models;
using Path = System.Windows.Shapes.Path;

namespace Ultimate_SEO_Checker;

public partial class MainWindow : Window
{
    /// <summary>
    /// Writes one report into the named performance controls in order: metric cards, then pie, then
    /// legend, then bars.
    /// </summary>
    private void RenderPerformanceOverview(SeoReport report)
    {
        // When the report has no LCP value, a fixed approximate text is shown instead.
        PerfLcpValueText.Text = report.LcpValue ?? "~2.2s";
        // A missing status counts as Good, and trimming lets padded text still match the names
        // below.
        var lcpStatus = (report.LcpStatus ?? "Good").Trim();
        // "Good" or "Passed" in any case means good, and "Needs Work" or "Warning" means warning.
        // Any other string, including an empty one, falls through to poor. For example, " needs
        // work " trims and matches as a warning, giving orange and the NEEDS WORK badge.
        var lcpGood = lcpStatus.Equals("Good", StringComparison.OrdinalIgnoreCase) || lcpStatus.Equals("Passed", StringComparison.OrdinalIgnoreCase);
        var lcpWarn = lcpStatus.Equals("Needs Work", StringComparison.OrdinalIgnoreCase) || lcpStatus.Equals("Warning", StringComparison.OrdinalIgnoreCase);
        // Each status picks one entry from three parallel palettes: accent and badge text colour,
        // a lighter hover shade, and a pale badge background.
        var lcpColor = lcpGood ? "#16a34a" : lcpWarn ? "#ea580c" : "#dc2626";
        var lcpHoverColor = lcpGood ? "#10b981" : lcpWarn ? "#f59e0b" : "#ef4444";
        var lcpBadgeBg = lcpGood ? "#dcfce7" : lcpWarn ? "#ffedd5" : "#fee2e2";
        var lcpBadgeTxt = lcpGood ? "GOOD" : lcpWarn ? "NEEDS WORK" : "POOR";
        PerfLcpAccent.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(lcpColor));
        PerfLcpBadgeBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(lcpBadgeBg));
        PerfLcpBadgeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(lcpColor));
        PerfLcpBadgeText.Text = lcpBadgeTxt;
        // The hover effect is attached only when the card element exists.
        if (PerfLcpCard is not null)
        {
            // In the dark theme the helper's normal background argument gets the lighter shade; in
            // the light theme it gets the main status colour.
            Services.AnimationHelper.AttachCardHover(PerfLcpCard,
                liftY: -3.0, hoverScale: 1.0,
                normalBgDarkHex: Services.ThemeManager.Instance.IsDarkTheme ? lcpHoverColor : lcpColor,
                hoverBorderHex: null,
                normalBorderHex: lcpColor);
        }

        // INP repeats the LCP mapping with its own fallback text and its own set of controls.
        PerfInpValueText.Text = report.InpValue ?? "~189ms";
        var inpStatus = (report.InpStatus ?? "Good").Trim();
        var inpGood = inpStatus.Equals("Good", StringComparison.OrdinalIgnoreCase) || inpStatus.Equals("Passed", StringComparison.OrdinalIgnoreCase);
        var inpWarn = inpStatus.Equals("Needs Work", StringComparison.OrdinalIgnoreCase) || inpStatus.Equals("Warning", StringComparison.OrdinalIgnoreCase);
        var inpColor = inpGood ? "#16a34a" : inpWarn ? "#ea580c" : "#dc2626";
        var inpHoverColor = inpGood ? "#10b981" : inpWarn ? "#f59e0b" : "#ef4444";
        var inpBadgeBg = inpGood ? "#dcfce7" : inpWarn ? "#ffedd5" : "#fee2e2";
        var inpBadgeTxt = inpGood ? "GOOD" : inpWarn ? "NEEDS WORK" : "POOR";
        PerfInpAccent.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(inpColor));
        PerfInpBadgeBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(inpBadgeBg));
        PerfInpBadgeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(inpColor));
        PerfInpBadgeText.Text = inpBadgeTxt;
        if (PerfInpCard is not null)
        {
            Services.AnimationHelper.AttachCardHover(PerfInpCard,
                liftY: -3.0, hoverScale: 1.0,
                normalBgDarkHex: Services.ThemeManager.Instance.IsDarkTheme ? inpHoverColor : inpColor,
                hoverBorderHex: null,
                normalBorderHex: inpColor);
        }

        // CLS repeats the same mapping once more for its card.
        PerfClsValueText.Text = report.ClsValue ?? "~0.07";
        var clsStatus = (report.ClsStatus ?? "Good").Trim();
        var clsGood = clsStatus.Equals("Good", StringComparison.OrdinalIgnoreCase) || clsStatus.Equals("Passed", StringComparison.OrdinalIgnoreCase);
        var clsWarn = clsStatus.Equals("Needs Work", StringComparison.OrdinalIgnoreCase) || clsStatus.Equals("Warning", StringComparison.OrdinalIgnoreCase);
        var clsColor = clsGood ? "#16a34a" : clsWarn ? "#ea580c" : "#dc2626";
        var clsHoverColor = clsGood ? "#10b981" : clsWarn ? "#f59e0b" : "#ef4444";
        var clsBadgeBg = clsGood ? "#dcfce7" : clsWarn ? "#ffedd5" : "#fee2e2";
        var clsBadgeTxt = clsGood ? "GOOD" : clsWarn ? "NEEDS WORK" : "POOR";
        PerfClsAccent.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(clsColor));
        PerfClsBadgeBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(clsBadgeBg));
        PerfClsBadgeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(clsColor));
        PerfClsBadgeText.Text = clsBadgeTxt;
        if (PerfClsCard is not null)
        {
            Services.AnimationHelper.AttachCardHover(PerfClsCard,
                liftY: -3.0, hoverScale: 1.0,
                normalBgDarkHex: Services.ThemeManager.Instance.IsDarkTheme ? clsHoverColor : clsColor,
                hoverBorderHex: null,
                normalBorderHex: clsColor);
        }

        // The six request types in fixed display order, each with a label, count and colour.
        // Counts are clamped at zero so a negative value cannot shrink the pie or draw a negative
        // bar.
        var reqItems = new[]
        {
            (Key: "html", Label: "HTML", Count: Math.Max(0, report.RequestHtmlCount), HexColor: "#0d9488"),
            (Key: "js", Label: "JS", Count: Math.Max(0, report.RequestJsCount), HexColor: "#4f46e5"),
            (Key: "css", Label: "CSS", Count: Math.Max(0, report.RequestCssCount), HexColor: "#d97706"),
            (Key: "images", Label: "IMAGES", Count: Math.Max(0, report.RequestImagesCount), HexColor: "#dc2626"),
            (Key: "fonts", Label: "FONTS", Count: Math.Max(0, report.RequestFontsCount), HexColor: "#16a34a"),
            (Key: "other", Label: "OTHER", Count: Math.Max(0, report.RequestOtherCount), HexColor: "#64748b")
        };

        // The sum is the denominator for each slice's share of the circle; it is lifted to 1 when
        // every count is zero.
        var totalRequests = reqItems.Sum(i => i.Count);
        if (totalRequests == 0) totalRequests = 1;
        // The largest count defines a full-length bar, with a floor of 1.
        var maxRequestItemCount = Math.Max(1, reqItems.Max(i => i.Count));

        // 1. Render Pie Chart on Canvas
        PerfPieCanvas.Children.Clear();
        // The centre is at (65,65) with radius 56, so the disc spans 9 to 121 on each axis of the
        // canvas.
        double cx = 65, cy = 65, R = 56;
        // Only types with a positive count become pie slices.
        var items = reqItems.Where(i => i.Count > 0).ToList();
        if (items.Count == 0)
        {
            // With no requests at all, a plain grey disc stands in for the chart.
            var circle = new Ellipse { Width = R * 2, Height = R * 2, Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e2e8f0")) };
            Canvas.SetLeft(circle, cx - R);
            Canvas.SetTop(circle, cy - R);
            PerfPieCanvas.Children.Add(circle);
        }
        else if (items.Count == 1)
        {
            // A single type fills the whole disc. A wedge of the full 2π would start and end its
            // arc on the same point, and such an arc draws nothing.
            var circle = new Ellipse { Width = R * 2, Height = R * 2, Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(items[0].HexColor)) };
            Canvas.SetLeft(circle, cx - R);
            Canvas.SetTop(circle, cy - R);
            PerfPieCanvas.Children.Add(circle);
        }
        else
        {
            // The slices are collected so they can be animated together once all are on the
            // canvas.
            var paths = new List<Path>();
            // Starting at −π/2 puts the first slice at the top, because screen y grows downward.
            // Increasing angles then run clockwise, matching the arc direction below.
            double startAngle = -Math.PI / 2;
            foreach (var item in items)
            {
                // Each slice's angle is its share of the total. For 3 JS and 1 CSS request the
                // total is 4, so JS sweeps 1.5π and CSS sweeps 0.5π. Zero counts were filtered
                // out, so the sweeps add up to 2π.
                double sweep = (item.Count / (double)totalRequests) * (2 * Math.PI);
                double endAngle = startAngle + sweep;
                // The start and end points lie on the rim at the slice's bounding angles.
                double x1 = cx + R * Math.Cos(startAngle), y1 = cy + R * Math.Sin(startAngle);
                double x2 = cx + R * Math.Cos(endAngle), y2 = cy + R * Math.Sin(endAngle);
                // Two arcs join any two rim points; IsLargeArc picks the longer one for sweeps
                // over π, such as the 1.5π JS slice.
                bool large = sweep > Math.PI;
                
                // The figure runs from the centre out to the rim, along the arc, and closes back
                // to the centre, forming a filled wedge.
                var figure = new PathFigure
                {
                    StartPoint = new Point(cx, cy),
                    IsClosed = true,
                    IsFilled = true
                };
                figure.Segments.Add(new LineSegment(new Point(x1, y1), true));
                figure.Segments.Add(new ArcSegment
                {
                    Point = new Point(x2, y2),
                    Size = new Size(R, R),
                    IsLargeArc = large,
                    SweepDirection = SweepDirection.Clockwise
                });
                var geom = new PathGeometry();
                geom.Figures.Add(figure);
                var path = new Path
                {
                    Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.HexColor)),
                    Data = geom
                };
                PerfPieCanvas.Children.Add(path);
                paths.Add(path);
                // The next slice begins where this one ended, so the slices tile the circle with
                // no gaps.
                startAngle = endAngle;
            }
            if (paths.Count > 0)
            {
                // Only the multi-slice chart is animated; the single-colour and empty discs appear
                // as they are.
                Services.AnimationHelper.AnimatePieChart(paths, new Point(cx, cy), 0.65);
            }
        }

        // 2. Render Pie Legend (110px width list)
        PerfPieLegendPanel.Children.Clear();
        // Unlike the pie, the legend lists all six types, including those with a zero count.
        foreach (var item in reqItems)
        {
            // Fixed-width rows with a star column for dot and label and an auto column for the
            // count, so counts line up on the right.
            var row = new Grid
            {
                Margin = new Thickness(0, 3.5, 0, 3.5),
                Width = 110
            };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            
            var leftPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            var dot = new Border
            {
                Width = 8, Height = 8,
                CornerRadius = new CornerRadius(2),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.HexColor)),
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            var lbl = new TextBlock
            {
                Text = item.Label,
                FontSize = 11.5,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#94a3b8")),
                VerticalAlignment = VerticalAlignment.Center
            };
            leftPanel.Children.Add(dot);
            leftPanel.Children.Add(lbl);
            Grid.SetColumn(leftPanel, 0);
            
            var valTxt = new TextBlock
            {
                Text = item.Count.ToString(),
                FontSize = 11.5,
                FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#94a3b8")),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(valTxt, 1);
            
            row.Children.Add(leftPanel);
            row.Children.Add(valTxt);
            PerfPieLegendPanel.Children.Add(row);
        }

        // 3. Render Requests Breakdown List (bars)
        PerfRequestsBarsPanel.Children.Clear();
        // The theme is read once here and decides every label, track and count colour in the bars
        // list.
        bool isDarkTheme = Services.ThemeManager.Instance.IsDarkTheme;
        foreach (var item in reqItems)
        {
            var row = new Grid { Margin = new Thickness(0, 4.5, 0, 4.5) };
            // Three columns: a 55-pixel label, a bar taking the remaining width, and a 32-pixel
            // count.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
            
            var keyTxt = new TextBlock
            {
                Text = item.Label,
                FontSize = 11.0,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDarkTheme ? "#cbd5e1" : "#94a3b8")),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(keyTxt, 0);
            
            // Sleek bar track background
            var barTrack = new Border
            {
                Height = 10,
                CornerRadius = new CornerRadius(5),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDarkTheme ? "#072144" : "#f1f5f9")),
                ClipToBounds = true,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 10, 0)
            };
            var barGrid = new Grid();
            // The fill percentage is relative to the largest count, not the total. With a maximum
            // of 40, a count of 10 gives 25. A count of 1 against 200 rounds to 0 and is raised to
            // 2, so a small non-zero count still shows. A count of zero gives 0, and values are
            // capped at 100.
            double starValue = item.Count > 0 ? Math.Max(2.0, Math.Min(100.0, Math.Round(((double)item.Count / maxRequestItemCount) * 100.0))) : 0.0;
            // The empty column takes the rest of 100, so the two star widths split the track in
            // proportion, 25 to 75 in the example above.
            double emptyValue = Math.Max(0.0, 100.0 - starValue);
            barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(starValue, GridUnitType.Star) });
            barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(emptyValue, GridUnitType.Star) });
            
            // The coloured fill is added only for a positive count; zero rows show just the track.
            if (item.Count > 0)
            {
                var active = new Border
                {
                    Height = 10,
                    CornerRadius = new CornerRadius(5),
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.HexColor)),
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
                Grid.SetColumn(active, 0);
                barGrid.Children.Add(active);
            }
            barTrack.Child = barGrid;
            Grid.SetColumn(barTrack, 1);
            
            // The count text sits right-aligned in the fixed last column, with a colour chosen by
            // theme.
            var valTxt = new TextBlock
            {
                Text = item.Count.ToString(),
                FontSize = 11.0,
                FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isDarkTheme ? "#94a3b8" : "#64748b")),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(valTxt, 2);
            
            row.Children.Add(keyTxt);
            row.Children.Add(barTrack);
            row.Children.Add(valTxt);
            
            PerfRequestsBarsPanel.Children.Add(row);
        }
    }
}
