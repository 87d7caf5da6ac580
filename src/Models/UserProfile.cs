using System;

namespace Ultimate_SEO_Checker.Models
{
    /// <summary>
    /// Represents a signed-in Google user for the UltimateSEO Desktop App.
    /// </summary>
    public class UserProfile
    {
        /// <summary>
        /// Google OAuth unique identifier (sub).
        /// </summary>
        public string GoogleId { get; set; } = string.Empty;

        /// <summary>
        /// Full display name from Google profile.
        /// </summary>
        public string Name { get; set; } = "SEO Specialist";

        /// <summary>
        /// Google email address.
        /// </summary>
        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// Avatar/profile picture URL from Google.
        /// </summary>
        public string PictureUrl { get; set; } = string.Empty;

        /// <summary>
        /// Customer mobile number.
        /// </summary>
        public string Mobile { get; set; } = string.Empty;

        /// <summary>
        /// Customer country name.
        /// </summary>
        public string CountryName { get; set; } = string.Empty;

        /// <summary>
        /// Country phone code (e.g. "+91").
        /// </summary>
        public string PhoneCode { get; set; } = string.Empty;

        /// <summary>
        /// Country ISO code (e.g. "IN").
        /// </summary>
        public string CountryCode { get; set; } = string.Empty;

        /// <summary>
        /// Country ID from backend database.
        /// </summary>
        public int? CountryId { get; set; }

        /// <summary>
        /// Origin device context (defaults to "windows_desktop_app").
        /// </summary>
        public string VisitedFrom { get; set; } = "windows_desktop_app";

        /// <summary>
        /// Backend user ID.
        /// </summary>
        public int? BackendUserId { get; set; }

        /// <summary>
        /// Backend API token for authenticating server calls.
        /// </summary>
        public string ApiToken { get; set; } = string.Empty;

        /// <summary>
        /// User account plan status (e.g. "Standard Plan", "Pro Account").
        /// </summary>
        public string Plan { get; set; } = "Standard Plan";

        /// <summary>
        /// UTC timestamp of last successful login.
        /// </summary>
        public DateTime LastLoginAt { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// True if the user is signed in.
        /// </summary>
        public bool IsSignedIn { get; set; } = false;

        /// <summary>
        /// Returns user initials (first and last name initial).
        /// </summary>
        public string Initials
        {
            get
            {
                // A blank name gives "US" rather than an empty string.
                if (string.IsNullOrWhiteSpace(Name)) return "US";
                // RemoveEmptyEntries means repeated spaces don't create empty parts, so
                // parts[n][0] always has a character.
                var parts = Name.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Uses the first two words only. For example, "Ana Maria Lopez" gives "AM".
                if (parts.Length >= 2) return $"{parts[0][0]}{parts[1][0]}".ToUpper();
                // A single word gives its first two letters, for example "Priya" gives "PR". A
                // one-letter name is returned whole.
                if (Name.Length >= 2) return Name.Substring(0, 2).ToUpper();
                return Name.ToUpper();
            }
        }
    }
}
