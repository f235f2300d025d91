/*
 * Hosts the wallpaper wall. It binds to the application-wide WallpaperViewModel resource and
 * passes navigation events to its NavigationHelper.
 */
using ObtaTia.Common;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.MediaWall
{
    /// <summary>
    /// The wallpaper wall of the application's WallpaperViewModel; its inner grid hosts the category flyout.
    /// </summary>
    public sealed partial class Wallpaper : Page
    {
        private NavigationHelper navigationHelper;

        public Wallpaper()
        {
            InitializeComponent();
            // Application resources hold one object per key, so this page and WallpapperItem bind
            // to the same view model instance and see the same state.
            this.DataContext = Application.Current.Resources["WallpaperViewModel"];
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
