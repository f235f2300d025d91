/*
 * Hosts the About page. It sets no DataContext in code, so its bindings come from the markup, and
 * it passes navigation events to its NavigationHelper.
 */
using ObtaTia.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.Settings
{
    /// <summary>
    /// Version, links, feedback and the privacy policy, from its AboutViewModel.
    /// </summary>
    public sealed partial class About : Page
    {
        private NavigationHelper navigationHelper;

        public About()
        {
            InitializeComponent();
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
