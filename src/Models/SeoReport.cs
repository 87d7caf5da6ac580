/*
 * Holds everything shown for one SEO analysis of a URL: the overall and category scores, status
 * counts, meta tags, headings, images, keywords, social tags, Core Web Vitals, request counts,
 * security headers, links and indexing, and E-E-A-T results. Almost all members are settable
 * properties that the report's producer fills in. Read-only members, such as the totals, lengths
 * and grade labels, are recomputed from those properties on every read. Static helpers map a score
 * to a label or colour string, so views can use them for any score. EeatCheckItem and
 * ImageAuditItem are the row types for the E-E-A-T check list and the image table.
 */
using System;
using System.Collections.Generic;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker.Models
{
    public class SeoReport
    {
        public string Url { get; set; } = string.Empty;
        /// <summary>
        /// Set at construction in UTC, and converted to local time only when FormattedDate is read.
        /// </summary>
        public DateTime Generated { get; set; } = DateTime.UtcNow;
        public int OverallScore { get; set; }
        public SeoGrade Grade { get; set; } = new SeoGrade();
        public List<CategoryScore> Categories { get; set; } = new List<CategoryScore>();
        public List<SeoTestResult> Tests { get; set; } = new List<SeoTestResult>();
        public List<SeoTestResult> PriorityFixes { get; set; } = new List<SeoTestResult>();

        // Pass/Attention split counts for tabs
        public int PassedCount { get; set; }
        public int WarningCount { get; set; }
        public int FailedCount { get; set; }
        public int UnableCount { get; set; }
        public int NaCount { get; set; }

        /// <summary>
        /// Both totals are recomputed on each read from counts that are set on their own, so they
        /// match Tests only if the producer keeps the counts in step. For example, 3 failed and 5
        /// warnings give an IssueCount of 8, and the unable and N/A tests are not counted as
        /// issues.
        /// </summary>
        public int TotalTestsCount => PassedCount + WarningCount + FailedCount + UnableCount + NaCount;
        public int IssueCount => FailedCount + WarningCount;

        // Meta details
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Counts UTF-16 characters, and gives 0 for the default empty strings. Title and
        /// Description must not be set to null, because these getters read .Length.
        /// </summary>
        public int TitleLength => Title.Length;
        public int DescriptionLength => Description.Length;
        public string Canonical { get; set; } = string.Empty;
        /// <summary>
        /// These start at HTTPS and status 200, so a report that never sets them reads as a secure,
        /// successful page.
        /// </summary>
        public bool IsHttps { get; set; } = true;
        public int StatusCode { get; set; } = 200;

        // Heading outline
        public int H1Count { get; set; }
        public int H2Count { get; set; }
        public int H3Count { get; set; }
        public int H4Count { get; set; }
        public int H5Count { get; set; }
        public int H6Count { get; set; }
        public List<string> HeadingOutline { get; set; } = new List<string>();

        // Image Audit
        public int TotalImages { get; set; }
        public int MissingAltImages { get; set; }
        public int MissingDimsImages { get; set; }
        public int ModernFormatImages { get; set; }
        public int ResponsiveImages { get; set; }
        public List<ImageAuditItem> ImageItems { get; set; } = new List<ImageAuditItem>();

        // Keywords
        public int WordCount { get; set; }
        public List<KeywordItem> KeywordMatrix { get; set; } = new List<KeywordItem>();
        public List<CommonKeywordBar> MostCommonKeywords { get; set; } = new List<CommonKeywordBar>();
        public List<KeywordCloudChip> KeywordCloud { get; set; } = new List<KeywordCloudChip>();
        public List<string> RelatedKeywords { get; set; } = new List<string>();
        public List<string> SchemasDetected { get; set; } = new List<string>();
        public List<SchemaBlockItem> SchemaBlocks { get; set; } = new List<SchemaBlockItem>();

        // Social tags
        public List<SocialTagItem> OpenGraphItems { get; set; } = new List<SocialTagItem>();
        public List<SocialTagItem> TwitterItems { get; set; } = new List<SocialTagItem>();

        // Competitors
        public List<CompetitorItem> Competitors { get; set; } = new List<CompetitorItem>();

        // Core Web Vitals
        public string LcpStatus { get; set; } = "Good";
        public string LcpValue { get; set; } = "1.8s";
        public string ClsStatus { get; set; } = "Good";
        public string ClsValue { get; set; } = "0.04";
        public string InpStatus { get; set; } = "Good";
        public string InpValue { get; set; } = "120ms";
        public string FcpValue { get; set; } = "1.2s";
        public string TtfbValue { get; set; } = "320ms";
        public string SpeedIndexValue { get; set; } = "2.1s";

        // Page Stats & Resources
        public int RequestHtmlCount { get; set; } = 1;
        public int RequestJsCount { get; set; }
        public int RequestCssCount { get; set; }
        public int RequestImagesCount { get; set; }
        public int RequestFontsCount { get; set; }
        public int RequestOtherCount { get; set; }
        public long HtmlSizeBytes { get; set; }
        public int DomElementCount { get; set; }
        public int ScriptCount { get; set; }
        public int StylesheetCount { get; set; }
        public string HttpProtocolVersion { get; set; } = "HTTP/1.1";
        /// <summary>
        /// Divides by 1024 and keeps one decimal place using the current culture, so 52,736 bytes
        /// gives "51.5 KB".
        /// </summary>
        public string FormattedHtmlSize => $"{HtmlSizeBytes / 1024.0:F1} KB";

        // Security Headers
        public bool HasHsts { get; set; }
        public bool HasCsp { get; set; }
        public bool HasXFrame { get; set; }
        public bool HasXContentType { get; set; }
        public string SslIssuer { get; set; } = string.Empty;
        public int SslDaysRemaining { get; set; }

        // Indexing & Links
        public int TotalLinks { get; set; }
        public int InternalLinks { get; set; }
        public int ExternalLinks { get; set; }
        public double TextToHtmlRatio { get; set; }
        public bool HasRobotsTxt { get; set; }
        public string RobotsTxtUrl { get; set; } = string.Empty;
        public bool HasSitemap { get; set; }
        public string SitemapUrl { get; set; } = string.Empty;
        public int SitemapUrlCount { get; set; }
        public int NotFoundStatusCode { get; set; } = 404;
        /// <summary>
        /// A numeric millisecond value, separate from the display string TtfbValue. Setting one
        /// does not update the other.
        /// </summary>
        public long TtfbMs { get; set; }

        // Mobile & HTTP Headers
        public bool HasViewport { get; set; }
        public string ContentEncoding { get; set; } = string.Empty;
        public string CacheControl { get; set; } = string.Empty;
        public string ETag { get; set; } = string.Empty;

        // -------- E-E-A-T dimensions (Experience · Expertise · Authoritativeness · Trustworthiness) --------
        public int EeatExperience { get; set; }
        public int EeatExpertise { get; set; }
        public int EeatAuthoritativeness { get; set; }
        public int EeatTrustworthiness { get; set; }

        /// <summary>
        /// Null means no composite has been set, and the getter then falls back to the average.
        /// </summary>
        private int? _eeatOverallScore;
        /// <summary>
        /// Composite E-E-A-T score — the explicitly set value when present,
        /// otherwise the average of the four dimension scores.
        /// </summary>
        public int EeatOverallScore
        {
            // Integer division truncates, so 85, 70, 62 and 91 give 308 / 4 = 77. Once a value is
            // set, the average is no longer used, because the setter cannot store null.
            get => _eeatOverallScore ?? (EeatExperience + EeatExpertise + EeatAuthoritativeness + EeatTrustworthiness) / 4;
            set => _eeatOverallScore = value;
        }

        public int EeatExpPassed { get; set; }
        /// <summary>
        /// With these default totals, EeatTotalSignals is 3 + 4 + 4 + 7 = 18 until the producer
        /// changes them.
        /// </summary>
        public int EeatExpTotal { get; set; } = 3;
        public int EeatExtPassed { get; set; }
        public int EeatExtTotal { get; set; } = 4;
        public int EeatAuthPassed { get; set; }
        public int EeatAuthTotal { get; set; } = 4;
        public int EeatTrustPassed { get; set; }
        public int EeatTrustTotal { get; set; } = 7;

        public int EeatTotalSignals => EeatExpTotal + EeatExtTotal + EeatAuthTotal + EeatTrustTotal;

        /// <summary>
        /// Each dimension's label and colour come from the same score through the static helpers,
        /// so the two always fall in the same band.
        /// </summary>
        public string EeatExpGradeLabel => GetDimGradeLabel(EeatExperience);
        public string EeatExpGradeColor => GetDimGradeColor(EeatExperience);

        public string EeatExtGradeLabel => GetDimGradeLabel(EeatExpertise);
        public string EeatExtGradeColor => GetDimGradeColor(EeatExpertise);

        public string EeatAuthGradeLabel => GetDimGradeLabel(EeatAuthoritativeness);
        public string EeatAuthGradeColor => GetDimGradeColor(EeatAuthoritativeness);

        public string EeatTrustGradeLabel => GetDimGradeLabel(EeatTrustworthiness);
        public string EeatTrustGradeColor => GetDimGradeColor(EeatTrustworthiness);

        public List<EeatCheckItem> EeatChecks { get; set; } = new List<EeatCheckItem>();
        public SeoGrade EeatGrade { get; set; } = new SeoGrade();

        // -------- Grade label / grade colour helpers --------
        // Grade thresholds: Strong (100-80), Good (79-60), Fair (59-40), Weak (39-0).
        public static string GetDimGradeLabel(int score)
        {
            // Only lower bounds are checked, top down, so the first one met wins. For example, 85
            // gives Strong, 60 gives Good and 59 gives Fair, while scores above 100 stay Strong
            // and negative scores give Weak.
            if (score >= 80) return "Strong";
            if (score >= 60) return "Good";
            if (score >= 40) return "Fair";
            return "Weak";
        }

        /// <summary>
        /// Uses the same bands as GetDimGradeLabel.
        /// </summary>
        public static string GetDimGradeColor(int score)
        {
            if (score >= 80) return "#059669";   // green
            if (score >= 60) return "#4f46e5";   // indigo
            if (score >= 40) return "#d97706";   // amber
            return "#dc2626";                    // red
        }

        /// <summary>
        /// Light background shade for each of the same four bands.
        /// </summary>
        public static string GetDimGradeBg(int score)
        {
            if (score >= 80) return "#ecfdf5";
            if (score >= 60) return "#eef2ff";
            if (score >= 40) return "#fffbeb";
            return "#fef2f2";
        }

        /// <summary>
        /// Border shade for each of the same four bands.
        /// </summary>
        public static string GetDimGradeBd(int score)
        {
            if (score >= 80) return "#a7f3d0";
            if (score >= 60) return "#c7d2fe";
            if (score >= 40) return "#fde68a";
            return "#fca5a5";
        }

        /// <summary>
        /// Uses inclusive upper bounds, unlike the dimension bands. So 60 gives red, 60.5 and 70
        /// give orange, 80 gives light blue and 80.1 gives green. A score of 60 is therefore red
        /// here but "Good" under GetDimGradeLabel.
        /// </summary>
        public static string GetScoreColorHex(double score)
        {
            if (score <= 60.0) return "#ff0000";
            if (score <= 70.0) return "#f97316";
            if (score <= 80.0) return "#38bdf8";
            return "#10b981";
        }

        /// <summary>
        /// Widens to double, so integer and fractional scores share the same bands.
        /// </summary>
        public static string GetScoreColorHex(int score)
        {
            return GetScoreColorHex((double)score);
        }

        /// <summary>
        /// Text scores go to ScoreColorHelper instead of the numeric overloads in this class.
        /// </summary>
        public static string GetScoreColorHex(string scoreText)
        {
            return ScoreColorHelper.GetScoreColorHex(scoreText);
        }

        /// <summary>
        /// The GetScoreColor overloads return exactly what the matching GetScoreColorHex overloads
        /// return.
        /// </summary>
        public static string GetScoreColor(double score)
        {
            return GetScoreColorHex(score);
        }

        public static string GetScoreColor(int score)
        {
            return GetScoreColorHex((double)score);
        }

        public static string GetScoreColor(string scoreText)
        {
            return ScoreColorHelper.GetScoreColorHex(scoreText);
        }

        /// <summary>
        /// Generated is kept in UTC and shown in local time, formatted with the current culture,
        /// so month names follow the user's locale.
        /// </summary>
        public string FormattedDate => Generated.ToLocalTime().ToString("MMMM dd, yyyy");
    }

    /// <summary>
    /// Has the same fields and defaults as JsEeatCheck, with a plain int Score and a default
    /// severity of "medium".
    /// </summary>
    public class EeatCheckItem
    {
        public string Id { get; set; } = string.Empty;
        public string Category { get; set; } = "eeat";
        public string Name { get; set; } = string.Empty;
        public string Severity { get; set; } = "medium";
        public string Status { get; set; } = "passed";
        public string Value { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Recommendation { get; set; } = string.Empty;
        public string Details { get; set; } = string.Empty;
        public int Score { get; set; }
        public string Dim { get; set; } = string.Empty;
    }

    /// <summary>
    /// HasAlt is worked out from the Alt text, so whitespace-only alt text counts as missing.
    /// HasDims, IsModern and IsResponsive are set from outside. All the Status* properties depend
    /// on HasAlt alone, so an image without dimensions still shows "Passed ✓".
    /// </summary>
    public class ImageAuditItem
    {
        public string Src { get; set; } = string.Empty;
        public string Alt { get; set; } = string.Empty;
        public string Width { get; set; } = "-";
        public string Height { get; set; } = "-";
        public string Format { get; set; } = "IMG";
        public bool HasAlt => !string.IsNullOrWhiteSpace(Alt);
        public bool HasDims { get; set; }
        public bool IsModern { get; set; }
        public bool IsResponsive { get; set; }

        public string StatusText => HasAlt ? "Passed ✓" : "Missing Alt ✕";
        public string StatusColor => HasAlt ? "#16a34a" : "#dc2626";
        public string StatusBg => HasAlt ? "#ecfdf5" : "#fef2f2";
        public string StatusBorder => HasAlt ? "#bbf7d0" : "#fca5a5";
        /// <summary>
        /// With the "-" defaults this reads "- × -".
        /// </summary>
        public string DimensionsText => Width + " × " + Height;
        public string ResponsiveText => IsResponsive ? "Yes (srcset)" : "Static";
        /// <summary>
        /// An image in WEBP format marked modern shows "WEBP (Modern ✓)", otherwise just "WEBP".
        /// </summary>
        public string ModernText => IsModern ? Format + " (Modern ✓)" : Format;
    }
}
