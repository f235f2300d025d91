using ObtaTia.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages
{
    /// <summary>
    /// Keeps the device visible to senders; a received offer moves on to TransferListPage.
    /// </summary>
    public sealed partial class ReceivePage : Page
    {
        private NavigationHelper navigationHelper;

        public ReceivePage()
        {
            InitializeComponent();
            this.DataContext = App.AppViewModel;
            this.navigationHelper = new NavigationHelper(this);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            // The network check starts peering in the mode of the current page.
            if (e.NavigationMode == NavigationMode.New)
            {
                App.AppViewModel.StartCheck();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
