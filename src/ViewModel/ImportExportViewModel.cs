/*
 * View model for a dialog that picks import or export of finger data, and for export whether it
 * covers the current user or all users. The constructor keeps the two mode flags mutually
 * exclusive by listening to its own PropertyChanged events. StartCommand builds and shows a
 * FingerFileIO window for the chosen mode. Disposing this view model closes the main window
 * through MainWindowViewModel.Instance.
 */
using System;
using System.Windows;
using NORROLIO.Common;
using NORROLIO.View;

namespace NORROLIO.ViewModel
{
    public class ImportExportViewModel : ViewModelBase
    {
        public ImportExportViewModel()
        {
            // Export starts enabled only when the main view model reports that finger data exists.
            ExportEnable = MainWindowViewModel.Instance.IsHasFinger;
            // Checking import clears export and disables both scope options. Checking export
            // clears import, enables Myself, and enables All Users only for an administrator.
            // Clearing the other flag re-enters this handler with a false value, which does
            // nothing, so the recursion stops after one step.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsCheckedImport")
                {
                    if (IsCheckedImport)
                    {
                        IsCheckedExport = false;
                        IsAllUserEnable = false;
                        IsMyselfEnable = false;
                    }
                }
                else if (e.PropertyName == "IsCheckedExport")
                {
                    if (IsCheckedExport)
                    {
                        IsCheckedImport = false;
                        IsAllUserEnable = App.IsAdministrator;
                        IsMyselfEnable = true;
                    }
                }
            };
        }

        private bool isCheckedMyself = true;

        public bool IsCheckedMyself
        {
            get { return isCheckedMyself; }
            set
            {
                if (this.isCheckedMyself != value)
                {
                    this.isCheckedMyself = value;
                    this.OnPropertyChanged("IsCheckedMyself");
                }
            }
        }

        private bool isCheckedAllUser;

        public bool IsCheckedAllUser
        {
            get { return isCheckedAllUser; }
            set
            {
                if (this.isCheckedAllUser != value)
                {
                    this.isCheckedAllUser = value;
                    this.OnPropertyChanged("IsCheckedAllUser");
                }
            }
        }

        private bool isCheckedExport;

        public bool IsCheckedExport
        {
            get { return isCheckedExport; }
            set
            {
                if (this.isCheckedExport != value)
                {
                    this.isCheckedExport = value;
                    this.OnPropertyChanged("IsCheckedExport");
                }
            }
        }

        /// <summary>
        /// Import starts checked, while both enable flags start false, which already matches the
        /// import state because the handler has not run yet.
        /// </summary>
        private bool isCheckedImport = true;

        public bool IsCheckedImport
        {
            get { return isCheckedImport; }
            set
            {
                if (this.isCheckedImport != value)
                {
                    this.isCheckedImport = value;
                    this.OnPropertyChanged("IsCheckedImport");
                }
            }
        }

        private bool isAllUserEnable;

        /// <summary>
        /// Unlike the check flags, these enable setters raise PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public bool IsAllUserEnable
        {
            get { return isAllUserEnable; }
            set
            {
                isAllUserEnable = value;
                OnPropertyChanged("IsAllUserEnable");
            }
        }

        private bool isMyselfEnable;

        public bool IsMyselfEnable
        {
            get { return isMyselfEnable; }
            set
            {
                isMyselfEnable = value;
                OnPropertyChanged("IsMyselfEnable");
            }
        }

        private bool exportEnable = true;

        public bool ExportEnable
        {
            get { return exportEnable; }
            set
            {
                exportEnable = value;
                OnPropertyChanged("ExportEnable");
            }
        }

        #region StartCommand
        private RelayCommand startCommand;
        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public RelayCommand StartCommand
        {
            get
            {
                if (startCommand == null)
                    startCommand = new RelayCommand(p =>
                    {
                        ToStart();
                    });
                return startCommand;
            }
        }

        /// <summary>
        /// The window is registered with viewManager before it is shown. Export opens the dialog
        /// only when the informational prompt returns true.
        /// </summary>
        private void ToStart()
        {
            FingerFileIO ffio = new FingerFileIO((IsCheckedImport ? WindowType.Import : WindowType.Export), IsCheckedAllUser);
            viewManager.RegisterView(ffio);
            if (IsCheckedExport)
            {
                if (NORROLIOMessageBoxViewModel.ShowMessage(Application.Current.TryFindResource("IDS_EXP_TO_OTHER_DEVICE") as string, MessageType.OKType, IconType.InformationImageTemplate) == true)
                {
                    ffio.ShowDialog();
                }
            }
            else
            {
                // A failure from GetEverEnrolledCount is treated as zero enrolled, so import is
                // refused with the enroll prompt rather than attempted.
                uint count = 0;
                try
                {
                    App.NORROLIOCom.GetEverEnrolledCount(ref count);
                }
                catch (Exception)
                {
                    count = 0;
                }
                if (count > 0)
                {
                    // A true dialog result means data was imported, so the main view is refreshed
                    // and export becomes available.
                    if (ffio.ShowDialog() == true)
                    {
                        MainWindowViewModel.Instance.RefreshFingerDataAndLeftItemState();
                        ExportEnable = true;
                    }
                }
                else
                {
                    NORROLIOMessageBoxViewModel.ShowMessage(Application.Current.TryFindResource("IDS_IMP_PROMPT_ENROLL") as string, MessageType.OKType, IconType.InformationImageTemplate);
                }
            }
        }
        #endregion

        /// <summary>
        /// Closes the main window when this view model is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            MainWindowViewModel.Instance.CloseMain();
        }
    }
}
