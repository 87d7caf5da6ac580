using System.Windows.Media;

namespace Ultimate_SEO_Checker.Services
{
    /// <summary>
    /// Helper class providing consistent color coding for SEO audit scores and categories.
    /// Category 1 (0-60): Pure Red (#FF0000)
    /// Category 2 (61-70): Orange (#F97316)
    /// Category 3 (71-80): Blue (#38BDF8)
    /// Category 4 (81-100): Green (#10B981)
    /// </summary>
    public static class ScoreColorHelper
    {
        /// <summary>
        /// Gets the hex color string for a given SEO score.
        /// </summary>
        /// <param name="score">SEO score (0 to 100)</param>
        /// <returns>Hex color string (e.g. "#FF0000")</returns>
        public static string GetScoreColorHex(double score)
        {
            // Band edges are inclusive at the top, so a fractional score such as 60.5 falls into
            // the orange band. The doc comment's 61-70 ranges hold only for whole numbers.
            if (score <= 60) return "#ff0000";
            if (score <= 70) return "#f97316";
            if (score <= 80) return "#38bdf8";
            return "#10b981";
        }

        /// <summary>
        /// Gets the hex color string for a given SEO integer score.
        /// </summary>
        /// <param name="score">SEO score (0 to 100)</param>
        /// <returns>Hex color string</returns>
        public static string GetScoreColorHex(int score)
        {
            return GetScoreColorHex((double)score);
        }

        /// <summary>
        /// Gets the hex color string based on text score (e.g. "74/100").
        /// </summary>
        /// <param name="scoreText">Score string</param>
        /// <returns>Hex color string</returns>
        public static string GetScoreColorHex(string scoreText)
        {
            if (!string.IsNullOrWhiteSpace(scoreText))
            {
                var cleanText = scoreText.Trim();
                // Only the part before the first '/' is parsed, so "74/100" gives 74. Parsing uses
                // the current culture.
                if (cleanText.Contains("/"))
                {
                    cleanText = cleanText.Split('/')[0].Trim();
                }

                if (double.TryParse(cleanText, out double val))
                {
                    return GetScoreColorHex(val);
                }
            }
            // Empty or unparseable text gets the lowest band's red, the same as a score of 0.
            return "#ff0000";
        }

        /// <summary>
        /// Gets the hex color string for a given SEO score.
        /// Thresholds:
        /// - 0 to 60: Pure Red (#FF0000)
        /// - 61 to 70: Orange (#F97316)
        /// - 71 to 80: Blue (#38BDF8)
        /// - 81 to 100: Green (#10B981)
        /// </summary>
        public static string GetScoreColor(double score) => GetScoreColorHex(score);
        public static string GetScoreColor(int score) => GetScoreColorHex((double)score);
        public static string GetScoreColor(string scoreText) => GetScoreColorHex(scoreText);

        /// <summary>
        /// Gets the SolidColorBrush corresponding to an SEO score.
        /// </summary>
        public static SolidColorBrush GetScoreColorBrush(double score)
            => new SolidColorBrush((Color)ColorConverter.ConvertFromString(GetScoreColorHex(score))!);

        /// <summary>
        /// This goes through the double overload, so int and double scores always share one set of
        /// thresholds.
        /// </summary>
        public static SolidColorBrush GetScoreColorBrush(int score)
            => GetScoreColorBrush((double)score);

        /// <summary>
        /// This builds a fresh brush on every call; the brush is neither frozen nor shared.
        /// </summary>
        public static SolidColorBrush GetScoreColorBrush(string scoreText)
            => new SolidColorBrush((Color)ColorConverter.ConvertFromString(GetScoreColorHex(scoreText))!);

        /// <summary>
        /// Gets the hex color string for score backgrounds/lights.
        /// </summary>
        public static string GetScoreLightBgHex(double score, bool isDark = false)
        {
            // The same bands as GetScoreColorHex, with a separate tint for dark themes. Band edges
            // must be kept in step with it.
            if (score <= 60) return isDark ? "#2e1215" : "#fef2f2";
            if (score <= 70) return isDark ? "#2e1a0e" : "#fff7ed";
            if (score <= 80) return isDark ? "#0c2438" : "#f0f9ff";
            return isDark ? "#09291d" : "#ecfdf5";
        }

        public static string GetScoreLightBgHex(int score, bool isDark = false)
            => GetScoreLightBgHex((double)score, isDark);

        public static SolidColorBrush GetScoreLightBgBrush(double score, bool isDark = false)
            => new SolidColorBrush((Color)ColorConverter.ConvertFromString(GetScoreLightBgHex(score, isDark))!);

        public static SolidColorBrush GetScoreLightBgBrush(int score, bool isDark = false)
            => GetScoreLightBgBrush((double)score, isDark);

        /// <summary>
        /// Gets the hex color string for the lighter variant of a score color.
        /// </summary>
        public static string GetScoreLightColorHex(double score)
        {
            if (score <= 60) return "#f87171"; // Tailwind red-400
            if (score <= 70) return "#fb923c"; // Tailwind orange-400
            if (score <= 80) return "#7dd3fc"; // Tailwind sky-300
            return "#34d399";                   // Tailwind emerald-400
        }

        public static string GetScoreLightColorHex(int score)
            => GetScoreLightColorHex((double)score);

        /// <summary>
        /// This parses like GetScoreColorHex(string) and falls back to the lowest band's light red.
        /// </summary>
        public static string GetScoreLightColorHex(string scoreText)
        {
            if (!string.IsNullOrWhiteSpace(scoreText))
            {
                var cleanText = scoreText.Trim();
                if (cleanText.Contains("/"))
                {
                    cleanText = cleanText.Split('/')[0].Trim();
                }

                if (double.TryParse(cleanText, out double val))
                {
                    return GetScoreLightColorHex(val);
                }
            }
            return "#f87171";
        }

        public static Color GetScoreLightColor(double score)
            => (Color)ColorConverter.ConvertFromString(GetScoreLightColorHex(score))!;

        public static Color GetScoreLightColor(int score)
            => GetScoreLightColor((double)score);

        public static Color GetScoreLightColor(string scoreText)
            => (Color)ColorConverter.ConvertFromString(GetScoreLightColorHex(scoreText))!;

        /// <summary>
        /// The gradient runs diagonally from the band's main colour at the top-left to a darker
        /// shade of the same band at the bottom-right. It uses the same band edges as above.
        /// </summary>
        public static System.Windows.Media.Brush GetScoreIconBrush(double score)
        {
            string c = GetScoreColorHex(score);
            string c2;
            if (score <= 60) c2 = "#dc2626";
            else if (score <= 70) c2 = "#ea580c";
            else if (score <= 80) c2 = "#0284c7";
            else c2 = "#059669";

            var col = (Color)ColorConverter.ConvertFromString(c)!;
            var col2 = (Color)ColorConverter.ConvertFromString(c2)!;

            return new LinearGradientBrush
            {
                StartPoint = new System.Windows.Point(0, 0),
                EndPoint = new System.Windows.Point(1, 1),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop(col, 0.0),
                    new GradientStop(col2, 1.0)
                }
            };
        }

        public static System.Windows.Media.Brush GetScoreIconBrush(int score) => GetScoreIconBrush((double)score);
    }
}
