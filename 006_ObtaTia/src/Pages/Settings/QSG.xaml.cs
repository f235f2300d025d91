/*
 * Hosts the quick start guide. Its content comes from the markup, and navigation events go to its
 * NavigationHelper.
 */
using ObtaTia.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.Settings
{
    /// <summary>
    /// The quick start guide.
    /// </summary>
    public sealed partial class QSG : Page
    {
        private NavigationHelper navigationHelper;

        public QSG()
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
