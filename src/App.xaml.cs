using System.Windows;

namespace Ultimate_SEO_Checker
{
    /// <summary>
    /// Starts the app: the Application must exist before MainWindow's constructor loads the theme
    /// into its resources, so the window is created here rather than through a StartupUri.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var window = new MainWindow();
            window.CenterWindowOnCurrentScreen();
            window.Show();
        }
    }
}
