/*
 * Hosts the settings page. It binds to App.AppViewModel and passes navigation events to its
 * NavigationHelper.
 */
using ObtaTia.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.Settings
{
    /// <summary>
    /// The settings the application view model keeps.
    /// </summary>
    public sealed partial class SettingsPage : Page
    {
        private NavigationHelper navigationHelper;

        public SettingsPage()
        {
            InitializeComponent();
            // This is the same App.AppViewModel that ReceivePage, UserInfo and PrivacyPolicyPanel
            // use, so the settings edited here are the ones they read.
            this.DataContext = App.AppViewModel;
            this.navigationHelper = new NavigationHelper(this);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
