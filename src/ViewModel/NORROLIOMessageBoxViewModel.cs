/*
 * View model behind the message box dialog. The constructor sets the button captions, icon and
 * visibility from the message type and icon type, and the static methods pair it with a
 * NORROLIOMessageBoxView and show that view modally. The OK command stores true and the Cancel
 * command stores false in ViewDialogResult before closing the view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NORROLIO.Common;
using NORROLIO.View;

namespace NORROLIO.ViewModel
{
	public class NORROLIOMessageBoxViewModel : DialogViewModelBase
	{
		#region Properties

		/// <summary>
		/// These are plain auto-properties that raise no change notification; all are set in the
		/// constructor, before any view binds to them.
		/// </summary>
		public string Message { get; set; }
		public string OkContent { get; set; }
		public string CancelContent { get; set; }
		public ControlTemplate MessageIconImage { get; set; }
		public Visibility IconVisibility { get; set; }
		public Visibility CancelVisibility { get; set; }

		public ICommand OKCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }
		#endregion

		#region NORROLIOMessageBoxViewModel

		protected NORROLIOMessageBoxViewModel()
		{
			OKCommand = new RelayCommand(param => ExecuteOk(param), () => CanExecuteOk());
			CancelCommand = new RelayCommand(param => ExecuteCancel(param), () => CanExecuteCancel());

			CancelVisibility = Visibility.Visible;
			IconVisibility = Visibility.Visible;
		}

		protected NORROLIOMessageBoxViewModel(string msg, MessageType type, IconType iconType)
			: this()
		{
			// A MessageType not listed here leaves OkContent and CancelContent null, with the
			// Cancel button still visible.
			switch (type)
			{
				case MessageType.YesNoType:
					SetYesNoType();
					break;
				case MessageType.OKCancelType:
					SetOKCancelType();
					break;
				case MessageType.OKType:
					SetOKType();
					break;
			}

			// The enum member's name is used as the resource key; TryFindResource returns null
			// when no resource has that key, so the icon stays empty but visible.
			if (iconType == IconType.None)
				IconVisibility = Visibility.Collapsed;
			else
				MessageIconImage = (ControlTemplate)Application.Current.TryFindResource(iconType.ToString());

			Message = msg;
		}

		public static bool? ShowMessage(ViewModelBase viewModel, string msg, MessageType type, IconType iconType)
		{
			return viewManager.ShowDialog<NORROLIOMessageBoxView>(viewModel, new NORROLIOMessageBoxViewModel(msg,type,iconType));
		}

		public static bool? ShowMessage(string msg, MessageType type, IconType iconType)
		{
			return viewManager.ShowDialog<NORROLIOMessageBoxView>(MainWindowViewModel.Instance, new NORROLIOMessageBoxViewModel(msg, type, iconType));
		}

        /// <summary>
        /// Unlike ShowMessage, this creates the window itself and registers it with viewManager
        /// before calling Window.ShowDialog, which blocks until the window closes and returns its
        /// DialogResult.
        /// </summary>
        public static bool? ShowDialog(string msg, MessageType type, IconType iconType)
        {
            NORROLIOMessageBoxView dlg = new NORROLIOMessageBoxView();
            dlg.DataContext = new NORROLIOMessageBoxViewModel(msg, type, iconType);
            viewManager.RegisterView(dlg);
            return dlg.ShowDialog();
        }

		private void SetYesNoType()
		{
			OkContent = (string)Application.Current.TryFindResource("IDS_YES");
			CancelContent = (string)Application.Current.TryFindResource("IDS_NO");
		}

		private void SetOKCancelType()
		{
			OkContent = (string)Application.Current.TryFindResource("IDS_OK");
			CancelContent = (string)Application.Current.TryFindResource("IDS_CANCEL");
		}

		/// <summary>
		/// OK-only dialogs hide Cancel, so CancelContent is left null.
		/// </summary>
		private void SetOKType()
		{
			CancelVisibility = Visibility.Collapsed;
			OkContent = (string)Application.Current.TryFindResource("IDS_OK");
		}
		#endregion

		#region Method
		private void ExecuteOk(object parameter)
		{
			ViewDialogResult = true;
			CloseView();
		}

		private bool CanExecuteOk()
		{
			return true;
		}

		private void ExecuteCancel(object parameter)
		{
			ViewDialogResult = false;
			CloseView();
		}

		private bool CanExecuteCancel()
		{
			return true;
		}
		#endregion
	}
}
