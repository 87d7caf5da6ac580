/*
 * Runs the engine script end to end through ExecuteBridgeAsync and then ApplyToSeoReport, the same
 * path a real audit takes. One sample page is full of traps and one is nearly empty; each checks
 * the parsed page facts and that the summary counters agree with the report's test list. A third
 * case starts two runs at once and checks that each gets back its own page. The Bridge collection
 * keeps these runs from overlapping with the other classes in that collection.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Xunit;

namespace SeoChecker.Tests
{
    /// <summary>
    /// The engine's script (AppAssets/bridge_runner.js) run through SeoJsBridgeService, as an audit runs it.
    /// </summary>
    // Bridge runs share one collection, so the concurrent case below meets only its own temp files.
    [Collection("Bridge")]
    public class BridgeScriptTests
    {
        /// <summary>
        /// The null-forgiving "!" means these tests expect a script run to always give a result
        /// before it is applied to a new report.
        /// </summary>
        private static async Task<SeoReport> AuditAsync(string html, string url)
        {
            var bridge = await SeoJsBridgeService.Instance.ExecuteBridgeAsync(html, url);
            var report = new SeoReport();
            SeoJsBridgeService.Instance.ApplyToSeoReport(bridge!, report);
            return report;
        }

        private static void AssertCountsMatchTests(SeoReport report)
        {
            // Recounts the tests that carry a given status, so the stored counters can be checked
            // against the list they summarise.
            int Count(string status) => report.Tests.Count(t => t.Status == status);
            Assert.Equal(
                (Count("passed"), Count("warning"), Count("failed"), Count("unable-to-check"), Count("not-applicable")),
                (report.PassedCount, report.WarningCount, report.FailedCount, report.UnableCount, report.NaCount));
            Assert.Equal(report.Tests.Count, report.TotalTestsCount);
        }

        [Fact]
        public async Task ReportDescribesTheAuditedPage()
        {
            // The page holds traps: an entity in the title, a relative canonical, a commented-out
            // h1, an h2 inside a script string, an image with no alt, and a mailto link.
            const string html = @"<!DOCTYPE html>
<html lang=""en""><head><meta charset=""utf-8"">
<title>Garden Tools &amp; Seeds | Green Shed</title>
<meta name=""description"" content=""Hand-forged garden tools and heirloom seeds."">
<link rel=""canonical"" href=""/tools""><link rel=""stylesheet"" href=""/site.css"">
<meta property=""og:title"" content=""Green Shed Tools"">
<script src=""/app.js"" defer></script><script src=""/track.js""></script>
<style>@font-face { src: url(/f.woff2) }</style>
</head><body>
<!-- <h1>Old heading</h1> -->
<h1>Garden tools</h1><h2>Spades</h2><h2>Seeds</h2><h3>Tomato seeds</h3>
<p>Garden tools for every garden, made to last in the garden.</p>
<script>document.write(""<h2>not a heading</h2>"");</script>
<img src=""/a.webp"" alt=""Spade""><img src=""/b.png"" alt=""Rake""><img src=""/c.jpg"">
<a href=""mailto:info@greenshed.example"">Mail us</a> <a href=""/privacy"">Privacy</a>
<footer>&copy; 2024 Green Shed</footer>
</body></html>";
            var report = await AuditAsync(html, "https://greenshed.example/tools");

            Assert.Equal("https://greenshed.example/tools", report.Url);
            // The title's &amp; has to arrive decoded as "&".
            Assert.Equal("Garden Tools & Seeds | Green Shed", report.Title);
            Assert.Equal("Hand-forged garden tools and heirloom seeds.", report.Description);
            // The relative canonical "/tools" is expected resolved against the audited URL.
            Assert.Equal("https://greenshed.example/tools", report.Canonical);
            // Only one h1 and two h2s count, so neither the HTML comment nor the document.write
            // string is read as a heading.
            Assert.Equal((1, 2, 1, 0), (report.H1Count, report.H2Count, report.H3Count, report.H4Count));
            // Only c.jpg lacks alt text.
            Assert.Equal((3, 1), (report.TotalImages, report.MissingAltImages));
            Assert.Equal("garden", report.MostCommonKeywords[0].Word);
            Assert.Equal(("og:title", "Green Shed Tools"), (report.OpenGraphItems.Single().Tag, report.OpenGraphItems.Single().Value));
            // The expected request counts are the page itself, app.js and track.js, site.css,
            // three images, and the @font-face url. The inline script and the two anchors are not
            // counted as requests.
            Assert.Equal((1, 2, 1, 3, 1, 0), (report.RequestHtmlCount, report.RequestJsCount, report.RequestCssCount,
                report.RequestImagesCount, report.RequestFontsCount, report.RequestOtherCount));

            // There are 18 checks but 19 eeat-category tests, so one eeat test stands apart from
            // the checks. The totals 3+4+4+7 add up to the same 18.
            Assert.Equal(18, report.EeatChecks.Count);
            Assert.Equal(19, report.Tests.Count(t => t.Category == "eeat"));
            Assert.Equal((3, 4, 4), (report.EeatExpTotal, report.EeatExtTotal, report.EeatAuthTotal));
            Assert.Equal((4, 7), (report.EeatTrustPassed, report.EeatTrustTotal));

            // The page has no robots meta, so the noindex test passes.
            Assert.Equal("passed", report.Tests.Single(t => t.Id == "noindex").Status);
            // The LCP and INP values use the "~" estimate form that BridgeRulesTests expects.
            Assert.Matches(@"^~\d+(\.\d+)?s$", report.LcpValue);
            Assert.Matches(@"^~\d+ms$", report.InpValue);
            AssertCountsMatchTests(report);
        }

        [Fact]
        public async Task BarePageWithoutTitleAndWithNoindexStillGivesAWholeReport()
        {
            // The page has no title, has a robots noindex meta, and holds one line of text.
            const string html = "<html><head><meta name=\"robots\" content=\"noindex\"></head><body><p>Plain words only.</p></body></html>";
            var report = await AuditAsync(html, "https://bare.example/");

            Assert.Equal("failed", report.Tests.Single(t => t.Id == "meta-title").Status);
            // A missing title comes out as an empty string, not null.
            Assert.Equal(string.Empty, report.Title);
            Assert.Equal("failed", report.Tests.Single(t => t.Id == "noindex").Status);

            // All seven categories still appear, and they match the seven distinct categories
            // found on the tests.
            Assert.Equal(7, report.Categories.Count);
            Assert.Equal(new[] { "advanced", "eeat", "mobile", "onpage", "performance", "security", "technical" },
                report.Tests.Select(t => t.Category).Distinct().OrderBy(c => c));
            Assert.Equal((0, 0), (report.H1Count, report.TotalImages));
            Assert.Equal(18, report.EeatChecks.Count);
            // Even a failing bare page gets a score strictly between the extremes.
            Assert.InRange(report.OverallScore, 1, 99);
            AssertCountsMatchTests(report);
        }

        [Fact]
        public async Task AnAuditStartedWhileAnotherRunsLeavesTheOthersFilesAlone()
        {
            // The first run is started but not awaited, so it is still in flight when the second
            // begins.
            var first = SeoJsBridgeService.Instance.ExecuteBridgeAsync("<title>First</title>", "https://first.example/");
            // The second starts once the first has written its page, while Node.js is still starting.
            while (Directory.GetFiles(Path.GetTempPath(), "seo_audit_*.html").Length == 0) Thread.Sleep(1);
            // The loop above polls the temp folder every millisecond until a seo_audit_*.html page
            // file shows up, and only then starts this run.
            var second = SeoJsBridgeService.Instance.ExecuteBridgeAsync("<title>Second</title>", "https://second.example/");

            // Each result carries the URL it was run for, so if the runs read each other's files,
            // the URLs here would come back swapped.
            Assert.Equal("https://first.example/", (await first)!.Url);
            Assert.Equal("https://second.example/", (await second)!.Url);
        }
    }
}
