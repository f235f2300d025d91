/*
 * View model for an inbox page whose pivots list received photos, music, videos and other files.
 * The page calls RegisterPivot for each pivot, linking it to its list, its header label and a
 * loader picked by file type. PivotItemSelectionChanged then hides every pivot's content and
 * label, shows the selected one, and on its first visit runs the loader. The loader queries the
 * TransmittedTable for received items of that type and swaps in a new bound collection. Later
 * visits skip the query and set OpenFileTipVisibility from the count of items the list already
 * holds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Windows.UI.Xaml.Controls;
using ObtaTia.Database.Table;
using ObtaTia.Model;
using Shared.BaseClass;
using Windows.UI.Xaml;
using System;
namespace ObtaTia.ViewModel {
    public sealed class InboxPageViewMode : Utilities.Notifier {

        /// <summary>
        /// Each collection is replaced with a new instance when its pivot loads, so a change
        /// notification is raised by hand after each assignment.
        /// </summary>
        public ObservableCollection<TransmittedMode> Photos { get; set; }
        public ObservableCollection<TransmittedMode> Music { get; set; }
        public ObservableCollection<TransmittedMode> Videos { get; set; }
        public ObservableCollection<TransmittedMode> Files { get; set; }

        private TransmittedTable _table = null;

        /// <summary>
        /// Set through TryGetValue on each selection change; it becomes null when the selected
        /// pivot was never registered.
        /// </summary>
        private PivotCallbacks _currentCallbacks;

        private Dictionary<object, PivotCallbacks> _pivotCallbacks;

        private Visibility _openFileTipVisibility;
        /// <summary>
        /// Visible only while the selected pivot has at least one item, for example Collapsed when
        /// zero photos are received.
        /// </summary>
        public Visibility OpenFileTipVisibility {
            get { return _openFileTipVisibility; }
            set {
                _openFileTipVisibility = value;
                NotifyPropertyChanged("OpenFileTipVisibility");
            }
        }

        public InboxPageViewMode() {
            _table = new TransmittedTable();
        }

        /// <summary>
        /// The four loaders share one pattern: query received items of one type, publish the new
        /// collection, then set the tip from its count.
        /// </summary>
        private void PhotoPivotActivated() {
            Photos = new ObservableCollection<TransmittedMode>(_table.SelectReceivedByFileType(FileTypeEnum.Photo));
            NotifyPropertyChanged("Photos");
            if (Photos.Count > 0) {
                OpenFileTipVisibility = Visibility.Visible;
            } else {
                OpenFileTipVisibility = Visibility.Collapsed;
            }
        }

        private void MusicPivotActivated() {
            Music = new ObservableCollection<TransmittedMode>(_table.SelectReceivedByFileType(FileTypeEnum.Music));
            NotifyPropertyChanged("Music");
            if (Music.Count > 0) {
                OpenFileTipVisibility = Visibility.Visible;
            } else {
                OpenFileTipVisibility = Visibility.Collapsed;
            }
        }

        private void VideoPivotActivated() {
            Videos = new ObservableCollection<TransmittedMode>(_table.SelectReceivedByFileType(FileTypeEnum.Video));
            NotifyPropertyChanged("Videos");
            if (Videos.Count > 0) {
                OpenFileTipVisibility = Visibility.Visible;
            } else {
                OpenFileTipVisibility = Visibility.Collapsed;
            }
        }

        private void FilePivotActivated() {
            Files = new ObservableCollection<TransmittedMode>(_table.SelectReceivedByFileType(FileTypeEnum.File));
            NotifyPropertyChanged("Files");
            if (Files.Count > 0) {
                OpenFileTipVisibility = Visibility.Visible;
            } else {
                OpenFileTipVisibility = Visibility.Collapsed;
            }
        }

        // Called by the page for each pivot: its list, its header label and the file type that picks its loader.
        public void RegisterPivot(PivotItem pivot, ListViewBase itemList, UIControls.LabelItem highlightLabel, FileTypeEnum pivotType) {
            // Created on first registration. Registering the same pivot again replaces its entry
            // and resets HasLoaded, so its next selection queries the table again.
            _pivotCallbacks = _pivotCallbacks ?? new Dictionary<object, PivotCallbacks>();
            // Any type other than Photo, Music or Video falls to the file loader; the Action cast
            // gives the switch arms a common delegate type.
            _pivotCallbacks[pivot] = new PivotCallbacks {
                ItemList = itemList,
                HighlightLabel = highlightLabel,
                PivotType = pivotType,
                OnActivated = pivotType switch { FileTypeEnum.Photo => PhotoPivotActivated, FileTypeEnum.Music => MusicPivotActivated, FileTypeEnum.Video => VideoPivotActivated, _ => (Action)FilePivotActivated }
            };
        }

        // 页面pivot改变时需要修改viewmode对应的control的状态
        public void PivotItemSelectionChanged(PivotItem currentPivot) {
            // Needs at least one earlier RegisterPivot call, since the dictionary stays null until
            // then. Every registered pivot is hidden first so only the selected one ends up shown.
            foreach (var pivot in _pivotCallbacks) {
                ((pivot.Key as PivotItem).Content as UIElement).Visibility = Visibility.Collapsed;
                pivot.Value.HighlightLabel.IsHighlight = Visibility.Collapsed;
            }

            // For an unregistered pivot, everything stays hidden and the tip is left unchanged.
            if (_pivotCallbacks.TryGetValue(currentPivot, out _currentCallbacks)) {
                _currentCallbacks.HighlightLabel.IsHighlight = Visibility.Visible;
                (currentPivot.Content as UIElement).Visibility = Visibility.Visible;

                // Without a new query, items received after the first visit do not appear in the
                // list.
                if (_currentCallbacks.HasLoaded) {
                    if (_currentCallbacks.ItemList.Items.Count > 0) {
                        OpenFileTipVisibility = Visibility.Visible;
                    } else {
                        OpenFileTipVisibility = Visibility.Collapsed;
                    }
                } else {
                    // The flag is set before the loader runs, so the loader runs at most once per
                    // registration.
                    _currentCallbacks.HasLoaded = true;
                    _currentCallbacks.OnActivated();
                }
            }
        }

        private class PivotCallbacks {
            public bool HasLoaded { get; set; }
            public ListViewBase ItemList { get; set; }
            public Action OnActivated { get; set; }
            public FileTypeEnum PivotType { get; set; }
            public UIControls.LabelItem HighlightLabel { get; set; }
        }
    }
}
