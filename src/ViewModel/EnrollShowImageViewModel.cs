/*
 * Shows a captured fingerprint image in a dialog and closes it automatically after a short delay.
 * ShowImageView is the only way to create the view model. Its constructor binds the image and
 * starts a repeating 600 ms timer. The timer's tick closes the dialog with a false result and
 * disposes the view model, and OnDispose stops the timer.
 */
using System;
using System.Windows.Media;
using NORROLIO.Common;
using NORROLIO.View;
using System.Timers;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// 显示当前扫描指纹VIEWMODEL
    /// </summary>
    public class EnrollShowImageViewModel: DialogViewModelBase
    {
        /// <summary>
        /// Display time in milliseconds before the dialog closes itself.
        /// </summary>
        private const int TIMESPAN = 600;
        private Timer timer;

        private ImageBrush verifyImage;
        public ImageBrush VerifyImage
        {
            get
            {
                return verifyImage;
            }
            set
            {
                if (verifyImage != value)
                {
                    verifyImage = value;
                    OnPropertyChanged("VerifyImage");
                }
            }
        }
    
        protected EnrollShowImageViewModel(ImageBrush image)
        {
            VerifyImage = image;
            timer = new Timer();
            timer.Interval = TIMESPAN;
            timer.AutoReset = true;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();
        }

        public static void ShowImageView(ImageBrush image)
        {
            viewManager.ShowDialog<EnrollShowImageView>(MainWindowViewModel.Instance, new EnrollShowImageViewModel(image));
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers raises Elapsed on a thread-pool thread, so the close is marshalled to
            // the UI dispatcher before the dialog is touched.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() =>
                {
                    try
                    {
                        ViewDialogResult = false;
                        Dispose();
                    }
                    catch (System.Exception ex)
                    {
                        //关闭弹出指纹窗口异常
                        LogHelper.WriteException(ex);
                    }
                }));
        }

        protected override void OnDispose()
        {
            ViewDialogResult = false;
            // Closing the timer stops further ticks; with AutoReset set it would otherwise keep
            // firing every 600 ms after the dialog is gone.
            timer.Close();
            base.OnDispose();
        }
    }
}
