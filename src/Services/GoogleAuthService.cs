using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Ultimate_SEO_Checker.Helpers;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Views;

namespace Ultimate_SEO_Checker.Services
{
    /// <summary>
    /// The signed-in user and the account calls to the backend. The Google identity comes from
    /// GoogleSignInDialog; the backend login then attaches the token, plan, mobile and country.
    /// </summary>
    public class GoogleAuthService
    {
        private static readonly Lazy<GoogleAuthService> _instance = new(() => new GoogleAuthService());
        public static GoogleAuthService Instance => _instance.Value;

        /// <summary>
        /// Raised after each completed sign-in, sign-out or mobile update, with the current
        /// profile (never null).
        /// </summary>
        public event Action<UserProfile>? AuthStateChanged;

        /// <summary>
        /// Never null; a signed-out user is a default profile.
        /// </summary>
        public UserProfile CurrentUser { get; private set; }

        public bool IsSignedIn => CurrentUser.IsSignedIn;

        private readonly string _profileFilePath;
        private CancellationTokenSource? _signInCts;

        /// <summary>
        /// Restores the profile saved by the last sign-in, so the user stays signed in across
        /// restarts. It must not touch HistoryService, whose constructor reads this one.
        /// </summary>
        private GoogleAuthService()
        {
            _profileFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "UltimateSEOChecker", "user_profile.json");
            CurrentUser = LoadProfile();
        }

        /// <summary>
        /// Shows the sign-in dialog on the UI thread, then logs in to the backend. Closing or
        /// cancelling the dialog, CancelCurrentSignIn or any failure gives false; it never throws.
        /// </summary>
        public async Task<bool> SignInWithGoogleAsync()
        {
            // A new sign-in ends any that is still pending.
            _signInCts?.Cancel();
            var cts = new CancellationTokenSource();
            _signInCts = cts;
            try
            {
                var dispatcher = Application.Current?.Dispatcher;
                if (dispatcher == null) return false;

                UserProfile? googleProfile = await dispatcher.InvokeAsync(() =>
                {
                    var dialog = new GoogleSignInDialog { Owner = Application.Current?.MainWindow };
                    using (cts.Token.Register(() => dialog.Dispatcher.BeginInvoke(new Action(dialog.Close))))
                    {
                        return dialog.ShowDialog() == true ? dialog.ResultProfile : null;
                    }
                });

                if (googleProfile == null || cts.IsCancellationRequested) return false;
                return await SignInToBackendAsync(googleProfile, cts.Token);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[GoogleAuthService] Sign-in failed: {ex.Message}");
                return false;
            }
            finally
            {
                if (_signInCts == cts) _signInCts = null;
            }
        }

        /// <summary>
        /// Ends a pending sign-in with false; does nothing when none is pending.
        /// </summary>
        public void CancelCurrentSignIn()
        {
            _signInCts?.Cancel();
        }

        /// <summary>
        /// The backend step of sign-in: posts the Google identity and the device facts to
        /// google-login and, on success, makes the completed profile the current user.
        /// </summary>
        internal async Task<bool> SignInToBackendAsync(UserProfile googleProfile, CancellationToken cancellationToken = default)
        {
            try
            {
                await ResolveBackendUrlAsync();
                var payload = new
                {
                    firebase_uid = googleProfile.GoogleId,
                    email = googleProfile.Email,
                    name = googleProfile.Name,
                    picture_url = googleProfile.PictureUrl,
                    visited_from = googleProfile.VisitedFrom,
                    device_name = SystemInfoHelper.GetDeviceName(),
                    windows_version = SystemInfoHelper.GetWindowsVersion(),
                    mac_address = SystemInfoHelper.GetMacAddress(),
                    ip_address = SystemInfoHelper.GetIpAddress()
                };

                using var doc = await ApiHelper.PostJsonAsync("/api/app-routes/google-login", payload, null, 10, cancellationToken);
                if (doc == null || cancellationToken.IsCancellationRequested || !IsSuccess(doc.RootElement)) return false;

                var root = doc.RootElement;
                googleProfile.ApiToken = root.GetProperty("token").GetString() ?? string.Empty;
                googleProfile.BackendUserId = root.GetProperty("user_id").GetInt32();
                googleProfile.Plan = root.GetProperty("plan").GetString() ?? googleProfile.Plan;
                ApplyMobileAndCountry(googleProfile, root);
                googleProfile.IsSignedIn = true;
                googleProfile.LastLoginAt = DateTime.UtcNow;

                CurrentUser = googleProfile;
                SaveProfile();
                AuthStateChanged?.Invoke(CurrentUser);
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[GoogleAuthService] Backend login failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Forgets the user and the saved profile. History cache files stay on disk.
        /// </summary>
        public void SignOut()
        {
            CurrentUser = new UserProfile();
            try
            {
                File.Delete(_profileFilePath);
            }
            catch { }
            AuthStateChanged?.Invoke(CurrentUser);
        }

        public Task ResolveBackendUrlAsync()
        {
            return ApiHelper.ResolveBaseUrlAsync();
        }

        /// <summary>
        /// The countries the backend offers for the mobile number; null on any failure.
        /// </summary>
        public async Task<List<Country>?> FetchCountriesAsync()
        {
            await ResolveBackendUrlAsync();
            return await ApiHelper.GetAsync<List<Country>>("/api/app-routes/countries");
        }

        /// <summary>
        /// Stores the mobile number and country with the user's account; on success the current
        /// profile takes the number and country the backend stored, and is saved.
        /// </summary>
        public async Task<bool> UpdateMobileAsync(string mobile, int countryId)
        {
            var user = CurrentUser;
            if (!user.IsSignedIn) return false;

            await ResolveBackendUrlAsync();
            var payload = new
            {
                token = user.ApiToken,
                email = user.Email,
                firebase_uid = user.GoogleId,
                user_id = user.BackendUserId,
                mobile = mobile,
                country_id = countryId
            };

            using var doc = await ApiHelper.PostJsonAsync("/api/app-routes/update-mobile", payload, user.ApiToken, 10);
            if (doc == null || !IsSuccess(doc.RootElement)) return false;

            ApplyMobileAndCountry(user, doc.RootElement);
            SaveProfile();
            AuthStateChanged?.Invoke(user);
            return true;
        }

        private static bool IsSuccess(JsonElement root)
        {
            return root.ValueKind == JsonValueKind.Object &&
                   root.TryGetProperty("success", out var success) && success.ValueKind == JsonValueKind.True;
        }

        /// <summary>
        /// Copies "mobile" and "country" (a country object or null) from a backend reply; all
        /// values are read before any is set.
        /// </summary>
        private static void ApplyMobileAndCountry(UserProfile profile, JsonElement reply)
        {
            string mobile = reply.GetProperty("mobile").GetString() ?? string.Empty;
            var countryEl = reply.GetProperty("country");
            Country? country = countryEl.ValueKind == JsonValueKind.Object ? countryEl.Deserialize<Country>() : null;

            profile.Mobile = mobile;
            profile.CountryId = country?.Id;
            profile.CountryName = country?.Name ?? string.Empty;
            profile.PhoneCode = country?.PhoneCodeText ?? string.Empty;
            profile.CountryCode = country?.ShortNameUpper ?? string.Empty;
        }

        /// <summary>
        /// A missing, unreadable or signed-out file gives a default (signed-out) profile.
        /// </summary>
        private UserProfile LoadProfile()
        {
            try
            {
                if (File.Exists(_profileFilePath))
                {
                    var saved = JsonSerializer.Deserialize<UserProfile>(File.ReadAllText(_profileFilePath));
                    if (saved != null && saved.IsSignedIn)
                    {
                        return saved;
                    }
                }
            }
            catch { }
            return new UserProfile();
        }

        /// <summary>
        /// Write failures are swallowed; the user then stays signed in for this run only.
        /// </summary>
        private void SaveProfile()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_profileFilePath)!);
                File.WriteAllText(_profileFilePath, JsonSerializer.Serialize(CurrentUser, new JsonSerializerOptions { WriteIndented = true }));
            }
            catch { }
        }
    }
}
