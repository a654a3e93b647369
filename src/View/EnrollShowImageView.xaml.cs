using System.Windows;

namespace NORROLIO.View
{
    /// <summary>
    /// Shows the image of a bad capture for a moment. It derives directly from Window, the only
    /// windows DialogViewModelBase closes.
    /// </summary>
    public partial class EnrollShowImageView : Window
    {
        public EnrollShowImageView()
        {
            InitializeComponent();
        }
    }
}
