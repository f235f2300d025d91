/*
 * Lets the user pick photos, music, videos or loose files on a pivoted page and hand them to a
 * send step. The page registers each pivot with RegisterPivot, then forwards pivot changes, back
 * presses and selection-mode toggles here; the first visit to a pivot runs its loader once, which
 * fills Photos, Music, Videos or Files and raises change notifications. The field currentCallbacks
 * holds the entry of the pivot last passed to PivotItemSelectionChanged, PageBackKeyPressed or
 * ChangeListViewSelectionMode, and the photo loader, tap handler and send command read it, so they
 * rely on a pivot having been registered and selected first. Reading PivotIsLocked also updates
 * label and send-button visibility, and picked files come back through ContinueFileOpenPicker.
 */
using ObtaTia.DataSources.MediaLibrary;
using ObtaTia.Managements;
using ObtaTia.Model;
using ObtaTia.Pages;
using ObtaTia.UIControls;
using ObtaTia.Utilities;
using Shared.BaseClass;
using Shared.MvvmHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.ApplicationModel.Activation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Search;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace ObtaTia.ViewModel
{
    /// <summary>
    /// Implements IFileOpenPickerContinuable so that, after PickMultipleFilesAndContinue, the
    /// chosen files are delivered to ContinueFileOpenPicker.
    /// </summary>
    public sealed class SelectPageViewModel : Notifier, IFileOpenPickerContinuable
    {
        #region Properties

        public List<PhotoAlbum> AlbumsOfPhoto { get; set; }
        /// <summary>
        /// Rebuilt each time a photo album is loaded; Music and Videos are filled once, when their
        /// pivots are first shown.
        /// </summary>
        public List<GroupingItemList<object>> Photos { get; set; }
        public List<GroupingItemList<object>> Music { get; set; }
        public List<GroupingItemList<object>> Videos { get; set; }
        /// <summary>
        /// Stays null until the file pivot is first activated, which creates it once and then keeps
        /// it.
        /// </summary>
        public ObservableCollection<FileInfoModel> Files { get; set; }

        private PhotoAlbum _selectedPhotoAlbum;
        public PhotoAlbum SelectedPhotoAlbum
        {
            get { return _selectedPhotoAlbum; }
            set
            {
                if (_selectedPhotoAlbum == value) return;
                // The previous album's pending thumbnail work is stopped before the new album
                // takes its place.
                if (_selectedPhotoAlbum != null) _selectedPhotoAlbum.StopGetThumbnailAsync();
                _selectedPhotoAlbum = value;
                NotifyPropertyChanged("SelectedPhotoAlbum");
                // LoadingPhoto is async void, so the setter returns before the photos have
                // arrived.
                LoadingPhoto(_selectedPhotoAlbum);
            }
        }

        private PivotCallbacks currentCallbacks;
        private Dictionary<object, PivotCallbacks> _pivotCallbacks;

        public bool PivotIsLocked
        {
            get
            {
                // Locked while any media list is in a selection mode or Files holds at least one
                // entry; for example, photo mode Multiple with music and video None and Files
                // empty gives true.
                var isLocked = (PhotoSelectionMode != ListViewSelectionMode.None) ||
                            (MusicSelectionMode != ListViewSelectionMode.None) ||
                            (VideoSelectionMode != ListViewSelectionMode.None) ||
                            (Files != null && Files.Count > 0);
                // Of the registered labels, only the highlighted one shows its
                // IsEnabledVisibility, and only while locked; every other label has it collapsed.
                foreach (var pair in _pivotCallbacks)
                {
                    if (pair.Value.HighlightLabel.IsHighlight == Visibility.Visible && isLocked)
                    {
                        pair.Value.HighlightLabel.IsEnabledVisibility = Visibility.Visible;
                    }
                    else
                    {
                        pair.Value.HighlightLabel.IsEnabledVisibility = Visibility.Collapsed;
                    }
                }

                // Reading this property changes SendButtonVisibility as a side effect, so raising
                // a PivotIsLocked change and letting the binding read it again is what refreshes
                // the send and command bars.
                SendButtonVisibility = isLocked ? Visibility.Visible : Visibility.Collapsed;
                return isLocked;
            }
        }

        private ListViewSelectionMode _photoSelectionMode;
        public ListViewSelectionMode PhotoSelectionMode
        {
            get { return _photoSelectionMode; }
            set
            {
                // Selection mode can only leave None once some photo groups are loaded; going back
                // to None is always allowed. With Photos null, setting Multiple is ignored.
                if (value != ListViewSelectionMode.None && (Photos == null || Photos.Count <= 0)) return;
                if (_photoSelectionMode == value) return;
                _photoSelectionMode = value;
                NotifyPropertyChanged("PhotoSelectionMode");
                // Each mode setter raises PivotIsLocked so the bound view reads that getter again
                // and the label and send button follow.
                NotifyPropertyChanged("PivotIsLocked");
            }
        }

        private ListViewSelectionMode _musicSelectionMode;
        public ListViewSelectionMode MusicSelectionMode
        {
            get { return _musicSelectionMode; }
            set
            {
                if (_musicSelectionMode == value) return;
                _musicSelectionMode = value;
                NotifyPropertyChanged("MusicSelectionMode");
                NotifyPropertyChanged("PivotIsLocked");
            }
        }

        private ListViewSelectionMode _videoSelectionMode;
        public ListViewSelectionMode VideoSelectionMode
        {
            get { return _videoSelectionMode; }
            set
            {
                if (_videoSelectionMode == value) return;
                _videoSelectionMode = value;
                NotifyPropertyChanged("VideoSelectionMode");
                NotifyPropertyChanged("PivotIsLocked");
            }
        }

        /// <summary>
        /// Derived only; it is refreshed when SendButtonVisibility or FileOptionButtonVisibility
        /// raise their notifications.
        /// </summary>
        public Visibility CommandBarVisibility
        {
            get
            {
                if (SendButtonVisibility == Visibility.Visible || FileOptionButtonVisibility == Visibility.Visible)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        private Visibility _sendButtonVisibility = Visibility.Collapsed;
        public Visibility SendButtonVisibility
        {
            get { return _sendButtonVisibility; }
            set
            {
                // No equality check here, so every assignment raises both notifications.
                _sendButtonVisibility = value;
                NotifyPropertyChanged("SendButtonVisibility");
                NotifyPropertyChanged("CommandBarVisibility");
            }
        }

        private Visibility _fileOptionButtonVisibility = Visibility.Collapsed;
        public Visibility FileOptionButtonVisibility
        {
            get { return _fileOptionButtonVisibility; }
            set
            {
                _fileOptionButtonVisibility = value;
                NotifyPropertyChanged("FileOptionButtonVisibility");
                NotifyPropertyChanged("CommandBarVisibility");
            }
        }

        private Visibility _maskPanelVisibility = Visibility.Collapsed;
        /// <summary>
        /// Shown by the loaders and the send step while they work, to cover the page.
        /// </summary>
        public Visibility MaskPanelVisibility
        {
            get { return _maskPanelVisibility; }
            set
            {
                _maskPanelVisibility = value;
                NotifyPropertyChanged("MaskPanelVisibility");
            }
        }

        #endregion //Properties

        #region Commands

        public Command AddFileCommand { get; private set; }
        public Command ClearFileCommand { get; private set; }
        public Command ClearFilesCommand { get; private set; }
        public Command GotoSendToPageCommand { get; private set; }
        public Command ListViewItemTappedCommand { get; private set; }

        #endregion //Commands

        #region Constructor

        public SelectPageViewModel()
        {
            // In a new instance these fields are still null, so every ?? here creates a fresh
            // object.
            AlbumsOfPhoto = AlbumsOfPhoto ?? new List<PhotoAlbum>();
            _pivotCallbacks = _pivotCallbacks ?? new Dictionary<object, PivotCallbacks>();

            AddFileCommand = AddFileCommand ?? new Command(AddFile, true);
            // ClearFile takes the command argument, so it is wrapped in a lambda that passes it
            // on.
            ClearFileCommand = ClearFileCommand ?? new Command((arg) => ClearFile(arg), true);
            ClearFilesCommand = ClearFilesCommand ?? new Command(ClearFiles, true);
            GotoSendToPageCommand = GotoSendToPageCommand ?? new Command(GotoSendToPage, true);
            ListViewItemTappedCommand = ListViewItemTappedCommand ?? new Command(ListViewItemTapped, true);
        }

        #endregion //Constructor

        #region Events

        /// <summary>
        /// Per-pivot record kept in _pivotCallbacks, keyed by the PivotItem; HasLoaded makes
        /// OnActivated run on the first visit only.
        /// </summary>
        private class PivotCallbacks
        {
            public bool HasLoaded { get; set; }
            public ListViewBase ItemList { get; set; }
            public Action OnActivated { get; set; }
            public Action OnChangeSelectionMode { get; set; }
            public FileTypeEnum PivotType { get; set; }
            public LabelItem HighlightLabel { get; set; }
        }

        /// <summary>
        /// Shows the mask, empties the old photo list, awaits the album's photos grouped by date
        /// and album, and raises Photos with a callback; it reads currentCallbacks, which is the
        /// photo pivot's entry when reached through activation.
        /// </summary>
        private async void LoadingPhoto(PhotoAlbum album)
        {
            MaskPanelVisibility = Visibility.Visible;

            if (Photos != null) Photos.Clear();

            Photos = await album.GetGroupingPhotoByDatetimeAndAlbum();

            NotifyPropertyChanged("Photos",
                //scroll to the latest photo
                () =>
                {
                    // Scrolls only when the list has items, and targets the last element of
                    // album.PhotoByAlbum.
                    if (currentCallbacks.ItemList.Items.Count > 0)
                        currentCallbacks.ItemList.ScrollIntoView(album.PhotoByAlbum[album.PhotoByAlbum.Count - 1]);
                });

            MaskPanelVisibility = Visibility.Collapsed;
        }

        #region ListViewItem event

        /// <summary>
        /// The argument is expected to be TappedRoutedEventArgs; the tapped item is the DataContext
        /// of the element that raised the tap.
        /// </summary>
        private void ListViewItemTapped(object args)
        {
            if (args == null) return;
            if (currentCallbacks.ItemList.Items.Count <= 0) return;
            var element = (args as TappedRoutedEventArgs).OriginalSource as FrameworkElement;
            var tappedItem = element.DataContext;
            try
            {
                // Exact type match: only an item whose runtime type is FileInfoModel, not a
                // subclass, gets through.
                if (tappedItem == null || !tappedItem.GetType().Equals(typeof(FileInfoModel))) return;
                // A first tap on a list not yet in Multiple mode switches it to Multiple and
                // selects the tapped item.
                if (currentCallbacks.ItemList.SelectionMode != ListViewSelectionMode.Multiple)
                {
                    currentCallbacks.ItemList.SelectionMode = ListViewSelectionMode.Multiple;
                    currentCallbacks.ItemList.SelectedItems.Add(tappedItem);
                }

                // If the selection is empty afterwards, the list returns to None.
                if (currentCallbacks.ItemList.SelectedItems.Count == 0)
                    currentCallbacks.ItemList.SelectionMode = ListViewSelectionMode.None;
            }
            catch (Exception ex)
            {
                // Any exception is reported to the statistics helper and not rethrown.
                StatisticAnalysisHelper.Exception_List_View_Item_Tapped(ex);
            }
        }

        #endregion //ListViewItem event

        #region PivotItem event

        private async void PhotoPivotActivated()
        {
            // Selecting the first album goes through the SelectedPhotoAlbum setter, which starts
            // LoadingPhoto.
            AlbumsOfPhoto = await PhotoLibrary.GetPhotoAlbum();
            if (AlbumsOfPhoto != null)
            {
                NotifyPropertyChanged("AlbumsOfPhoto");
                SelectedPhotoAlbum = AlbumsOfPhoto.FirstOrDefault();
            }
        }

        private void PhotoListViewChangeSelectionMode()
        {
            // Toggle: Multiple becomes None and any other mode becomes Multiple; the same rule
            // holds for music and video.
            PhotoSelectionMode = PhotoSelectionMode != ListViewSelectionMode.Multiple ? ListViewSelectionMode.Multiple : ListViewSelectionMode.None;
        }

        private async void MusicPivotActivated()
        {
            MaskPanelVisibility = Visibility.Visible;
            // Music is raised only when the library returns a list, while Videos below is raised
            // unconditionally.
            Music = await MusicLibrary.GetGroupingMusicByNameLetter();
            if (Music != null)
                NotifyPropertyChanged("Music");
            MaskPanelVisibility = Visibility.Collapsed;
        }

        private void MusicListViewChangeSelectionMode()
        {
            MusicSelectionMode = MusicSelectionMode != ListViewSelectionMode.Multiple ? ListViewSelectionMode.Multiple : ListViewSelectionMode.None;
        }

        private async void VideoPivotActivated()
        {
            MaskPanelVisibility = Visibility.Visible;
            Videos = await VideoLibrary.GetGroupingVideoByNameLetter();
            NotifyPropertyChanged("Videos");
            MaskPanelVisibility = Visibility.Collapsed;
        }

        private void VideoListViewChangeSelectionMode()
        {
            VideoSelectionMode = VideoSelectionMode != ListViewSelectionMode.Multiple ? ListViewSelectionMode.Multiple : ListViewSelectionMode.None;
        }

        private void FilePivotActivated()
        {
            // Created on the first visit only, so files already added are kept on later visits.
            Files = Files ?? new ObservableCollection<FileInfoModel>();
            FileOptionButtonVisibility = Visibility.Visible;
        }

        #endregion //PivotItem event

        /// <summary>
        /// Called by the page for each pivot: its list, its header label and the file type that picks its loader.
        /// </summary>
        public void RegisterPivot(PivotItem pivot, ListViewBase itemList, LabelItem highlightLabel, FileTypeEnum pivotType)
        {
            // Assigning by indexer replaces an earlier entry for the same pivot. Photo, Music and
            // Video get their own loaders and mode toggles; any other type gets the file loader
            // and a toggle that does nothing.
            _pivotCallbacks[pivot] = new PivotCallbacks
            {
                ItemList = itemList,
                HighlightLabel = highlightLabel,
                PivotType = pivotType,
                OnActivated = pivotType switch { FileTypeEnum.Photo => PhotoPivotActivated, FileTypeEnum.Music => MusicPivotActivated, FileTypeEnum.Video => VideoPivotActivated, _ => (Action)FilePivotActivated },
                OnChangeSelectionMode = pivotType switch { FileTypeEnum.Photo => PhotoListViewChangeSelectionMode, FileTypeEnum.Music => MusicListViewChangeSelectionMode, FileTypeEnum.Video => VideoListViewChangeSelectionMode, _ => (Action)(() => { }) }
            };
        }

        /// <summary>
        /// Returns true when the back press is consumed. When nothing is locked it returns false
        /// and changes nothing.
        /// </summary>
        public bool PageBackKeyPressed(PivotItem currentPivot)
        {
            if (!PivotIsLocked) return false;
            if (_pivotCallbacks.TryGetValue(currentPivot, out currentCallbacks))
            {
                // The list named FileListView is emptied outright; any other list has its
                // selection cleared and its control's mode set to None, without touching the view
                // model's mode properties.
                if (currentCallbacks.ItemList.Name.Equals("FileListView"))
                {
                    Files.Clear();
                    NotifyPropertyChanged("PivotIsLocked");
                }
                else
                {
                    currentCallbacks.ItemList.SelectedItems.Clear();
                    currentCallbacks.ItemList.SelectionMode = ListViewSelectionMode.None;
                }
            }

            // Runs whenever the page was locked, even if currentPivot was never registered.
            SendButtonVisibility = Visibility.Collapsed;

            return true;
        }

        public void PivotItemSelectionChanged(PivotItem currentPivot)
        {
            // Every registered pivot's content and highlight are hidden first, so exactly the
            // current one ends up visible when it is registered.
            foreach (var pair in _pivotCallbacks)
            {
                ((pair.Key as PivotItem).Content as UIElement).Visibility = Visibility.Collapsed;
                pair.Value.HighlightLabel.IsHighlight = Visibility.Collapsed;

            }

            if (_pivotCallbacks.TryGetValue(currentPivot, out currentCallbacks))
            {
                currentCallbacks.HighlightLabel.IsHighlight = Visibility.Visible;
                (currentPivot.Content as UIElement).Visibility = Visibility.Visible;

                // The file option button appears only on the file pivot; because the loader call
                // below can return early, this runs on every visit.
                if (currentCallbacks.PivotType == FileTypeEnum.File)
                    FileOptionButtonVisibility = Visibility.Visible;
                else
                    FileOptionButtonVisibility = Visibility.Collapsed;

                if (currentCallbacks.HasLoaded) return;
                // HasLoaded is set before OnActivated runs, so a pivot change during a loader's
                // await does not start it again.
                currentCallbacks.HasLoaded = true;
                if (currentCallbacks.OnActivated != null) currentCallbacks.OnActivated();
            }
        }

        public void ChangeListViewSelectionMode(PivotItem currentPivot)
        {
            // An unregistered pivot is ignored; a registered one also becomes currentCallbacks.
            if (_pivotCallbacks.TryGetValue(currentPivot, out currentCallbacks))
            {
                currentCallbacks.OnChangeSelectionMode();
            }
        }
        #endregion //Events

        #region Methods

        /// <summary>
        /// Localized caption for the next-step button.
        /// </summary>
        public string SendToPage_UI_Next_Step { get { return LocalizedStrings.GetString("SendToPage_UI_Next_Step"); } }
        private async void GotoSendToPage()
        {
            if (currentCallbacks != null)
            {
                // The file pivot sends everything in its list; other pivots send only their
                // selection. For example, 3 selected photos out of 50 shown gives a list of 3
                // items.
                if ((currentCallbacks.PivotType != FileTypeEnum.File && currentCallbacks.ItemList.SelectedItems.Count > 0) ||
                    (currentCallbacks.PivotType == FileTypeEnum.File && currentCallbacks.ItemList.Items.Count > 0))
                {
                    var itemList = currentCallbacks.PivotType == FileTypeEnum.File
                        ? currentCallbacks.ItemList.Items.Cast<FileInfoModel>().ToList()
                        : currentCallbacks.ItemList.SelectedItems.Cast<FileInfoModel>().ToList();

                    // The mask is shown around the hand-off to PrepareToSendManagement, after
                    // which the app navigates to the send page.
                    MaskPanelVisibility = Visibility.Visible;

                    PrepareToSendManagement.AddPrepareToSendItems(itemList);

                    MaskPanelVisibility = Visibility.Collapsed;

                    App.RootFrame.NavigateAsync(typeof(SendToPage));
                }
            }
        }
        #endregion //Methods

        #region File event

        /// <summary>
        /// Ignores its argument and only raises Files and PivotIsLocked, so the bound list and the
        /// lock state are read again.
        /// </summary>
        private void ClearFile(object arg)
        {
            NotifyPropertyChanged("Files");
            NotifyPropertyChanged("PivotIsLocked");
        }

        private void ClearFiles()
        {
            // An empty list returns at once and raises no notifications.
            if (Files.Count <= 0) return;
            Files.Clear();
            NotifyPropertyChanged("Files");
            NotifyPropertyChanged("PivotIsLocked");
        }

        /// <summary>
        /// Multiple-file picker starting at the desktop with a wildcard filter; the result is not
        /// returned here but delivered later to ContinueFileOpenPicker.
        /// </summary>
        private void AddFile()
        {
            var filePicker = new FileOpenPicker();
            filePicker.SuggestedStartLocation = PickerLocationId.Desktop;
            filePicker.FileTypeFilter.Add("*");
            filePicker.PickMultipleFilesAndContinue();
        }

        /// <summary>
        /// Each file is wrapped in a FileInfoModel and added to Files before its details are
        /// awaited, so it shows at once; details load one file at a time.
        /// </summary>
        public async void ContinueFileOpenPicker(FileOpenPickerContinuationEventArgs args)
        {
            if (args.Files != null && args.Files.Count > 0)
            {
                if (args.Files.Count > 0)
                {
                    StorageFile file = null;
                    FileInfoModel fileInfoModel;
                    using (var enumerator = args.Files.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            file = enumerator.Current;
                            fileInfoModel = new FileInfoModel(file);
                            Files.Add(fileInfoModel);
                            await fileInfoModel.GetFileInfo();
                        }
                    }

                    // Notifications are raised once, after every picked file has been added and
                    // its details have loaded.
                    NotifyPropertyChanged("Files");
                    NotifyPropertyChanged("PivotIsLocked");
                }
            }
        }

        #endregion //File event
    }
}
