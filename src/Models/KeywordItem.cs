namespace Ultimate_SEO_Checker.Models
{
    /// <summary>
    /// One keyword's counts and where it appears. The Symbol/Color pairs turn each flag into a
    /// check or cross and a green or red hex color for display.
    /// </summary>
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
        /// Defaults to true, so a keyword counts as found in the body unless a caller clears the
        /// flag.
        /// </summary>
        public bool InBody { get; set; } = true;
        public bool InUrl { get; set; }

        public string TitleSymbol => !this.InTitle ? "✗" : "✓";
        public string TitleColor => !this.InTitle ? "#dc2626" : "#16a34a";

        public string DescSymbol => !this.InDescription ? "✗" : "✓";
        public string DescColor => !this.InDescription ? "#dc2626" : "#16a34a";

        public string H1Symbol => !this.InH1 ? "✗" : "✓";
        public string H1Color => !this.InH1 ? "#dc2626" : "#16a34a";

        public string HeadingsSymbol => !this.InHeadings ? "✗" : "✓";
        public string HeadingsColor => !this.InHeadings ? "#dc2626" : "#16a34a";

        public string BodySymbol => !this.InBody ? "✗" : "✓";
        public string BodyColor => !this.InBody ? "#dc2626" : "#16a34a";

        public string UrlSymbol => !this.InUrl ? "✗" : "✓";
        public string UrlColor => !this.InUrl ? "#dc2626" : "#16a34a";
    }

    /// <summary>
    /// One ranked bar in the common-keywords list. Percentage is stored as given and is not
    /// computed here.
    /// </summary>
    public class CommonKeywordBar
    {
        public int Rank { get; set; }
        public string Word { get; set; } = string.Empty;
        public int Count { get; set; }
        public double Percentage { get; set; }
    }

    public class KeywordCloudChip
    {
        public string Word { get; set; } = string.Empty;
        public int Count { get; set; }
    }
}
