/*
 * Holds application settings read from snake_case JSON keys, with named properties for known keys
 * and every other key captured as raw JSON in ExtraSettings. GetString, GetBool and GetInt look a
 * setting up by key: a few keys are answered from the named properties and the rest from
 * ExtraSettings, with the caller's default returned when the key is absent or its value has the
 * wrong shape. The rating prompt flag and rating URL start from constant defaults, so they keep a
 * value when the JSON omits them.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ultimate_SEO_Checker.Models
{
    public class AppSettings
    {
        public const string DefaultFallbackRatingUrl = "https://www.reviews-portal.example/reviews/ultimate-seo-checker";
        public const bool DefaultFallbackEnableRatingPrompt = true;

        [JsonPropertyName("app_name")]
        public string AppName { get; set; }

        [JsonPropertyName("site_name")]
        public string SiteName { get; set; }

        [JsonPropertyName("site_url")]
        public string SiteUrl { get; set; }

        [JsonPropertyName("site_email")]
        public string SiteEmail { get; set; }

        [JsonPropertyName("site_mobile")]
        public string SiteMobile { get; set; }

        [JsonPropertyName("site_address")]
        public string SiteAddress { get; set; }

        [JsonPropertyName("google_client_id")]
        public string GoogleClientId { get; set; }

        [JsonPropertyName("extension_id")]
        public string ExtensionId { get; set; }

        /// <summary>
        /// Keeps the constant default when the JSON has no enable_rating_prompt key, because the
        /// deserializer only assigns properties whose keys are present.
        /// </summary>
        [JsonPropertyName("enable_rating_prompt")]
        public bool EnableRatingPrompt { get; set; } = DefaultFallbackEnableRatingPrompt;

        [JsonPropertyName("rating_url")]
        public string RatingUrl { get; set; } = DefaultFallbackRatingUrl;

        [JsonPropertyName("last_synced_at")]
        public DateTime? LastSyncedAt { get; set; }

        /// <summary>
        /// Receives every JSON property that matches no named property, as raw JsonElement values.
        /// The case-insensitive comparer lets lookups find "Theme" and "theme" alike while this
        /// dictionary instance is in use.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JsonElement> ExtraSettings { get; set; } = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only rating_url, app_name and site_url are read from properties. A rating_url that is
        /// blank or whitespace counts as missing, but app_name and site_url count as missing only
        /// when null. Keys bound to other named properties, such as site_email, are not collected
        /// into ExtraSettings, so they return defaultValue here.
        /// </summary>
        public string GetString(string key, string defaultValue = "")
        {
            if (string.Equals(key, "rating_url", StringComparison.OrdinalIgnoreCase))
            {
                return !string.IsNullOrWhiteSpace(RatingUrl) ? RatingUrl : defaultValue;
            }

            if (string.Equals(key, "app_name", StringComparison.OrdinalIgnoreCase))
            {
                return AppName ?? defaultValue;
            }

            if (string.Equals(key, "site_url", StringComparison.OrdinalIgnoreCase))
            {
                return SiteUrl ?? defaultValue;
            }

            if (ExtraSettings.TryGetValue(key, out var val))
            {
                if (val.ValueKind == JsonValueKind.String)
                    return val.GetString() ?? defaultValue;
                // Values that are not strings come back as their JSON text, so the number 5 gives
                // "5" and an object or array gives its raw JSON.
                return val.ToString();
            }
            return defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            // This key always returns the property and ignores defaultValue.
            if (string.Equals(key, "enable_rating_prompt", StringComparison.OrdinalIgnoreCase))
            {
                return EnableRatingPrompt;
            }

            if (ExtraSettings.TryGetValue(key, out var val))
            {
                if (val.ValueKind == JsonValueKind.True) return true;
                if (val.ValueKind == JsonValueKind.False) return false;
                // Only the integer 1 counts as true, so 0, 2 and -1 give false. A number that does
                // not fit an Int32, such as 1.5, falls through to defaultValue.
                if (val.ValueKind == JsonValueKind.Number && val.TryGetInt32(out int i)) return i == 1;
                // Only "1" or "true" in any case gives true. Any other string, such as "yes" or
                // "0", gives false rather than defaultValue.
                if (val.ValueKind == JsonValueKind.String)
                {
                    string s = val.GetString() ?? "";
                    return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Reads only from ExtraSettings. A JSON number like 42 or the string "42" gives 42, while
        /// 4.2, "4.2" or an out-of-range value gives defaultValue.
        /// </summary>
        public int GetInt(string key, int defaultValue = 0)
        {
            if (ExtraSettings.TryGetValue(key, out var val))
            {
                if (val.ValueKind == JsonValueKind.Number && val.TryGetInt32(out int i)) return i;
                if (val.ValueKind == JsonValueKind.String && int.TryParse(val.GetString(), out int s)) return s;
            }
            return defaultValue;
        }
    }
}
