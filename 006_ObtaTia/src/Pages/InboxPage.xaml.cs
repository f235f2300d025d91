/*
 * Shows the received files in four pivots, one per file type. The constructor pairs each pivot
 * with its list, label and FileTypeEnum by array position, registers each set with an
 * InboxPageViewMode and starts on the photo pivot. A tapped label finds its pivot by that same
 * position, and navigation events are passed on to the NavigationHelper.
 */
using System;
using ObtaTia.Common;
using ObtaTia.UIControls;
using ObtaTia.ViewModel;
using Shared.BaseClass;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages
{
    /// <summary>
    /// The received files by type, one pivot each; the labels are the pivot headers.
    /// </summary>
    public sealed partial class InboxPage : Page
    {
        private NavigationHelper navigationHelper;
        private InboxPageViewMode _curViewModel = new InboxPageViewMode();
        /// <summary>
        /// Parallel to _labels: the label at index i heads the pivot at index i, and Label_Tapped
        /// relies on that pairing.
        /// </summary>
        private PivotItem[] _pivots;
        private LabelItem[] _labels;

        public InboxPage()
        {
            InitializeComponent();
            this.DataContext = _curViewModel;
            this.navigationHelper = new NavigationHelper(this);

            _pivots = new[] { PhotoPivot, MusicPivot, VideoPivot, FilePivot };
            _labels = new[] { PhotoLabel, MusicLabel, VideoLabel, FileLabel };
            var lists = new ListViewBase[] { PhotoListView, MusicListView, VideoListView, FileListView };
            var types = new[] { FileTypeEnum.Photo, FileTypeEnum.Music, FileTypeEnum.Video, FileTypeEnum.File };
            // The four arrays must keep the same order, or a list or file type would be registered
            // under the wrong pivot.
            for (int i = 0; i < _pivots.Length; i++)
            {
                _curViewModel.RegisterPivot(_pivots[i], lists[i], _labels[i], types[i]);
            }

            _curViewModel.PivotItemSelectionChanged(PhotoPivot);
        }

        private void Label_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // IndexOf gives -1 for a sender that is not in _labels, and indexing _pivots with -1
            // throws.
            _curViewModel.PivotItemSelectionChanged(_pivots[Array.IndexOf(_labels, sender)]);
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
