/*
 * Ties a Page to its Frame for back and forward navigation and to the session state kept by
 * SuspensionManager. While the page is loaded, the phone's hardware Back button is hooked, and a
 * press is either consumed by the page's own hooks, turned into Frame.GoBack through
 * GoBackCommand, or, when nothing can go back, used to end the app. The page must forward its
 * OnNavigatedTo and OnNavigatedFrom calls here. The first picks a state key from the back stack
 * depth and raises LoadState; the second raises SaveState and stores the result under that same
 * key.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.Phone.UI.Input;
using Windows.ApplicationModel.Activation;
using Windows.Storage;
using Windows.Storage.Streams;
using ObtaTia.Utilities;

namespace ObtaTia.Common
{
    public delegate void LoadStateEventHandler(object sender, LoadStateEventArgs e);
    public delegate void SaveStateEventHandler(object sender, SaveStateEventArgs e);

    /// <summary>
    /// NavigationHelper 有助于页上的导航。  它提供后退和前进的命令，
    /// 并注册硬件后退键。
    /// </summary>
    [Windows.Foundation.Metadata.WebHostHidden]
    public class NavigationHelper : DependencyObject
    {
        private RelayCommand _goBackCommand;
        private RelayCommand _goForwardCommand;
        /// <summary>
        /// Set by OnNavigatedTo and read by OnNavigatedFrom, so OnNavigatedTo must run first for
        /// the state to be stored under the right key.
        /// </summary>
        private string _pageKey;

        private Page Page { get; set; }
        private Frame Frame { get { return this.Page.Frame; } }

        /// <summary>
        /// Checked first on a hardware Back press: if set, it runs and the press is always
        /// consumed, so StopGobackFunc and normal back navigation are skipped.
        /// </summary>
        public Action StopGobackAction { get; set; }
        /// <summary>
        /// Returns true to consume the Back press; false lets it fall through to going back.
        /// </summary>
        public Func<bool> StopGobackFunc { get; set; }
        /// <summary>
        /// 初始化 <see cref="NavigationHelper"/> 类的新实例。
        /// </summary>
        /// <param name="page">使用 NavigationHelper 做出导航请求的 <see cref="Page"/></param>
        public NavigationHelper(Page page)
        {
            this.Page = page;

            // 当此页是可视树的一部分时进行注册
            this.Page.Loaded += (sender, e) =>
            {
                // Subscribing only while loaded keeps pages that are off screen from reacting to
                // the button; Unloaded removes the handler again.
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;
            };
            this.Page.Unloaded += (sender, e) =>
            {
                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
            };
        }

        /// <summary>
        /// NavigationHelper 使用的 RelayCommand，用于响应后退请求。
        /// </summary>
        public RelayCommand GoBackCommand
        {
            get
            {
                if (_goBackCommand == null)
                {
                    // Created on first use; the hardware Back handler also goes through this
                    // property, so a command passed to the setter changes what the button does
                    // too.
                    _goBackCommand = new RelayCommand(
                        () => this.GoBack(),
                        () => this.CanGoBack());
                }
                return _goBackCommand;
            }
            set
            {
                _goBackCommand = value;
            }
        }

        /// <summary>
        /// NavigationHelper 使用的 RelayCommand，用于响应前进请求。
        /// </summary>
        public RelayCommand GoForwardCommand
        {
            get
            {
                if (_goForwardCommand == null)
                {
                    _goForwardCommand = new RelayCommand(
                        () => this.GoForward(),
                        () => this.CanGoForward());
                }
                return _goForwardCommand;
            }
        }

        #region 导航支持

        /// <summary>
        /// 确定关联的 <see cref="Frame"/> 是否可以后退。
        /// </summary>
        public virtual bool CanGoBack()
        {
            return this.Frame != null && this.Frame.CanGoBack;
        }

        /// <summary>
        /// 确定关联的 <see cref="Frame"/> 是否可以前进。
        /// </summary>
        public virtual bool CanGoForward()
        {
            return this.Frame != null && this.Frame.CanGoForward;
        }

        /// <summary>
        /// 如果 <see cref="CanGoBack"/> 为 true，调用 thie 实现导航到“后退”历史记录
        /// </summary>
        public virtual void GoBack()
        {
            if (this.Frame != null && this.Frame.CanGoBack) this.Frame.GoBack();
        }

        /// <summary>
        /// 如果 <see cref="CanGoForward"/> 为 true，调用 thie 实现导航到“前进”历史记录
        /// </summary>
        public virtual void GoForward()
        {
            if (this.Frame != null && this.Frame.CanGoForward) this.Frame.GoForward();
        }
        #endregion

        #region 进程生命周期管理

        /// <summary>
        /// 处理硬件后退键。
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件数据</param>
        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            if (StopGobackAction != null)
            {
                StopGobackAction();
                e.Handled = true;
            }
            else if (StopGobackFunc != null && StopGobackFunc())
            {
                e.Handled = true;
            }
            else if (this.GoBackCommand.CanExecute(null))
            {
                this.GoBackCommand.Execute(null);
                e.Handled = true;
            }
            else
            {
                // Reached only when nothing can go back: the app exits, first reporting a
                // no-transfer event if App.HasTransferd is false.
                if (!App.HasTransferd)
                {
                    StatisticAnalysisHelper.Yandex_Repert_Not_Start_A_Session_of_Transfering();
                }

                Application.Current.Exit();
                e.Handled = true;
            }
        }
        #endregion

        #region 会话状态和页面导航方法
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            var frameState = SuspensionManager.SessionStateForFrame(this.Frame);
            // The key comes from the back stack depth, e.g. a page with two pages behind it uses
            // "Page-2".
            this._pageKey = "Page-" + this.Frame.BackStackDepth;

            if (e.NavigationMode == NavigationMode.New)
            {
                // 清除给定导航缓存级别的现有状态
                var nextPageKey = this._pageKey;
                int nextPageIndex = this.Frame.BackStackDepth;
                // A new navigation removes the state at this depth and at each deeper one,
                // stopping at the first missing key, e.g. Page-2 to Page-4 when Page-5 is absent,
                // so a freshly opened page never sees state left by earlier pages at those depths.
                while (frameState.Remove(nextPageKey))
                {
                    nextPageIndex++;
                    nextPageKey = "Page-" + nextPageIndex;
                }

                // 将导航参数传递给新页面
                if (this.LoadState != null)
                {
                    this.LoadState(this, new LoadStateEventArgs(e.Parameter, null));
                }
            }
            else
            {
                // 将导航参数和保留的页面状态都传递给页面
                if (this.LoadState != null)
                {
                    // For back, forward or refresh, the dictionary saved at this depth is handed
                    // over with the parameter; it is normally present because OnNavigatedFrom
                    // stores one whenever the page is left.
                    this.LoadState(this, new LoadStateEventArgs(e.Parameter, (Dictionary<string, object>)frameState[this._pageKey]));
                }
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            var frameState = SuspensionManager.SessionStateForFrame(this.Frame);
            var pageState = new Dictionary<string, object>();
            if (this.SaveState != null)
            {
                this.SaveState(this, new SaveStateEventArgs(pageState));
            }
            // An empty dictionary is stored even with no SaveState handler attached, so a later
            // return to this depth still finds its key.
            frameState[_pageKey] = pageState;
        }
        #endregion
        public event LoadStateEventHandler LoadState;
        public event SaveStateEventHandler SaveState;
    }
}
