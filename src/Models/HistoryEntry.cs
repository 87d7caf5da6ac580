/*
 * Holds one saved analysis in history. Read-only properties turn the stored score and UTC
 * timestamp into display text and into colors taken from ScoreColorHelper.
 */
using System;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker.Models
{
    public class HistoryEntry
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Url { get; set; } = string.Empty;
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// Converts the UTC Timestamp to local time first; month names follow the current culture.
        /// </summary>
        public string FormattedDate => Timestamp.ToLocalTime().ToString("MMM dd, yyyy, h:mm tt");
        public int OverallScore { get; set; }
        public string OverallScoreLabel => $"{OverallScore}/100";
        
        public string ScoreColor => ScoreColorHelper.GetScoreColorHex(OverallScore);
        /// <summary>
        /// Always the light-theme tint (isDark is false), whatever theme is current.
        /// </summary>
        public string ScoreBg => ScoreColorHelper.GetScoreLightBgHex(OverallScore, false);
        public string ScoreBorder => ScoreColorHelper.GetScoreColorHex(OverallScore);
        public string GradeLabel { get; set; } = "Fair";
        
        public int PassedCount { get; set; }
        public int WarningCount { get; set; }
        public int FailedCount { get; set; }
        
        /// <summary>
        /// Alias for OverallScore: reading or writing either changes the same value, e.g. Score =
        /// 85 makes OverallScoreLabel "85/100".
        /// </summary>
        public int Score { get => OverallScore; set => OverallScore = value; }
        public int? DbId { get; set; }
        public string? ReportJson { get; set; }
    }
}
