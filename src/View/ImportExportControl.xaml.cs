/*
 * Import/export panel whose only logic makes Tab on the close button select the main window's
 * first item.
 */
using NORROLIO.ViewModel;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using NORROLIO.Model;
namespace NORROLIO.View
{
    /// <summary>
    /// ImportExportControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImportExportControl : System.Windows.Controls.UserControl
    {
        public ImportExportControl()
        {           
            InitializeComponent();
            // PreviewKeyDown sees Tab before focus leaves the button.
            closeBtn.PreviewKeyDown += new KeyEventHandler(delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Tab)
                {
                    MainWindowViewModel.Instance.SetFirstItemSelected();
                }
            });
        }

    }
   
}
