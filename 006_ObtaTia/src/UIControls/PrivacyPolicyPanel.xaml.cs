/*
 * Overlays the privacy policy. Agreeing stores the consent on App.AppViewModel, hides the panel
 * and raises PrivacyPolicyAgreed; disagreeing exits the application.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace ObtaTia.UIControls
{
    /// <summary>
    /// The privacy policy shown over the hub until the user agrees to it.
    /// </summary>
    public sealed partial class PrivacyPolicyPanel : UserControl
    {
        public event Action PrivacyPolicyAgreed;

        public PrivacyPolicyPanel()
        {
            this.InitializeComponent();
        }

        private void Agree_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the panel hides and the event fires, so handlers already see
            // the policy as agreed.
            App.AppViewModel.HadAgreedToPolicy = true;
            this.Visibility = Visibility.Collapsed;

            // With no subscribers the event is null, so the check avoids invoking it.
            if (PrivacyPolicyAgreed != null)
                PrivacyPolicyAgreed();
        }

        private void Disagree_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Exit();
        }
    }
}
