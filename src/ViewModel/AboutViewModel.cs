using System.Windows.Input;
using NORROLIO.Common;

namespace NORROLIO.ViewModel
{
    /// <summary>
    ///     About View Model
    /// </summary>
    public class AboutViewModel : DialogViewModelBase
    {
        #region [Constants]

        /// <summary>
        /// Read from the local machine hive, under the same key for every user.
        /// </summary>
        private const string REGISTRYPATH = @"SOFTWARE\SOLVIMEX\NORROLIO";
        private const string REGISTRYKEY = "Version";

        #endregion

        #region [Properties]

        /// <summary>
        ///     Gets command of OK button
        /// </summary>
        public ICommand OKCommand { get; private set; }

        /// <summary>
        /// Gets or sets the NORROLIOVersion.
        /// </summary>
        /// <value>The NORROLIO version.</value>
        public string NORROLIOVersion { get; set; }

        #endregion

        public AboutViewModel()
        {
            this.OKCommand = new RelayCommand(this.ExecuteOk);
            this.LoadVersion();
        }

        private void LoadVersion()
        {
            // Read once in the constructor. NORROLIOVersion raises no change notification, so a later
            // assignment is not shown.
            this.NORROLIOVersion = RegistryHelper.GetRegByLocalMachineValue(REGISTRYPATH, REGISTRYKEY);
        }

        /// <summary>
        ///     Executes operation when OK button clicked
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        private void ExecuteOk(object parameter)
        {
            // Set before CloseView so that it becomes the window's DialogResult.
            this.ViewDialogResult = true;

            this.CloseView();
        }
    }
}
