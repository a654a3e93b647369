/*
 * Code-behind for a WPF window whose only work is building the XAML-defined content when it is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using NORROLIO.Common;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
    /// <summary>
    /// AutomaticPasswordInformation.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticPasswordInformation : Window
    {
        #region constructors

        /// <summary>
        /// The constructor only loads the XAML content and sets no DataContext or event handlers
        /// here.
        /// </summary>
        public AutomaticPasswordInformation()
        {
            InitializeComponent();
        }
        #endregion

    }
}
