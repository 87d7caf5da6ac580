/*
 * Wraps one process-wide HttpClient for calls to the backend API. A static constructor builds a
 * pooled, decompressing client with a 15-second ceiling and JSON defaults. ResolveBaseUrlAsync
 * then probes each candidate base URL under a lock and stores the first one that answers a ping in
 * ApiRoutes.BaseUrl, or the first candidate if none does. The GET, POST and DELETE helpers map an
 * endpoint through ApiRoutes.BuildUrl. GetStringAsync and PostRawAsync do the transport, and the
 * typed and JsonDocument variants parse their string result. Failures in the send and parse steps
 * come back as null or default after a debug trace rather than as exceptions.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Ultimate_SEO_Checker.Constants;

namespace Ultimate_SEO_Checker.Helpers
{
    public static class ApiHelper
    {
        /// <summary>
        /// One client for the whole process, so sockets are pooled and reused across every helper
        /// here instead of being opened per call.
        /// </summary>
        private static readonly HttpClient _httpClient;
        /// <summary>
        /// A count of 1 makes concurrent ResolveBaseUrlAsync calls queue behind each other rather
        /// than probe the candidates in parallel.
        /// </summary>
        private static readonly SemaphoreSlim _resolveLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Set once a base URL has been stored, including the fallback, and read outside the lock
        /// by the fast path in ResolveBaseUrlAsync.
        /// </summary>
        private static bool _isResolved = false;

        // Shared JSON options
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        /// <summary>
        /// Runs once, before first use of any member, so the handler and default headers are fixed
        /// for the life of the process.
        /// </summary>
        static ApiHelper()
        {
            // The 15-minute PooledConnectionLifetime recycles connections so a long-lived static
            // client still picks up DNS changes. Idle connections close after 2 minutes, at most
            // 20 are open per server, and responses are decompressed before any helper reads them.
            var handler = new SocketsHttpHandler
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(15),
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                MaxConnectionsPerServer = 20,
                // Enable transparent socket GZIP/Brotli decompression
                AutomaticDecompression = System.Net.DecompressionMethods.All,
                // Enable multiple connection lines
                EnableMultipleHttp2Connections = true
            };

            // This Timeout applies on top of each helper's own timeoutSeconds token, so the
            // shorter one wins: a caller passing 30 is still cut off at 15 seconds.
            _httpClient = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromSeconds(15)
            };

            // Add HTTP headers
            _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd($"UltimateSeoChecker/1.0.5 (Windows; {Environment.OSVersion.VersionString})");
            // Default headers, the User-Agent above and this Accept, go on every request,
            // including the pings and form posts that never call ApplyHeaders.
            _httpClient.DefaultRequestHeaders.Accept.ParseAdd("application/json");
        }

        /// <summary>
        /// Exposes the shared instance; disposing it or changing its default headers would affect
        /// every helper in this class.
        /// </summary>
        public static HttpClient Client => _httpClient;

        /// <summary>
        /// Resolves the API base URL asynchronously by checking which candidate server is available.
        /// </summary>
        public static async Task<string> ResolveBaseUrlAsync(bool forceRefresh = false)
        {
            // Fast path that skips the lock once resolved. forceRefresh bypasses this check and
            // the one inside the lock, so every candidate is probed again.
            if (_isResolved && !forceRefresh) return ApiRoutes.BaseUrl;

            await _resolveLock.WaitAsync();
            try
            {
                // Check again after wait lock caught
                if (_isResolved && !forceRefresh) return ApiRoutes.BaseUrl;

                // Candidates are tried in array order, and the first one answering with a success
                // status wins, so the order of CandidateUrls is the priority order.
                foreach (var candidate in ApiRoutes.CandidateUrls)
                {
                    try
                    {
                        // All trailing slashes are stripped, so the stored base never ends in '/'.
                        // A candidate ending in '/' or '//' pings the same path as one ending
                        // without.
                        var cleanUrl = candidate.TrimEnd('/');
                        var testUrl = cleanUrl + "/api/app-routes/ping"; // lightweight route-based ping endpoint

                        using var pingReq = new HttpRequestMessage(HttpMethod.Get, testUrl);
                        // Each probe is capped at 2 seconds, so an unreachable server delays
                        // resolution by at most that much before the next candidate is tried.
                        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
                        var res = await _httpClient.SendAsync(pingReq, cts.Token);
                        
                        // A reachable server answering with a non-success status is skipped
                        // without a debug trace; only thrown exceptions are logged below.
                        if (res.IsSuccessStatusCode)
                        {
                            ApiRoutes.BaseUrl = cleanUrl;
                            _isResolved = true;
                            return cleanUrl;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Timeouts, DNS and connection errors for one candidate are swallowed here
                        // so the loop moves on to the next.
                        System.Diagnostics.Debug.WriteLine($"Candidate check failed for {candidate}: {ex.Message}");
                    }
                }

                // Default to first candidate if none succeeded (remote production default)
                ApiRoutes.BaseUrl = ApiRoutes.CandidateUrls.Length > 0 ? ApiRoutes.CandidateUrls[0] : "https://seo-checker.example";
                // Marked resolved even when no ping succeeded, so later calls reuse the fallback
                // without probing until forceRefresh is passed. The fallback stores the first
                // candidate as listed, without the trailing-slash trim applied to pinged ones.
                _isResolved = true;
                return ApiRoutes.BaseUrl;
            }
            finally
            {
                _resolveLock.Release();
            }
        }

        /// <summary>
        /// Executes a typed GET request and deserializes the JSON response.
        /// </summary>
        public static async Task<T?> GetAsync<T>(string endpoint, string? bearerToken = null, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            // A failed request, an error status and an empty or whitespace body all reach the
            // caller the same way, as default(T): null for reference types, zero or false for
            // value types.
            var json = await GetStringAsync(endpoint, bearerToken, timeoutSeconds, cancellationToken);
            if (string.IsNullOrWhiteSpace(json)) return default;

            try
            {
                // Property names match case-insensitively through JsonOptions. A body whose shape
                // doesn't fit T is logged and becomes default instead of throwing.
                return JsonSerializer.Deserialize<T>(json, JsonOptions);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to deserialize response from {ApiRoutes.BuildUrl(endpoint)}: {ex.Message}");
                return default;
            }
        }

        /// <summary>
        /// Gets a dynamic JSON document object from the endpoint.
        /// </summary>
        public static async Task<JsonDocument?> GetJsonAsync(string endpoint, string? bearerToken = null, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            var json = await GetStringAsync(endpoint, bearerToken, timeoutSeconds, cancellationToken);
            if (string.IsNullOrWhiteSpace(json)) return null;

            try
            {
                // The returned JsonDocument holds pooled memory, so the caller owns it and should
                // dispose it when done.
                return JsonDocument.Parse(json);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to parse JSON from {ApiRoutes.BuildUrl(endpoint)}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Raw string GET request with timeout handling.
        /// </summary>
        public static async Task<string?> GetStringAsync(string endpoint, string? bearerToken = null, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            var url = ApiRoutes.BuildUrl(endpoint);
            using var request = new HttpRequestMessage(HttpMethod.Get, url);

            ApplyHeaders(request, bearerToken);

            // Linking to the caller's token means either the caller's cancellation or the per-call
            // timeout stops the send. The body read must also finish inside the same window, 10
            // seconds by default.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));

            try
            {
                // The catch below also turns caller cancellation into null, so the result alone
                // doesn't tell it apart from a network error or timeout.
                using var response = await _httpClient.SendAsync(request, cts.Token);
                if (!response.IsSuccessStatusCode)
                {
                    System.Diagnostics.Debug.WriteLine($"GET request to {url} failed with status {response.StatusCode}.");
                    return null;
                }

                return await response.Content.ReadAsStringAsync(cts.Token);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Exception on GET request to {url}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Posts JSON content and gets response as parsed JsonDocument.
        /// </summary>
        public static async Task<JsonDocument?> PostJsonAsync(string endpoint, object? payload, string? bearerToken = null, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            // Returns null for a failed POST, an empty body or unparsable JSON alike; a non-null
            // document is the caller's to dispose.
            var jsonString = await PostRawAsync(endpoint, payload, bearerToken, timeoutSeconds, cancellationToken);
            if (string.IsNullOrWhiteSpace(jsonString)) return null;

            try
            {
                return JsonDocument.Parse(jsonString);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to parse POST response from {ApiRoutes.BuildUrl(endpoint)}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Posts JSON content and deserializes a typed object result.
        /// </summary>
        public static async Task<TResult?> PostAsync<TResult>(string endpoint, object? payload, string? bearerToken = null, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            var jsonString = await PostRawAsync(endpoint, payload, bearerToken, timeoutSeconds, cancellationToken);
            if (string.IsNullOrWhiteSpace(jsonString)) return default;

            try
            {
                return JsonSerializer.Deserialize<TResult>(jsonString, JsonOptions);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Failed to deserialize POST response from {ApiRoutes.BuildUrl(endpoint)}: {ex.Message}");
                return default;
            }
        }

        /// <summary>
        /// Provides raw JSON string response from a POST request.
        /// </summary>
        public static async Task<string?> PostRawAsync(string endpoint, object? payload, string? bearerToken = null, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            var url = ApiRoutes.BuildUrl(endpoint);
            using var request = new HttpRequestMessage(HttpMethod.Post, url);

            ApplyHeaders(request, bearerToken);

            // With a null payload the request has no body and so no Content-Type header.
            if (payload != null)
            {
                // A string payload is sent verbatim as already-serialized JSON. Anything else is
                // serialized with the camelCase policy, e.g. new { PageUrl = "x" } becomes
                // {"pageUrl":"x"}.
                var jsonStr = payload is string s ? s : JsonSerializer.Serialize(payload, JsonOptions);
                request.Content = new StringContent(jsonStr, Encoding.UTF8, "application/json");
            }

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));

            try
            {
                using var response = await _httpClient.SendAsync(request, cts.Token);
                if (!response.IsSuccessStatusCode)
                {
                    System.Diagnostics.Debug.WriteLine($"POST request to {url} failed with status {response.StatusCode}.");
                    return null;
                }

                return await response.Content.ReadAsStringAsync(cts.Token);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Exception on POST request to {url}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Posts form-encoded content to an absolute URL, returning raw string.
        /// </summary>
        public static async Task<string?> PostFormAsync(string url, IEnumerable<KeyValuePair<string, string>> formData, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            // Passed through BuildUrl like every other endpoint; an absolute http(s) URL comes back
            // unchanged.
            var absoluteUrl = ApiRoutes.BuildUrl(url);
            // Unlike the JSON helpers, this one never calls ApplyHeaders, so no bearer token is
            // sent. Only the client defaults go out, with the pairs URL-encoded as the body.
            using var request = new HttpRequestMessage(HttpMethod.Post, absoluteUrl)
            {
                Content = new FormUrlEncodedContent(formData)
            };

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));

            try
            {
                using var response = await _httpClient.SendAsync(request, cts.Token);
                if (!response.IsSuccessStatusCode)
                {
                    System.Diagnostics.Debug.WriteLine($"POST form request to {url} failed with status {response.StatusCode}.");
                    return null;
                }
                return await response.Content.ReadAsStringAsync(cts.Token);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Exception on POST form request to {url}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Deletes a resource and optionally posts JSON body, returning parsed JsonDocument.
        /// </summary>
        public static async Task<JsonDocument?> DeleteJsonAsync(string endpoint, object? payload = null, string? bearerToken = null, int timeoutSeconds = 10, CancellationToken cancellationToken = default)
        {
            // Same send path as PostRawAsync, but the JSON body is optional and the response is
            // parsed here rather than in a wrapper.
            var url = ApiRoutes.BuildUrl(endpoint);
            using var request = new HttpRequestMessage(HttpMethod.Delete, url);
            ApplyHeaders(request, bearerToken);

            if (payload != null)
            {
                var jsonStr = payload is string s ? s : JsonSerializer.Serialize(payload, JsonOptions);
                request.Content = new StringContent(jsonStr, Encoding.UTF8, "application/json");
            }

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));

            try
            {
                using var response = await _httpClient.SendAsync(request, cts.Token);
                if (!response.IsSuccessStatusCode)
                {
                    System.Diagnostics.Debug.WriteLine($"DELETE request to {url} failed with status {response.StatusCode}.");
                    return null;
                }

                var resStr = await response.Content.ReadAsStringAsync(cts.Token);
                // A success with an empty body returns null, the same value as a failure, so a
                // null result alone doesn't show whether the delete happened.
                if (!string.IsNullOrWhiteSpace(resStr))
                {
                    // Parsing sits inside the try, so malformed JSON in a success response also
                    // comes back as null; a returned document is the caller's to dispose.
                    return JsonDocument.Parse(resStr);
                }
                return null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Exception on DELETE request to {url}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Shared by the GET, POST and DELETE JSON helpers, but not by the ping or the form post.
        /// </summary>
        private static void ApplyHeaders(HttpRequestMessage request, string? bearerToken)
        {
            request.Headers.Accept.Clear();
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A null, empty or whitespace token adds no Authorization header, so the call goes out
            // anonymous.
            if (!string.IsNullOrWhiteSpace(bearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
            }
        }
    }
}
