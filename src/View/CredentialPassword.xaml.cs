using System.Windows;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
    /// <summary>
    /// Asks for the Windows password again when the service needs it to store the credential.
    /// </summary>
    public partial class CredentialPassword : Window
    {
        private readonly CredentialPasswordViewModel viewModel;

        public CredentialPassword()
        {
            InitializeComponent();
            this.viewModel = new CredentialPasswordViewModel();
            this.DataContext = this.viewModel;
        }

        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.viewModel.PassWord = this.tbPassword.Password;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (this.viewModel.OK())
            {
                this.DialogResult = true;
            }
            else
            {
                // The view model cleared the wrong password.
                this.tbPassword.Clear();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.Cancel();
            this.DialogResult = false;
        }
    }
}
