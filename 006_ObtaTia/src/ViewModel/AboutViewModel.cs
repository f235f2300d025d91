/*
 * Backs the About page: it exposes the displayed version string, decides whether the QQ button is
 * shown, and offers one command per action, each built in the constructor around a private
 * handler. The handlers open an external URI, show a placeholder dialog, navigate the root frame
 * to a settings page, or open the system email composer. The composer gets a message from
 * GetUserReport, which gathers app version, device, firmware, OS and region details into the body.
 */
using System;
using System.Text;
using Windows.System;
using Windows.ApplicationModel.Email;
using ObtaTia.Utilities;
using ObtaTia.Pages.Settings;

namespace ObtaTia.ViewModel {
    public sealed class AboutViewModel : Notifier {
        private const String TAG = "AboutViewModel";

        #region Propertys

        public string AppVer {
            // Recomputed on each read from the DeviceInfos singleton, giving "Ver : " followed by
            // its display string.
            get { return String.Format("Ver : {0}", Shared.BaseClass.DeviceInfos.Instance.AppVerDisplayString); }
        }

        public Windows.UI.Xaml.Visibility QQButtonVisibility {
            get {

                // Only the first entry of the application language list counts, compared with an
                // ordinal, case-sensitive Equals. So "zh-Hans-CN" shows the button, while
                // "zh-Hans" or "en-US" collapse it.
                if(Windows.Globalization.ApplicationLanguages.Languages[0].Equals("zh-Hans-CN")) {
                    return Windows.UI.Xaml.Visibility.Visible;
                } else {
                    return Windows.UI.Xaml.Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command is created once with true as its second argument, and the private setters
        /// keep the same instances for bindings.
        /// </summary>
        public AboutViewModel() {
            WeiboCommand = new Shared.MvvmHelper.Command(Weibo, true);
            FacebookCommand = new Shared.MvvmHelper.Command(Facebook, true);
            TwitterCommand = new Shared.MvvmHelper.Command(Twitter, true);
            OpenHomePageCommand = new Shared.MvvmHelper.Command(OpenHomePage, true);
            OpenEmailCommand = new Shared.MvvmHelper.Command(OpenEmail, true);
            CheckVerCommand = new Shared.MvvmHelper.Command(CheckVer, true);
            MarketplaceReviewCommand = new Shared.MvvmHelper.Command(MarketplaceReview, true);
            PrivacyPolicyCommand = new Shared.MvvmHelper.Command(PrivacyPolicy, true);
            OpenFeedbackCommand = new Shared.MvvmHelper.Command(OpenFeedback, true);
        }

        public Shared.MvvmHelper.Command WeiboCommand { get; private set; }
        public Shared.MvvmHelper.Command FacebookCommand { get; private set; }
        public Shared.MvvmHelper.Command TwitterCommand { get; private set; }
        public Shared.MvvmHelper.Command OpenHomePageCommand { get; private set; }
        public Shared.MvvmHelper.Command OpenEmailCommand { get; private set; }
        public Shared.MvvmHelper.Command CheckVerCommand { get; private set; }
        public Shared.MvvmHelper.Command MarketplaceReviewCommand { get; private set; }
        public Shared.MvvmHelper.Command PrivacyPolicyCommand { get; private set; }
        public Shared.MvvmHelper.Command OpenFeedbackCommand { get; private set; }


        private async void Weibo() {
            // Shows a fixed notice dialog instead of opening any page.
            var dialog = new Windows.UI.Popups.MessageDialog("努力施工中...", "提示");
            await dialog.ShowAsync();
        }

        private async void Facebook() {
            await Launcher.LaunchUriAsync(new Uri("https://facebook.com/exampleapp"));
        }

        private async void Twitter() {
            await Launcher.LaunchUriAsync(new Uri("https://twitter.com/exampleapp"));
        }

        private async void OpenHomePage() {
            await Launcher.LaunchUriAsync(new Uri("http://home.example/"));
        }

        private async void OpenEmail() {
            var emailMessage = GetUserReport();
            await EmailManager.ShowComposeNewEmailAsync(emailMessage);
        }

        private void OpenFeedback() {
            // NavigateAsync is started without awaiting, so the handler returns before the
            // navigation finishes, and PrivacyPolicy works the same way.
            App.RootFrame.NavigateAsync(typeof(FeedbackPage));
        }

        private async void CheckVer() {
            // Builds a zune: URI from the store AppId, and MarketplaceReview below differs only in
            // using reviewapp instead of navigate.
            String zuneUri = String.Format("zune:navigate?appid={0}", Windows.ApplicationModel.Store.CurrentApp.AppId);
            await Launcher.LaunchUriAsync(new Uri(zuneUri));
        }

        private async void MarketplaceReview() {
            String reviewUri = String.Format("zune:reviewapp?appid={0}", Windows.ApplicationModel.Store.CurrentApp.AppId);
            await Launcher.LaunchUriAsync(new Uri(reviewUri));
        }

        private void PrivacyPolicy() {
            App.RootFrame.NavigateAsync(typeof(PrivacyPolicyPage));
        }

        #endregion

        #region Private method

        /// <summary>
        /// 获取用户反馈信息
        /// </summary>
        /// <returns></returns>
        public EmailMessage GetUserReport( ) {
            // The raw device info is resolved to canonical names used for the Device, DeviceName
            // and Manufacturer lines, while hardware, firmware and OS values are read straight
            // from the raw info.
            var deviceinfo = Shared.Utilities.PhoneNameResolver.Resolve(Shared.BaseClass.DeviceInfos.Instance.DeviceInfo);
            var region = new Windows.Globalization.GeographicRegion();
            StringBuilder sb = new StringBuilder();

            // Eight newline characters plus the line break AppendLine adds put nine line breaks
            // before the diagnostic block, leaving empty space at the top of the body.
            sb.AppendLine("\n\n\n\n\n\n\n\n");
            sb.AppendLine(String.Format("{0} Ver : {1} ", LocalizedStrings.GetString("ApplicationName"), Shared.BaseClass.DeviceInfos.Instance.AppVerDisplayString));
            sb.AppendLine("");
            sb.AppendLine(string.Format("Device : {0}", deviceinfo.FullCanonicalName));
            sb.AppendLine(string.Format("DeviceName : {0}", deviceinfo.CanonicalModel));
            sb.AppendLine(string.Format("Manufacturer : {0}", deviceinfo.CanonicalManufacturer));
            sb.AppendLine(string.Format("HardwareVer : {0}", Shared.BaseClass.DeviceInfos.Instance.DeviceInfo.SystemHardwareVersion));
            sb.AppendLine(string.Format("FirmwareVer : {0}", Shared.BaseClass.DeviceInfos.Instance.DeviceInfo.SystemFirmwareVersion));
            sb.AppendLine(string.Format("OperatingSystem : {0}", Shared.BaseClass.DeviceInfos.Instance.DeviceInfo.OperatingSystem));
            // Appears as the region display name followed by its code in parentheses.
            sb.AppendLine(string.Format("Region : {0}({1})", region.DisplayName, region.Code));

            var emailMessage = new EmailMessage();
            // The subject combines the localized application name and feedback text, as "[Name For
            // WP8.1]" followed by the feedback label.
            emailMessage.Subject = string.Format("[{0} For WP8.1]{1}", LocalizedStrings.GetString("ApplicationName"), LocalizedStrings.GetString("FeedBack_Mail_Feedback"));
            emailMessage.Bcc.Add(new EmailRecipient("archive@mail.example"));
            emailMessage.To.Add(new EmailRecipient("feedback@mail.example"));


            emailMessage.Body = sb.ToString();

            return emailMessage;
        }
        #endregion
    }
}
