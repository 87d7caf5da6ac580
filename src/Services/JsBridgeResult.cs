/*
 * Describes the JSON result of a page analysis, deserialized with System.Text.Json into
 * JsBridgeResult and its nested section types. Properties without a JsonPropertyName attribute
 * bind by their C# names, under whatever naming and case options the serializer is given.
 * Properties typed as nullable stay null when the JSON omits their section. Defaults on the item
 * types fill in when individual keys are missing. The shapes closely follow SeoReport's fields,
 * such as the five status counts, the E-E-A-T check fields and the request breakdown.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Ultimate_SEO_Checker.Services
{
    public class JsBridgeResult
    {
        public int OverallScore { get; set; }

        /// <summary>
        /// Categories, Counts and Tests have no initializer, so they stay null when the JSON lacks
        /// them, even though they are not marked nullable. Readers must check them before use.
        /// </summary>
        public JsCategoryScores Categories { get; set; }

        public JsCounts Counts { get; set; }

        public List<JsTestItem> Tests { get; set; }

        public List<JsEeatCheck>? EeatChecks { get; set; }

        public JsEeatScores? EeatScores { get; set; }

        /// <summary>
        /// Null when the key is absent or null, which lets a reader tell "not sent" apart from a
        /// real score of 0.
        /// </summary>
        public int? EeatComposite { get; set; }

        public List<string>? HeadingOutline { get; set; }

        public List<JsImageAuditItem>? ImageAudit { get; set; }

        public List<JsKeywordUsageItem>? KeywordUsageTable { get; set; }

        public List<JsKeywordFreqItem>? KeywordFreq { get; set; }

        public List<string>? RelatedKeywords { get; set; }

        /// <summary>
        /// Typed as object, so System.Text.Json turns each block into a JsonElement holding its raw
        /// JSON.
        /// </summary>
        public List<object>? SchemaBlocks { get; set; }

        public JsOpenGraph? Og { get; set; }

        public JsTwitter? Tw { get; set; }

        public JsRequestBreakdown? RequestBreakdown { get; set; }

        /// <summary>
        /// Empty when the key is missing, but null when the JSON sends an explicit null.
        /// </summary>
        public string? Url { get; set; } = string.Empty;
    }

    public class JsRequestBreakdown
    {
        /// <summary>
        /// Defaults to 1 rather than 0, the same as SeoReport.RequestHtmlCount.
        /// </summary>
        public int Html { get; set; } = 1;

        public int Js { get; set; }

        public int Css { get; set; }

        public int Images { get; set; }

        public int Fonts { get; set; }

        public int Other { get; set; }
    }

    public class JsCategoryScores
    {
        public int Onpage { get; set; }

        public int Technical { get; set; }

        public int Performance { get; set; }

        public int Security { get; set; }

        public int Mobile { get; set; }

        public int Advanced { get; set; }

        public int Eeat { get; set; }
    }

    public class JsCounts
    {
        public int Passed { get; set; }

        public int Warning { get; set; }

        public int Failed { get; set; }

        public int Unable { get; set; }

        public int Na { get; set; }
    }

    public class JsTestItem
    {
        public string Id { get; set; } = string.Empty;

        public string Category { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Tests default to "low" severity, whereas JsEeatCheck defaults to "medium".
        /// </summary>
        public string Severity { get; set; } = "low";

        public string Status { get; set; } = "passed";

        public string Value { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string Recommendation { get; set; } = string.Empty;

        public string Details { get; set; } = string.Empty;

        /// <summary>
        /// The JSON key carries a leading underscore, so it must be mapped explicitly.
        /// </summary>
        [JsonPropertyName("_dim")]
        public string Dim { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so a test without a score stays null. JsEeatCheck.Score is a plain int that
        /// becomes 0 instead.
        /// </summary>
        public int? Score { get; set; }
    }

    public class JsEeatCheck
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

        [JsonPropertyName("_dim")]
        public string Dim { get; set; } = string.Empty;
    }

    public class JsEeatScores
    {
        public int Experience { get; set; }

        public int Expertise { get; set; }

        public int Authoritativeness { get; set; }

        public int Trustworthiness { get; set; }
    }

    public class JsImageAuditItem
    {
        public string Src { get; set; } = string.Empty;

        /// <summary>
        /// Alt may be null while Src defaults to empty. HasAlt arrives as its own flag here,
        /// whereas ImageAuditItem works it out from the alt text.
        /// </summary>
        public string? Alt { get; set; }

        public string Width { get; set; } = "-";

        public string Height { get; set; } = "-";

        public string Format { get; set; } = "IMG";

        public bool HasAlt { get; set; }

        public bool Srcset { get; set; }

        public bool HasPicture { get; set; }

        public bool Modern { get; set; }

        public bool HasDims { get; set; }
    }

    /// <summary>
    /// Marks, per keyword, whether it appears in the title, the description, the H1, other
    /// headings, the body text and the URL.
    /// </summary>
    public class JsKeywordUsageItem
    {
        public string Word { get; set; } = string.Empty;

        public bool Title { get; set; }

        public bool Description { get; set; }

        public bool H1 { get; set; }

        public bool Headings { get; set; }

        public bool Body { get; set; }

        public bool Url { get; set; }
    }

    public class JsKeywordFreqItem
    {
        public string Word { get; set; } = string.Empty;

        public int Count { get; set; }
    }

    /// <summary>Open Graph tag values.</summary>
    public class JsOpenGraph
    {
        /// <summary>
        /// Each key keeps the "og:" prefix of the meta property name, so an object keyed by tag
        /// name binds directly. Tags that are not present stay null.
        /// </summary>
        [JsonPropertyName("og:title")]
        public string? OgTitle { get; set; }

        [JsonPropertyName("og:description")]
        public string? OgDescription { get; set; }

        [JsonPropertyName("og:url")]
        public string? OgUrl { get; set; }

        [JsonPropertyName("og:type")]
        public string? OgType { get; set; }

        [JsonPropertyName("og:site_name")]
        public string? OgSiteName { get; set; }

        [JsonPropertyName("og:image")]
        public string? OgImage { get; set; }

        [JsonPropertyName("og:locale")]
        public string? OgLocale { get; set; }
    }

    /// <summary>Twitter Card tag values.</summary>
    public class JsTwitter
    {
        /// <summary>
        /// Keys keep the "twitter:" prefix of the meta tag name, and absent tags stay null.
        /// </summary>
        [JsonPropertyName("twitter:card")]
        public string? TwitterCard { get; set; }

        [JsonPropertyName("twitter:title")]
        public string? TwitterTitle { get; set; }

        [JsonPropertyName("twitter:description")]
        public string? TwitterDescription { get; set; }

        [JsonPropertyName("twitter:image")]
        public string? TwitterImage { get; set; }

        [JsonPropertyName("twitter:site")]
        public string? TwitterSite { get; set; }

        [JsonPropertyName("twitter:creator")]
        public string? TwitterCreator { get; set; }
    }
}
