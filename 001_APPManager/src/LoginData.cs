/*
 * Holds bindable state for a login form. Each property raises PropertyChanged only when its value
 * actually changes. Id, Pwd, SecurityCode and NewPwd also drive matching watermark visibilities,
 * which are visible while the text is empty and collapsed otherwise. The constructor writes fields
 * directly, so it raises no notifications. It starts the security-code and new-password watermarks
 * collapsed even though those texts are empty, while the ID and password watermarks start visible.
 */
using System.ComponentModel;
using System.Windows;

namespace APPManager
{
    public class LoginData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as strings, so a renamed property needs this string updated
        /// too, or bound views stop refreshing.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public LoginData()
        {
            // Initial values: -1 for MobileSection, empty strings for all text, and true for all
            // three flags.
            _MobileSection = -1;
            _Id = "";
            _Pwd = "";
            _ErrMsg = "";
            _LoginEnable = true;
            _RegisterEnable = true;
            _ShowErrMsg = true;


            _SecurityCode = "";
            _NewPwd = "";
            _IDWatermarkVisibility = Visibility.Visible;
            _PwdWatermarkVisibility = Visibility.Visible;
            // These two watermarks stay collapsed until their text is set to something non-empty
            // and then back to "". Setting "" while the text is already "" returns early and
            // changes nothing.
            _SecurityCodeWatermarkVisibility = Visibility.Collapsed;
            _NewPwdWatermarkVisibility = System.Windows.Visibility.Collapsed;
        }


        private int _MobileSection;
        public int MobileSection
        {
            get
            {
                return _MobileSection;
            }
            set
            {
                // Equal values return early, so assigning the same value again raises no event.
                if (_MobileSection == value)
                    return;
                _MobileSection = value;
                Notify("MobileSection");
            }
        }

        private string _Id;
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // A change raises Id first and then, if it flips, IDWatermarkVisibility. Null does
                // not equal "", so assigning null collapses the watermark.
                if (_Id == value)
                    return;
                _Id = value;
                Notify("Id");
                if (_Id == "")
                {
                    IDWatermarkVisibility = Visibility.Visible;
                }
                else
                {
                    IDWatermarkVisibility = Visibility.Collapsed;
                }
            }
        }

        private string _Pwd;
        public string Pwd
        {
            get
            {
                return _Pwd;
            }
            set
            {
                if (_Pwd == value)
                    return;
                _Pwd = value;
                Notify("Pwd");
                // Follows the same pattern as Id, driving the password watermark.
                if (_Pwd == "")
                {
                    PwdWatermarkVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    PwdWatermarkVisibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private string _ErrMsg;
        public string ErrMsg
        {
            get
            {
                return _ErrMsg;
            }
            set
            {
                if (_ErrMsg == value)
                    return;
                _ErrMsg = value;
                // ErrMsg does not touch ShowErrMsg; the two are set independently.
                Notify("ErrMsg");
            }
        }


        private bool _LoginEnable;
        public bool LoginEnable
        {
            get
            {
                return _LoginEnable;
            }
            set
            {
                if (_LoginEnable == value)
                    return;
                _LoginEnable = value;
                Notify("LoginEnable");
            }
        }

        private bool _RegisterEnable;
        public bool RegisterEnable
        {
            get
            {
                return _RegisterEnable;
            }
            set
            {
                if (_RegisterEnable == value)
                    return;
                _RegisterEnable = value;
                Notify("RegisterEnable");
            }
        }


        private bool _ShowErrMsg;
        public bool ShowErrMsg
        {
            get
            {
                return _ShowErrMsg;
            }
            set
            {
                if (_ShowErrMsg == value)
                    return;
                _ShowErrMsg = value;
                Notify("ShowErrMsg");
            }
        }



        /// <summary>
        /// Watermark visibilities can also be set directly, but the next change to the related text
        /// overwrites them.
        /// </summary>
        private Visibility _IDWatermarkVisibility;
        public Visibility IDWatermarkVisibility
        {
            get
            {
                return _IDWatermarkVisibility;
            }
            set
            {
                if (_IDWatermarkVisibility == value)
                    return;
                _IDWatermarkVisibility = value;
                Notify("IDWatermarkVisibility");
            }
        }

        private Visibility _PwdWatermarkVisibility;
        public Visibility PwdWatermarkVisibility
        {
            get
            {
                return _PwdWatermarkVisibility;
            }
            set
            {
                if (_PwdWatermarkVisibility == value)
                    return;
                _PwdWatermarkVisibility = value;
                Notify("PwdWatermarkVisibility");
            }
        }

        private string _SecurityCode;
        public string SecurityCode
        {
            get
            {
                return _SecurityCode;
            }
            set
            {
                if (_SecurityCode == value)
                    return;
                _SecurityCode = value;
                Notify("SecurityCode");
                // Follows the same pattern as Id, driving the security-code watermark.
                if (_SecurityCode == "")
                {
                    SecurityCodeWatermarkVisibility = Visibility.Visible;
                }
                else
                {
                    SecurityCodeWatermarkVisibility = Visibility.Collapsed;
                }
            }
        }

        private string _NewPwd;
        public string NewPwd
        {
            get
            {
                return _NewPwd;
            }
            set
            {
                if (_NewPwd == value)
                    return;
                _NewPwd = value;
                Notify("NewPwd");
                // Becoming empty makes this watermark visible, even though it starts collapsed.
                if (_NewPwd == "")
                {
                    NewPwdWatermarkVisibility = Visibility.Visible;
                }
                else
                {
                    NewPwdWatermarkVisibility = Visibility.Collapsed;
                }

            }
        }

        private Visibility _SecurityCodeWatermarkVisibility;
        public Visibility SecurityCodeWatermarkVisibility
        {
            get
            {
                return _SecurityCodeWatermarkVisibility;
            }
            set
            {
                if (_SecurityCodeWatermarkVisibility == value)
                    return;
                _SecurityCodeWatermarkVisibility = value;
                Notify("SecurityCodeWatermarkVisibility");
            }
        }

        private Visibility _NewPwdWatermarkVisibility;
        public Visibility NewPwdWatermarkVisibility
        {
            get
            {
                return _NewPwdWatermarkVisibility;
            }
            set
            {
                if (_NewPwdWatermarkVisibility == value)
                    return;
                _NewPwdWatermarkVisibility = value;
                Notify("NewPwdWatermarkVisibility");
            }
        }
    }
}
