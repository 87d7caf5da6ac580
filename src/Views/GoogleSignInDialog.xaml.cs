/*
 * Builds a signed-in UserProfile locally from the email typed into the dialog. Sign In or Enter
 * runs Submit, which fills ResultProfile and closes with DialogResult true. Cancel or Escape
 * closes with false and leaves ResultProfile null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Ultimate_SEO_Checker.Models;

namespace Ultimate_SEO_Checker.Views
{
    /// <summary>
    /// Stands in for Google's own sign-in: the identity is built from the email typed here.
    /// GoogleAuthService shows it, then logs in to the backend with the result.
    /// </summary>
    public partial class GoogleSignInDialog : Window
    {
        public UserProfile? ResultProfile { get; private set; }

        public GoogleSignInDialog()
        {
            InitializeComponent();
            // Focus and selection wait for Loaded, so typing at once replaces any text already in
            // the box.
            Loaded += (s, e) => {
                EmailInput.Focus();
                EmailInput.SelectAll();
            };
        }

        private void SignIn_Click(object sender, RoutedEventArgs e)
        {
            Submit();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult only works when the window was opened with ShowDialog.
            DialogResult = false;
            Close();
        }

        private void EmailInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Submit();
            }
            else if (e.Key == Key.Escape)
            {
                DialogResult = false;
                Close();
            }
        }

        private void Submit()
        {
            var email = EmailInput.Text.Trim();
            // Only blank text or text without '@' is rejected, so an entry like "a@" passes.
            if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
            {
                MessageBox.Show("Please enter a valid Google email address.", "Invalid Email", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            // Automatically parse a polished display name from the email handle
            var prefix = email.Split('@')[0];
            var rawName = prefix.Replace('.', ' ').Replace('_', ' ');
            // Capitalize nicely
            var nameTitle = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(rawName);

            // GoogleId is "win_" plus the first 10 hex digits of a new GUID, so it differs on
            // every submit, even for the same email. An email like "@site.com" gives a blank name,
            // which falls back to "SEO Specialist".
            ResultProfile = new UserProfile
            {
                GoogleId = "win_" + Guid.NewGuid().ToString("N").Substring(0, 10),
                Name = string.IsNullOrWhiteSpace(nameTitle) ? "SEO Specialist" : nameTitle,
                Email = email.ToLowerInvariant(),
                PictureUrl = "https://api.dicebear.com/7.x/initials/png?seed=" + Uri.EscapeDataString(nameTitle) + "&backgroundColor=2563eb&textColor=ffffff",
                IsSignedIn = true,
                Plan = "Standard Plan Active ✓",
                LastLoginAt = DateTime.UtcNow
            };

            DialogResult = true;
            Close();
        }
    }
}
