/*
 * Backs a page that lists the files chosen for sending, which are held in the app-wide
 * App.AppViewModel.ChosenItemList. Files come in by two paths: a file picker whose results arrive
 * later through ContinueFileOpenPicker, or a music or video flyout whose selections ChosenItem
 * copies into the shared list. Each new FileInfoModel is appended first and then has its details
 * loaded with GetFileInfo while a mask panel is shown. Select all, unselect all and delete act on
 * the list view passed to BindingListViewObject, so that call must come before those commands do
 * anything. Visibility properties computed from the shared list have no setter, so the code raises
 * their change notifications by name after each change to the list.
 */
using ObtaTia.Managements;
using ObtaTia.Model;
using Shared.MvvmHelper;
using ObtaTia.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Activation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using ObtaTia.Utilities;
using Shared.BaseClass;
using ObtaTia.DataSources.MediaLibrary;
using System.Threading.Tasks;

namespace ObtaTia.ViewModel
{
    public class ChosenPageViewModel : Notifier, IFileOpenPickerContinuable
    {
        #region Variables
        private const string TAG = "ChosenPageViewModel";
        /// <summary>
        /// Set only by BindingListViewObject; until then it is null and the select, unselect and
        /// delete commands return without acting.
        /// </summary>
        private ListViewBase curListView;

        private Visibility _fileTypePickerVisibility = Visibility.Collapsed;
        private Visibility _maskPanelVisibility = Visibility.Collapsed;

        /// <summary>
        /// Starts at the enum default, None, so the page opens outside multi-select and the send
        /// button can show.
        /// </summary>
        private ListViewSelectionMode _listSelectionMode;

        /// <summary>
        /// Starts at the enum default, Visible, so the command bar shows until a flyout opens.
        /// </summary>
        private Visibility _commandBarVisibility;
        private ListViewSelectionMode _flyoutListSelectionMode = ListViewSelectionMode.None;

        /// <summary>
        /// Holds the flyout that is open, so HideFlyout can close it and detach the Closed handler;
        /// null when no flyout is open.
        /// </summary>
        private FlyoutBase _flyoutBaseTmp;

        #endregion

        #region Constructor
        /// <summary>
        /// The constructor only wires the commands to their handlers and loads no data.
        /// </summary>
        public ChosenPageViewModel()
        {
            ChangeSelectionModeCommand = new Command(ChangeSelectionMode);
            GotoSendToPageCommand = new Command(GotoSendToPage);
            FileTypePickerControlCommand = new Command(FileTypePickerControl);
            DeleteFilesCommand = new Command(DeleteFiles);
            AddPictureCommand = new Command(AddPicture);
            AddFileCommand = new Command(AddFile);
            UnselectAllCommand = new Command(UnselectAll);
            SelectAllCommand = new Command(SelectAll);
            ItemTapperCommand = new Command(ItemTapper);
            ItemHoldCommand = new Command(ItemHold);
            ShowFlyoutCommand = new Command(ShowFlyout);
            HideFlyoutCommand = new Command(HideFlyout);

            ChosenItemCommand = new Command(ChosenItem);
        }
        #endregion

        #region Declare command
        public Command ChangeSelectionModeCommand { get; private set; }
        public Command GotoSendToPageCommand { get; private set; }
        public Command FileTypePickerControlCommand { get; private set; }
        public Command DeleteFilesCommand { get; private set; }
        public Command AddPictureCommand { get; private set; }
        public Command AddFileCommand { get; private set; }
        public Command UnselectAllCommand { get; private set; }
        public Command SelectAllCommand { get; private set; }
        public Command ItemTapperCommand { get; private set; }
        public Command ItemHoldCommand { get; private set; }
        public Command ShowFlyoutCommand { get; private set; }
        public Command HideFlyoutCommand { get; private set; }

        public Command ChosenItemCommand { get; private set; }
        #endregion

        #region Implement command

        /// <summary>
        /// Toggles between None and Multiple; any other mode also goes to None. The setter raises
        /// the notifications for the visibilities that depend on the mode.
        /// </summary>
        private void ChangeSelectionMode()
        {
            if (ListSelectionMode == ListViewSelectionMode.None)
                ListSelectionMode = ListViewSelectionMode.Multiple;
            else ListSelectionMode = ListViewSelectionMode.None;
        }

        private void UnselectAll()
        {
            if (curListView == null || curListView.Items.Count == 0) return;
            curListView.SelectedItems.Clear();
        }

        private void SelectAll()
        {
            if (curListView == null || curListView.Items.Count == 0) return;
            curListView.SelectAll();
        }

        /// <summary>
        /// Does nothing when no file is chosen. Otherwise it hands the whole list to
        /// PrepareToSendManagement before starting navigation, and the navigation is not awaited.
        /// </summary>
        private void GotoSendToPage()
        {
            if (App.AppViewModel.ChosenItemList.Count == 0) return;
            PrepareToSendManagement.AddPrepareToSendItems(App.AppViewModel.ChosenItemList);
            App.RootFrame.NavigateAsync(typeof(SendToPage));
        }

        /// <summary>
        /// Flips the picker panel flag and plays the storyboard that matches the new state. For
        /// example, Visible becomes Collapsed and plays HideFileTypePicker. The storyboard callback
        /// does nothing.
        /// </summary>
        private void FileTypePickerControl()
        {
            if (FileTypePickerVisibility == Visibility.Visible)
            {
                FileTypePickerVisibility = Visibility.Collapsed;
                Shared.MvvmHelper.StoryboardManagement.PlayStoryboard("HideFileTypePicker", obj => { return; });
            }
            else
            {
                FileTypePickerVisibility = Visibility.Visible;

                Shared.MvvmHelper.StoryboardManagement.PlayStoryboard("ShowFileTypePicker", obj => { return; });
            }
        }

        private void DeleteFiles()
        {
            if (curListView == null || curListView.SelectedItems.Count == 0) return;

            // The selection is copied into a separate list first, so the removal loop does not
            // enumerate SelectedItems while items leave the chosen list.
            List<FileInfoModel> selectedItems = curListView.SelectedItems.Cast<FileInfoModel>().ToList();
            // When every chosen item is selected, one Clear replaces item-by-item removal. For
            // example, 3 selected of 3 chosen clears the list.
            if (selectedItems.Count == App.AppViewModel.ChosenItemList.Count)
            {
                App.AppViewModel.ChosenItemList.Clear();
            }
            else
            {
                foreach (var item in selectedItems)
                {
                    App.AppViewModel.ChosenItemList.Remove(item);
                }
            }

            // Leaves multi-select once the list is empty, and that setter raises
            // SendButtonVisibility. SelectedButtonVisibility has no setter, so it is raised
            // explicitly.
            if (App.AppViewModel.ChosenItemList.Count == 0)
            {
                ListSelectionMode = ListViewSelectionMode.None;
            }
            NotifyPropertyChanged("SelectedButtonVisibility");
        }

        /// <summary>
        /// Opens a picker limited to common image extensions that starts in the Pictures library.
        /// </summary>
        private async void AddPicture()
        {
            var picker = new FileOpenPicker();
            picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".jpeg");
            picker.FileTypeFilter.Add(".png");
            picker.FileTypeFilter.Add(".gif");
            picker.FileTypeFilter.Add(".bmp");
            picker.FileTypeFilter.Add(".tif");
            picker.FileTypeFilter.Add(".tiff");

            // Toggles the picker panel, which closes it when it is open, and waits 500 ms so its
            // storyboard starts before the picker takes over the screen.
            FileTypePickerControl();

            await System.Threading.Tasks.Task.Delay(500);
            // With the continuation picker, the result does not come back here; it arrives through
            // ContinueFileOpenPicker.
            picker.PickMultipleFilesAndContinue();
        }

        private async void AddFile()
        {
            var picker = new FileOpenPicker();
            picker.SuggestedStartLocation = PickerLocationId.ComputerFolder;
            // The "*" filter accepts any file type, starting from the computer folder.
            picker.FileTypeFilter.Add("*");

            FileTypePickerControl();

            await System.Threading.Tasks.Task.Delay(500);
            picker.PickMultipleFilesAndContinue();
        }

        /// <summary>
        /// A null or empty file list adds nothing and leaves the mask hidden. Each file is appended
        /// to the shared list before its details are awaited, so items appear at once and fill in
        /// one at a time.
        /// </summary>
        public async void ContinueFileOpenPicker(FileOpenPickerContinuationEventArgs args)
        {
            MaskPanelVisibility = Visibility.Collapsed;

            if (args.Files != null && args.Files.Count != 0)
            {
                MaskPanelVisibility = Visibility.Visible;
                foreach (var file in args.Files)
                {
                    FileInfoModel fileInfo = new FileInfoModel(file);
                    App.AppViewModel.ChosenItemList.Add(fileInfo);
                    await fileInfo.GetFileInfo();
                }

                MaskPanelVisibility = Visibility.Collapsed;
                // Both button visibilities are computed from the shared list, so they are raised
                // once after all files are added.
                NotifyPropertyChanged("SendButtonVisibility");
                NotifyPropertyChanged("SelectedButtonVisibility");
            }
        }

        private void ItemTapper(object item)
        {
            item.GetType().Equals(typeof(FileInfoModel));
        }

        /// <summary>
        /// Holding an item only enters multi-select and never leaves it; ChangeSelectionMode or an
        /// empty list does that.
        /// </summary>
        private void ItemHold()
        {
            if (ListSelectionMode == ListViewSelectionMode.None)
            {
                ListSelectionMode = ListViewSelectionMode.Multiple;
            }
        }
        #endregion

        #region Propertys
        /// <summary>
        /// Null means not loaded yet: LoadMusic and LoadVideo fetch only while their property is
        /// null.
        /// </summary>
        public List<GroupingItemList<object>> Music { get; set; }
        public List<GroupingItemList<object>> Videos { get; set; }

        public Visibility FileTypePickerVisibility
        {
            get { return _fileTypePickerVisibility; }
            set
            {
                _fileTypePickerVisibility = value;
                NotifyPropertyChanged("FileTypePickerVisibility");
            }
        }

        /// <summary>
        /// There is no equality check, so every set raises the mode and both visibilities that
        /// depend on it.
        /// </summary>
        public ListViewSelectionMode ListSelectionMode
        {
            get { return _listSelectionMode; }
            set
            {
                _listSelectionMode = value;
                NotifyPropertyChanged("ListSelectionMode");
                NotifyPropertyChanged("SelectionModeVisibility");
                NotifyPropertyChanged("SendButtonVisibility");
            }
        }

        public Visibility SelectionModeVisibility
        {
            get
            {
                if (ListSelectionMode == ListViewSelectionMode.None)
                    return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }

        public Visibility SelectedButtonVisibility
        {
            get
            {
                if (App.AppViewModel.ChosenItemList.Count > 0)
                    return Visibility.Visible;
                else return Visibility.Collapsed;
            }
        }

        public Visibility MaskPanelVisibility
        {
            get { return _maskPanelVisibility; }
            set
            {
                _maskPanelVisibility = value;
                NotifyPropertyChanged("MaskPanelVisibility");
            }
        }

        /// <summary>
        /// Shows only outside multi-select with at least one item. For example, None with 2 items
        /// gives Visible, and Multiple with 2 items gives Collapsed.
        /// </summary>
        public Visibility SendButtonVisibility
        {
            get
            {
                if (ListSelectionMode == ListViewSelectionMode.None && App.AppViewModel.ChosenItemList.Count > 0)
                    return Visibility.Visible;
                else return Visibility.Collapsed;
            }
        }

        public Visibility CommandBarVisibility
        {
            get { return _commandBarVisibility; }
            set
            {
                _commandBarVisibility = value;
                NotifyPropertyChanged("CommandBarVisibility");
            }
        }

        public ListViewSelectionMode FlyoutListSelectionMode
        {
            get { return _flyoutListSelectionMode; }
            set
            {
                // An unchanged value raises no notification.
                if (_flyoutListSelectionMode == value) return;

                _flyoutListSelectionMode = value;
                NotifyPropertyChanged("FlyoutListSelectionMode");
            }
        }
        #endregion

        #region Functional
        /// <summary>
        /// The sender must be a FrameworkElement with an attached flyout; anything else returns
        /// without effect. Its Tag, "music" or "video", picks which library to load.
        /// </summary>
        private void ShowFlyout(object sender)
        {
            var parent = sender as FrameworkElement;
            if (parent == null) return;

            _flyoutBaseTmp = FlyoutBase.GetAttachedFlyout(parent);
            if (_flyoutBaseTmp != null)
            {
                CommandBarVisibility = Visibility.Collapsed;
                // Removing the handler before adding it keeps repeated shows from attaching it
                // twice.
                _flyoutBaseTmp.Closed -= _flyoutBaseTmp_Closed;
                _flyoutBaseTmp.Closed += _flyoutBaseTmp_Closed;
                _flyoutBaseTmp.Placement = Windows.UI.Xaml.Controls.Primitives.FlyoutPlacementMode.Full;
                _flyoutBaseTmp.ShowAt(parent);

                // Toggles the picker panel as the flyout opens. The library loads run without
                // being awaited, so the flyout can show before the data arrives.
                FileTypePickerControl();
                if (parent.Tag.Equals("music")) LoadMusic();
                if (parent.Tag.Equals("video")) LoadVideo();
                FlyoutListSelectionMode = ListViewSelectionMode.Multiple;
            }
        }

        /// <summary>
        /// Closes the open flyout, detaches its handler and clears the field, so a second call
        /// returns early. It then restores the list mode and command bar and refreshes the button
        /// visibilities changed by ChosenItem.
        /// </summary>
        private void HideFlyout()
        {
            if (_flyoutBaseTmp == null) return;
            _flyoutBaseTmp.Hide();
            _flyoutBaseTmp.Closed -= _flyoutBaseTmp_Closed;
            _flyoutBaseTmp = null;
            NotifyPropertyChanged("SendButtonVisibility");
            NotifyPropertyChanged("SelectedButtonVisibility");
            FlyoutListSelectionMode = ListViewSelectionMode.None;
            CommandBarVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs when the flyout closes while this handler is attached, and restores the same state
        /// as HideFlyout except for the button notifications.
        /// </summary>
        private void _flyoutBaseTmp_Closed(object sender, object e)
        {
            FlyoutListSelectionMode = ListViewSelectionMode.None;
            CommandBarVisibility = Visibility.Visible;
        }

        /// <summary>
        /// The parameter is the flyout's list view. Every selected item must be a FileInfoModel,
        /// because the foreach casts each one. Items are appended and loaded one at a time, then
        /// the flyout is hidden.
        /// </summary>
        private async void ChosenItem(object listViewBase)
        {
            ListViewBase listView = listViewBase as ListViewBase;
            if (listView != null && listView.SelectedItems.Count > 0)
            {
                MaskPanelVisibility = Visibility.Visible;

                foreach (FileInfoModel item in listView.SelectedItems)
                {
                    App.AppViewModel.ChosenItemList.Add(item);
                    await item.GetFileInfo();
                }

                HideFlyout();
                MaskPanelVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loads the grouped music once. If the library returns null, Music stays null, no
        /// notification is raised, and the next music flyout tries again.
        /// </summary>
        private async void LoadMusic()
        {
            if (this.Music == null)
            {
                this.MaskPanelVisibility = Visibility.Visible;
                Music = await MusicLibrary.GetGroupingMusicByNameLetter();
                if (Music != null) NotifyPropertyChanged("Music");
                this.MaskPanelVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same once-only load as LoadMusic, for the grouped video list.
        /// </summary>
        private async void LoadVideo()
        {
            if (this.Videos == null)
            {
                this.MaskPanelVisibility = Visibility.Visible;
                Videos = await VideoLibrary.GetGroupingVideoByNameLetter();
                if (Videos != null) NotifyPropertyChanged("Videos");
                this.MaskPanelVisibility = Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// The page passes its list view here; select all, unselect all and delete act on it.
        /// </summary>
        public void BindingListViewObject(ListViewBase listViewBase)
        {
            curListView = listViewBase;
        }
    }
}
