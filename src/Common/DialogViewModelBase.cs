/*
 * CloseView finds the window shown for this view model through the inherited viewManager, resets
 * the main window's sub view when that window owns it, passes ViewDialogResult to its DialogResult
 * and then closes it. Disposal runs the same steps after the base disposal.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORROLIO.Common
{
    public abstract class DialogViewModelBase : ViewModelBase
    {
        public bool IsShowDialog { get; set; }

        public bool? ViewDialogResult { get; set; }

        public DialogViewModelBase()
        {
            this.IsShowDialog = true;
        }

        protected virtual void CloseView()
        {
            if (viewManager == null)
            { return; }

            Control window = (Control)viewManager.FindWindow(this);

            if (window != null
                && window.GetType().BaseType == typeof(Window))
            {
                var wind = window as Window;

                //if the owner is main application wnd, support view close normally, need send message to mainwindow
                if (wind.Owner == System.Windows.Application.Current.MainWindow)
                {
                    App.ResetSubView();
                }

                // WPF accepts DialogResult only on a window opened with ShowDialog, so set
                // IsShowDialog to false for windows opened with Show.
                if (this.IsShowDialog)
                {
                    wind.DialogResult = this.ViewDialogResult;
                }

                wind.Close();
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            this.CloseView();
        }
    }
}
