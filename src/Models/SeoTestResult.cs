/*
 * Result models for the audit UI. SeoTestResult maps its Status and Severity strings to badge text
 * and color hex values through switch expressions. SeoGrade carries a labelled color set, and
 * CategoryScore picks colors from score bands.
 */
namespace Ultimate_SEO_Checker.Models
{
    public class SeoTestResult
    {
        public string Id { get; set; } = string.Empty;
        public string Category { get; set; } = "onpage"; // technical, local, content, onpage, performance, security, uiux
        public string Name { get; set; } = string.Empty;
        public string Severity { get; set; } = "medium"; // high, medium, low
        public string Status { get; set; } = "passed"; // passed, warning, failed, unable-to-check, not-applicable, info
        /// <summary>
        /// Nullable and starting at 100, so a result with no score assigned reads as full marks
        /// until something sets it.
        /// </summary>
        public int? Score { get; set; } = 100;
        public string Value { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Recommendation { get; set; } = string.Empty;
        public string Details { get; set; } = string.Empty;

        public string Dimension { get; set; } = string.Empty;

        /// <summary>
        /// Matches case-sensitively: "Passed" or any unlisted status falls through to INFO, as does
        /// "info" itself.
        /// </summary>
        public string StatusBadgeText => Status switch
        {
            "passed" => "PASSED",
            "warning" => "WARNING",
            "failed" => "FAILED",
            "unable-to-check" => "UNABLE TO CHECK",
            "not-applicable" => "NOT APPLICABLE",
            _ => "INFO"
        };

        /// <summary>
        /// Only the badge text separates not-applicable and info from unknown statuses; all three
        /// get the same slate colors here and in StatusBg and StatusBorder.
        /// </summary>
        public string StatusColor => Status switch
        {
            "passed" => "#16a34a",
            "warning" => "#d97706",
            "failed" => "#dc2626",
            "unable-to-check" => "#7c3aed",
            _ => "#64748b"
        };

        public string StatusBg => Status switch
        {
            "passed" => "#ecfdf5",
            "warning" => "#fffbeb",
            "failed" => "#fef2f2",
            "unable-to-check" => "#f5f3ff",
            _ => "#f1f5f9"
        };

        public string StatusBorder => Status switch
        {
            "passed" => "#bbf7d0",
            "warning" => "#fde68a",
            "failed" => "#fca5a5",
            "unable-to-check" => "#ddd6fe",
            _ => "#e2e8f0"
        };

        /// <summary>
        /// Anything but exactly "high" or "medium", including an empty string, displays as low
        /// impact.
        /// </summary>
        public string SeverityBadgeText => Severity switch
        {
            "high" => "HIGH IMPACT",
            "medium" => "MEDIUM IMPACT",
            _ => "LOW IMPACT"
        };

        public string SeverityColor => Severity switch
        {
            "high" => "#dc2626",
            "medium" => "#d97706",
            _ => "#2563eb"
        };

        public string SeverityBg => Severity switch
        {
            "high" => "#fef2f2",
            "medium" => "#fffbeb",
            _ => "#eff6ff"
        };
    }

    public class SeoGrade
    {
        public string Label { get; set; } = "Fair";
        public string Color { get; set; } = "#d97706";
        public string Background { get; set; } = "#fffbeb";
        public string Border { get; set; } = "#fde68a";
        /// <summary>
        /// The defaults describe the fair grade in the same amber that SeoTestResult uses for
        /// warnings.
        /// </summary>
        public string Key { get; set; } = "fair";
    }

    public class CategoryScore
    {
        public string Key { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public int Score { get; set; }
        public int Weight { get; set; }

        /// <summary>
        /// Bands are inclusive at their lower bound: 85 and 80 are green, 65 and 60 blue, 45 and 40
        /// amber, and 39 and below red, negatives included.
        /// </summary>
        public string ScoreColor => Score >= 60 ? (Score >= 80 ? "#16a34a" : "#2563eb") : (Score >= 40 ? "#d97706" : "#dc2626");
        public string ScoreBg => Score >= 60 ? (Score >= 80 ? "#ecfdf5" : "#eff6ff") : (Score >= 40 ? "#fffbeb" : "#fef2f2");
        public string ScoreBorder => Score >= 60 ? (Score >= 80 ? "#bbf7d0" : "#bfdbfe") : (Score >= 40 ? "#fde68a" : "#fca5a5");
    }
}
