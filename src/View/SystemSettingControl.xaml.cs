/*
 * Settings panel whose close button, when Tab is pressed on it, tells the main window view model
 * to select its first item.
 */
using System.Windows;
using System.Windows.Controls;
using NORROLIO.Common;
using NORROLIO.View;
using NORROLIO.ViewModel;
using System.Windows.Input;

namespace NORROLIO.View
{
    /// <summary>
    /// SystemSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingControl : UserControl
    {
        public SystemSettingControl()
        {
            InitializeComponent();

            // The handler does not mark the key handled, so normal Tab focus movement still
            // follows.
            closeBtn.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Tab)
                {
                    MainWindowViewModel.Instance.SetFirstItemSelected();
                }
            };
        }
    }
}
