/*
 * Shows a list of apps taken from PopularizeHelper.PopularizeList in a fresh random order each
 * time the page loads, and opens an app's store page when its entry is tapped. A NavigationHelper
 * created in the constructor gets the page's navigation events through the OnNavigatedTo and
 * OnNavigatedFrom overrides.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using ObtaTia.Common;
using ObtaTia.Utilities;
using ObtaTia.Model;
using Windows.Storage;
using System.Runtime.Serialization.Json;
using Windows.Storage.Streams;


// “空白页”项模板在 http://go.microsoft.com/fwlink/?LinkId=234238 上有介绍

namespace ObtaTia.Pages.TestBed
{
    /// <summary>
    /// 可用于自身或导航至 Frame 内部的空白页。
    /// </summary>
    public sealed partial class Popularization : Page
    {
        /// <summary>
        /// Created once in the constructor and receives every navigation event this page forwards
        /// to it.
        /// </summary>
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel;

        public Popularization()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// 视图模型可以实施以支持已为此页自定义的任何类型的数据。  视图模型的主目的是
        /// 将已加载的数据公开到视图。
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// When PopularizeList is null, nothing is assigned and ResultList keeps whatever
        /// ItemsSource it already had.
        /// </summary>
        private void Popularization_Loaded(object sender, RoutedEventArgs e)
        {
            if (PopularizeHelper.PopularizeList != null)
            {
                // Each app gets its own new Guid as a sort key, and ordering by these random keys
                // gives a random permutation. The query runs when the list enumerates it, so
                // enumerating it again would produce a new order.
                this.ResultList.ItemsSource = from app in PopularizeHelper.PopularizeList.Apps
                                              let newID = Guid.NewGuid()
                                              orderby newID
                                              select app;
            }
        }

        /// <summary>
        /// The tapped element's DataContext is the PopularizeItem bound to that row, and its Id
        /// fills the URI handed to the system launcher. For example, an Id of "123" gives
        /// "zune:navigate?appid=123".
        /// </summary>
        private async void StackPanel_Tapped(object sender, TappedRoutedEventArgs e)
        {
            string uri = string.Format("zune:navigate?appid={0}", ((sender as FrameworkElement).DataContext as Model.PopularizeItem).Id);
            await Windows.System.Launcher.LaunchUriAsync(new Uri(uri));
        }


        #region NavigationHelper 注册

        /// <summary>
        /// 此部分中提供的方法只是用于使
        /// NavigationHelper 可响应页面的导航方法。
        /// <para>
        /// 应将页面特有的逻辑放入用于
        /// <see cref="NavigationHelper.LoadState"/>
        /// 和 <see cref="NavigationHelper.SaveState"/> 的事件处理程序中。
        /// 除了在会话期间保留的页面状态之外
        /// LoadState 方法中还提供导航参数。
        /// </para>
        /// </summary>
        /// <param name="e">提供导航方法数据和
        /// 无法取消导航请求的事件处理程序。</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Forwarding the event lets the helper run its own arrival handling for this page.
            this.navigationHelper.OnNavigatedTo(e);
        }

        /// <summary>
        /// 保留此页中显示的状态。
        /// </summary>
        /// <param name="e">事件数据，其中提供
        /// 要使用可序列化状态进行填充的空白字典。</param>
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        /// <summary>
        /// 使用 NavigationHelper LoadState
        /// 和 SaveState 中提供的导航和进程状态信息填充
        /// 页面内容。
        /// 除了在新会话期间导航至宿主
        /// 页面之外，将在相同会话期间重新创建该页面。
        /// 上一次会话的状态也将提供。
        /// </summary>
        /// <param name="sender">
        /// 事件的来源；通常为 <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">包含需要的信息的事件数据: 在其中
        /// 最初请求此页的导航参数和
        /// 由此页在之前的会话期间保留的状态的
        /// 字典。  如果未请求此页，则状态为 null。      
        /// </param>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }
        #endregion

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Forwarding the event lets the helper run its own departure handling when the page is
            // left.
            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
