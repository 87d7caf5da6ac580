/*
 * Describes one country read from JSON, with its name, short code, dialling code and phone number
 * length. It also derives the display strings used wherever a country is listed or picked, and a
 * PhoneCode of zero or less hides the dialling code in all of them.
 */
using System;
using System.Text.Json.Serialization;

namespace Ultimate_SEO_Checker.Models
{
    public class Country
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("shortname")]
        public string ShortName { get; set; } = string.Empty;

        [JsonPropertyName("phonecode")]
        public int PhoneCode { get; set; }

        [JsonPropertyName("phone_length")]
        public int PhoneLength { get; set; }

        /// <summary>
        /// Gives "France (+33)" when a dialling code is set, and plain "France" when it is not.
        /// </summary>
        public string DisplayText => PhoneCode > 0 ? $"{Name} (+{PhoneCode})" : Name;
        
        public string PhoneCodeText => PhoneCode > 0 ? $"+{PhoneCode}" : "";
        
        public string ShortNameUpper => string.IsNullOrWhiteSpace(ShortName) ? "" : ShortName.Trim().ToUpperInvariant();
        
        /// <summary>
        /// Builds a flag image path from the trimmed, lower-cased short name, and returns empty
        /// when there is no short name.
        /// </summary>
        public string FlagUrl => string.IsNullOrWhiteSpace(ShortName) ? string.Empty : "https://flagcdn.com/w20/" + ShortName.Trim().ToLowerInvariant() + ".png";
        
        /// <summary>
        /// Joins the upper-cased code and the dialling code, for example "FR +33". Trimming leaves
        /// "FR" when there is no dialling code, and an empty string when both are missing.
        /// </summary>
        public string SelectorDisplay => (ShortNameUpper + " " + PhoneCodeText).Trim();

        public override string ToString() => DisplayText;
    }
}
