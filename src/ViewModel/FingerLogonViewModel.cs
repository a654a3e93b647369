using System;
using NORROLIO.Common;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// Verifies the logged-on user's finger before the enrolment pages open. A verdict closes the
    /// dialog with that verdict; the close button closes it with none.
    /// </summary>
    public class FingerLogonViewModel : DialogViewModelBase
    {
        private bool? isVerifySuccess;

        /// <summary>
        /// Set by AsynCallBack when the service answers.
        /// </summary>
        public bool? IsVerifySuccess
        {
            get
            {
                return this.isVerifySuccess;
            }

            set
            {
                if (this.isVerifySuccess != value)
                {
                    this.isVerifySuccess = value;
                    this.OnPropertyChanged("IsVerifySuccess");
                    if (value.HasValue)
                    {
                        this.OnVerified(value.Value);
                    }
                }
            }
        }

        public FingerLogonViewModel()
        {
            // After the sensor comes back, the main window asks for the verification again.
            MainWindowViewModel.Instance.NotifyReLoadLogonEvent += this.StartVerify;
            this.StartVerify();
        }

        private void StartVerify()
        {
            try
            {
                AsynCallBack.Instance.Sender = this;
                App.NORROLIOCom.SetCallBack(AsynCallBack.Instance);
                App.NORROLIOCom.BeginVerify();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        private void OnVerified(bool verdict)
        {
            if (verdict)
            {
                MainWindowViewModel.Instance.IsLogon = true;
            }
            this.ViewDialogResult = verdict;
            this.Dispose();
        }

        protected override void OnDispose()
        {
            MainWindowViewModel.Instance.NotifyReLoadLogonEvent -= this.StartVerify;
            if (AsynCallBack.Instance.Sender == this)
            {
                AsynCallBack.Instance.Sender = null;
            }
            base.OnDispose();
        }
    }
}
