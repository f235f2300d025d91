using ObtaTia.Common;
using ObtaTia.ViewModel;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages
{
    /// <summary>
    /// Gathers the files to send: pictures and files from the picker, music and videos from the flyouts tagged "music" and "video".
    /// </summary>
    public sealed partial class ChosenPage : Page
    {
        private NavigationHelper navigationHelper;

        public ChosenPage()
        {
            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            ChosenListView.ItemsSource = App.AppViewModel.ChosenItemList;
            (this.Resources["ChosenPageViewModel"] as ChosenPageViewModel).BindingListViewObject(ChosenListView);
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
