/*
 * Code-behind for the first enrollment page: it copies the two password boxes into their Tag,
 * sends Tab from the close button to the main window's first item, and runs the view model's
 * NextCommand when Enter is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
	/// <summary>
	/// EnrollFirstControl.xaml 的互動邏輯
	/// </summary>
	public partial class EnrollFirstControl : UserControl
	{
		public EnrollFirstControl()
		{
			InitializeComponent();
			closeBtn.PreviewKeyDown += (sender, e) =>
			{
				if (e.Key == Key.Tab)
					MainWindowViewModel.Instance.SetFirstItemSelected();
			};
			// PasswordBox.Password is not a dependency property and cannot be bound, so the text
			// is copied into Tag, where bindings can read it.
			pwd.PasswordChanged += (sender, args) => { pwd.Tag = pwd.Password; };
            confirmPwd.PasswordChanged += (sender, args) => { confirmPwd.Tag = confirmPwd.Password; };
            this.KeyDown += (sender, e) =>
            {
								if (e.Key == Key.Return)
								{
									EnrollFirstViewModel model = this.DataContext as EnrollFirstViewModel;
                                    model.NextCommand.Execute(null);
								}
            };
            this.btnNext.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Return)
                {
									EnrollFirstViewModel model = this.DataContext as EnrollFirstViewModel;
									model.NextCommand.Execute(null);
                }
            };
		}
	}
}
