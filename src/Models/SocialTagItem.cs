/*
 * Display models for social meta tags and structured-data blocks, with a tag's presence derived
 * from its value unless set explicitly.
 */
namespace Ultimate_SEO_Checker.Models
{
    public class SocialTagItem
    {
        public string Tag { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        private bool? _isPresent;
        public bool IsPresent 
        { 
            // Without an explicit value, a tag counts as present when Value is non-blank and not
            // exactly "MISSING". Once set, the flag stays fixed, because the setter can't assign
            // null back.
            get => _isPresent ?? (!string.IsNullOrWhiteSpace(Value) && Value != "MISSING"); 
            set => _isPresent = value; 
        }

        public string StatusColor => IsPresent ? "#16a34a" : "#dc2626";
        public string StatusBg => IsPresent ? "#ecfdf5" : "#fef2f2";
        public string StatusBorder => IsPresent ? "#bbf7d0" : "#fca5a5";
        public string StatusText => IsPresent ? "Declared ✓" : "Missing ✕";
    }

    public class SchemaBlockItem
    {
        public string TypeName { get; set; } = string.Empty;
        public bool IsValid { get; set; } = true;
        public string Properties { get; set; } = string.Empty;
        public string Snippet { get; set; } = string.Empty;
    }
}
