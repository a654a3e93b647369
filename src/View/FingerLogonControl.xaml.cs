/*
 * Code-behind for a WPF window whose constructor only loads its XAML-defined content.
 */
namespace NORROLIO.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// FingerLogonControl.xaml 的交互逻辑
    /// </summary>
    public partial class FingerLogonControl : Window
    {
        public FingerLogonControl()
        {
            InitializeComponent();
        }
    }
}
