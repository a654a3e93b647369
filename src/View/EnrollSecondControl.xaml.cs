/*
 * Code-behind for an enroll step: pressing Tab on the close button selects the main window view
 * model's first item.
 */
using System.Windows.Input;
using System.Windows.Controls;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
    /// <summary>
    /// EnrollSecondControl.xaml 的交互逻辑
    /// </summary>
    public partial class EnrollSecondControl
    {
        public EnrollSecondControl()
        {
            InitializeComponent();

            // The preview event sees Tab before the button handles it.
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
