using System.Windows;

namespace Dorvirel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// There is no MainWindow.xaml for a StartupUri, so the main window is created here.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // upgradeapp starts the app with /noupgrade after a failed upgrade: no check this time.
            if (System.Array.IndexOf(e.Args, "/noupgrade") >= 0)
                CheckForUpgradeFlag.Set(false);
            MainWindow window = new MainWindow();
            window.Show();
        }
    }
}
