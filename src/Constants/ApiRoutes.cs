using System;
using System.Collections.Generic;

namespace Ultimate_SEO_Checker.Constants
{
    /// <summary>
    /// Where the backend lives. ApiHelper.ResolveBaseUrlAsync probes CandidateUrls in order and
    /// stores the first that answers in BaseUrl.
    /// </summary>
    public static class ApiRoutes
    {
        public static readonly string[] CandidateUrls = BuildCandidates();

        public static string BaseUrl { get; set; } = CandidateUrls[0];

        /// <summary>
        /// Joins a root-relative endpoint to BaseUrl; an absolute http(s) URL comes back unchanged.
        /// </summary>
        public static string BuildUrl(string endpoint)
        {
            if (endpoint.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                endpoint.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return endpoint;
            return BaseUrl.TrimEnd('/') + "/" + endpoint.TrimStart('/');
        }

        private static string[] BuildCandidates()
        {
            var candidates = new List<string>();
            // SEO_CHECKER_API_URL points the app at another backend, such as the stand-in on this
            // machine; it is tried before the production URL.
            var configured = Environment.GetEnvironmentVariable("SEO_CHECKER_API_URL");
            if (!string.IsNullOrWhiteSpace(configured)) candidates.Add(configured.Trim());
            candidates.Add("https://seo-checker.example");
            return candidates.ToArray();
        }
    }
}
