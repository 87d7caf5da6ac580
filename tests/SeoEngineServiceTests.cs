/*
 * Drives SeoEngineService.AnalyzeWebsiteAsync against HttpListener sites on free loopback ports.
 * One site redirects, serves gzip HTML with two security headers, points robots.txt at a sitemap
 * in a non-default place, and answers 404 for anything else; the test then checks the report
 * fields and every progress step the audit reports. The other site answers every path with JSON,
 * and a port with no listener stands in for an unreachable host; both must end in readable
 * exception messages. Each listener is disposed by its using declaration, which ends its serving
 * loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Xunit;

namespace SeoChecker.Tests
{
    /// <summary>
    /// SeoEngineService audits a site served on 127.0.0.1 by the test, and fails readably.
    /// </summary>
    [Collection("Bridge")]
    public class SeoEngineServiceTests
    {
        /// <summary>
        /// Report adds straight to Seen, unlike Progress&lt;T&gt;, which posts its callback
        /// elsewhere, so the list is complete as soon as the audit's task finishes.
        /// </summary>
        private sealed class StepLog : IProgress<(int percentage, string step)>
        {
            public readonly List<(int percentage, string step)> Seen = new();
            public void Report((int percentage, string step) value) => Seen.Add(value);
        }

        [Fact]
        public async Task AuditReportsWhatTheServedSiteHolds()
        {
            // The links are /menu and the relative "contact" (internal), other.test (external),
            // and a mailto that the assertions below leave out of TotalLinks.
            byte[] page = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><title>Fresh Bakery Hours</title></head><body>" +
                "<h1>Open daily</h1><a href=\"/menu\">Menu</a> <a href=\"contact\">Contact</a> " +
                "<a href=\"https://other.test/map\">Map</a> <a href=\"mailto:a@b.test\">Mail</a></body></html>");
            string root = $"http://127.0.0.1:{FreePort()}";
            using var site = Serve(root, ctx =>
            {
                switch (ctx.Request.Url!.AbsolutePath)
                {
                    case "/start":
                        // The audit starts at /start, and the 301 sends it to the root, so
                        // report.Url must be the final address.
                        ctx.Response.StatusCode = 301;
                        ctx.Response.RedirectLocation = root + "/";
                        break;
                    case "/":
                        // leaveOpen is true so the MemoryStream survives the GZipStream's dispose.
                        // That dispose flushes the last compressed bytes before ToArray reads
                        // them.
                        var zipped = new MemoryStream();
                        using (var gzip = new GZipStream(zipped, CompressionMode.Compress, true)) gzip.Write(page);
                        ctx.Response.AddHeader("Content-Encoding", "gzip");
                        ctx.Response.AddHeader("X-Frame-Options", "DENY");
                        ctx.Response.AddHeader("X-Content-Type-Options", "nosniff");
                        Send(ctx, 200, "text/html; charset=utf-8", zipped.ToArray());
                        break;
                    case "/robots.txt":
                        // The empty Disallow blocks nothing, and the Sitemap line is the only way
                        // the audit can find /maps/pages.xml.
                        Send(ctx, 200, "text/plain", Encoding.UTF8.GetBytes($"User-agent: *\nDisallow:\nSitemap: {root}/maps/pages.xml\n"));
                        break;
                    case "/maps/pages.xml":
                        // The sitemap lists three loc entries, which gives SitemapUrlCount 3.
                        Send(ctx, 200, "application/xml", Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><urlset>" +
                            string.Concat(new[] { "/", "/menu", "/contact" }.Select(p => $"<url><loc>{root}{p}</loc></url>")) + "</urlset>"));
                        break;
                    default:
                        // Any other path gets a 404, and the assertions below expect
                        // NotFoundStatusCode to be 404.
                        Send(ctx, 404, "text/html", Encoding.UTF8.GetBytes("<p>Not here</p>"));
                        break;
                }
            });
            var log = new StepLog();

            SeoReport report = await SeoEngineService.Instance.AnalyzeWebsiteAsync(root + "/start", log);

            Assert.Equal((root + "/", "Fresh Bakery Hours"), (report.Url, report.Title));
            // HtmlSizeBytes must equal the uncompressed page length, so size is measured after
            // gzip is undone. The http scheme gives IsHttps false.
            Assert.Equal((200, false, (long)page.Length, "gzip"), (report.StatusCode, report.IsHttps, report.HtmlSizeBytes, report.ContentEncoding));
            // Only X-Frame-Options and X-Content-Type-Options are sent, so HSTS and CSP read as
            // absent.
            Assert.Equal((true, true, false, false), (report.HasXFrame, report.HasXContentType, report.HasHsts, report.HasCsp));
            Assert.Equal((3, 2, 1), (report.TotalLinks, report.InternalLinks, report.ExternalLinks));
            Assert.Equal((true, root + "/robots.txt"), (report.HasRobotsTxt, report.RobotsTxtUrl));
            Assert.Equal((true, root + "/maps/pages.xml", 3), (report.HasSitemap, report.SitemapUrl, report.SitemapUrlCount));
            Assert.Equal(404, report.NotFoundStatusCode);

            string[] steps = SeoEngineService.AuditSteps;
            Assert.Equal(18, steps.Length);
            Assert.Equal(steps.Length, log.Seen.Count);
            // Each reported step text must begin with the matching AuditSteps entry, in the same
            // order. The report may add more text after it.
            Assert.All(steps.Zip(log.Seen), s => Assert.StartsWith(s.First, s.Second.step));
            // Percentages must rise strictly with every report and end at exactly 100.
            Assert.All(log.Seen.Zip(log.Seen.Skip(1)), p => Assert.True(p.First.percentage < p.Second.percentage));
            Assert.Equal(100, log.Seen[^1].percentage);
        }

        [Fact]
        public async Task UnreachableOrNonHtmlSitesEndInAReadableError()
        {
            string root = $"http://127.0.0.1:{FreePort()}";
            using var site = Serve(root, ctx => Send(ctx, 200, "application/json", Encoding.UTF8.GetBytes("{}")));

            var notHtml = await Assert.ThrowsAnyAsync<Exception>(() => SeoEngineService.Instance.AnalyzeWebsiteAsync(root + "/data", new StepLog()));
            // A non-HTML answer has to produce this exact message, naming the URL and the content
            // type it returned.
            Assert.Equal($"{root}/data is not an HTML page (it answered with application/json).", notHtml.Message);

            // A newly probed port has no listener, so the connection is refused. The expected
            // message names only the host.
            var unreachable = await Assert.ThrowsAnyAsync<Exception>(() => SeoEngineService.Instance.AnalyzeWebsiteAsync($"http://127.0.0.1:{FreePort()}/", new StepLog()));
            Assert.StartsWith("Could not reach 127.0.0.1: ", unreachable.Message);
        }

        /// <summary>
        /// Binding port 0 lets the operating system pick a free loopback port; the probe is stopped
        /// so that port can be bound again.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// HttpListener prefixes must end in "/". The background loop handles one request at a
        /// time.
        /// </summary>
        private static HttpListener Serve(string root, Action<HttpListenerContext> handle)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(root + "/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = await listener.GetContextAsync();
                        handle(ctx);
                        // Close sends whatever the handler wrote and ends that request before the
                        // next one is awaited.
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { } // The listener was closed at the end of the test.
            });
            return listener;
        }

        /// <summary>
        /// Status and content type are set before the body is written, because HttpListener sends
        /// headers with the first write.
        /// </summary>
        private static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.OutputStream.Write(body);
        }
    }
}
