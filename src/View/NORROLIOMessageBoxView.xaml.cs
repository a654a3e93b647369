using System.Windows;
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
			OK.Loaded += (sender, args) => OK.Focus();
			this.PreviewKeyDown += (sender, e) =>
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

			this.Loaded += (sender, args) => 
			{
				SetViewHeight();
				OK.Focus();
			};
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
			// The root is measured with no height limit, so it takes its whole content. Example: the
			// 32-high header, the 10-high space, a 40-high message with its 20 of margins and the
			// 42-high button row give 144, and the window becomes 174.
			rootBorder.Measure(new Size(rootBorder.ActualWidth, double.PositiveInfinity));
			rootBorder.Height = rootBorder.DesiredSize.Height;
			this.MaxHeight = rootBorder.Height + SpanHeight;
			this.Height = rootBorder.Height + SpanHeight;
		}
		#endregion
	}
}
