/*
 * Dialog window that collects a file path and a password with its confirmation. It closes with a
 * true result only when the view model's OK check succeeds. The two-argument constructor first
 * chains to the parameterless one, which wires window dragging, Enter-key submission and password
 * mirroring. It then installs a FingerFileIOViewModel, built from the window type and the
 * check-all flag, as DataContext. Every close path ends by unregistering the window from the main
 * window's view manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NORROLIO.Common;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
    /// <summary>
    /// FingerFileIO.xaml 的交互逻辑
    /// </summary>
    public partial class FingerFileIO : Window
    {
        public FingerFileIO()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            try
            {
                // Centering on the owner needs an owner; if reading the main window throws a
                // NullReferenceException, it is logged and the dialog opens without one.
                this.Owner = Application.Current.MainWindow;
            }
            catch (NullReferenceException exception)
            {
                LogHelper.WriteException(exception);
            }

            this.MouseLeftButtonDown += (sender, e) =>
            {
                this.DragMove();
            };
            //获取PasswordBox的值
            this.tbPassword.PasswordChanged += (sender, args) =>
            {
                // PasswordBox.Password is not a dependency property, so the text is copied into
                // Tag after each change to give it a bindable place.
                this.tbPassword.Tag = this.tbPassword.Password;
            };
            this.tbConfirm.PasswordChanged += (sender, args) =>
            {
                this.tbConfirm.Tag = this.tbConfirm.Password;
            };

            this.OK.Focusable = true;
            this.OK.Focus();

            // Enter in any of the three boxes submits as the OK button does; null sender and args
            // are passed, and OK_Click never reads them.
            this.tbFilePath.KeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    this.OK_Click(null, null);
                }
            };

            this.tbConfirm.KeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    this.OK_Click(null, null);
                }
            };

            this.tbPassword.KeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    this.OK_Click(null, null);
                }
            };
        }

        public FingerFileIO(Common.WindowType type,bool isCheckAll)
            : this()
        {
            FingerFileIOViewModel viewModel = new FingerFileIOViewModel(type,isCheckAll);
            this.DataContext = viewModel;

            //根据标示设置窗口：导入/导出
            if (type == Common.WindowType.Import)
            {
                SetImportWinType();
            }
        }

        /// <summary>
        /// 设置窗口弹出的类型
        /// </summary>
        private void SetImportWinType()
        {
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs after Cancel, the close button and a successful OK alike.
            MainWindowViewModel.Instance.MainWindowViewManager.UnRegisterView(this);
            base.OnClosed(e);
        }

        /// <summary>
        /// 确认按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set only when a FingerFileIOViewModel is present and OK returns
            // true; otherwise the window stays open so the input can be corrected.
            FingerFileIOViewModel viewModel = this.DataContext as FingerFileIOViewModel;
            if (viewModel != null)
            {
                if (viewModel.OK())
                {
                    this.DialogResult = true;

                    this.Close();
                }
            }
        }
        //绑定密码框
        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Pushes the password into the view model by hand, because PasswordBox offers no
            // binding for it; this does nothing while the DataContext is not a
            // FingerFileIOViewModel.
            FingerFileIOViewModel viewModel = this.DataContext as FingerFileIOViewModel;
            if (viewModel != null)
            {
                viewModel.PassWord = this.tbPassword.Password;
            }
        }
        //绑定确认密码
        private void tbConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            FingerFileIOViewModel viewModel = this.DataContext as FingerFileIOViewModel;
            if (viewModel != null)
            {
                viewModel.ConfirmPWD = this.tbConfirm.Password;
            }
        }
    }
}
