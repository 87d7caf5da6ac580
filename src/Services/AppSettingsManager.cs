/*
 * Keeps one process-wide copy of the application settings, loaded from the registry on first use
 * and refreshed from a web API. Loading prefers a cached JSON blob and falls back to separate
 * registry values. SyncFromApiAsync fetches settings, writes both forms back to the registry, then
 * swaps the in-memory copy, which raises SettingsUpdated. A separate registry flag records whether
 * the user has rated the app, and it is combined with the settings flag to decide on a rating
 * prompt.
 */
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Ultimate_SEO_Checker.Helpers;
using Ultimate_SEO_Checker.Models;

namespace Ultimate_SEO_Checker.Services;

public class AppSettingsManager
{
    /// <summary>
    /// Lazy's default mode is thread-safe, so the constructor and its registry read run once, on
    /// the first access to Instance or Current.
    /// </summary>
    private static readonly Lazy<AppSettingsManager> _lazy = new(() => new AppSettingsManager());
    private AppSettings _settings;
    private readonly SemaphoreSlim _syncLock = new(1, 1);
    private bool _isSyncing = false;

    public static AppSettingsManager Instance => _lazy.Value;
    public static AppSettings Current => Instance.Settings;

    public event EventHandler<AppSettings>? SettingsUpdated;
    public AppSettings Settings
    {
        get => _settings;
        // Handlers run synchronously on the assigning thread, which during a sync is a thread-pool
        // thread.
        private set
        {
            _settings = value;
            SettingsUpdated?.Invoke(this, _settings);
        }
    }

    private AppSettingsManager()
    {
        // Assigns the field rather than the property, so loading at startup raises no
        // SettingsUpdated.
        _settings = LoadSettingsFromRegistry();
    }

    private AppSettings LoadSettingsFromRegistry()
    {
        try
        {
            // Whitespace, unparsable JSON or a literal "null" all fall through to the per-key path
            // below, with any exception swallowed.
            var raw = RegistryManager.GetString("AppSettingsJson", null);
            if (!string.IsNullOrWhiteSpace(raw))
            {
                var settings = JsonSerializer.Deserialize<AppSettings>(raw);
                if (settings != null)
                {
                    return settings;
                }
            }
        }
        catch (Exception) { }

        var defaultSettings = new AppSettings();
        try
        {
            // Fall back to individual keys
            if (RegistryManager.Exists("EnableRatingPrompt"))
            {
                // Only overridden when the key exists, so the AppSettings default otherwise
                // stands; a stored 1 gives true and any other number false.
                defaultSettings.EnableRatingPrompt = RegistryManager.GetInt("EnableRatingPrompt", 1) == 1;
            }

            // Blank values are skipped so the AppSettings defaults survive.
            var ratingUrl = RegistryManager.GetString("RatingUrl", null);
            if (!string.IsNullOrWhiteSpace(ratingUrl)) defaultSettings.RatingUrl = ratingUrl;

            var siteUrl = RegistryManager.GetString("SiteUrl", null);
            if (!string.IsNullOrWhiteSpace(siteUrl)) defaultSettings.SiteUrl = siteUrl;

            var appName = RegistryManager.GetString("AppName", null);
            if (!string.IsNullOrWhiteSpace(appName)) defaultSettings.AppName = appName;
        }
        catch { }

        return defaultSettings;
    }

    public async Task SyncFromApiAsync(bool force = false)
    {
        // A non-forced call returns at once while a sync holds the flag; a forced call waits on
        // the semaphore instead, so two syncs never overlap.
        if (_isSyncing && !force) return;

        await _syncLock.WaitAsync();
        try
        {
            _isSyncing = true;
            await Task.Run(async () =>
            {
                try
                {
                    await ApiHelper.ResolveBaseUrlAsync(false);
                    using var doc = await ApiHelper.GetJsonAsync("/api/app-routes/settings", null, 5);
                    // Without a "settings" property, or on any error, nothing is saved and the
                    // current settings and event stay untouched.
                    if (doc != null && doc.RootElement.TryGetProperty("settings", out var settingsElement))
                    {
                        var rawJson = settingsElement.GetRawText();
                        // A JSON "null" yields fresh defaults; LastSyncedAt is set only on this
                        // in-memory copy.
                        var settings = JsonSerializer.Deserialize<AppSettings>(rawJson) ?? new AppSettings();
                        settings.LastSyncedAt = DateTime.UtcNow;

                        // The API's raw text is cached as-is, so the LastSyncedAt stamp is absent
                        // from the stored blob unless the API sent one.
                        SaveSettingsToRegistry(settings, rawJson);
                        Settings = settings; // Fires SettingsUpdated
                        Helpers.AppLogger.Log("[AppSettingsManager] Successfully synchronized and cached global settings from API.");
                    }
                }
                catch (Exception) { }
            });
        }
        finally
        {
            _isSyncing = false;
            _syncLock.Release();
        }
    }

    public void SaveSettingsToRegistry(AppSettings settings, string? rawJson = null)
    {
        try
        {
            // The individual keys mirror the blob for the fallback load path; blank strings are
            // not written, so older stored values remain.
            var json = rawJson ?? JsonSerializer.Serialize(settings);
            RegistryManager.Set("AppSettingsJson", json);

            RegistryManager.Set("EnableRatingPrompt", settings.EnableRatingPrompt ? 1 : 0);
            if (!string.IsNullOrWhiteSpace(settings.RatingUrl))
                RegistryManager.Set("RatingUrl", settings.RatingUrl);
            if (!string.IsNullOrWhiteSpace(settings.SiteUrl))
                RegistryManager.Set("SiteUrl", settings.SiteUrl);
            if (!string.IsNullOrWhiteSpace(settings.AppName))
                RegistryManager.Set("AppName", settings.AppName);
        }
        catch (Exception ex)
        {
            AppLogger.LogError("AppSettingsManager.SaveSettingsToRegistry", ex);
        }
    }

    // ==== Rating Methods ====
    public bool HasUserRated()
    {
        try
        {
            // HasRated lives outside the settings blob, so a sync never resets it; any registry
            // failure reads as not rated.
            return RegistryManager.GetInt("HasRated", 0) == 1;
        }
        catch 
        { 
            return false; 
        }
    }

    public void MarkAsRated()
    {
        try
        {
            RegistryManager.Set("HasRated", 1);
            AppLogger.Log("[AppSettingsManager] User marked as rated (HasRated=1 in Registry).");
        }
        catch (Exception ex)
        {
            AppLogger.LogError("AppSettingsManager.MarkAsRated", ex);
        }
    }

    public void ResetRatedStatus()
    {
        try
        {
            // After deletion HasUserRated reads the default 0, so prompts can appear again.
            RegistryManager.Delete("HasRated");
            AppLogger.Log("[AppSettingsManager] Reset HasRated status in Registry.");
        }
        catch (Exception ex)
        {
            AppLogger.LogError("AppSettingsManager.ResetRatedStatus", ex);
        }
    }

    public bool ShouldPromptRatingOnExit()
    {
        return Settings.EnableRatingPrompt && !HasUserRated();
    }

    public string RatingUrl => Settings.RatingUrl;
    public bool EnableRatingPrompt => Settings.EnableRatingPrompt;

    /// <summary>
    /// Reads from whichever settings object is current at call time, so values change after a sync.
    /// </summary>
    public string GetString(string key, string defaultValue = "") => Settings.GetString(key, defaultValue);
    public bool GetBool(string key, bool defaultValue = false) => Settings.GetBool(key, defaultValue);
    public int GetInt(string key, int defaultValue = 0) => Settings.GetInt(key, defaultValue);
}
