/*
 * Shows the search for more wallpapers and fills its keyword box from the navigation parameter;
 * navigation events go to its NavigationHelper.
 */
using ObtaTia.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.MediaWall
{
    /// <summary>
    /// Searches more wallpapers for the localized category name it is given.
    /// </summary>
    public sealed partial class WallpapperSearchMore : Page
    {
        private NavigationHelper navigationHelper;

        public WallpapperSearchMore()
        {
            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
            // A parameter that is not a string becomes null through "as", which leaves the keyword
            // box empty.
            KeywordText.Text = e.Parameter as string;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
