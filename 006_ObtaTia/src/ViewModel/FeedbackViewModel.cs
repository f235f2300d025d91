/*
 * Sends user feedback to a service and keeps a local history of the items sent, exposed as
 * bindable properties and commands. SendFeedback trims and checks the text, shows a mask while
 * FeedbackHelper posts it, then stores a successful reply in FeedbackTable and at the top of
 * Feedbacks. RefreshFeedback reloads the list from the table and asks the service, one item at a
 * time, for replies to items not yet marked replied. Both paths end by changing properties that
 * raise PropertyChanged, and a send ends by showing a timed notice panel.
 */
using ObtaTia.Database.Table;
using ObtaTia.Model;
using ObtaTia.Utilities;
using Shared.MvvmHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Xaml;

namespace ObtaTia.ViewModel
{
    public class FeedbackViewModel : INotifyPropertyChanged
    {
        FeedbackHelper helper;
        private FeedbackTable _DBFeedbackTable;
        /// <summary>
        /// Created on first access, so a view model that never sends or refreshes never opens the
        /// table.
        /// </summary>
        private FeedbackTable DBFeedbackTable
        {
            get
            {
                if (_DBFeedbackTable == null)
                {
                    _DBFeedbackTable = new FeedbackTable();
                }
                return _DBFeedbackTable;
            }
            set
            {
                _DBFeedbackTable = value;
            }
        }

        /// <summary>
        /// Starts empty rather than null, so SendFeedback can trim it before the user has typed
        /// anything.
        /// </summary>
        private string feedbackContent = string.Empty;
        public string FeedbackContent
        {
            get
            {
                return this.feedbackContent;
            }
            set
            {
                this.feedbackContent = value;
                this.NotifyPropertyChanged("");
            }
        }

        public FeedbackViewModel()
        {
            helper = new FeedbackHelper();
            this.Feedbacks = new ObservableCollection<FeedbackModel>();
            this.RefreshFeedbackCommand = new Command(this.RefreshFeedback, true);
            this.SendFeedbackCommand = new Command(this.SendFeedback, true);
        }

        public Command RefreshFeedbackCommand { get; private set; }

        public Command SendFeedbackCommand { get; private set; }

        /// <summary>
        /// Sends insert at index 0, so the newest item comes first; RefreshFeedback replaces the
        /// whole collection with the table's rows.
        /// </summary>
        public IList<FeedbackModel> Feedbacks { get; set; }

        private async void SendFeedback()
        {
            // Text made only of whitespace counts as empty, so nothing is sent or stored.
            if (string.IsNullOrEmpty(this.FeedbackContent.Trim()))
            {
                return;
            }

            await Task.Delay(500);
            this.TxtContentIsReadOnly = false;
            this.MaskPanelVisibility = Visibility.Visible;

            await Task.Delay(500);
            // The empty second argument goes to the helper unchanged; a null result is the only
            // failure signal this method checks.
            var reply = await helper.PostUserFeedback(this.FeedbackContent, string.Empty);
            this.MaskPanelVisibility = Visibility.Collapsed;
            if (reply == null)//failure
            {
                this.NotifiedMessage = LocalizedStrings.GetString("Feedback_UI_Err");
            }
            else//success
            {
                // The input is cleared only on success, so after an error the user can send the
                // same text again.
                this.FeedbackContent = string.Empty;
                this.Feedbacks.Insert(0, reply);
                this.NotifiedMessage = LocalizedStrings.GetString("Feedback_UI_Success");
                // The stored row is the service's reply object, not the typed text, so refreshes
                // later look it up by its feedbackId.
                this.DBFeedbackTable.Add(reply);
            }
            this.TxtContentIsReadOnly = true;

            // Runs without being awaited, so the notice hides itself two seconds later while this
            // method has already returned.
            this.DisplayNotifiedPanel(2);
        }

        private async void RefreshFeedback()
        {
            // Reading every row from the table each time means in-memory changes not written to
            // the table are lost here.
            this.Feedbacks = new ObservableCollection<FeedbackModel>(this.DBFeedbackTable.SelectAll());
            NotifyPropertyChanged("Feedbacks");
            // Each unreplied item waits for its own service call before the next is asked, so time
            // grows with the number of unanswered items.
            foreach (var feedback in new List<FeedbackModel>(this.Feedbacks))
            {
                if (feedback.replied == true)
                    continue;
                else//check is there any new reply?
                {
                    var newModel = await helper.GetUserFeedback(feedback.feedbackId);
                    // A reply made only of whitespace is treated as no reply, and the item stays
                    // unreplied for the next refresh.
                    if (newModel != null && !string.IsNullOrEmpty(newModel.reply.Trim()))
                    {
                        feedback.reply = newModel.reply;
                        feedback.replied = true;
                        this.DBFeedbackTable.UpdateReply(feedback);
                    }
                }
            }
        }

        /// <summary>
        /// With the default of 2, the panel stays visible for two seconds from the moment of the
        /// call.
        /// </summary>
        private async void DisplayNotifiedPanel(double second = 2)
        {
            this.NotifiedPanelVisibility = Visibility.Visible;
            await Task.Delay(TimeSpan.FromSeconds(second));
            this.NotifiedPanelVisibility = Visibility.Collapsed;
        }

        private string notifiedMessage = string.Empty;
        public string NotifiedMessage
        {
            get
            {
                return notifiedMessage;
            }
            set
            {
                notifiedMessage = value;
                NotifyPropertyChanged("");
            }
        }

        private Visibility notifiedPanelVisibility = Visibility.Collapsed;
        public Visibility NotifiedPanelVisibility
        {
            get
            {
                return notifiedPanelVisibility;
            }
            set
            {
                notifiedPanelVisibility = value;
                NotifyPropertyChanged("");
            }
        }

        private Visibility maskPanelVisibility = Visibility.Collapsed;
        public Visibility MaskPanelVisibility
        {
            get
            {
                return maskPanelVisibility;
            }
            set
            {
                maskPanelVisibility = value;
                NotifyPropertyChanged("");
            }
        }

        private bool txtContentIsReadOnly = true;
        public bool TxtContentIsReadOnly
        {
            get
            {
                return txtContentIsReadOnly;
            }
            set
            {
                txtContentIsReadOnly = value;
                NotifyPropertyChanged("");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged = null;
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
