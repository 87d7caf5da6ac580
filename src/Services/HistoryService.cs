/*
 * Keeps a newest-first list of audit history entries for the current user, mirrors it to a
 * per-user JSON file under local application data, and syncs it with a backend audit-history
 * endpoint. Reading replaces the list with the server's rows and falls back to the file when the
 * request or parsing fails. Adds (only when signed in), deletes and clears call the server first,
 * then change the list and rewrite the file whatever the server answered. The signed-in user from
 * GoogleAuthService supplies the identity fields sent with every request and also picks the cache
 * file, so a sign-in change between calls switches files. A separate file, not keyed by user,
 * holds the last full report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Ultimate_SEO_Checker.Helpers;
using Ultimate_SEO_Checker.Models;

namespace Ultimate_SEO_Checker.Services
{
    /// <summary>
    /// Service for managing audit history.
    /// Saves and loads audit history to/from a local JSON file.
    /// </summary>
    public class HistoryService
    {
        /// <summary>
        /// Created on first read of Instance; the constructor is private, so Instance is the only
        /// way to obtain the service.
        /// </summary>
        private static HistoryService? _instance;

        /// <summary>
        /// Gets the singleton instance of HistoryService.
        /// </summary>
        public static HistoryService Instance
        {
            get
            {
                // The service is built only on the first call, and so loads the cache of whoever
                // is signed in at that moment; later calls return the same object.
                _instance ??= new HistoryService();
                return _instance;
            }
        }

        /// <summary>
        /// Created in the constructor, so the cache and report writes below can assume the folder
        /// exists.
        /// </summary>
        private readonly string _appDataDir;
        /// <summary>
        /// Fixed at construction and not keyed by user, so every account reads and overwrites the
        /// same last report.
        /// </summary>
        private readonly string _lastReportFilePath;
        /// <summary>
        /// Replaced whole, not merged, by the fetch and by the cache fallback; the initializer is
        /// overwritten in the constructor.
        /// </summary>
        private List<HistoryEntry> _entries = new();

        /// <summary>
        /// Gets the list of audit history entries.
        /// </summary>
        public IReadOnlyList<HistoryEntry> Entries => _entries.AsReadOnly();

        private HistoryService()
        {
            _appDataDir = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "UltimateSEOChecker");
            // Does nothing when the folder already exists, so it can run on every start.
            Directory.CreateDirectory(_appDataDir);
            _lastReportFilePath = System.IO.Path.Combine(_appDataDir, "last_report.json");
            // The list starts from the disk cache of the user current at construction; the server
            // is read only when FetchHistoryFromDatabaseAsync is called.
            _entries = LoadUserLocalCache();
        }

        private string GetUserCacheFilePath()
        {
            var user = GoogleAuthService.Instance.CurrentUser;
            // All signed-out use shares one anonymous file.
            if (!user.IsSignedIn)
            {
                return System.IO.Path.Combine(_appDataDir, "history_anon.json");
            }

            // The local cache file is keyed by email first, then Google id, then backend user id
            string userKey;
            if (!string.IsNullOrWhiteSpace(user.Email))
            {
                userKey = user.Email.ToLowerInvariant().Replace("@", "_").Replace(".", "_");
            }
            else if (!string.IsNullOrWhiteSpace(user.GoogleId))
            {
                userKey = "gid_" + user.GoogleId;
            }
            else if (user.BackendUserId.HasValue)
            {
                userKey = "uid_" + user.BackendUserId.Value.ToString();
            }
            else
            {
                // Signed in but with none of the three identifiers, so all such sessions share
                // history_default.json.
                userKey = "default";
            }

            // Resolved afresh on each load and save, so a sign-in or sign-out between calls makes
            // the next save go to a different file.
            return System.IO.Path.Combine(_appDataDir, $"history_{userKey}.json");
        }

        private List<HistoryEntry> LoadUserLocalCache()
        {
            try
            {
                string cacheFile = GetUserCacheFilePath();
                // A missing file, JSON that reads as null, or any read or parse error all give an
                // empty list; errors are swallowed, not reported.
                if (File.Exists(cacheFile))
                {
                    string json = File.ReadAllText(cacheFile);
                    var loaded = JsonSerializer.Deserialize<List<HistoryEntry>>(json);
                    if (loaded != null)
                    {
                        return loaded;
                    }
                }
            }
            catch { }
            return new List<HistoryEntry>();
        }

        private void SaveUserLocalCache(List<HistoryEntry> items)
        {
            try
            {
                string cacheFile = GetUserCacheFilePath();
                // The whole list is rewritten each time; write errors are swallowed, so the
                // in-memory list can then differ from the file.
                string json = JsonSerializer.Serialize(items, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(cacheFile, json);
            }
            catch { }
        }

        /// <summary>
        /// Fetches audit history from the backend API for the signed-in user.
        /// </summary>
        public async System.Threading.Tasks.Task<List<HistoryEntry>> FetchHistoryFromDatabaseAsync()
        {
            var user = GoogleAuthService.Instance.CurrentUser;
            if (!user.IsSignedIn)
            {
                // Signed out: the in-memory list is emptied but the anonymous file is left as it
                // is, and the caller gets a new empty list rather than _entries.
                _entries.Clear();
                return new List<HistoryEntry>();
            }

            // Awaited before the request is built, as in every method here that calls the backend.
            await GoogleAuthService.Instance.ResolveBackendUrlAsync();

            string token = user.ApiToken ?? string.Empty;
            string email = user.Email ?? string.Empty;
            string firebaseUid = user.GoogleId ?? string.Empty;
            string backendUidStr = user.BackendUserId?.ToString() ?? string.Empty;

            var queryParams = new List<string>();
            // Each identity value is sent only when non-empty and is URL-escaped; with none
            // present the query is a bare "?".
            if (!string.IsNullOrEmpty(token)) queryParams.Add("token=" + Uri.EscapeDataString(token));
            if (!string.IsNullOrEmpty(email)) queryParams.Add("email=" + Uri.EscapeDataString(email));
            if (!string.IsNullOrEmpty(firebaseUid)) queryParams.Add("firebase_uid=" + Uri.EscapeDataString(firebaseUid));
            if (!string.IsNullOrEmpty(backendUidStr)) queryParams.Add("user_id=" + Uri.EscapeDataString(backendUidStr));

            string query = "?" + string.Join("&", queryParams);
            string endpoint = "/api/app-routes/audit-history" + query;

            try
            {
                // The token goes both in the query and to the helper as the bearer token; the
                // request times out after 10 seconds.
                using var doc = await ApiHelper.GetJsonAsync(endpoint, token, 10);
                // A null document, success not true, or a missing or non-array history all skip to
                // the local cache fallback below.
                if (doc != null)
                {
                    var root = doc.RootElement;
                    if (root.TryGetProperty("success", out var successProp) && successProp.GetBoolean() &&
                        root.TryGetProperty("history", out var historyArray) && historyArray.ValueKind == System.Text.Json.JsonValueKind.Array)
                    {
                        var dbEntries = new List<HistoryEntry>();
                        foreach (var item in historyArray.EnumerateArray())
                        {
                            // A missing id gives 0, so the entry's Id becomes audit_0. GetInt32
                            // throws on a non-integer value, which ends the loop in the catch and
                            // falls back to the cache.
                            int id = item.TryGetProperty("id", out var idEl) ? idEl.GetInt32() : 0;
                            string url = item.TryGetProperty("audited_url", out var urlEl) ? (urlEl.GetString() ?? "") : "";
                            string visitedTimeStr = item.TryGetProperty("visited_time", out var timeEl) ? (timeEl.GetString() ?? "") : "";
                            // visited_time wins; created_at is read only when visited_time is
                            // absent, null or empty.
                            if (string.IsNullOrEmpty(visitedTimeStr) && item.TryGetProperty("created_at", out var createdAtEl))
                            {
                                visitedTimeStr = createdAtEl.GetString() ?? "";
                            }

                            DateTime timestamp = DateTime.UtcNow;
                            // Parsed with the current culture; an unparseable or empty time keeps
                            // the time of this fetch.
                            if (DateTime.TryParse(visitedTimeStr, out var parsedTime))
                            {
                                timestamp = parsedTime;
                            }

                            int score = 0;
                            // The score may come as a number or as a numeric string, the form
                            // AddEntryAsync posts; anything else leaves 0, and a string such as
                            // "74.5" fails int.TryParse and also gives 0.
                            if (item.TryGetProperty("overall_score", out var scoreEl))
                            {
                                if (scoreEl.ValueKind == System.Text.Json.JsonValueKind.Number)
                                {
                                    score = scoreEl.GetInt32();
                                }
                                else if (scoreEl.ValueKind == System.Text.Json.JsonValueKind.String && int.TryParse(scoreEl.GetString(), out int parsedScore))
                                {
                                    score = parsedScore;
                                }
                            }

                            // Defaults for rows without usable summary data.
                            string gradeLabel = "Fair";
                            int passed = 0, warning = 0, failed = 0;
                            string? reportJson = null;

                            if (item.TryGetProperty("summery_checks", out var summeryChecksEl))
                            {
                                System.Text.Json.JsonElement checksObj = summeryChecksEl;
                                // summery_checks may be an object or a string holding one; a
                                // string that fails to parse keeps the String kind, so the Object
                                // check below skips it and the defaults stay.
                                if (summeryChecksEl.ValueKind == System.Text.Json.JsonValueKind.String)
                                {
                                    try
                                    {
                                        checksObj = System.Text.Json.JsonDocument.Parse(summeryChecksEl.GetString() ?? "{}").RootElement;
                                    }
                                    catch { }
                                }

                                if (checksObj.ValueKind == System.Text.Json.JsonValueKind.Object)
                                {
                                    if (checksObj.TryGetProperty("grade", out var gradeEl))
                                    {
                                        gradeLabel = gradeEl.GetString() ?? "Fair";
                                    }

                                    if (checksObj.TryGetProperty("counts", out var countsEl) && countsEl.ValueKind == System.Text.Json.JsonValueKind.Object)
                                    {
                                        if (countsEl.TryGetProperty("passed", out var passEl)) passed = passEl.GetInt32();
                                        if (countsEl.TryGetProperty("warning", out var warnEl)) warning = warnEl.GetInt32();
                                        if (countsEl.TryGetProperty("failed", out var failEl)) failed = failEl.GetInt32();
                                    }

                                    if (checksObj.TryGetProperty("reportData", out var reportDataEl) && reportDataEl.ValueKind == System.Text.Json.JsonValueKind.Object)
                                    {
                                        // Kept as raw JSON text; it is not deserialized here.
                                        reportJson = reportDataEl.GetRawText();
                                    }
                                }
                            }

                            // When all three counts are 0, fixed counts come from the score band:
                            // score 75 is below 80 but at least 70, so it gets 26 passed, 32
                            // warning and 4 failed. AddEntryAsync uses the same table.
                            if (passed == 0 && warning == 0 && failed == 0)
                            {
                                if (score >= 80) { passed = 32; warning = 27; failed = 3; }
                                else if (score >= 70) { passed = 26; warning = 32; failed = 4; }
                                else if (score >= 50) { passed = 20; warning = 35; failed = 8; }
                                else { passed = 12; warning = 30; failed = 18; }
                            }

                            dbEntries.Add(new HistoryEntry
                            {
                                Id = $"audit_{id}",
                                DbId = id,
                                Url = url,
                                Timestamp = timestamp,
                                OverallScore = score,
                                GradeLabel = gradeLabel,
                                PassedCount = passed,
                                WarningCount = warning,
                                FailedCount = failed,
                                ReportJson = reportJson
                            });
                        }

                        // The server rows replace the list and are written to the cache; unlike
                        // AddEntryAsync, no cap of 30 is applied here.
                        _entries = dbEntries;
                        SaveUserLocalCache(_entries);
                        return _entries;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors reach only debug output; the caller still gets a list from the cache.
                System.Diagnostics.Debug.WriteLine($"[HistoryService] Error fetching from database: {ex.Message}");
            }

            // Fallback to local cache
            _entries = LoadUserLocalCache();
            return _entries;
        }

        /// <summary>
        /// Adds a new history entry and syncs it with the backend API.
        /// </summary>
        public async System.Threading.Tasks.Task<HistoryEntry?> AddEntryAsync(string url, int score, string gradeLabel,
            int passed = 0, int warning = 0, int failed = 0, SeoReport? report = null)
        {
            var user = GoogleAuthService.Instance.CurrentUser;
            if (!user.IsSignedIn)
            {
                // Signed out: nothing is posted or stored locally, and null tells the caller no
                // entry was made.
                return null;
            }

            if (passed == 0 && warning == 0 && failed == 0)
            {
                if (score >= 80) { passed = 32; warning = 27; failed = 3; }
                else if (score >= 70) { passed = 26; warning = 32; failed = 4; }
                else if (score >= 50) { passed = 20; warning = 35; failed = 8; }
                else { passed = 12; warning = 30; failed = 18; }
            }

            // The Id is built from Unix milliseconds until the server returns a database id; if
            // the post fails, the entry keeps this Id and no DbId.
            var entry = new HistoryEntry
            {
                Id = $"audit_{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}",
                Url = url,
                Score = score,
                GradeLabel = gradeLabel,
                PassedCount = passed,
                WarningCount = warning,
                FailedCount = failed,
                ReportJson = report != null ? JsonSerializer.Serialize(report) : null,
                Timestamp = DateTime.UtcNow
            };

            try
            {
                await GoogleAuthService.Instance.ResolveBackendUrlAsync();

                string token = user.ApiToken ?? string.Empty;
                string email = user.Email ?? string.Empty;
                string firebaseUid = user.GoogleId ?? string.Empty;

                // The identity fields match the GET query; overall_score goes as a string, which
                // the fetch's string branch reads back, and visited_time is ISO 8601 round-trip
                // text.
                var payload = new
                {
                    token = token,
                    email = email,
                    firebase_uid = firebaseUid,
                    user_id = user.BackendUserId,
                    audited_url = url,
                    visited_time = DateTime.UtcNow.ToString("o"),
                    overall_score = score.ToString(),
                    summery_checks = new
                    {
                        counts = new { passed = passed, warning = warning, failed = failed },
                        grade = gradeLabel,
                        gradeBgColor = entry.ScoreBg,
                        gradeColor = entry.ScoreColor,
                        // The report goes as the already serialized JSON, so ApiHelper's camelCase
                        // policy leaves its names as the C# ones that Deserialize<SeoReport> reads.
                        reportData = entry.ReportJson != null ? JsonSerializer.Deserialize<JsonElement>(entry.ReportJson) : (JsonElement?)null
                    }
                };

                using var postDoc = await ApiHelper.PostJsonAsync("/api/app-routes/audit-history", payload, token, 10);
                if (postDoc != null)
                {
                    var root = postDoc.RootElement;
                    // Only history.id is read from the reply; any other shape leaves the temporary
                    // Id, and a non-integer id throws into the catch.
                    if (root.TryGetProperty("history", out var historyObj))
                    {
                        if (historyObj.TryGetProperty("id", out var idEl))
                        {
                            int dbId = idEl.GetInt32();
                            entry.DbId = dbId;
                            entry.Id = $"audit_{dbId}";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged only; the entry is still stored locally below.
                System.Diagnostics.Debug.WriteLine($"[HistoryService] Exception saving to database: {ex.Message}");
            }

            // Also update immediate local cache
            _entries.RemoveAll(e => e.Url.Equals(url, StringComparison.OrdinalIgnoreCase));
            // Any earlier entry for the same URL, compared ignoring case, has just been removed,
            // so a re-audit moves the URL to the top instead of adding a duplicate.
            _entries.Insert(0, entry);
            // With 30 entries and a new URL the list reaches 31, and GetRange keeps the first 30,
            // dropping the oldest.
            if (_entries.Count > 30)
            {
                _entries = _entries.GetRange(0, 30);
            }
            // Runs whether or not the post succeeded, so the local cache gets the entry even when
            // the server did not.
            SaveUserLocalCache(_entries);

            return entry;
        }

        /// <summary>
        /// Adds a new history entry (Synchronous wrapper).
        /// </summary>
        public void AddEntry(string url, int score, string gradeLabel,
            int passed = 0, int warning = 0, int failed = 0, string? reportJson = null)
        {
            // Fire-and-forget: the caller cannot await or see failures. It runs on the caller's
            // thread, not a pool thread, so the list is changed where the other code reads it.
            _ = new Func<System.Threading.Tasks.Task>(async () =>
            {
                // A reportJson that fails to deserialize is dropped silently, and the entry is
                // saved without a report.
                SeoReport? report = null;
                if (!string.IsNullOrEmpty(reportJson))
                {
                    try { report = JsonSerializer.Deserialize<SeoReport>(reportJson); } catch { }
                }
                await AddEntryAsync(url, score, gradeLabel, passed, warning, failed, report);
            })();
        }

        /// <summary>
        /// Deletes an entry by its unique ID and syncs with database.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteEntryAsync(string id, int? dbId = null)
        {
            var user = GoogleAuthService.Instance.CurrentUser;
            // The database id is taken in order from the dbId argument, then the DbId of the
            // matching local entry, then the number after audit_ in the id.
            int targetDbId = dbId ?? 0;

            if (targetDbId == 0)
            {
                var entry = _entries.Find(e => e.Id == id);
                if (entry != null && entry.DbId.HasValue && entry.DbId.Value > 0)
                {
                    targetDbId = entry.DbId.Value;
                }
            }

            if (targetDbId == 0 && !string.IsNullOrEmpty(id) && id.StartsWith("audit_"))
            {
                // For example, audit_42 gives 42. A Unix-millisecond Id has more digits than int
                // holds, so TryParse fails, leaves 0, and no server delete is made.
                int.TryParse(id.Replace("audit_", ""), out targetDbId);
            }

            // The server is called only when signed in with a positive id; a failed call is only
            // logged.
            if (user.IsSignedIn && targetDbId > 0)
            {
                try
                {
                    await GoogleAuthService.Instance.ResolveBackendUrlAsync();
                    string token = user.ApiToken ?? string.Empty;
                    string email = user.Email ?? string.Empty;
                    string firebaseUid = user.GoogleId ?? string.Empty;
                    string backendUidStr = user.BackendUserId?.ToString() ?? string.Empty;

                    var queryParams = new List<string>();
                    if (!string.IsNullOrEmpty(token)) queryParams.Add("token=" + Uri.EscapeDataString(token));
                    if (!string.IsNullOrEmpty(email)) queryParams.Add("email=" + Uri.EscapeDataString(email));
                    if (!string.IsNullOrEmpty(firebaseUid)) queryParams.Add("firebase_uid=" + Uri.EscapeDataString(firebaseUid));
                    if (!string.IsNullOrEmpty(backendUidStr)) queryParams.Add("user_id=" + Uri.EscapeDataString(backendUidStr));

                    // Unlike the fetch, an empty parameter list adds no "?".
                    string query = queryParams.Count > 0 ? "?" + string.Join("&", queryParams) : string.Empty;

                    string endpoint = $"/api/app-routes/audit-history/{targetDbId}{query}";
                    // The identity is sent in the request body as well as in the query.
                    var payload = new { token = token, email = user.Email, firebase_uid = user.GoogleId, user_id = user.BackendUserId };

                    await ApiHelper.DeleteJsonAsync(endpoint, payload, token, 10);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine($"[HistoryService] DELETE sync error: {ex.Message}");
                }
            }

            // Runs even when the server call was skipped or failed; matching on either the string
            // Id or the resolved database id also removes entries whose Id was never updated.
            _entries.RemoveAll(e => e.Id == id || (targetDbId > 0 && e.DbId == targetDbId));
            SaveUserLocalCache(_entries);
        }

        /// <summary>
        /// Deletes an entry by its unique ID (Synchronous wrapper).
        /// </summary>
        public void DeleteEntry(string id)
        {
            // Not awaited, so the list may still hold the entry when this returns.
            _ = DeleteEntryAsync(id);
        }

        /// <summary>
        /// Clears all history and syncs with database.
        /// </summary>
        public async System.Threading.Tasks.Task ClearAllAsync()
        {
            var user = GoogleAuthService.Instance.CurrentUser;
            if (user.IsSignedIn)
            {
                try
                {
                    await GoogleAuthService.Instance.ResolveBackendUrlAsync();
                    string token = user.ApiToken ?? string.Empty;
                    string email = user.Email ?? string.Empty;
                    string firebaseUid = user.GoogleId ?? string.Empty;
                    string backendUidStr = user.BackendUserId?.ToString() ?? string.Empty;

                    var queryParams = new List<string>();
                    if (!string.IsNullOrEmpty(token)) queryParams.Add("token=" + Uri.EscapeDataString(token));
                    if (!string.IsNullOrEmpty(email)) queryParams.Add("email=" + Uri.EscapeDataString(email));
                    if (!string.IsNullOrEmpty(firebaseUid)) queryParams.Add("firebase_uid=" + Uri.EscapeDataString(firebaseUid));
                    if (!string.IsNullOrEmpty(backendUidStr)) queryParams.Add("user_id=" + Uri.EscapeDataString(backendUidStr));

                    string query = queryParams.Count > 0 ? "?" + string.Join("&", queryParams) : string.Empty;

                    // With no id in the path, the delete targets the whole history for the
                    // identity in the query and body.
                    string endpoint = "/api/app-routes/audit-history" + query;
                    var payload = new { token = token, email = user.Email, firebase_uid = user.GoogleId, user_id = user.BackendUserId };

                    await ApiHelper.DeleteJsonAsync(endpoint, payload, token, 10);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine($"[HistoryService] DELETE sync error: {ex.Message}");
                }
            }

            // The list and the current user's cache file are emptied even if the server delete
            // failed or the user is signed out.
            _entries.Clear();
            SaveUserLocalCache(_entries);
        }

        /// <summary>
        /// Clears all history entries (Alias for Clear).
        /// </summary>
        public void ClearAll()
        {
            // Clear and ClearAll both end in ClearAllAsync, run without waiting on the caller's
            // thread.
            Clear();
        }

        /// <summary>
        /// Clears all history entries (Synchronous wrapper).
        /// </summary>
        public void Clear()
        {
            // When signed in, the list may still hold entries when this returns, since the clear
            // waits on the server call first.
            _ = ClearAllAsync();
        }

        /// <summary>
        /// Saves the most recent audit report locally for persistence across sessions.
        /// </summary>
        public void SaveLastReport(SeoReport report)
        {
            // Overwrites the one shared file; errors are swallowed, so a failed save is invisible
            // to the caller.
            try
            {
                string json = JsonSerializer.Serialize(report, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(_lastReportFilePath, json);
            }
            catch { }
        }

        /// <summary>
        /// Loads the most recent cached audit report from disk.
        /// </summary>
        public SeoReport? LoadLastReport()
        {
            try
            {
                // Returns null when the file is missing, unreadable, or not valid JSON for
                // SeoReport.
                if (File.Exists(_lastReportFilePath))
                {
                    string json = File.ReadAllText(_lastReportFilePath);
                    return JsonSerializer.Deserialize<SeoReport>(json);
                }
            }
            catch { }
            return null;
        }
    }
}
