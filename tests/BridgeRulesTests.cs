/*
 * Pins down how ApplyToSeoReport turns a JsBridgeResult into SeoReport fields: overall grade
 * bands, Web Vital values and statuses, keyword bar sizes, and E-E-A-T totals and grade. Each test
 * fills in only the bridge fields it is about, passes them through Apply into a fresh report, and
 * checks the fields derived from them.
 */
using System.Collections.Generic;
using System.Linq;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Xunit;

namespace SeoChecker.Tests
{
    /// <summary>
    /// The rules by which SeoJsBridgeService.ApplyToSeoReport turns the engine's JSON into a report.
    /// </summary>
    public class BridgeRulesTests
    {
        /// <summary>
        /// Every call builds a new SeoReport, so no case sees fields left by another, and
        /// ApplyToSeoReport fills that report in place.
        /// </summary>
        private static SeoReport Apply(JsBridgeResult bridge)
        {
            var report = new SeoReport();
            SeoJsBridgeService.Instance.ApplyToSeoReport(bridge, report);
            return report;
        }

        [Fact]
        public void OverallGradeBandsHaveInclusiveLowerBounds()
        {
            // Scores sit on both sides of each band edge (90/89, 80/79, 70/69, 50/49), so the
            // expected labels show that 90, 80, 70 and 50 each start their band and that 0 still
            // grades as Poor.
            var labels = new[] { 100, 90, 89, 80, 79, 70, 69, 50, 49, 0 }
                .Select(score => Apply(new JsBridgeResult { OverallScore = score }).Grade.Label);
            Assert.Equal(new[] { "Excellent", "Excellent", "Good", "Good", "Fair", "Fair",
                "Needs Improvement", "Needs Improvement", "Poor", "Poor" }, labels);
        }

        [Fact]
        public void WebVitalValuesAndStatusesAreParsedFromTheirTests()
        {
            var report = Apply(new JsBridgeResult
            {
                Tests = new List<JsTestItem>
                {
                    new JsTestItem { Id = "lcp", Status = "warning", Value = "2.4 s" },
                    new JsTestItem { Id = "inp", Status = "failed", Value = "180 ms" },
                    new JsTestItem { Id = "cls", Status = "passed", Value = "0.1234" }
                }
            });

            // The expected values map "warning" to "Needs Work", "failed" to "Poor" and "passed"
            // to "Good". Each value gains a leading "~" and loses the space before its unit, so
            // "2.4 s" becomes "~2.4s".
            Assert.Equal(("Needs Work", "~2.4s"), (report.LcpStatus, report.LcpValue));
            Assert.Equal(("Poor", "~180ms"), (report.InpStatus, report.InpValue));
            // CLS is cut to two decimals, so "0.1234" becomes "~0.12".
            Assert.Equal(("Good", "~0.12"), (report.ClsStatus, report.ClsValue));
            // Only the warning and failed tests count as priority fixes. The ids are sorted
            // because the test does not fix their order.
            Assert.Equal(new[] { "inp", "lcp" }, report.PriorityFixes.Select(t => t.Id).OrderBy(i => i));
        }

        [Fact]
        public void KeywordBarsAreRelativeToTheTopKeywordAndClamped()
        {
            var freq = new List<JsKeywordFreqItem>
            {
                new JsKeywordFreqItem { Word = "seo", Count = 20 },
                new JsKeywordFreqItem { Word = "audit", Count = 10 },
                new JsKeywordFreqItem { Word = "page", Count = 3 }
            };
            var report = Apply(new JsBridgeResult { KeywordFreq = freq });

            // The top count of 20 gives 100 and 10 gives 50, but 3 expects 16 where a plain 3/20
            // ratio gives 15.
            Assert.Equal(new double[] { 100, 50, 16 }, report.MostCommonKeywords.Select(k => k.Percentage));
            // Ranks start at 1 and follow the input order, which is already highest first.
            Assert.Equal(new[] { 1, 2, 3 }, report.MostCommonKeywords.Select(k => k.Rank));
            Assert.Equal(3, report.KeywordCloud.Count);
            // When only KeywordFreq is given, the cloud still gets every word, while
            // RelatedKeywords stays empty.
            Assert.Empty(report.RelatedKeywords);
        }

        [Fact]
        public void EeatTotalsFallBackToFixedCountsForDimensionsWithoutChecks()
        {
            var report = Apply(new JsBridgeResult
            {
                EeatChecks = new List<JsEeatCheck>
                {
                    new JsEeatCheck { Dim = "experience", Status = "passed" },
                    new JsEeatCheck { Dim = "experience", Status = "failed" },
                    new JsEeatCheck { Dim = "trustworthiness", Status = "passed" }
                },
                EeatScores = new JsEeatScores { Experience = 80, Expertise = 60, Authoritativeness = 40, Trustworthiness = 20 }
            });

            // Experience has two checks, one passed, so its total is the number of checks.
            Assert.Equal((1, 2), (report.EeatExpPassed, report.EeatExpTotal));
            // Expertise and authoritativeness have no checks, so each reports 0 passed out of a
            // fixed 4.
            Assert.Equal((0, 4), (report.EeatExtPassed, report.EeatExtTotal));
            Assert.Equal((0, 4), (report.EeatAuthPassed, report.EeatAuthTotal));
            Assert.Equal((1, 1), (report.EeatTrustPassed, report.EeatTrustTotal));
            // The overall score is the mean of the four dimension scores, (80+60+40+20)/4 = 50.
            // That value is "Fair" here, while an overall score of 50 grades as "Needs
            // Improvement", so E-E-A-T uses its own bands.
            Assert.Equal(50, report.EeatOverallScore);
            Assert.Equal("Fair", report.EeatGrade.Label);
        }
    }
}
