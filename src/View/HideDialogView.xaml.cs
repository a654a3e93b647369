/*
 * WPF code-behind for a window; its only logic is loading the layout defined in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Media;
using System.Security.Permissions;
using System.Management;

namespace NORROLIO.View
{
    /// <summary>
    /// HideDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class HideDialogView : Window
    {
        public HideDialogView()
        {
            // The XAML loads here, so named elements from the XAML are null until this call
            // returns.
            InitializeComponent();
        }
    }
}
