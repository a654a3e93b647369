using System.Windows.Controls;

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
        }
    }
}
