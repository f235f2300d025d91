using ObtaTia.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.Settings
{
    /// <summary>
    /// The nickname and the icon (one of UserIcons) of the user, kept by the application view model.
    /// </summary>
    public sealed partial class UserInfo : Page
    {
        private NavigationHelper navigationHelper;

        public UserInfo()
        {
            InitializeComponent();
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
