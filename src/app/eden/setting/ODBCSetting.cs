/*
 * XML-serializable pair of flags that choose whether user DSNs and system DSNs are displayed. User
 * DSNs are shown and system DSNs hidden by default. Each setter raises PropertyChanged on every
 * assignment, even when the value is unchanged, so bound UI stays in step.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace jp.torlatix.app.eden.setting
{
    [XmlRoot("ODBCSetting")]
    public class ODBCSetting : INotifyPropertyChanged
    {
        private bool _isDisplayUserDSN = true;
        private bool _isDisplaySystemDSN;

        public bool isDisplayUserDSN
        {
            get { return _isDisplayUserDSN; }
            set
            {
                _isDisplayUserDSN = value;
                OnPropertyChanged("isDisplayUserDSN");
            }
        }

        public bool isDisplaySystemDSN
        {
            get { return _isDisplaySystemDSN; }
            set
            {
                _isDisplaySystemDSN = value;
                OnPropertyChanged("isDisplaySystemDSN");
            }
        }

        /// <summary>
        /// Both flags are copied into a new instance; handlers subscribed to PropertyChanged are
        /// not carried over.
        /// </summary>
        public ODBCSetting Clone()
        {
            return new ODBCSetting()
            {
                isDisplayUserDSN = isDisplayUserDSN,
                isDisplaySystemDSN = isDisplaySystemDSN
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
