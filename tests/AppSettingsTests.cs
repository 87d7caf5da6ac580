/*
 * Builds AppSettings from JSON literals with the serializer's default options and asserts what
 * GetString, GetBool and GetInt return for each key.
 */
using System.Text.Json;
using Ultimate_SEO_Checker.Models;
using Xunit;

namespace SeoChecker.Tests
{
    /// <summary>
    /// AppSettings' typed keys win over its extra keys, and extra keys are read by their JSON kind.
    /// </summary>
    public class AppSettingsTests
    {
        private static AppSettings Parse(string json) => JsonSerializer.Deserialize<AppSettings>(json)!;

        [Fact]
        public void TypedKeysAreReadFromTheirProperties()
        {
            var settings = Parse("{\"rating_url\":\" \",\"app_name\":\"Checker\",\"enable_rating_prompt\":false}");

            // A value of only spaces counts as unset, so the fallback comes back, and "APP_NAME"
            // finding app_name shows keys match regardless of case.
            Assert.Equal("fallback", settings.GetString("rating_url", "fallback"));
            Assert.Equal("Checker", settings.GetString("APP_NAME"));
            Assert.False(settings.GetBool("enable_rating_prompt", true));
        }

        [Fact]
        public void ExtraKeysAreReadByTheirJsonKind()
        {
            var settings = Parse("{\"flag_num\":1,\"flag_two\":2,\"flag_text\":\"TRUE\",\"limit\":\"42\",\"count\":7,\"bad\":\"x\"}");

            // The number 1 reads as true but 2 as false despite the default true; "42" parses to
            // 42, "x" falls back to 9, and the number 7 reads back as "7".
            Assert.True(settings.GetBool("flag_num"));
            Assert.False(settings.GetBool("flag_two", true));
            Assert.True(settings.GetBool("Flag_Text"));
            Assert.True(settings.GetBool("missing", true));
            Assert.Equal(42, settings.GetInt("limit"));
            Assert.Equal(9, settings.GetInt("bad", 9));
            Assert.Equal("7", settings.GetString("count"));
        }
    }
}
