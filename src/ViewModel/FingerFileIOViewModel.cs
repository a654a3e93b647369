/*
 * Backs the dialog that imports fingerprints from a file or exports them to a folder, with the
 * mode fixed at construction by WindowType. IOFileCommand opens a file picker for import or a
 * folder picker for export and stores the choice in FilePath. OK validates the path and password
 * through Verify, resets the enrollment COM session, then calls the export or import method. After
 * an import it also reloads settings and refreshes the main window. Outcomes are reported in
 * message boxes owned by this dialog, and OK returns true only when the transfer finished.
 */
namespace NORROLIO.ViewModel
{
    using Common;
    using TFPUWBFClientLib;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class FingerFileIOViewModel : DialogViewModelBase
    {
        private string title = string.Empty;
        private string filePath = string.Empty;
        private string password = string.Empty;
        private string confirmPWD = string.Empty;
        private WindowType currentType;
        private bool IsCheckAll;

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        public string FilePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                if (this.filePath != value)
                {
                    this.filePath = value;
                    this.OnPropertyChanged("FilePath");
                }
            }
        }

        public string PassWord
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
                    this.OnPropertyChanged("PassWord");
                }
            }
        }

        public string ConfirmPWD
        {
            get
            {
                return this.confirmPWD;
            }

            set
            {
                if (this.confirmPWD != value)
                {
                    this.confirmPWD = value;
                    this.OnPropertyChanged("ConfirmPWD");
                }
            }
        }

        public bool IsShowConfirm { get; set; }
        public ICommand IOFileCommand { get; set; }
        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        public FingerFileIOViewModel(WindowType type, bool isCheckAll)
        {
            this.currentType = type;
            this.IsCheckAll = isCheckAll;

            if (this.currentType == WindowType.Import)
            {
                this.IsShowConfirm = false;
                this.Title = (string)Application.Current.TryFindResource("IDS_CAPTION_IMPORT");
            }
            else
            {
                this.IsShowConfirm = true;
                this.Title = (string)Application.Current.TryFindResource("IDS_CAPTION_EXPORT");
                // Export starts with FilePath set to the parent directory of the user's Personal
                // folder, while import starts empty and its file must be picked.
                this.FilePath = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).FullName;
            }

            this.IOFileCommand = new RelayCommand(p => this.IOFile());
        }

        private void IOFile()
        {
            if (this.currentType == WindowType.Export)
            {
                this.ExportFile();
            }
            else
            {
                this.ImportFile();
            }
        }

        private void ImportFile()
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Title = (string)Application.Current.TryFindResource("IDS_TITLE");
            fileDialog.Filter = (string)Application.Current.TryFindResource("IDS_CHOOSE_FILE_FILTER");

            // FilePath changes only when the user confirms the dialog; cancelling keeps the
            // previous path.
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.FilePath = fileDialog.FileName;
            }
        }

        private void ExportFile()
        {
            System.Windows.Forms.FolderBrowserDialog fileDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Export stores a directory, while import stores a full file path, and Verify
                // checks each against the matching kind.
                this.FilePath = fileDialog.SelectedPath;
            }
        }

        public bool OK()
        {
            if (this.currentType == WindowType.Import)
            {
                var result = NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDC_WARNING_DELETE_FP"), MessageType.OKCancelType, IconType.QuestImageTemplate);
                // Only an explicit Cancel (false) aborts; a null result from the confirmation box
                // lets the import go ahead.
                if (result.HasValue && !result.Value)
                {
                    return false;
                }
            }

            if (this.Verify())
            {
                string fileName;
                try
                {
                    // The output name is built from the current local time and combined with
                    // FilePath. Only the export branch writes it, and it also appears in the
                    // export success message.
                    fileName = Path.Combine(this.FilePath, string.Format("NORROLIO_{0}.tof", DateTime.Now.ToString("yyyyMMddHHmmsss")));
                    // The enrollment COM session is reset before either transfer. Failures here
                    // fall into the same catch blocks as the transfer itself.
                    App.ResetEnrollCom(OpenSessionCode.DeviceControl);
                    if (this.currentType == WindowType.Export)
                    {
                        LogHelper.WriteWithMethod("Fingerprint exporting");
                        // IsCheckAll from the constructor is passed as the export's third
                        // argument.
                        App.NORROLIOCom.ExportFingerprint(fileName, this.PassWord, this.IsCheckAll);
                        LogHelper.WriteWithMethod("Fingerprint exported success");
                    }
                    else
                    {
                        LogHelper.WriteWithMethod("Fingerprint importing");
                        // Import reads the chosen file itself, not a generated name, using the
                        // same password typed in the dialog.
                        App.NORROLIOCom.ImportFingerprint(this.FilePath, this.password);
                        LogHelper.WriteWithMethod("Fingerprint imported success");
                        // After import, the settings view model is reinitialized and the main
                        // window's fingerprint data and side item states are refreshed. IsLogon is
                        // set only if it was false.
                        SystemSettingViewModel.Instance.Init();
                        MainWindowViewModel.Instance.RefreshFingerDataAndLeftItemState();
                        if (!MainWindowViewModel.Instance.IsLogon)
                        {
                            MainWindowViewModel.Instance.IsLogon = true;
                        }
                    }

                    // Message Box for success
                    if (this.currentType == WindowType.Import)
                    {
                        NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_IMPORT_OK"), MessageType.OKType, IconType.InformationImageTemplate);
                    }
                    else
                    {
                        // The export message appends the full generated path to the localized
                        // prefix text.
                        NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_IS_SAVE_TO") + fileName, MessageType.OKType, IconType.InformationImageTemplate);
                    }

                    return true;
                }
                catch (System.Runtime.InteropServices.COMException comExp)
                {
                    // A COM failure shows a message only when COMHelper maps it to a non-empty
                    // resource string; otherwise OK returns false with no message.
                    if (!string.IsNullOrEmpty(COMHelper.Instance.GetResource(comExp)))
                    {
                        NORROLIOMessageBoxViewModel.ShowMessage(this, COMHelper.Instance.GetResource(comExp), MessageType.OKType, IconType.ErrorImageTemplate);
                    }
                }
                catch (System.Exception exp)
                {
                    // Other exceptions are only logged, with no message, and OK returns false.
                    LogHelper.WriteException(exp);
                }
            }

            return false;
        }

        private void Cancel()
        {
            this.Close();
        }

        private void Close()
        {
            // Close queues a shutdown of the whole application on the dispatcher, not just of this
            // dialog. The shutdown runs once the dispatcher reaches it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { Application.Current.Shutdown(); }), null);
        }

        private bool Verify()
        {
            bool isValid = true;

            if (this.currentType == WindowType.Export)
            {
                // A path problem returns false at once after one message, so the password rules
                // are checked only for a usable path.
                if (string.IsNullOrEmpty(this.FilePath) || !Directory.Exists(this.FilePath))
                {
                    NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_PATH_IS_INVALID"), MessageType.OKType, IconType.ErrorImageTemplate);
                    return false;
                }
            }
            else if (this.currentType == WindowType.Import)
            {
                if (string.IsNullOrEmpty(this.FilePath) || !File.Exists(this.FilePath))
                {
                    NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_PATH_IS_INVALID"), MessageType.OKType, IconType.ErrorImageTemplate);
                    return false;
                }
            }

            // The password rules form an else-if chain, so at most one message appears. The checks
            // run in order: empty, shorter than 8, longer than 50, then for export a confirmation
            // mismatch. Lengths 8 through 50 pass, so a 7-character password shows the
            // minimum-length message with "8".
            if (string.IsNullOrEmpty(this.PassWord))
            {
                NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_PASS_IS_NULL"), MessageType.OKType, IconType.ErrorImageTemplate);
                isValid = false;
            }
            else if (this.PassWord.Length < 8)
            {
                NORROLIOMessageBoxViewModel.ShowMessage(this, string.Format((string)Application.Current.TryFindResource("IDS_STRING_PWDMINLEN"), "8"), MessageType.OKType, IconType.InformationImageTemplate);
                isValid = false;
            }
            else if (this.PassWord.Length > 50)
            {
                NORROLIOMessageBoxViewModel.ShowMessage(this, string.Format((string)Application.Current.TryFindResource("IDS_STRING_PWDMAXLEN"), "50"), MessageType.OKType, IconType.InformationImageTemplate);
                isValid = false;
            }
            else if (this.currentType == WindowType.Export && this.ConfirmPWD != this.PassWord)
            {
                // Only export compares ConfirmPWD, which matches IsShowConfirm being false for
                // import.
                NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_PASSWORD_NOT_MATCH"), MessageType.OKType, IconType.ErrorImageTemplate);
                isValid = false;
            }

            return isValid;
        }
    }
}
