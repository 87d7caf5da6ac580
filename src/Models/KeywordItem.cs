/*
 * Row models for keyword analysis views. KeywordItem turns six placement flags into a check or
 * cross symbol with a green or red color, while the bar and chip classes just carry word counts.
 */
namespace Ultimate_SEO_Checker.Models
{
    public class KeywordItem
    {
        public string Word { get; set; } = string.Empty;
        public int Count { get; set; }
        public double Density { get; set; }
        public bool InTitle { get; set; }
        public bool InDescription { get; set; }
        public bool InH1 { get; set; }
        public bool InHeadings { get; set; }
        /// <summary>
        /// Starts true, unlike the other placement flags, so a keyword shows as found in the body
        /// unless it is cleared.
        /// </summary>
        public bool InBody { get; set; } = true;
        public bool InUrl { get; set; }

        public string TitleSymbol => InTitle ? "✓" : "✗";
        public string TitleColor => InTitle ? "#16a34a" : "#dc2626";

        public string DescSymbol => InDescription ? "✓" : "✗";
        public string DescColor => InDescription ? "#16a34a" : "#dc2626";

        public string H1Symbol => InH1 ? "✓" : "✗";
        public string H1Color => InH1 ? "#16a34a" : "#dc2626";

        public string HeadingsSymbol => InHeadings ? "✓" : "✗";
        public string HeadingsColor => InHeadings ? "#16a34a" : "#dc2626";

        public string BodySymbol => InBody ? "✓" : "✗";
        public string BodyColor => InBody ? "#16a34a" : "#dc2626";

        public string UrlSymbol => InUrl ? "✓" : "✗";
        public string UrlColor => InUrl ? "#16a34a" : "#dc2626";
    }

    public class CommonKeywordBar
    {
        public int Rank { get; set; }
        public string Word { get; set; } = string.Empty;
        public int Count { get; set; }
        /// <summary>
        /// Stored as a double; nothing here ties it to Count, so whoever fills the bar sets both.
        /// </summary>
        public double Percentage { get; set; }
    }

    public class KeywordCloudChip
    {
        public string Word { get; set; } = string.Empty;
        public int Count { get; set; }
    }
}
