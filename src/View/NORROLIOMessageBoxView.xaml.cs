using System.Windows.Input;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
	/// <summary>
	/// NORROLIOMessageBoxView.xaml 的互動邏輯
	/// </summary>
	public partial class NORROLIOMessageBoxView
	{
		#region Members
		private const int SpanHeight = 30;
		#endregion

		#region NORROLIOMessageBoxView
		public NORROLIOMessageBoxView()
		{
			InitializeComponent();
			// The window has no system chrome, so a press on any area not taken by a control drags
			// it.
			this.MouseLeftButtonDown += (sender, e) => DragMove();
			OK.Loaded += (e, i) => OK.Focus();
			this.PreviewKeyDown += (sendre, e) =>
			{
				if (e.Key == Key.Return)
				{
					if (Cancel.IsFocused)
						ButtonClick(false);
					else
						ButtonClick(true);

					// Marking Enter as handled here keeps the focused button from also acting on
					// it, so only one command runs.
					e.Handled = true;
				}
			
				if (e.Key == Key.Escape)
				{
					ButtonClick(false);
					e.Handled = true;
				}
			};

			this.Loaded += (e, i) => 
			{
				SetViewHeight();
				OK.Focus();
			};
			rootBorder.Height = 0;
		}
		#endregion

		#region Method
		private void ButtonClick(bool dialogResult)
		{
			if (this.DataContext is ViewModel.NORROLIOMessageBoxViewModel)
			{
				NORROLIOMessageBoxViewModel model = this.DataContext as NORROLIOMessageBoxViewModel;
				if (dialogResult)
					model.OKCommand.Execute(null);
				else
					model.CancelCommand.Execute(null);
			}
		}
		/// <summary>
		/// 重新設置Dialog的高度
		/// </summary>
		private void SetViewHeight()
		{
			// Example: a root at 0 with a 40-high message gives 0 + 40 + 10 + 10 = 60, and the
			// window becomes 90.
			rootBorder.Height = rootBorder.ActualHeight + txtMsg.ActualHeight + txtMsg.Margin.Top + txtMsg.Margin.Bottom;
			this.MaxHeight = rootBorder.Height + SpanHeight;
			this.Height = rootBorder.Height + SpanHeight;
		}
		#endregion
	}
}
