/*
 * Lists the transfers held by the TransferManagement singleton. A tap on an item's button cancels
 * that transfer through the same singleton, and navigation events go to its NavigationHelper.
 */
using ObtaTia.Common;
using ObtaTia.Managements;
using ObtaTia.Model;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages
{
    /// <summary>
    /// The progress of the transfers that TransferManagement holds; an item's button cancels it.
    /// </summary>
    public sealed partial class TransferListPage : Page
    {
        private NavigationHelper navigationHelper;

        public TransferListPage()
        {
            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            // The list binds directly to the singleton's collection, so it follows changes made to
            // that collection anywhere else.
            TransferListView.ItemsSource = TransferManagement.Instance.TransferItems;
        }

        private void ItemButton_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // The button's DataContext is the item it belongs to. If that is not a TransferModel,
            // "as" yields null and null is what gets passed on.
            TransferManagement.Instance.TransferItemCanceled((sender as FrameworkElement).DataContext as TransferModel);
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
