/*
 * Shows a single wallpaper. It binds to the application-wide WallpaperViewModel resource and
 * passes navigation events to its NavigationHelper.
 */
using ObtaTia.Common;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.MediaWall
{
    /// <summary>
    /// One wallpaper at a time, from the WallpaperViewModel's ImageList at its SelectedIndex.
    /// </summary>
    public sealed partial class WallpapperItem : Page
    {
        private NavigationHelper navigationHelper;

        public WallpapperItem()
        {
            InitializeComponent();
            // This is the same instance the Wallpaper page binds to, so a SelectedIndex set
            // through it before navigating here decides which image appears.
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
