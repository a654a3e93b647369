/*
 * Drives the first enrollment page, where the current Windows account's password is either set or
 * verified before the user moves on to the second enrollment page. The constructor's isHasPwd flag
 * picks the mode. With no existing password, the page sets one from Password and ConfirmPassword;
 * otherwise it checks Password against the account. Next stays disabled until Password is
 * non-empty. A successful set or check marks the main window as logged on and shows
 * EnrollSecondControl.
 */
namespace NORROLIO.ViewModel
{
    using Common;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using NORROLIO.View;

    public class EnrollFirstViewModel : EnrollViewModelBase
    {
        private string password;
        private string confirmPassword;
        private bool isSetPwd;

        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                if (this.password != value)
                {
                    this.password = value;
                    this.OnPropertyChanged("Password");
                }
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return this.confirmPassword;
            }

            set
            {
                if (this.confirmPassword != value)
                {
                    this.confirmPassword = value;
                    this.OnPropertyChanged("ConfirmPassword");
                }
            }
        }

        public bool IsSetPwd
        {
            get
            {
                return this.isSetPwd;
            }

            set
            {
                if (this.isSetPwd != value)
                {
                    this.isSetPwd = value;
                    this.OnPropertyChanged("IsSetPwd");
                }
            }
        }

        public string UserName { get; set; }

        public EnrollFirstViewModel(bool isHasPwd)
        {
            this.password = string.Empty;
            this.confirmPassword = string.Empty;

            // This handler is subscribed before the initial flags are assigned. It keeps Next
            // enabled exactly when Password is non-empty, including after VerifyWindowPwd clears a
            // wrong entry.
            this.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "Password")
                {
                    this.IsEnalbedNext = !string.IsNullOrEmpty(this.Password);
                }
            };

            this.IsEnabledPrevious = false;
            this.IsEnalbedNext = false;
            this.IsSetPwd = !isHasPwd;
            // The run indicator is shown only when the process is not running as administrator.
            this.IsShowRun = !App.IsAdministrator;
            this.UserName = App.CurrentUserName;
        }

        protected override void ToClose()
        {
            base.ToClose();
        }

        protected override void ToNext()
        {
            // Whichever check runs reports its own errors, and base.ToNext is called afterwards
            // whether or not the check succeeded.
            if (this.IsSetPwd)
            {
                this.SetWindowPwd();
            }
            else
            {
                this.VerifyWindowPwd();
            }

            base.ToNext();
        }

        protected override void ToPrevious()
        {
            base.ToPrevious();
        }

        private void VerifyWindowPwd()
        {
            try
            {
                // Any exception from the check is treated as a wrong password. The user is told,
                // the error is logged and Password is cleared, which also disables Next.
                App.WindowRelated.VerifyWindowsPassword(this.Password);
            }
            catch (Exception exp)
            {
                NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_SETPWD_WRONGPWD"), MessageType.OKType, IconType.ErrorImageTemplate);
                LogHelper.WriteException(exp);
                this.Password = string.Empty;
                return;
            }

            // Here the next page is shown before IsLogon is set, while SetWindowPwd sets IsLogon
            // first.
            MainWindowViewModel.Instance.ShowPage(new EnrollSecondControl() { DataContext = new EnrollSecondViewModel(string.Empty) });
            MainWindowViewModel.Instance.IsLogon = true;
        }

        private void SetWindowPwd()
        {
            if (string.IsNullOrEmpty(this.Password))
            {
                NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_SETPWD_NULLPWD"), MessageType.OKType, IconType.ErrorImageTemplate);
                return;
            }

            // string.Equals is ordinal, so the two entries must match exactly, including case.
            if (!this.Password.Equals(this.ConfirmPassword))
            {
                NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_SETPWD_INCONSISTENT"), MessageType.OKType, IconType.ErrorImageTemplate);
                return;
            }

            try
            {
                App.WindowRelated.SetWindowsPassword(this.Password);
            }
            catch (Exception exp)
            {
                // On failure the message is shown and the exception is logged, and the entered
                // passwords are left as typed.
                NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_SETPWD_FAILED"), MessageType.OKType, IconType.ErrorImageTemplate);
                LogHelper.WriteException(exp);
                return;
            }

            NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_SETPWD_SUCCESSPWD"), MessageType.OKType, IconType.InformationImageTemplate);
            MainWindowViewModel.Instance.IsLogon = true;
            MainWindowViewModel.Instance.ShowPage(new EnrollSecondControl() { DataContext = new EnrollSecondViewModel(string.Empty) });
        }
    }
}
