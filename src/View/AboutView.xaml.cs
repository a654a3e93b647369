/*
 * Code-behind for the About window, which lets Enter or Escape close it through the view model's
 * OK command.
 */
namespace NORROLIO.View
{
    using System.Windows;
    using System.Windows.Input;
    using ViewModel;

    public partial class AboutView : Window
    {
        public AboutView()
        {
            this.InitializeComponent();

            this.PreviewKeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    this.ButtonClick(true);
                    // Marking the key handled stops it from reaching other controls in the window.
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// Acts only when the DataContext is an AboutViewModel and dialogResult is true; otherwise
        /// nothing runs.
        /// </summary>
        private void ButtonClick(bool dialogResult)
        {
            if (this.DataContext is AboutViewModel)
            {
                var model = this.DataContext as AboutViewModel;
                if (dialogResult == true)
                {
                    model.OKCommand.Execute(null);
                }
            }
        }
    }
}
