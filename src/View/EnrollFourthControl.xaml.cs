/*
 * Builds the fourth step's control. Tab on its close button asks the main window view model to
 * select its first item.
 */
using System.Windows.Input;
using System.Windows.Controls;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
    /// <summary>
    /// Fourth enrolment step: three practice captures, or skip.
    /// </summary>
    public partial class EnrollFourthControl : UserControl
    {
        public EnrollFourthControl()
        {
            InitializeComponent();

            // The handler leaves e.Handled unset, so Tab still moves focus as usual afterwards.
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
