/*
 * Holds the app-wide state that pages and managers read through static App properties, and sets it
 * up on activation. The constructor creates the frame, takes the view model declared in the XAML
 * resources, hooks its network-status logging and sets the metrics key. Launch and share-target
 * activation both await InitializeAsync, which does the one-time setup only on the first
 * activation, and then navigate to the hub or to the send page. A later activation from the file
 * picker hands the picked files to the current page, and suspension saves the session state under
 * a deferral.
 */
using ObtaTia.Channel.MicroHTTPServer;
using ObtaTia.Common;
using ObtaTia.Database.Table;
using ObtaTia.Model;
using ObtaTia.Pages;
using ObtaTia.Utilities;
using ObtaTia.ViewModel;
using Shared.BaseClass;
using Shared.MvvmHelper;
using Shared.Utilities;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Globalization.Collation;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Yandex.Metrica;

namespace ObtaTia
{
    /// <summary>
    /// The app: the global state the pages and managers read (App.X), the start as a launch or as a
    /// share target, the file picker's continuation and the suspension.
    /// </summary>
    public sealed partial class App : Application
    {
        private const string TAG = "App";

        public static ExFrame RootFrame { get; private set; }
        public static ApplicationViewModel AppViewModel { get; private set; }
        public static TransmittedTable DBTransmittedTable { get; private set; }
        public static PopularizationViewTable DBPopularizationViewTable { get; private set; }
        public static StorageFolder DefaultStorageFolder { get; private set; }
        public static StorageFolder ThumbnailFolder { get; private set; }
        public static StorageSpaceModel StorageSpacePhone { get; private set; }
        public static StorageSpaceModel StorageSpaceSDCard { get; private set; }
        public static CharacterGroupings LocalCultureGroupingCharacters { get; private set; }
        public static Size ScreenSize { get; private set; }
        public static bool HasTransferd { get; set; }

        public App()
        {
            // The frame comes first: notifications are dropped while it is null, and the view model
            // in the resources starts its network check at once.
            RootFrame = new ExFrame();
            this.InitializeComponent();
            AppViewModel = (ApplicationViewModel)this.Resources["AppViewModel"];
            AppViewModel.NetworkingStatusChanged += LogNetworkingStatus;
            // A status set before the handler was attached would otherwise never be logged, so it
            // is logged here once; None is skipped.
            if (AppViewModel.NetworkingStatus != NetworkingStatusEnum.None)
            {
                LogNetworkingStatus(AppViewModel.NetworkingStatus);
            }
            ((Bootstrapper)this.Resources["Bootstrapper"]).ApiKey = Environment.GetEnvironmentVariable("OBTATIA_METRICA_KEY") ?? "YOUR_METRICA_API_KEY";
            this.Suspending += this.OnSuspending;
        }

        private static void LogNetworkingStatus(NetworkingStatusEnum status)
        {
            Logger.I(TAG, "Network: {0} ({1})", status, AppViewModel.NetworkInterfaceNameString);
        }

        /// <summary>
        /// Opens the database tables and the storage folders, reads the storage space and starts the
        /// HTTP server and the downloader; the first activation does it, and shows the frame.
        /// </summary>
        private async Task InitializeAsync()
        {
            // The frame being the window content marks setup as done, so a second activation, such
            // as a launch after a share, skips all the work below.
            if (Window.Current.Content == RootFrame)
            {
                return;
            }

            Window.Current.Content = RootFrame;
            // Registering under "AppFrame" makes SessionStateForFrame keep this frame's state
            // under "_Frame-AppFrame".
            SuspensionManager.RegisterFrame(RootFrame, "AppFrame");
            // The size is read once on the first activation and is not updated later.
            ScreenSize = new Size(Window.Current.Bounds.Width, Window.Current.Bounds.Height);
            LocalCultureGroupingCharacters = new CharacterGroupings();
            DBTransmittedTable = new TransmittedTable();
            DBPopularizationViewTable = new PopularizationViewTable();

            try
            {
                DefaultStorageFolder = await AppSettings.GetDefaultStorageFolder();
            }
            catch (GetDefaultStorageFolderException ex)
            {
                StatisticAnalysisHelper.Exception_Get_Default_Storage_Folder_Error(ex);
                // After the failure is reported, the folder is requested once more; a second
                // failure is not caught here.
                DefaultStorageFolder = await AppSettings.GetDefaultStorageFolder();
            }

            // OpenIfExists keeps the thumbnails from earlier runs.
            ThumbnailFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync("Thumbnails", CreationCollisionOption.OpenIfExists);
            StorageSpacePhone = await StorageSpaceModel.GetSpaceInfo(StorageTypeEnum.Phone);
            StorageSpaceSDCard = await StorageSpaceModel.GetSpaceInfo(StorageTypeEnum.SDCard);

            HttpServer.Instance.Start();
            Downloader.Instance.Start();
            // Each addition to the transfer list starts the downloader again; the handler is
            // attached only on this first pass, so it is never attached twice.
            Managements.TransferManagement.Instance.TransferListItemAdded += Downloader.Instance.Start;
        }

        protected override async void OnLaunched(LaunchActivatedEventArgs e)
        {
            Logger.I(TAG, "Launched");
            await InitializeAsync();

            // Content is null only on a fresh frame; if a page is already shown, for example after
            // a share activation, the launch keeps that page.
            if (RootFrame.Content == null)
            {
                RootFrame.Navigate(typeof(MainPageHub), e.Arguments);
            }

            Window.Current.Activate();
            Logger.I(TAG, "First page: {0}", RootFrame.CurrentSourcePageType.Name);
        }

        protected override async void OnShareTargetActivated(ShareTargetActivatedEventArgs e)
        {
            Logger.I(TAG, "Activated as share target");
            await InitializeAsync();

            // Unlike a launch, a share always navigates, pushing SendToPage with the share
            // operation even over a page that is already shown.
            RootFrame.Navigate(typeof(SendToPage), e.ShareOperation);
            Window.Current.Activate();
            Logger.I(TAG, "First page: {0}", RootFrame.CurrentSourcePageType.Name);
        }

        /// <summary>
        /// The files picked with PickMultipleFilesAndContinue go to the view model of the current page.
        /// </summary>
        protected override void OnActivated(IActivatedEventArgs e)
        {
            var args = e as FileOpenPickerContinuationEventArgs;
            var page = RootFrame.Content as Page;
            // Other activation kinds, or a frame that holds no page, are ignored.
            if (args == null || page == null)
            {
                return;
            }

            // The receiver is looked up in this order: the page itself, then its DataContext, then
            // the first resource value that implements the interface; if none is found, the picked
            // files are dropped.
            var continuable = page as IFileOpenPickerContinuable ?? page.DataContext as IFileOpenPickerContinuable
                ?? page.Resources.Values.OfType<IFileOpenPickerContinuable>().FirstOrDefault();
            if (continuable != null)
            {
                continuable.ContinueFileOpenPicker(args);
            }
        }

        private async void OnSuspending(object sender, SuspendingEventArgs e)
        {
            // The deferral keeps suspension open until the save finishes; it is completed even
            // when saving throws, because the exception is caught and reported first.
            var deferral = e.SuspendingOperation.GetDeferral();
            try
            {
                await SuspensionManager.SaveAsync();
            }
            catch (Exception ex)
            {
                StatisticAnalysisHelper.Exception_Suspension_Manager_Exception(ex);
            }
            deferral.Complete();
        }
    }
}
