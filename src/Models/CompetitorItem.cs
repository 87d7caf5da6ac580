/*
 * Data holder for one competitor row; its strings start empty rather than null.
 */
namespace Ultimate_SEO_Checker.Models
{
    public class CompetitorItem
    {
        public int Rank { get; set; }
        public string Domain { get; set; } = string.Empty;
        public int OverlapPercentage { get; set; }
        public string OverlapKeyword { get; set; } = string.Empty;
    }
}
