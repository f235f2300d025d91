/*
 * Hosts the feedback page. On a new navigation it runs the refresh command of the
 * FeedbackViewModel held in the page's resources, and it passes navigation events to its
 * NavigationHelper.
 */
using ObtaTia.Common;
using ObtaTia.ViewModel;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages.Settings
{
    /// <summary>
    /// Sends feedback and lists the feedback sent with its replies, from its FeedbackViewModel.
    /// </summary>
    public sealed partial class FeedbackPage : Page
    {
        private NavigationHelper navigationHelper;

        public FeedbackPage()
        {
            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            // Only a new navigation refreshes; coming back to the page keeps the list that is
            // already loaded and does not fetch it again.
            if (e.NavigationMode == NavigationMode.New)
            {
                (this.Resources["FeedbackViewModel"] as FeedbackViewModel).RefreshFeedbackCommand.DoExecute(null);
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
