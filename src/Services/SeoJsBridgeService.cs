/*
 * Runs an external Node.js script that audits a page's HTML, then copies the script's JSON result
 * into an SeoReport. ExecuteBridgeAsync writes the HTML to a temp file and starts node with the
 * script, the HTML path, the URL and an output path. It waits up to 20 seconds, then deserializes
 * the output file into a JsBridgeResult. ApplyToSeoReport maps that result onto a report, deriving
 * grades, priority fixes, heading and image tallies, keyword bars, Core Web Vitals labels, E-E-A-T
 * stats and social tags. The node and script locations are searched for once and cached on the
 * single shared instance, and temp files left by earlier runs are purged at the start of each
 * execution.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Ultimate_SEO_Checker.Models;

namespace Ultimate_SEO_Checker.Services
{
    /// <summary>
    /// Only one instance exists, reached through Instance, so its two cached paths are state shared
    /// by every caller.
    /// </summary>
    public class SeoJsBridgeService
    {
        /// <summary>
        /// Path of the node executable found by ResolveNodeExe. It stays null when only the bare
        /// "node" fallback was returned, so the search runs again on the next call.
        /// </summary>
        private string? _cachedNodeExe;
        /// <summary>
        /// Full path of the bridge script found by ResolveBridgeScript. It stays null when none of
        /// the candidates existed.
        /// </summary>
        private string? _cachedBridgeScript;

        /// <summary>
        /// Lazy defers creation to the first read of Instance, and its default mode builds the
        /// instance only once even when threads race.
        /// </summary>
        private static readonly Lazy<SeoJsBridgeService> _instance = new(() => new SeoJsBridgeService());
        public static SeoJsBridgeService Instance => _instance.Value;

        private SeoJsBridgeService() { }

        /// <summary>
        /// Returns the deserialized bridge output, or null when the script exits without writing
        /// its output file. Throws FileNotFoundException when node or the script can't be located,
        /// TimeoutException after 20 seconds, and InvalidOperationException for a nonzero exit with
        /// no output file.
        /// </summary>
        public async Task<JsBridgeResult?> ExecuteBridgeAsync(string html, string url)
        {
            // Runs before this call's temp files are created, so each run clears old leftovers
            // first.
            PurgeTempAuditFiles();

            string nodeExe = ResolveNodeExe();
            string bridgeScript = ResolveBridgeScript();

            // The bare name "node" passes this check even though it is not a file on disk; it is
            // left for process start to look up on the PATH.
            if (string.IsNullOrEmpty(nodeExe) || (!File.Exists(nodeExe) && !nodeExe.Equals("node", StringComparison.OrdinalIgnoreCase)))
            {
                throw new FileNotFoundException("Node.js executable could not be resolved on this system. Make sure Node.js is installed.");
            }

            if (string.IsNullOrEmpty(bridgeScript) || !File.Exists(bridgeScript))
            {
                // When no script was found, the message shows the default AppAssets path that
                // ResolveBridgeScript falls back to.
                throw new FileNotFoundException("Bridge script not found: " + bridgeScript);
            }

            // Each file gets its own GUID so parallel runs never share a path; the prefixes and
            // extensions match the patterns PurgeTempAuditFiles deletes.
            string tempHtmlFile = Path.Combine(Path.GetTempPath(), $"seo_audit_{Guid.NewGuid():N}.html");
            string tempOutFile = Path.Combine(Path.GetTempPath(), $"seo_out_{Guid.NewGuid():N}.json");

            try
            {
                await File.WriteAllTextAsync(tempHtmlFile, html);

                var psi = new ProcessStartInfo
                {
                    FileName = nodeExe,
                    ArgumentList = { bridgeScript, tempHtmlFile, url ?? string.Empty, tempOutFile },
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(bridgeScript) ?? AppDomain.CurrentDomain.BaseDirectory
                };

                using var process = new Process { StartInfo = psi };
                process.Start();

                // Both pipes start draining before the wait, because a child that fills an
                // undrained pipe buffer blocks and would look like a timeout.
                Task<string> stdoutTask = process.StandardOutput.ReadToEndAsync();
                Task<string> stderrTask = process.StandardError.ReadToEndAsync();

                // WaitForExit blocks, so it runs on a pool thread to keep the caller's thread
                // free; 20000 ms matches the timeout message.
                bool exited = await Task.Run(() => process.WaitForExit(20000));
                if (!exited)
                {
                    // Kill(true) ends the whole process tree. Its errors, such as the process
                    // exiting in the meantime, are ignored so the TimeoutException is still
                    // thrown.
                    try { process.Kill(true); } catch { }
                    throw new TimeoutException("JavaScript SEO Bridge timed out after 20 seconds.");
                }

                // Standard output is awaited only so the read completes; its text is unused
                // because results come through the output file.
                await stdoutTask;
                string stderr = await stderrTask;

                // A written output file takes precedence over the exit code: a run that exits with
                // code 1 but wrote its JSON is still read and returned.
                if (process.ExitCode != 0 && !File.Exists(tempOutFile))
                {
                    throw new InvalidOperationException($"JavaScript SEO Bridge exited with code {process.ExitCode}. Stderr: {stderr}");
                }

                if (File.Exists(tempOutFile))
                {
                    string jsonText = await File.ReadAllTextAsync(tempOutFile);
                    // Case-insensitive matching lets camelCase JSON keys bind to the PascalCase
                    // properties.
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                    return JsonSerializer.Deserialize<JsBridgeResult>(jsonText, options);
                }

                return null;
            }
            finally
            {
                // Both temp files are removed even when an exception or timeout ended the method
                // early. Delete errors are swallowed so they don't replace the original exception
                // or result.
                try
                {
                    if (File.Exists(tempHtmlFile)) File.Delete(tempHtmlFile);
                }
                catch { }
                try
                {
                    if (File.Exists(tempOutFile)) File.Delete(tempOutFile);
                }
                catch { }
            }
        }

        /// <summary>
        /// Copies a bridge result onto an existing report. Categories and Tests are cleared and
        /// refilled, while most other sections are overwritten only when the bridge supplies that
        /// block, so a reused report keeps older values wherever a block is missing.
        /// </summary>
        public void ApplyToSeoReport(JsBridgeResult bridge, SeoReport report)
        {
            // A null bridge leaves the report untouched.
            if (bridge == null) return;

            report.Url = bridge.Url;
            report.OverallScore = bridge.OverallScore;
            // Grade is always derived here from the score, never read from the bridge.
            report.Grade = MapScoreToGrade(bridge.OverallScore);

            if (bridge.Counts != null)
            {
                report.PassedCount = bridge.Counts.Passed;
                report.WarningCount = bridge.Counts.Warning;
                report.FailedCount = bridge.Counts.Failed;
                report.UnableCount = bridge.Counts.Unable;
                report.NaCount = bridge.Counts.Na;
            }

            // Cleared first so that applying twice doesn't duplicate categories.
            report.Categories.Clear();
            if (bridge.Categories != null)
            {
                // The weights are 20 for the first three categories and 10 for the other four,
                // summing to 100; the call order fixes the order of the list.
                AddCategory(report, "onpage", "On-Page SEO", bridge.Categories.Onpage, 20, "📄");
                AddCategory(report, "technical", "Technical SEO", bridge.Categories.Technical, 20, "⚙️");
                AddCategory(report, "performance", "Performance", bridge.Categories.Performance, 20, "⚡");
                AddCategory(report, "security", "Security", bridge.Categories.Security, 10, "🔒");
                AddCategory(report, "mobile", "Mobile", bridge.Categories.Mobile, 10, "📱");
                AddCategory(report, "advanced", "Advanced SEO", bridge.Categories.Advanced, 10, "⭐");
                AddCategory(report, "eeat", "E-E-A-T Quality", bridge.Categories.Eeat, 10, "🛡️");
            }

            // The refilled Tests list feeds everything below that looks tests up by Id. Priority
            // fixes keep failed and warning tests, ordered high severity first, then medium, then
            // any other severity. OrderBy is stable, so ties keep their test order.
            report.Tests.Clear();
            if (bridge.Tests != null)
            {
                foreach (var t in bridge.Tests)
                {
                    // Creates one SeoTestResult per bridge test, in bridge order; the bridge's Dim
                    // becomes Dimension.
                    var item = new SeoTestResult
                    {
                        Id = t.Id,
                        Category = t.Category,
                        Name = t.Name,
                        Severity = t.Severity,
                        Status = t.Status,
                        Score = t.Score,
                        Value = t.Value,
                        Description = t.Description,
                        Recommendation = t.Recommendation,
                        Details = t.Details,
                        Dimension = t.Dim
                    };
                    report.Tests.Add(item);
                }
            }

            // Priority fixes (failed/warning)
            report.PriorityFixes = report.Tests
                .Where(t => t.Status == "failed" || t.Status == "warning")
                .OrderBy(t => t.Severity == "high" ? 0 : (t.Severity == "medium" ? 1 : 2))
                .ToList();

            // Heading outline
            if (bridge.HeadingOutline != null)
            {
                // Outline entries are counted by their leading tag, in any case: "<h2>Pricing"
                // counts as H2. An entry with any other prefix stays in the outline but adds to no
                // count.
                report.HeadingOutline = bridge.HeadingOutline;
                report.H1Count = bridge.HeadingOutline.Count(h => h.StartsWith("<H1>", StringComparison.OrdinalIgnoreCase));
                report.H2Count = bridge.HeadingOutline.Count(h => h.StartsWith("<H2>", StringComparison.OrdinalIgnoreCase));
                report.H3Count = bridge.HeadingOutline.Count(h => h.StartsWith("<H3>", StringComparison.OrdinalIgnoreCase));
                report.H4Count = bridge.HeadingOutline.Count(h => h.StartsWith("<H4>", StringComparison.OrdinalIgnoreCase));
                report.H5Count = bridge.HeadingOutline.Count(h => h.StartsWith("<H5>", StringComparison.OrdinalIgnoreCase));
                report.H6Count = bridge.HeadingOutline.Count(h => h.StartsWith("<H6>", StringComparison.OrdinalIgnoreCase));
            }

            // Images
            if (bridge.ImageAudit != null)
            {
                // All five tallies come from the same list. An image counts as responsive when it
                // has a srcset or sits in a picture element.
                report.TotalImages = bridge.ImageAudit.Count;
                report.MissingAltImages = bridge.ImageAudit.Count(i => !i.HasAlt);
                report.MissingDimsImages = bridge.ImageAudit.Count(i => !i.HasDims);
                report.ModernFormatImages = bridge.ImageAudit.Count(i => i.Modern);
                report.ResponsiveImages = bridge.ImageAudit.Count(i => i.Srcset || i.HasPicture);

                // A missing alt becomes an empty string in the item.
                report.ImageItems = bridge.ImageAudit.Select(i => new ImageAuditItem
                {
                    Src = i.Src,
                    Alt = i.Alt ?? string.Empty,
                    Width = i.Width,
                    Height = i.Height,
                    HasDims = i.HasDims,
                    Format = i.Format,
                    IsModern = i.Modern,
                    IsResponsive = i.Srcset || i.HasPicture
                }).ToList();
            }

            // Keywords
            if (bridge.KeywordUsageTable != null && bridge.KeywordUsageTable.Count > 0)
            {
                // Count is fixed at 1 for every row rather than taken from the bridge.
                report.KeywordMatrix = bridge.KeywordUsageTable.Select(k => new KeywordItem
                {
                    Word = k.Word,
                    InTitle = k.Title,
                    InDescription = k.Description,
                    InH1 = k.H1,
                    InHeadings = k.Headings,
                    InBody = k.Body,
                    InUrl = k.Url,
                    Count = 1 // Base occurrence count
                }).ToList();
            }

            if (bridge.KeywordFreq != null && bridge.KeywordFreq.Count > 0)
            {
                // The first entry's count serves as the 100% mark. Math.Max avoids a division by
                // zero when that count is 0.
                int maxCnt = Math.Max(1, bridge.KeywordFreq[0].Count);
                // Only the first ten entries become bars, ranked from 1. Percentage is clamped to
                // the range 16 to 100: with a first count of 40, an entry of 30 gives 75, and an
                // entry of 4 gives 10, which is raised to 16.
                report.MostCommonKeywords = bridge.KeywordFreq.Take(10).Select((k, idx) => new CommonKeywordBar
                {
                    Rank = idx + 1,
                    Word = k.Word,
                    Count = k.Count,
                    Percentage = Math.Max(16, Math.Min(100, Math.Round(((double)k.Count / maxCnt) * 100.0)))
                }).ToList();

                // The cloud takes up to 45 entries with their raw counts.
                report.KeywordCloud = bridge.KeywordFreq.Take(45).Select(k => new KeywordCloudChip
                {
                    Word = k.Word,
                    Count = k.Count
                }).ToList();
            }

            if (bridge.RelatedKeywords != null && bridge.RelatedKeywords.Count > 0)
            {
                report.RelatedKeywords = bridge.RelatedKeywords.ToList();
            }
            else if (report.MostCommonKeywords.Count > 4)
            {
                // When the bridge sends no related keywords, up to ten bar words after the first
                // four are used instead.
                report.RelatedKeywords = report.MostCommonKeywords.Skip(4).Take(10).Select(k => k.Word).ToList();
            }

            // Network requests breakdown
            if (bridge.RequestBreakdown != null)
            {
                // The HTML request count is raised to at least 1; the other counts are copied as
                // given.
                report.RequestHtmlCount = Math.Max(1, bridge.RequestBreakdown.Html);
                report.RequestJsCount = bridge.RequestBreakdown.Js;
                report.RequestCssCount = bridge.RequestBreakdown.Css;
                report.RequestImagesCount = bridge.RequestBreakdown.Images;
                report.RequestFontsCount = bridge.RequestBreakdown.Fonts;
                report.RequestOtherCount = bridge.RequestBreakdown.Other;
            }

            // Performance Marks (CWV Estimates)
            var lcpTest = report.Tests.FirstOrDefault(t => t.Id == "lcp");
            if (lcpTest != null)
            {
                // passed maps to Good, failed to Poor, and any other status to Needs Work. The
                // regex takes the first run of digits and dots, so a value of "2.4 s" becomes
                // "~2.4s".
                report.LcpStatus = lcpTest.Status == "passed" ? "Good" : (lcpTest.Status == "failed" ? "Poor" : "Needs Work");
                var m = System.Text.RegularExpressions.Regex.Match(lcpTest.Value, @"[\d.]+");
                if (m.Success) report.LcpValue = "~" + m.Value + "s";
            }
            var inpTest = report.Tests.FirstOrDefault(t => t.Id == "inp");
            if (inpTest != null)
            {
                report.InpStatus = inpTest.Status == "passed" ? "Good" : (inpTest.Status == "failed" ? "Poor" : "Needs Work");
                // Only digits are taken, so "180 ms" becomes "~180ms". When no digit is present,
                // InpValue keeps its earlier value.
                var m = System.Text.RegularExpressions.Regex.Match(inpTest.Value, @"\d+");
                if (m.Success) report.InpValue = "~" + m.Value + "ms";
            }
            var clsTest = report.Tests.FirstOrDefault(t => t.Id == "cls");
            if (clsTest != null)
            {
                report.ClsStatus = clsTest.Status == "passed" ? "Good" : (clsTest.Status == "failed" ? "Poor" : "Needs Work");
                var m = System.Text.RegularExpressions.Regex.Match(clsTest.Value, @"[\d.]+");
                // The number is parsed with the invariant culture so the dot is read as the
                // decimal point in any locale. It is then shown with two decimals, so "0.127"
                // becomes "~0.13".
                if (m.Success && double.TryParse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double clsNumber)) report.ClsValue = $"~{clsNumber:0.00}";
            }

            // E-E-A-T
            if (bridge.EeatScores != null)
            {
                report.EeatExperience = bridge.EeatScores.Experience;
                report.EeatExpertise = bridge.EeatScores.Expertise;
                report.EeatAuthoritativeness = bridge.EeatScores.Authoritativeness;
                report.EeatTrustworthiness = bridge.EeatScores.Trustworthiness;
            }
            if (bridge.EeatComposite.HasValue)
            {
                report.EeatOverallScore = bridge.EeatComposite.Value;
            }
            // Recomputed on every call. It uses the bridge's composite when one is present, and
            // otherwise whatever EeatOverallScore the report already holds.
            report.EeatGrade = MapEeatScoreToGrade(report.EeatOverallScore);

            if (bridge.EeatChecks != null && bridge.EeatChecks.Count > 0)
            {
                report.EeatChecks = bridge.EeatChecks.Select(c => new EeatCheckItem
                {
                    Id = c.Id,
                    Category = c.Category,
                    Name = c.Name,
                    Severity = c.Severity,
                    Status = c.Status,
                    Score = c.Score,
                    Value = c.Value,
                    Description = c.Description,
                    Recommendation = c.Recommendation,
                    Details = c.Details,
                    Dim = c.Dim
                }).ToList();

                // Count check stats per dimension
                var experienceChecks = bridge.EeatChecks.Where(c => c.Dim == "experience").ToList();
                // Dimensions are matched by exact, case-sensitive string.
                var expertiseChecks = bridge.EeatChecks.Where(c => c.Dim == "expertise").ToList();
                var authChecks = bridge.EeatChecks.Where(c => c.Dim == "authoritativeness").ToList();
                var trustChecks = bridge.EeatChecks.Where(c => c.Dim == "trustworthiness").ToList();

                report.EeatExpPassed = experienceChecks.Count(c => c.Status == "passed");
                // When a dimension has no checks, its total falls back to a fixed default, which
                // shows zero passed out of that default instead of zero out of zero.
                report.EeatExpTotal = experienceChecks.Count > 0 ? experienceChecks.Count : 3;

                report.EeatExtPassed = expertiseChecks.Count(c => c.Status == "passed");
                report.EeatExtTotal = expertiseChecks.Count > 0 ? expertiseChecks.Count : 4;

                report.EeatAuthPassed = authChecks.Count(c => c.Status == "passed");
                report.EeatAuthTotal = authChecks.Count > 0 ? authChecks.Count : 4;

                report.EeatTrustPassed = trustChecks.Count(c => c.Status == "passed");
                report.EeatTrustTotal = trustChecks.Count > 0 ? trustChecks.Count : 7;
            }

            // Social / Open Graph
            if (bridge.Og != null)
            {
                // Cleared only when the bridge sends an Open Graph block; otherwise earlier items
                // stay.
                report.OpenGraphItems.Clear();
                // AddMetaItem drops empty and whitespace values, so only tags with content appear.
                AddMetaItem(report.OpenGraphItems, "og:title", bridge.Og.OgTitle);
                AddMetaItem(report.OpenGraphItems, "og:description", bridge.Og.OgDescription);
                AddMetaItem(report.OpenGraphItems, "og:url", bridge.Og.OgUrl);
                AddMetaItem(report.OpenGraphItems, "og:type", bridge.Og.OgType);
                AddMetaItem(report.OpenGraphItems, "og:site_name", bridge.Og.OgSiteName);
                AddMetaItem(report.OpenGraphItems, "og:image", bridge.Og.OgImage);
                AddMetaItem(report.OpenGraphItems, "og:locale", bridge.Og.OgLocale);
            }

            if (bridge.Tw != null)
            {
                report.TwitterItems.Clear();
                AddMetaItem(report.TwitterItems, "twitter:card", bridge.Tw.TwitterCard);
                AddMetaItem(report.TwitterItems, "twitter:title", bridge.Tw.TwitterTitle);
                AddMetaItem(report.TwitterItems, "twitter:description", bridge.Tw.TwitterDescription);
                AddMetaItem(report.TwitterItems, "twitter:image", bridge.Tw.TwitterImage);
                AddMetaItem(report.TwitterItems, "twitter:site", bridge.Tw.TwitterSite);
                AddMetaItem(report.TwitterItems, "twitter:creator", bridge.Tw.TwitterCreator);
            }

            // General meta fields
            var metaTitleTest = report.Tests.FirstOrDefault(t => t.Id == "meta-title");
            if (metaTitleTest != null && !string.IsNullOrEmpty(metaTitleTest.Details))
            {
                // The title is read from the test's Details: the first line starting with "Text:"
                // in any case, minus those five characters and trimmed, so "Text: Home Page\r"
                // gives "Home Page".
                var line = metaTitleTest.Details.Split('\n').FirstOrDefault(l => l.StartsWith("Text:", StringComparison.OrdinalIgnoreCase));
                if (line != null) report.Title = line.Substring(5).Trim();
            }

            var metaDescTest = report.Tests.FirstOrDefault(t => t.Id == "meta-description");
            if (metaDescTest != null && !string.IsNullOrEmpty(metaDescTest.Details))
            {
                var line = metaDescTest.Details.Split('\n').FirstOrDefault(l => l.StartsWith("Text:", StringComparison.OrdinalIgnoreCase));
                if (line != null) report.Description = line.Substring(5).Trim();
            }

            var canonicalTest = report.Tests.FirstOrDefault(t => t.Id == "canonical");
            // Canonical is taken from Value only when that test passed.
            if (canonicalTest != null && !string.IsNullOrEmpty(canonicalTest.Value) && canonicalTest.Status == "passed")
            {
                report.Canonical = canonicalTest.Value;
            }
        }

        /// <summary>
        /// Appends a tag row only for a value with visible content; null, empty and whitespace-only
        /// values are skipped.
        /// </summary>
        private static void AddMetaItem(List<SocialTagItem> list, string tag, string? val)
        {
            if (string.IsNullOrWhiteSpace(val)) return;
            list.Add(new SocialTagItem { Tag = tag, Value = val });
        }

        /// <summary>
        /// Appends one category, so the order of the caller's calls sets the order of the list.
        /// </summary>
        private static void AddCategory(SeoReport report, string key, string name, int score, int weight, string icon)
        {
            report.Categories.Add(new CategoryScore
            {
                Key = key,
                Name = name,
                Score = score,
                Weight = weight,
                Icon = icon
            });
        }

        /// <summary>
        /// The bands are 90 and up Excellent, 80 to 89 Good, 70 to 79 Fair, 50 to 69 Needs
        /// Improvement, and below 50 Poor, so a score of 85 is Good. Each call returns a new
        /// SeoGrade.
        /// </summary>
        private static SeoGrade MapScoreToGrade(int score)
        {
            if (score >= 90) return new SeoGrade { Label = "Excellent", Color = "#16a34a", Background = "#ecfdf5", Border = "#bbf7d0", Key = "excellent" };
            if (score >= 80) return new SeoGrade { Label = "Good", Color = "#2563eb", Background = "#eff6ff", Border = "#bfdbfe", Key = "good" };
            if (score >= 70) return new SeoGrade { Label = "Fair", Color = "#d97706", Background = "#fffbeb", Border = "#fde68a", Key = "fair" };
            if (score >= 50) return new SeoGrade { Label = "Needs Improvement", Color = "#ea580c", Background = "#fff7ed", Border = "#fed7aa", Key = "needs" };
            return new SeoGrade { Label = "Poor", Color = "#dc2626", Background = "#fef2f2", Border = "#fca5a5", Key = "poor" };
        }

        /// <summary>
        /// E-E-A-T uses lower cutoffs: 80 and up Excellent, 60 to 79 Good, 40 to 59 Fair, and below
        /// 40 Poor. A score of 65 is Good here but would be Needs Improvement under
        /// MapScoreToGrade.
        /// </summary>
        private static SeoGrade MapEeatScoreToGrade(int score)
        {
            if (score >= 80) return new SeoGrade { Label = "Excellent", Color = "#16a34a", Background = "#ecfdf5", Border = "#bbf7d0", Key = "excellent" };
            if (score >= 60) return new SeoGrade { Label = "Good", Color = "#4f46e5", Background = "#eef2ff", Border = "#c7d2fe", Key = "good" };
            if (score >= 40) return new SeoGrade { Label = "Fair", Color = "#d97706", Background = "#fffbeb", Border = "#fde68a", Key = "fair" };
            return new SeoGrade { Label = "Poor", Color = "#dc2626", Background = "#fef2f2", Border = "#fca5a5", Key = "poor" };
        }

        /// <summary>
        /// Static, so it needs no instance; ExecuteBridgeAsync calls it before every run.
        /// </summary>
        public static void PurgeTempAuditFiles()
        {
            try
            {
                string temp = Path.GetTempPath();
                // Deletes the files in the temp folder that match the audit name patterns and are
                // older than a minute. A run's files last no longer than its 20-second timeout, so
                // younger ones may belong to a run still going. Failures on single files or on the
                // folder listing are ignored, so cleanup never stops an audit.
                DateTime cutoff = DateTime.UtcNow.AddMinutes(-1);
                foreach (var file in Directory.GetFiles(temp, "seo_audit_*.html"))
                {
                    try { if (File.GetLastWriteTimeUtc(file) < cutoff) File.Delete(file); } catch { }
                }
                foreach (var file in Directory.GetFiles(temp, "seo_out_*.json"))
                {
                    try { if (File.GetLastWriteTimeUtc(file) < cutoff) File.Delete(file); } catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Searches in this order: the cached path if that file still exists, fixed install
        /// folders, the first line printed by where.exe, then each PATH directory. A hit at any
        /// step is cached. If every step fails, it returns the bare "node" without caching it.
        /// </summary>
        private string ResolveNodeExe()
        {
            if (!string.IsNullOrEmpty(_cachedNodeExe) && File.Exists(_cachedNodeExe)) return _cachedNodeExe;

            // Fixed Windows locations are checked first: under Program Files, Program Files (x86),
            // the roaming npm folder and the local Programs folder.
            string[] standardPaths = new[]
            {
                @"C:\Program Files\nodejs\node.exe",
                @"C:\Program Files (x86)\nodejs\node.exe",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"npm\node.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Programs\node\node.exe")
            };

            foreach (var p in standardPaths)
            {
                if (File.Exists(p))
                {
                    _cachedNodeExe = p;
                    return p;
                }
            }

            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "where.exe",
                    Arguments = "node",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                // Only the first output line is read, since where.exe can list several matches.
                // The wait is capped at one second, and any failure, such as where.exe being
                // absent, falls through to the PATH scan.
                using var p = Process.Start(psi);
                if (p != null)
                {
                    string output = p.StandardOutput.ReadLine()?.Trim() ?? string.Empty;
                    p.WaitForExit(1000);
                    // The line must name an existing file before it is trusted.
                    if (!string.IsNullOrEmpty(output) && File.Exists(output))
                    {
                        _cachedNodeExe = output;
                        return output;
                    }
                }
            }
            catch { }

            string pathVar = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            // PATH is split on semicolons, the Windows separator. Any error while checking a
            // directory skips only that directory.
            foreach (var dir in pathVar.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    string candidate = Path.Combine(dir.Trim(), "node.exe");
                    if (File.Exists(candidate)) { _cachedNodeExe = candidate; return candidate; }
                }
                catch { }
            }

            return "node";
        }

        /// <summary>
        /// Returns the first existing candidate as a normalized full path and caches it. Otherwise
        /// it returns the AppAssets path under the base directory without caching it, so
        /// ExecuteBridgeAsync's existence check fails and reports that path.
        /// </summary>
        private string ResolveBridgeScript()
        {
            if (!string.IsNullOrEmpty(_cachedBridgeScript) && File.Exists(_cachedBridgeScript)) return _cachedBridgeScript;

            // The candidates, in order, are AppAssets next to the binaries, AppAssets three
            // folders above the base directory, AppAssets under the current directory, and the
            // script directly in the base directory.
            string[] candidates = new[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppAssets", "bridge_runner.js"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "AppAssets", "bridge_runner.js"),
                Path.Combine(Directory.GetCurrentDirectory(), "AppAssets", "bridge_runner.js"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bridge_runner.js")
            };

            foreach (var c in candidates)
            {
                try
                {
                    // GetFullPath collapses the ".." segments so the cached path is absolute. A
                    // path it rejects is skipped.
                    string full = Path.GetFullPath(c);
                    if (File.Exists(full))
                    {
                        _cachedBridgeScript = full;
                        return full;
                    }
                }
                catch { }
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppAssets", "bridge_runner.js");
        }
    }
}
