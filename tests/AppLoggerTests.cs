using System;
using System.IO;
using System.Runtime.Loader;
using Ultimate_SEO_Checker.Helpers;
using Xunit;

namespace SeoChecker.Tests
{
    /// <summary>
    /// AppLogger picks its folder once, in its static constructor, so the case runs on a fresh copy
    /// of the app's assembly. It sits in the Backend collection, whose fixture has already pointed
    /// LocalApplicationData at a folder of its own.
    /// </summary>
    [Collection("Backend")]
    public class AppLoggerTests
    {
        [Fact]
        public void LogsGoToTheUserFolderWhenTheAppFolderCannotHoldThem()
        {
            // A file where the logs folder would go stands for an install folder that refuses it.
            string appLogs = Path.Combine(AppContext.BaseDirectory, "logs");
            if (Directory.Exists(appLogs)) Directory.Delete(appLogs, true);
            File.WriteAllText(appLogs, string.Empty);
            var context = new AssemblyLoadContext("logger", isCollectible: true);
            try
            {
                var loggerType = context.LoadFromAssemblyPath(typeof(AppLogger).Assembly.Location).GetType(typeof(AppLogger).FullName!)!;
                string message = "logged " + Guid.NewGuid();
                loggerType.GetMethod(nameof(AppLogger.Log))!.Invoke(null, new object[] { message });

                string fallback = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UltimateSEOChecker", "logs", "app.log");
                Assert.Contains(message, File.ReadAllText(fallback));
            }
            finally
            {
                File.Delete(appLogs);
                context.Unload();
            }
        }
    }
}
