/*
 * View model for a password prompt whose PassWord is checked on demand by OK. A failed check shows
 * an error and clears the entry. Cancel only reports through Close that the credential was not
 * saved.
 */
using System;
using System.Windows;
using NORROLIO.Common;

namespace NORROLIO.ViewModel
{
    public class CredentialPasswordViewModel : DialogViewModelBase
    {
        private string password = string.Empty;

        public CredentialPasswordViewModel() { }

        public string PassWord
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    OnPropertyChanged("PassWord");
                }
            }
        }

        /// <summary>
        /// Any exception thrown by App.WindowRelated.VerifyWindowsPassword counts as a wrong
        /// password. On failure it shows IDS_SETPWD_WRONGPWD, logs the exception, blanks PassWord
        /// through the notifying setter so the bound field empties, and returns false. Otherwise it
        /// returns true.
        /// </summary>
        public bool OK()
        {
            try
            {
                App.WindowRelated.VerifyWindowsPassword(PassWord);
            }
            catch (Exception ex)
            {
                NORROLIOMessageBoxViewModel.ShowMessage(Application.Current.TryFindResource("IDS_SETPWD_WRONGPWD") as string, MessageType.OKType, IconType.ErrorImageTemplate);
                LogHelper.WriteException(ex);
                PassWord = string.Empty;
                return false;
            }
            return true;
        }

        public void Cancel()
        {
            Close();
        }

        /// <summary>
        /// Shows the IDS_STRING_FALSESAVECRED error message box and nothing more.
        /// </summary>
        public void Close()
        {
            NORROLIOMessageBoxViewModel.ShowMessage(Application.Current.TryFindResource("IDS_STRING_FALSESAVECRED") as string, MessageType.OKType, IconType.ErrorImageTemplate);
        }

        private void CloseView()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                Application.Current.Shutdown();
            }), null);
        }
    }
}
