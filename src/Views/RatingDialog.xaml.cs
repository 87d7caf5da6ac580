using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ultimate_SEO_Checker.Services;
using Ultimate_SEO_Checker.Helpers;

namespace Ultimate_SEO_Checker.Views
{
    /// <summary>
    /// What the user picked in the rating dialog shown on exit.
    /// </summary>
    public enum RatingChoice
    {
        RateNow,
        Later,
        CancelExit
    }

    /// <summary>
    /// Rating dialog asking users to rate the application.
    /// Lets users rate, choose "Later", or cancel exit.
    /// </summary>
    public partial class RatingDialog : Window
    {
        /// <summary>
        /// Gets the user's choice after dialog closes.
        /// </summary>
        public RatingChoice UserChoice { get; private set; } = RatingChoice.Later;

        /// <summary>
        /// Gets the selected star count (1-5).
        /// </summary>
        public int SelectedRating { get; private set; } = 5;

        // Star colors
        private readonly SolidColorBrush _activeStarBrush = 
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f59e0b"));
        private readonly SolidColorBrush _inactiveStarBrush = 
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#475569"));

        public RatingDialog()
        {
            InitializeComponent();
            // The XAML gives every star the inactive fill, so the default of 5 has to be painted
            // here or the dialog would open with no stars lit and an empty caption.
            UpdateStarDisplay(SelectedRating);
        }

        #region Window Events

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                try
                {
                    // DragMove throws unless the left button is still down, so a fast click can
                    // raise it; the error is swallowed so a click on the window never fails.
                    DragMove();
                }
                catch
                {
                    // Ignore drag errors
                }
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape = Later
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Escape sets the same choice as the Later button but leaves DialogResult unset,
                // so ShowDialog returns false from closing without a result.
                UserChoice = RatingChoice.Later;
                Close();
            }
            // Enter = Rate Now
            else if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Enter rates at once with whatever SelectedRating holds, 5 if no star was
                // clicked.
                PerformRateNow();
            }
        }

        #endregion

        #region Star Rating Events

        private void Star_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is Button btn)
            {
                var tag = btn.Tag?.ToString();
                // Tags are the strings "1" to "5" in the XAML; a missing or non-numeric tag is
                // ignored and the display is left as it is.
                if (int.TryParse(tag, out int rating))
                {
                    UpdateStarDisplay(rating);
                }
            }
        }

        /// <summary>
        /// Hover only previews; leaving a star restores the clicked rating, so moving off without
        /// clicking keeps SelectedRating unchanged.
        /// </summary>
        private void Star_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Reset to selected rating
            UpdateStarDisplay(SelectedRating);
        }

        private void Star_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                var tag = btn.Tag?.ToString();
                if (int.TryParse(tag, out int rating))
                {
                    // Only a click changes SelectedRating, which keeps its value after the dialog
                    // closes for the caller to read.
                    SelectedRating = rating;
                    UpdateStarDisplay(SelectedRating);
                }
            }
        }

        /// <summary>
        /// Updates star icons based on rating.
        /// </summary>
        /// <param name="rating">Current rating (1-5)</param>
        private void UpdateStarDisplay(int rating)
        {
            // Each star is lit when its position is at or below the rating, e.g. rating 3 lights
            // stars 1-3 and dims 4-5.
            SetStarState(StarPath1, rating >= 1);
            SetStarState(StarPath2, rating >= 2);
            SetStarState(StarPath3, rating >= 3);
            SetStarState(StarPath4, rating >= 4);
            SetStarState(StarPath5, rating >= 5);

            // Update caption
            if (RatingCaptionText != null)
            {
                // Any value outside 1-5 falls back to the five-star caption, while the stars above
                // would all show inactive for 0 or less.
                RatingCaptionText.Text = rating switch
                {
                    5 => "★★★★★ Outstanding experience!",
                    4 => "★★★★☆ Great application!",
                    3 => "★★★☆☆ Good, but could improve.",
                    2 => "★★☆☆☆ Needs improvement.",
                    1 => "★☆☆☆☆ Not satisfied.",
                    _ => "★★★★★ Outstanding experience!"
                };
            }
        }

        private void SetStarState(System.Windows.Shapes.Path starPath, bool isActive)
        {
            if (starPath != null)
            {
                starPath.Fill = isActive ? _activeStarBrush : _inactiveStarBrush;
            }
        }

        #endregion

        #region Button Click Handlers

        /// <summary>
        /// Opens the rating URL and saves rated status.
        /// </summary>
        private void RateNow_Click(object sender, RoutedEventArgs e)
        {
            PerformRateNow();
        }

        /// <summary>
        /// Performs the actual rate-now action.
        /// </summary>
        private void PerformRateNow()
        {
            // The rated flag is set before the browser launch, so it stays set even if the URL is
            // empty or Process.Start throws; the dialog still closes with RateNow.
            UserChoice = RatingChoice.RateNow;

            // Mark as rated (so popup doesn't show again)
            AppSettingsManager.Instance.MarkAsRated();

            // Open rating URL in browser
            try
            {
                string ratingUrl = AppSettingsManager.Instance.RatingUrl;
                if (!string.IsNullOrWhiteSpace(ratingUrl))
                {
                    // UseShellExecute = true hands the URL to the shell so the default browser
                    // opens it; with false the string would be run as an executable path.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = ratingUrl,
                        UseShellExecute = true
                    });
                }
            }
            catch (Exception ex)
            {
                // A failed launch is only logged; the exception never reaches the caller and the
                // dialog still closes.
                AppLogger.LogError("RatingDialog.PerformRateNow.OpenUrl", ex);
            }

            // DialogResult true only on this path; Later, the close button and Cancel & Continue
            // all give false, so a caller must read UserChoice to tell CancelExit from Later.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closes the dialog with the "ask later" choice.
        /// </summary>
        private void Later_Click(object sender, RoutedEventArgs e)
        {
            UserChoice = RatingChoice.Later;

            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Close via X button - same as "Later".
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            UserChoice = RatingChoice.Later;
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Cancels exit, getting back to app.
        /// </summary>
        private void CancelExit_Click(object sender, RoutedEventArgs e)
        {
            UserChoice = RatingChoice.CancelExit;
            DialogResult = false;
            Close();
        }

        #endregion

        #region Static Methods (delegated to AppSettingsManager)

        /// <summary>
        /// Checks if user has already rated the application.
        /// </summary>
        public static bool HasUserRated()
        {
            return AppSettingsManager.Instance.HasUserRated();
        }

        /// <summary>
        /// Marks application as rated by user.
        /// </summary>
        public static void MarkAsRated()
        {
            AppSettingsManager.Instance.MarkAsRated();
        }

        /// <summary>
        /// Resets user rated status.
        /// </summary>
        public static void ResetRatedStatus()
        {
            AppSettingsManager.Instance.ResetRatedStatus();
        }

        /// <summary>
        /// Checks if rating popup is enabled in settings.
        /// </summary>
        public static bool IsRatingPromptEnabled()
        {
            return AppSettingsManager.Instance.EnableRatingPrompt;
        }

        /// <summary>
        /// Gets rating URL from settings.
        /// </summary>
        public static string GetRatingUrl()
        {
            return AppSettingsManager.Instance.RatingUrl;
        }

        /// <summary>
        /// Determines whether to show rating popup before app close.
        /// </summary>
        public static bool ShouldPromptOnExit()
        {
            return AppSettingsManager.Instance.ShouldPromptRatingOnExit();
        }

        #endregion
    }
}
