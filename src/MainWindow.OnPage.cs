using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Lists the report's Open Graph and Twitter tags, one row each: tag name, declared value
        /// and a declared/missing pill. Both panels are cleared first, so a re-render replaces them.
        /// </summary>
        private void RenderSocialMediaTags(SeoReport report)
        {
            OpenGraphListPanel.Children.Clear();
            TwitterListPanel.Children.Clear();
            foreach (var (panel, items) in new[] { (OpenGraphListPanel, report.OpenGraphItems), (TwitterListPanel, report.TwitterItems) })
            {
                foreach (var item in items)
                {
                    var row = new Grid { Margin = new Thickness(0, 4, 0, 4) };
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(130) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    var name = new TextBlock { Text = item.Tag, FontWeight = FontWeights.SemiBold, Foreground = (Brush)FindResource("ThemeTextPrimaryBrush"), VerticalAlignment = VerticalAlignment.Center };
                    // A missing tag shows a dash rather than the "MISSING" marker the engine may store.
                    var value = new TextBlock { Text = item.IsPresent ? item.Value : "—", Foreground = (Brush)FindResource("ThemeTextSecondaryBrush"), TextTrimming = TextTrimming.CharacterEllipsis, ToolTip = item.Value, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
                    var pill = CreateStatusPill(item.StatusText, item.StatusColor, item.StatusBg, item.StatusBorder);
                    Grid.SetColumn(value, 1);
                    Grid.SetColumn(pill, 2);
                    row.Children.Add(name);
                    row.Children.Add(value);
                    row.Children.Add(pill);
                    panel.Children.Add(row);
                }
            }
        }

        /// <summary>
        /// Fills the H1-H6 counts, the indented heading outline and the H1 badge. Exactly one H1
        /// is rated good; none or several are flagged.
        /// </summary>
        private void RenderHeadingHierarchy(SeoReport report)
        {
            H1CountText.Text = report.H1Count.ToString();
            H2CountText.Text = report.H2Count.ToString();
            H3CountText.Text = report.H3Count.ToString();
            H4CountText.Text = report.H4Count.ToString();
            H5CountText.Text = report.H5Count.ToString();
            H6CountText.Text = report.H6Count.ToString();

            // Entries start with a tag such as "<H3>"; each level below H1 is indented two spaces.
            HeadingOutlineBox.Text = report.HeadingOutline.Count == 0
                ? "No headings found on this page."
                : string.Join(Environment.NewLine, report.HeadingOutline.Select(h =>
                    h.Length > 3 && h[0] == '<' && h[2] >= '1' && h[2] <= '6' ? new string(' ', (h[2] - '1') * 2) + h : h));

            bool dark = ThemeManager.Instance.IsDarkTheme;
            bool singleH1 = report.H1Count == 1;
            HeadingH1StatusText.Text = singleH1 ? "Single H1 ✓" : (report.H1Count == 0 ? "Missing H1 ✕" : $"{report.H1Count} H1 tags ⚠");
            HeadingH1StatusText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(singleH1 ? (dark ? "#34d399" : "#16a34a") : (dark ? "#fbbf24" : "#d97706")));
            HeadingH1StatusBadge.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(singleH1 ? (dark ? "#062e26" : "#ecfdf5") : (dark ? "#2b2008" : "#fffbeb")));
            HeadingH1StatusBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(singleH1 ? (dark ? "#0d5f4e" : "#bbf7d0") : (dark ? "#78490a" : "#fde68a")));
        }

        /// <summary>
        /// Fills the image stat tiles and rebuilds one row per image: source, alt text, size,
        /// format, responsiveness and alt status. The column order matches the table header.
        /// </summary>
        private void RenderImageAuditTable(SeoReport report)
        {
            bool dark = ThemeManager.Instance.IsDarkTheme;
            Brush ThemeBrush(string darkHex, string lightHex) => new SolidColorBrush((Color)ColorConverter.ConvertFromString(dark ? darkHex : lightHex));

            int missing = report.MissingAltImages;
            ImageStatTotalNum.Text = report.TotalImages.ToString();
            ImageStatMissingText.Text = $"{missing} missing alt";
            ImageStatResponsiveRatio.Text = $"{report.ResponsiveImages}/{report.TotalImages}";
            ImageStatResponsiveLabel.Text = "Responsive";
            ImageStatModernRatio.Text = $"{report.ModernFormatImages}/{report.TotalImages}";
            ImageStatModernLabel.Text = "Modern format";
            ImageAuditStatusText.Text = missing == 0 ? "All alt texts set ✓" : $"{missing} missing alt ✕";

            // Badge and missing tile turn green when every image has alt text and red otherwise;
            // the responsive and modern tiles keep their theme colours.
            ImageAuditStatusBadge.Background = ImageStatMissingBorder.Background = missing == 0 ? ThemeBrush("#062e26", "#ecfdf5") : ThemeBrush("#331018", "#fef2f2");
            ImageAuditStatusBadge.BorderBrush = ImageStatMissingBorder.BorderBrush = missing == 0 ? ThemeBrush("#0d5f4e", "#bbf7d0") : ThemeBrush("#7f1d1d", "#fca5a5");
            ImageAuditStatusText.Foreground = ImageStatMissingText.Foreground = missing == 0 ? ThemeBrush("#34d399", "#16a34a") : ThemeBrush("#f87171", "#dc2626");
            ImageStatResponsiveBorder.Background = ThemeBrush("#082c2e", "#f0fdfa");
            ImageStatResponsiveBorder.BorderBrush = ThemeBrush("#0f595c", "#99f6e4");
            ImageStatResponsiveRatio.Foreground = ImageStatResponsiveLabel.Foreground = ThemeBrush("#2dd4bf", "#0d9488");
            ImageStatModernBorder.Background = ThemeBrush("#0a2246", "#e8eef6");
            ImageStatModernBorder.BorderBrush = ThemeBrush("#163a69", "#c2d4ea");
            ImageStatModernRatio.Foreground = ImageStatModernLabel.Foreground = ThemeBrush("#38bdf8", "#0b2243");

            ImageAuditRowsPanel.Children.Clear();
            foreach (var img in report.ImageItems)
            {
                var row = new Grid { Margin = new Thickness(0, 3, 0, 3) };
                foreach (double w in ImageAuditColumnWidths)
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(w, GridUnitType.Star) });
                string[] cells = { img.Src, img.HasAlt ? img.Alt : "—", img.DimensionsText, img.ModernText, img.ResponsiveText };
                for (int i = 0; i < cells.Length; i++)
                {
                    var cell = new TextBlock { Text = cells[i], ToolTip = cells[i], TextTrimming = TextTrimming.CharacterEllipsis, Foreground = (Brush)FindResource(i == 0 ? "ThemeTextPrimaryBrush" : "ThemeTextSecondaryBrush"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) };
                    Grid.SetColumn(cell, i);
                    row.Children.Add(cell);
                }
                var pill = CreateStatusPill(img.StatusText, img.StatusColor, img.StatusBg, img.StatusBorder);
                Grid.SetColumn(pill, cells.Length);
                row.Children.Add(pill);
                ImageAuditRowsPanel.Children.Add(row);
            }
        }

        /// <summary>
        /// Star widths of the image table's columns (image, alt, size, format, responsive,
        /// status), shared by the rows and the header above them.
        /// </summary>
        private static readonly double[] ImageAuditColumnWidths = { 2.4, 1.8, 1, 1.2, 1, 1.2 };

        /// <summary>
        /// A small rounded status pill in the given text, background and border colours.
        /// </summary>
        private static Border CreateStatusPill(string text, string fgHex, string bgHex, string borderHex)
        {
            return new Border
            {
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(bgHex)),
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(borderHex)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(8, 2, 8, 2),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock
                {
                    Text = text,
                    FontSize = 11,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(fgHex))
                }
            };
        }
    }
}
