/*
 * Drives the app's sign-in, history and settings services end to end against the in-memory server
 * from stubs/Backend. BackendFixture starts that server once for the "Backend" collection, and its
 * environment variables steer the app to it and to a fresh data folder. The tests go through the
 * singletons GoogleAuthService.Instance and HistoryService.Instance, so the signed-in user carries
 * from one test into the next, and each test that needs a user signs in first. xUnit runs a
 * collection's tests one at a time, which keeps them from racing on that shared state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using SeoChecker.Backend;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Xunit;

namespace SeoChecker.Tests
{
    /// <summary>
    /// Runs the backend stand-in on a free 127.0.0.1 port and points the app at it before
    /// ApiRoutes is first read. The app's files go to a fresh folder (XDG_DATA_HOME is where
    /// LocalApplicationData lies on Linux).
    /// </summary>
    public sealed class BackendFixture : IAsyncLifetime
    {
        /// <summary>
        /// A new GUID in "N" form (no hyphens) gives each run its own folder, which DisposeAsync
        /// removes.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "seo-tests-" + Guid.NewGuid().ToString("N"));
        private WebApplication? _app;

        public string AppDataDir => Path.Combine(_dataHome, "UltimateSEOChecker");

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(_dataHome);
            // Environment variables are process-wide, so this redirect reaches every test in the
            // process, not only this collection.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            // Port 0 lets the system pick a free port, and the Warning level keeps per-request log
            // lines out of the test output.
            _app = BackendApp.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" });
            await _app.StartAsync();
            // Only after StartAsync do the server's Urls show the port it actually bound instead
            // of 0.
            Environment.SetEnvironmentVariable("SEO_CHECKER_API_URL", _app.Urls.First());
        }

        public async Task DisposeAsync()
        {
            if (_app != null) await _app.DisposeAsync();
            // A folder that cannot be deleted is left behind rather than failing the run.
            try { Directory.Delete(_dataHome, true); } catch { }
        }
    }

    /// <summary>
    /// The name must match each [Collection("Backend")]; AppLoggerTests joins too, so it sees the
    /// redirected folder.
    /// </summary>
    [CollectionDefinition("Backend")]
    public class BackendCollection : ICollectionFixture<BackendFixture> { }

    /// <summary>
    /// Sign-in, history, mobile number and settings through the app's services against the stand-in.
    /// </summary>
    [Collection("Backend")]
    public class BackendTests
    {
        private readonly BackendFixture _backend;

        public BackendTests(BackendFixture backend)
        {
            _backend = backend;
        }

        private static GoogleAuthService Auth => GoogleAuthService.Instance;

        /// <summary>
        /// The backend step of sign-in, with the profile the sign-in dialog would give.
        /// </summary>
        private static async Task<string> SignInAsync(string? email = null)
        {
            // A fresh address makes the backend create a new user; passing an earlier email signs
            // the same user in again.
            email ??= $"user{Guid.NewGuid():N}@mail.example";
            var googleProfile = new UserProfile { GoogleId = "win_" + Guid.NewGuid().ToString("N"), Email = email, IsSignedIn = true };
            Assert.True(await Auth.SignInToBackendAsync(googleProfile));
            return email;
        }

        /// <summary>
        /// A new service, as on the next start of the app.
        /// </summary>
        private static GoogleAuthService Restarted() => (GoogleAuthService)Activator.CreateInstance(typeof(GoogleAuthService), nonPublic: true)!;

        [Fact]
        public async Task SignedInUserAddsFetchesDeletesAndClearsHistory()
        {
            await SignInAsync();
            var user = Auth.CurrentUser;
            Assert.True(user.IsSignedIn && user.ApiToken.Length > 0 && user.BackendUserId > 0);
            // The token survives into a fresh instance, so sign-in outlasts a restart.
            Assert.Equal(user.ApiToken, Restarted().CurrentUser.ApiToken);

            var history = HistoryService.Instance;
            var first = await history.AddEntryAsync("https://one.example", 85, "Good",
                report: new SeoReport { Url = "https://one.example", OverallScore = 85 });
            await history.AddEntryAsync("https://two.example", 55, "Fair");
            // The backend keeps one row per address, so this replaces the 55 entry for
            // two.example; 1, 2 and 3 are the passed, warning and failed counts checked below.
            var second = await history.AddEntryAsync("https://two.example", 40, "Poor", 1, 2, 3);
            Assert.True(second!.DbId > first!.DbId);

            // Without the local cache only the backend's copy can answer.
            foreach (var file in Directory.GetFiles(_backend.AppDataDir, "history_*.json")) File.Delete(file);
            var fetched = await history.FetchHistoryFromDatabaseAsync();
            // Newest first: the backend lists by descending id, so two.example comes before
            // one.example, and the replaced row is gone.
            Assert.Equal(new[] { second.DbId, first.DbId }, fetched.Select(e => e.DbId));
            Assert.Equal(("https://two.example", 40, "Poor", 1, 2, 3),
                (fetched[0].Url, fetched[0].OverallScore, fetched[0].GradeLabel, fetched[0].PassedCount, fetched[0].WarningCount, fetched[0].FailedCount));
            // "View Report" reads the stored report back with default options.
            var reopened = JsonSerializer.Deserialize<SeoReport>(fetched[1].ReportJson!);
            Assert.Equal(("https://one.example", 85), (reopened!.Url, reopened.OverallScore));

            // Deletion takes the local Id while the checks compare DbId, so an entry carries both.
            await history.DeleteEntryAsync(first.Id);
            Assert.Equal(new[] { second.DbId }, (await history.FetchHistoryFromDatabaseAsync()).Select(e => e.DbId));

            await history.ClearAllAsync();
            Assert.Empty(await history.FetchHistoryFromDatabaseAsync());
        }

        [Fact]
        public async Task SignedOutUserIsForgottenAndStoresNoHistory()
        {
            await SignInAsync();
            UserProfile? raised = null;
            // The handler is attached after sign-in, so it can only record the profile sent on
            // sign-out.
            Auth.AuthStateChanged += p => raised = p;
            Auth.SignOut();

            Assert.False(Auth.IsSignedIn || raised!.IsSignedIn || Restarted().IsSignedIn);
            // Signed out, no token goes to the backend, so adding gives null and fetching an empty
            // list.
            Assert.Null(await HistoryService.Instance.AddEntryAsync("https://one.example", 70, "Fair"));
            Assert.Empty(await HistoryService.Instance.FetchHistoryFromDatabaseAsync());
        }

        [Fact]
        public async Task MobileNumberIsStoredWithAKnownCountryOnly()
        {
            string email = await SignInAsync();
            // The countries come from the server's Data/countries.json.
            var india = (await Auth.FetchCountriesAsync())!.Single(c => c.ShortName == "IN");
            Assert.Equal((91, 10), (india.PhoneCode, india.PhoneLength));

            // 9999 is expected to match no country, so the backend refuses and the number stays
            // empty.
            Assert.False(await Auth.UpdateMobileAsync("9876543210", 9999));
            Assert.Equal("", Auth.CurrentUser.Mobile);

            // The number is stored as typed, space included.
            Assert.True(await Auth.UpdateMobileAsync("98765 43210", india.Id));
            var user = Auth.CurrentUser;
            Assert.Equal(("98765 43210", (int?)india.Id, "India", "+91", "IN"),
                (user.Mobile, user.CountryId, user.CountryName, user.PhoneCode, user.CountryCode));

            // The backend keeps the number, so the next sign-in brings it back.
            await SignInAsync(email);
            Assert.Equal(("98765 43210", "+91"), (Auth.CurrentUser.Mobile, Auth.CurrentUser.PhoneCode));
        }

        [Fact]
        public async Task SettingsSyncTakesTheBackendValues()
        {
            // No sign-in is needed, since the backend's settings route asks for no token; the
            // values come from its Data/settings.json.
            await AppSettingsManager.Instance.SyncFromApiAsync(true);
            Assert.Equal("Ultimate SEO Checker", AppSettingsManager.Current.AppName);
            Assert.True(AppSettingsManager.Current.EnableRatingPrompt);
        }
    }
}
