using ObtaTia.Common;
using ObtaTia.ViewModel;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages
{
    /// <summary>
    /// Picks the receivers of the files to send; also the page a share from another app opens with its ShareOperation.
    /// </summary>
    public sealed partial class SendToPage : Page
    {
        private NavigationHelper navigationHelper;
        private SendToPageViewModel _curViewModel;

        public SendToPage()
        {
            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            _curViewModel = this.Resources["SendToPageViewModel"] as SendToPageViewModel;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
            _curViewModel.SubscribeEvent();
            _curViewModel.HandleShareTargetActivated(e);

            // The network check starts peering in the mode of the current page.
            if (e.NavigationMode == NavigationMode.New)
            {
                App.AppViewModel.StartCheck();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            _curViewModel.UnsubscribeEvent();
            if (e.NavigationMode == NavigationMode.Back) Managements.PrepareToSendManagement.Clear();
            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
