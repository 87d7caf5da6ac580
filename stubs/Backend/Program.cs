// Stands in for the app's backend: the /api/app-routes/... server the desktop app signs in to and
// keeps its audit history on. Users, tokens and history live in memory and are lost on exit; the
// settings and the country list are read from Data/settings.json and Data/countries.json.
// Start: dotnet run --project stubs/Backend --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeoChecker.Backend
{
    public static class BackendApp
    {
        private sealed class User
        {
            public int Id { get; init; }
            public string Email { get; init; } = string.Empty;
            public string Plan { get; set; } = "Standard Plan";
            public string Mobile { get; set; } = string.Empty;
            public JsonElement? Country { get; set; }
        }

        private sealed class HistoryItem
        {
            public int Id { get; init; }
            public int UserId { get; init; }
            public string AuditedUrl { get; init; } = string.Empty;
            public string VisitedTime { get; init; } = string.Empty;
            public JsonElement? OverallScore { get; init; }
            public JsonElement? SummeryChecks { get; init; }
        }

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The app with every route mapped, listening where --urls says once started.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var settings = ReadData("settings.json");
            var countries = ReadData("countries.json");

            // One lock guards all state below.
            var gate = new object();
            var users = new List<User>();
            var tokens = new Dictionary<string, User>();
            var history = new List<HistoryItem>();
            int lastHistoryId = 0;

            // The token comes as a bearer header or, failing that, in the query.
            User? UserOf(HttpRequest request)
            {
                string auth = request.Headers.Authorization.ToString();
                string token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                    ? auth.Substring(7).Trim()
                    : request.Query["token"].ToString();
                return tokens.GetValueOrDefault(token);
            }

            object Entry(HistoryItem item) => new
            {
                id = item.Id,
                audited_url = item.AuditedUrl,
                visited_time = item.VisitedTime,
                overall_score = item.OverallScore,
                summery_checks = item.SummeryChecks
            };

            var refused = new { success = false };

            app.MapGet("/api/app-routes/ping", () => Results.Json(new { success = true }));

            app.MapGet("/api/app-routes/settings", () => Results.Json(new { settings }));

            app.MapGet("/api/app-routes/countries", () => Results.Json(countries));

            // Finds the user by email or creates one, and issues a new token for this sign-in.
            app.MapPost("/api/app-routes/google-login", (JsonElement body) =>
            {
                string email = Text(body, "email").Trim().ToLowerInvariant();
                if (!email.Contains('@')) return Results.Json(refused);
                lock (gate)
                {
                    var user = users.Find(u => u.Email == email);
                    if (user == null)
                    {
                        user = new User { Id = users.Count + 1, Email = email };
                        users.Add(user);
                    }
                    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
                    tokens[token] = user;
                    return Results.Json(new { success = true, token, user_id = user.Id, plan = user.Plan, mobile = user.Mobile, country = user.Country });
                }
            });

            app.MapPost("/api/app-routes/update-mobile", (HttpRequest request, JsonElement body) =>
            {
                string mobile = Text(body, "mobile").Trim();
                int countryId = body.ValueKind == JsonValueKind.Object && body.TryGetProperty("country_id", out var idEl) &&
                    idEl.TryGetInt32(out int id) ? id : 0;
                var country = countries.EnumerateArray().FirstOrDefault(c => c.GetProperty("id").GetInt32() == countryId);
                lock (gate)
                {
                    var user = UserOf(request);
                    if (user == null || mobile.Length == 0 || country.ValueKind != JsonValueKind.Object) return Results.Json(refused);
                    user.Mobile = mobile;
                    user.Country = country;
                    return Results.Json(new { success = true, mobile = user.Mobile, country = user.Country });
                }
            });

            // Newest first, like the app's own list.
            app.MapGet("/api/app-routes/audit-history", (HttpRequest request) =>
            {
                lock (gate)
                {
                    var user = UserOf(request);
                    if (user == null) return Results.Json(refused);
                    var own = history.Where(h => h.UserId == user.Id).OrderByDescending(h => h.Id).Select(Entry).ToList();
                    return Results.Json(new { success = true, history = own });
                }
            });

            app.MapPost("/api/app-routes/audit-history", (HttpRequest request, JsonElement body) =>
            {
                string url = Text(body, "audited_url");
                lock (gate)
                {
                    var user = UserOf(request);
                    if (user == null || url.Length == 0) return Results.Json(refused);
                    var item = new HistoryItem
                    {
                        Id = ++lastHistoryId,
                        UserId = user.Id,
                        AuditedUrl = url,
                        VisitedTime = Text(body, "visited_time"),
                        OverallScore = body.TryGetProperty("overall_score", out var score) ? score.Clone() : null,
                        SummeryChecks = body.TryGetProperty("summery_checks", out var checks) ? checks.Clone() : null
                    };
                    // Like the app's own list: one row per address, the newest audit.
                    history.RemoveAll(h => h.UserId == user.Id && h.AuditedUrl.Equals(url, StringComparison.OrdinalIgnoreCase));
                    history.Add(item);
                    return Results.Json(new { success = true, history = Entry(item) });
                }
            });

            app.MapDelete("/api/app-routes/audit-history/{id:int}", (HttpRequest request, int id) =>
            {
                lock (gate)
                {
                    var user = UserOf(request);
                    if (user == null) return Results.Json(refused);
                    int removed = history.RemoveAll(h => h.Id == id && h.UserId == user.Id);
                    return Results.Json(new { success = removed > 0 });
                }
            });

            app.MapDelete("/api/app-routes/audit-history", (HttpRequest request) =>
            {
                lock (gate)
                {
                    var user = UserOf(request);
                    if (user == null) return Results.Json(refused);
                    int removed = history.RemoveAll(h => h.UserId == user.Id);
                    return Results.Json(new { success = true, deleted = removed });
                }
            });

            return app;
        }

        private static JsonElement ReadData(string fileName)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Data", fileName);
            using var doc = JsonDocument.Parse(File.ReadAllText(path));
            return doc.RootElement.Clone();
        }

        /// <summary>
        /// A string property of a JSON object body, or "" when it is missing or not a string.
        /// </summary>
        private static string Text(JsonElement body, string name)
        {
            return body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out var value) &&
                   value.ValueKind == JsonValueKind.String ? value.GetString() ?? string.Empty : string.Empty;
        }
    }
}
