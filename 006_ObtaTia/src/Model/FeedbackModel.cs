/*
 * Holds one feedback record for data binding and data-contract serialization. Every property
 * setter stores the new value without comparing it to the old one, then raises PropertyChanged
 * with an empty name. The empty name tells bound UI that all properties may have changed, so one
 * set refreshes every binding. Only members marked DataMember are serialized, so replied is never
 * written.
 */
using Shared.BaseClass;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ObtaTia.Model
{
    [DataContract()]
    public class FeedbackModel :
        JsonSerializer, INotifyPropertyChanged
    {
        /// <summary>
        /// Strings start empty rather than null. Because the default for a string is null,
        /// EmitDefaultValue = false still writes these empty values.
        /// </summary>
        string _app = string.Empty;
        string _appVersion = string.Empty;
        string _content = string.Empty;
        string _createDate = string.Empty;
        string _deviceModel = string.Empty;
        string _os = string.Empty;
        string _osVersion = string.Empty;
        string _reply = string.Empty;
        /// <summary>
        /// A value of zero equals the default for double, so it is left out of serialized output.
        /// </summary>
        double _feedbackId;
        bool _replied;

        /// <summary>
        /// EmitDefaultValue = false omits the member only when it holds its type's default.
        /// IsRequired = false lets deserialization succeed when the member is absent.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public double feedbackId
        {
            get { return _feedbackId; }
            set
            {
                _feedbackId = value;
                // Fires on every assignment, even when the value is unchanged or null.
                NotifyPropertyChanged("");
            }
        }

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string app
        {
            get { return _app; }
            set
            {
                _app = value;
                NotifyPropertyChanged("");
            }
        }
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string appVersion
        {
            get { return _appVersion; }
            set
            {
                _appVersion = value;
                NotifyPropertyChanged("");
            }
        }

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string content
        {
            get { return _content; }
            set
            {
                _content = value;
                NotifyPropertyChanged("");
            }
        }

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string createDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                NotifyPropertyChanged("");
            }
        }

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string deviceModel
        {
            get { return _deviceModel; }
            set
            {
                _deviceModel = value;
                NotifyPropertyChanged("");
            }
        }

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string os
        {
            get { return _os; }
            set
            {
                _os = value;
                NotifyPropertyChanged("");
            }
        }

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string osVersion
        {
            get { return _osVersion; }
            set
            {
                _osVersion = value;
                NotifyPropertyChanged("");
            }
        }

        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string reply
        {
            get { return _reply; }
            set
            {
                _reply = value;
                NotifyPropertyChanged("");
            }
        }
        /// <summary>
        /// This property has no DataMember attribute, so it is neither serialized nor filled by
        /// deserialization. It only changes through this setter.
        /// </summary>
        public bool replied
        {
            get { return _replied; }
            set
            {
                _replied = value;
                NotifyPropertyChanged("");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check skips raising the event when no handler is attached. Every caller passes
        /// an empty name, which signals a change to all properties.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
