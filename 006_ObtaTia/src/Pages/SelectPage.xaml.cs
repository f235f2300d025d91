/*
 * Lets the user pick files to send from four pivots. The constructor registers each pivot with its
 * list, label and FileTypeEnum by array position, points each list at a flattened view of the view
 * model's groups, and starts on the photo pivot. _currentPivot follows every switch made through
 * SelectPivot, so the back key and the selection-mode button act on the pivot being shown.
 */
using System;
using System.Collections.Generic;
using ObtaTia.Common;
using ObtaTia.UIControls;
using ObtaTia.ViewModel;
using Shared.BaseClass;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace ObtaTia.Pages
{
    /// <summary>
    /// Chooses the files to send from four pivots (photos, music, videos, files); the labels are the pivot headers.
    /// </summary>
    public sealed partial class SelectPage : Page
    {
        private NavigationHelper navigationHelper;
        private SelectPageViewModel _curViewModel = new SelectPageViewModel();
        private PivotItem[] _pivots;
        private LabelItem[] _labels;
        /// <summary>
        /// The pivot last chosen through SelectPivot; the back handler and
        /// ChangeSelectionMode_Click pass it to the view model.
        /// </summary>
        private PivotItem _currentPivot;

        public SelectPage()
        {
            InitializeComponent();
            this.DataContext = _curViewModel;
            this.navigationHelper = new NavigationHelper(this);
            // Back first cancels the selection of the current pivot.
            this.navigationHelper.StopGobackFunc = () => _curViewModel.PageBackKeyPressed(_currentPivot);

            _pivots = new[] { PhotoPivot, MusicPivot, VideoPivot, FilePivot };
            _labels = new[] { PhotoLabel, MusicLabel, VideoLabel, FileLabel };
            var lists = new ListViewBase[] { PhotoListView, MusicListView, VideoListView, FileListView };
            var types = new[] { FileTypeEnum.Photo, FileTypeEnum.Music, FileTypeEnum.Video, FileTypeEnum.File };
            // The arrays are parallel, so they must keep one order for each list and type to land
            // under its own pivot.
            for (int i = 0; i < _pivots.Length; i++)
            {
                _curViewModel.RegisterPivot(_pivots[i], lists[i], _labels[i], types[i]);
            }

            // The lists show their grouped sources (bound on the phone).
            PhotoListView.ItemsSource = Grouped(() => _curViewModel.Photos);
            MusicListView.ItemsSource = Grouped(() => _curViewModel.Music);
            VideoListView.ItemsSource = Grouped(() => _curViewModel.Videos);
            // Files is a single group, so it is wrapped in a one-element array to match the
            // group-of-groups shape; a null Files stays null.
            FileListView.ItemsSource = Grouped(() => _curViewModel.Files == null ? null : new[] { _curViewModel.Files });
            SelectPivot(PhotoPivot);
        }

        /// <summary>
        /// Flattens groups lazily. groups() is called each time the result is enumerated, so the
        /// list reads the view model's current collections and not the ones present at assignment.
        /// A null result yields an empty sequence. Example: groups of 3 and 2 items give one
        /// sequence of 5.
        /// </summary>
        private static IEnumerable<object> Grouped(Func<IEnumerable<IEnumerable<object>>> groups)
        {
            foreach (var g in groups() ?? new IEnumerable<object>[0]) foreach (var i in g) yield return i;
        }

        private void SelectPivot(PivotItem pivot)
        {
            // _currentPivot is set before the view model is told, so the back handler and the mode
            // button already see the new pivot.
            _currentPivot = pivot;
            _curViewModel.PivotItemSelectionChanged(pivot);
        }

        private void Label_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // A pivot is locked while it holds a selection.
            if (!_curViewModel.PivotIsLocked)
            {
                SelectPivot(_pivots[Array.IndexOf(_labels, sender)]);
            }
        }

        private void ChangeSelectionMode_Click(object sender, RoutedEventArgs e)
        {
            // Acts on whichever pivot SelectPivot last recorded.
            _curViewModel.ChangeListViewSelectionMode(_currentPivot);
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
