/*
 * Fills the E-E-A-T section of the main window from a SeoReport. It sets the headline score, the
 * composite badge and dial, four dimension score cards and four section header badges, then builds
 * a grid of signal cards for each dimension. When the report carries no EeatChecks, the list is
 * rebuilt from the report's tests in category "eeat", leaving out "eeat-summary", and each test is
 * given a dimension by its Id. Colours come from the score-to-colour helpers, and the dark-theme
 * flag is read once for every light background. RenderDimensionSignalCards clears a StackPanel and
 * fills it with rows of up to three cards made by CreateEeatSignalCard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow
    {
        /// <summary>
        /// Reads scores, grades and pass counts straight from the report, and uses the check list
        /// only for the hero pass count and the per-dimension card grids.
        /// </summary>
        private void RenderEeatSection(SeoReport report)
        {
            var eeatChecks = report.EeatChecks;
            // A null list and an empty list both lead to the fallback, so a report with only tests
            // still gets cards.
            if (eeatChecks == null || eeatChecks.Count == 0)
            {
                // For a test with no Score, status "passed" gives 100 and any other status gives
                // 55. For example, a failed test with a null Score shows 55. Any Id not named in
                // the switch below, including unknown ones, is placed under "trustworthiness".
                eeatChecks = report.Tests
                    .Where(t => t.Category == "eeat" && t.Id != "eeat-summary")
                    .Select(t => new EeatCheckItem
                    {
                        Id = t.Id,
                        Category = t.Category,
                        Name = t.Name,
                        Severity = t.Severity,
                        Status = t.Status,
                        Score = t.Score ?? (t.Status == "passed" ? 100 : 55),
                        Value = t.Value,
                        Description = t.Description,
                        Recommendation = t.Recommendation,
                        Details = t.Details,
                        Dim = t.Id switch
                        {
                            "eeat-author-attribution" or "eeat-content-dates" or "eeat-case-studies" => "experience",
                            "eeat-author-credentials" or "eeat-faq-howto-schema" or "eeat-authoritative-citations" or "eeat-about-page" => "expertise",
                            "eeat-social-proof" or "eeat-sameas-authority" or "eeat-reviews-ratings" or "eeat-breadcrumb-schema" => "authoritativeness",
                            _ => "trustworthiness"
                        }
                    })
                    .ToList();
            }
            // Counting here ignores case, unlike the exact "passed" match used above for the
            // fallback Score.
            int passed = eeatChecks.Count(c => c.Status.Equals("passed", StringComparison.OrdinalIgnoreCase));
            // With no checks at all, the denominator shows 18 rather than 0, so the hero reads
            // "0/18".
            int total = eeatChecks.Count > 0 ? eeatChecks.Count : 18;
            // The hero percentage is the report's own overall score and is not derived from the
            // passed/total ratio shown next to it.
            EeatHeroScoreText.Text = $"{report.EeatOverallScore}%";
            EeatHeroPassedText.Text = $"{passed}/{total}";
            EeatHeroRatingText.Text = report.EeatGrade.Label;
            // Read once and passed to every GetScoreLightBgBrush call below, so all light
            // backgrounds in this render follow the same theme.
            bool isDarkMode = ThemeManager.Instance.IsDarkTheme;
            string compositeHex = GetScoreColorHex(report.EeatOverallScore);
            SectionEeatCompositePillText.Text = $"{report.EeatGrade.Label} ({report.EeatOverallScore}/100)";
            SectionEeatCompositeBadge.Background = GetScoreLightBgBrush(report.EeatOverallScore, isDarkMode);
            // ColorConverter.ConvertFromString parses the hex string from GetScoreColorHex. A
            // separate brush is made for each property instead of one shared brush.
            SectionEeatCompositeBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(compositeHex));
            SectionEeatCompositePillText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(compositeHex));
            SectionEeatDialScoreText.Text = report.EeatOverallScore.ToString();
            // The dial reuses the composite colour, so the dial arc, its pill and the composite
            // badge always match.
            string dialHex = compositeHex;
            SectionEeatDialPillText.Text = report.EeatGrade.Label + " E-E-A-T";
            SectionEeatDialPillText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dialHex));
            SectionEeatDialPillBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(dialHex));
            SectionEeatDialPillBorder.Background = GetScoreLightBgBrush(report.EeatOverallScore, isDarkMode);
            // The arc receives the 0–100 overall score and the same hex used for the pill.
            UpdateDialArc(SectionEeatDialArc, report.EeatOverallScore, dialHex);

            // This block and the three after it repeat one pattern for each dimension. The grade
            // label's colour comes from the report's own grade colour string, while the badge,
            // score text, progress bar and card border take their colour from the numeric score,
            // so the two colours can differ.
            SectionEeatExpScoreText.Text = $"{report.EeatExperience}/100";
            SectionEeatExpGradeText.Text = report.EeatExpGradeLabel;
            SectionEeatExpGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatExpGradeColor));
            string expHex = GetScoreColorHex(report.EeatExperience);
            SectionEeatExpScoreBadge.Background = GetScoreLightBgBrush(report.EeatExperience, isDarkMode);
            SectionEeatExpScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(expHex));
            SectionEeatExpScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(expHex));
            // Shows the report's per-dimension counters, not a count of the check list, e.g. "3/5
            // Passed".
            SectionEeatExpCountText.Text = $"{report.EeatExpPassed}/{report.EeatExpTotal} Passed";
            SectionEeatExpProgress.Foreground = GetScoreColorBrush(report.EeatExperience);
            // The last argument rises by 0.05 for each dimension (0.1, 0.15, 0.2, 0.25) while 0.85
            // stays fixed, so the four bars animate one after another.
            AnimationHelper.AnimateProgressBar(SectionEeatExpProgress, report.EeatExperience, 0.85, 0.1);
            AnimationHelper.UpdateCardBorderColor(SectionEeatExpCard, expHex, null);
            // The icon border is optional, and its background is set only when the element exists.
            if (SectionEeatExpIconBorder != null)
            {
                SectionEeatExpIconBorder.Background = GetScoreIconBrush(report.EeatExperience);
            }

            // Expertise uses the same steps with its own fields.
            SectionEeatExtScoreText.Text = $"{report.EeatExpertise}/100";
            SectionEeatExtGradeText.Text = report.EeatExtGradeLabel;
            SectionEeatExtGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatExtGradeColor));
            string extHex = GetScoreColorHex(report.EeatExpertise);
            SectionEeatExtScoreBadge.Background = GetScoreLightBgBrush(report.EeatExpertise, isDarkMode);
            SectionEeatExtScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(extHex));
            SectionEeatExtScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(extHex));
            SectionEeatExtCountText.Text = $"{report.EeatExtPassed}/{report.EeatExtTotal} Passed";
            SectionEeatExtProgress.Foreground = GetScoreColorBrush(report.EeatExpertise);
            AnimationHelper.AnimateProgressBar(SectionEeatExtProgress, report.EeatExpertise, 0.85, 0.15);
            AnimationHelper.UpdateCardBorderColor(SectionEeatExtCard, extHex, null);
            if (SectionEeatExtIconBorder != null)
            {
                SectionEeatExtIconBorder.Background = GetScoreIconBrush(report.EeatExpertise);
            }

            // Authoritativeness uses the same steps with its own fields.
            SectionEeatAuthScoreText.Text = $"{report.EeatAuthoritativeness}/100";
            SectionEeatAuthGradeText.Text = report.EeatAuthGradeLabel;
            SectionEeatAuthGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatAuthGradeColor));
            string authHex = GetScoreColorHex(report.EeatAuthoritativeness);
            SectionEeatAuthScoreBadge.Background = GetScoreLightBgBrush(report.EeatAuthoritativeness, isDarkMode);
            SectionEeatAuthScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(authHex));
            SectionEeatAuthScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(authHex));
            SectionEeatAuthCountText.Text = $"{report.EeatAuthPassed}/{report.EeatAuthTotal} Passed";
            SectionEeatAuthProgress.Foreground = GetScoreColorBrush(report.EeatAuthoritativeness);
            AnimationHelper.AnimateProgressBar(SectionEeatAuthProgress, report.EeatAuthoritativeness, 0.85, 0.2);
            AnimationHelper.UpdateCardBorderColor(SectionEeatAuthCard, authHex, null);
            if (SectionEeatAuthIconBorder != null)
            {
                SectionEeatAuthIconBorder.Background = GetScoreIconBrush(report.EeatAuthoritativeness);
            }

            // Trustworthiness uses the same steps with its own fields.
            SectionEeatTrustScoreText.Text = $"{report.EeatTrustworthiness}/100";
            SectionEeatTrustGradeText.Text = report.EeatTrustGradeLabel;
            SectionEeatTrustGradeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(report.EeatTrustGradeColor));
            string trustHex = GetScoreColorHex(report.EeatTrustworthiness);
            SectionEeatTrustScoreBadge.Background = GetScoreLightBgBrush(report.EeatTrustworthiness, isDarkMode);
            SectionEeatTrustScoreBadge.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(trustHex));
            SectionEeatTrustScoreText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(trustHex));
            SectionEeatTrustCountText.Text = $"{report.EeatTrustPassed}/{report.EeatTrustTotal} Passed";
            SectionEeatTrustProgress.Foreground = GetScoreColorBrush(report.EeatTrustworthiness);
            AnimationHelper.AnimateProgressBar(SectionEeatTrustProgress, report.EeatTrustworthiness, 0.85, 0.25);
            AnimationHelper.UpdateCardBorderColor(SectionEeatTrustCard, trustHex, null);
            if (SectionEeatTrustIconBorder != null)
            {
                SectionEeatTrustIconBorder.Background = GetScoreIconBrush(report.EeatTrustworthiness);
            }

            // The header badges above each card grid join the score and pass counts in one line,
            // e.g. "72/100 · 3/5 Passed", coloured like the matching dimension card.
            string expCardHex = GetScoreColorHex(report.EeatExperience);
            EeatExpHeaderBadgeText.Text = $"{report.EeatExperience}/100 · {report.EeatExpPassed}/{report.EeatExpTotal} Passed";
            EeatExpHeaderBadgeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(expCardHex));
            // The header border is optional, while the badge text above it is set in every case.
            if (EeatExpHeaderBadgeBorder != null)
            {
                EeatExpHeaderBadgeBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(expCardHex));
                EeatExpHeaderBadgeBorder.Background = GetScoreLightBgBrush(report.EeatExperience, isDarkMode);
            }

            string extCardHex = GetScoreColorHex(report.EeatExpertise);
            EeatExtHeaderBadgeText.Text = $"{report.EeatExpertise}/100 · {report.EeatExtPassed}/{report.EeatExtTotal} Passed";
            EeatExtHeaderBadgeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(extCardHex));
            if (EeatExtHeaderBadgeBorder != null)
            {
                EeatExtHeaderBadgeBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(extCardHex));
                EeatExtHeaderBadgeBorder.Background = GetScoreLightBgBrush(report.EeatExpertise, isDarkMode);
            }

            string authCardHex = GetScoreColorHex(report.EeatAuthoritativeness);
            EeatAuthHeaderBadgeText.Text = $"{report.EeatAuthoritativeness}/100 · {report.EeatAuthPassed}/{report.EeatAuthTotal} Passed";
            EeatAuthHeaderBadgeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(authCardHex));
            if (EeatAuthHeaderBadgeBorder != null)
            {
                EeatAuthHeaderBadgeBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(authCardHex));
                EeatAuthHeaderBadgeBorder.Background = GetScoreLightBgBrush(report.EeatAuthoritativeness, isDarkMode);
            }

            string trustCardHex = GetScoreColorHex(report.EeatTrustworthiness);
            EeatTrustHeaderBadgeText.Text = $"{report.EeatTrustworthiness}/100 · {report.EeatTrustPassed}/{report.EeatTrustTotal} Passed";
            EeatTrustHeaderBadgeText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(trustCardHex));
            if (EeatTrustHeaderBadgeBorder != null)
            {
                EeatTrustHeaderBadgeBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(trustCardHex));
                EeatTrustHeaderBadgeBorder.Background = GetScoreLightBgBrush(report.EeatTrustworthiness, isDarkMode);
            }

            // Grouping matches the exact lower-case Dim strings. A check whose Dim is anything
            // else, possible when EeatChecks comes filled from the report, appears in none of the
            // four grids.
            var expItems = eeatChecks.Where(c => c.Dim == "experience").ToList();
            var extItems = eeatChecks.Where(c => c.Dim == "expertise").ToList();
            var authItems = eeatChecks.Where(c => c.Dim == "authoritativeness").ToList();
            var trustItems = eeatChecks.Where(c => c.Dim == "trustworthiness").ToList();

            // Each grid is fully rebuilt, so an empty group leaves its panel empty.
            RenderDimensionSignalCards(EeatExpCardsGrid, expItems);
            RenderDimensionSignalCards(EeatExtCardsGrid, extItems);
            RenderDimensionSignalCards(EeatAuthCardsGrid, authItems);
            RenderDimensionSignalCards(EeatTrustCardsGrid, trustItems);
        }

        /// <summary>
        /// Lays the items out in rows of three. Each row is a separate Grid added to the
        /// StackPanel, so rows stack vertically with a 16-unit bottom margin.
        /// </summary>
        private void RenderDimensionSignalCards(StackPanel targetPanel, List<EeatCheckItem> items)
        {
            // Clearing first keeps repeated renders from piling new rows onto old ones.
            targetPanel.Children.Clear();

            // Stepping by 3 starts a new row at each index 0, 3, 6 and so on. Seven items give
            // rows at 0, 3 and 6, and the last row holds one card.
            for (int i = 0; i < items.Count; i += 3)
            {
                var outerGrid = new Grid { Margin = new Thickness(0, 0, 0, 16) };
                // Five columns: three equal star-width card columns separated by two fixed 16-unit
                // gutters.
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                for (int j = 0; j < 3; j++)
                {
                    int itemIdx = i + j;
                    // The guard handles a partial last row. Unfilled columns keep their star
                    // width, so cards in a short row stay the same width as cards in full rows.
                    if (itemIdx < items.Count)
                    {
                        var item = items[itemIdx];
                        var card = CreateEeatSignalCard(item);
                        // j * 2 maps card positions 0, 1, 2 to columns 0, 2, 4, which skips the
                        // gutter columns.
                        Grid.SetColumn(card, j * 2);
                        outerGrid.Children.Add(card);
                    }
                }

                // The row is added even when it holds fewer than three cards.
                targetPanel.Children.Add(outerGrid);
            }
        }
    }
}
