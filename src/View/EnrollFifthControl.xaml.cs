/*
 * Code-behind for the fifth enrollment page. Tab on the close button selects the main window's
 * first item, and both loading the page and any mouse press inside it call App.SwitchWindowFocus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NORROLIO.Common;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
    /// <summary>
    /// Interaction logic for EnrollFifthControl.xaml
    /// </summary>
    public partial class EnrollFifthControl : UserControl
    {
        public EnrollFifthControl()
        {
            this.InitializeComponent();

            // The key is not marked handled, so Tab still moves focus in the usual way after the
            // selection is made.
            closeBtn.PreviewKeyDown += (sender, e) =>
            {
                if (Key.Tab == e.Key)
                {
                    MainWindowViewModel.Instance.SetFirstItemSelected();
                }
            };

            this.Loaded += (sender, args) =>
            {
                App.SwitchWindowFocus();
            };

            this.PreviewMouseDown += (sender, args) =>
            {
                App.SwitchWindowFocus();
            };
        }
    }
}
