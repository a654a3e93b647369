/*
 * Animates enrollment images by swapping the media element's source every 40 ms, cycling through
 * indexes 1 to PlayEnrollImageHelp.MaxCount. A timer advances the index and queues each image
 * change on the UI thread. Tab on the close button selects the main window's first item, and
 * unloading disposes the timer.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Timers;
using NORROLIO.Common;
using NORROLIO.ViewModel;

namespace NORROLIO.View
{
    /// <summary>
    /// EnrollThirdControl.xaml 的交互逻辑
    /// </summary>
    public partial class EnrollThirdControl : IDisposable
    {
        private readonly System.Timers.Timer timer;
        /// <summary>
        /// Next image index, 1-based, wrapped back to 1 once it passes MaxCount.
        /// </summary>
        private int currentIndex;

        public EnrollThirdControl()
        {
            currentIndex = 1;
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                AutoPlay();
            };
            Unloaded += (sender, args) =>
                            {
                                Dispose();
                            };
            closeBtn.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Tab)
                {
                    MainWindowViewModel.Instance.SetFirstItemSelected();
                }
            };
           
            // Starts in the constructor, before Loaded, and raises Elapsed on thread-pool threads.
            timer = new System.Timers.Timer();
            timer.Interval = 40;
            timer.AutoReset = true;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {      
            AutoPlay();
        }

        private void AutoPlay()
        {
            if (currentIndex > PlayEnrollImageHelp.MaxCount)
            {
                currentIndex = 1;
            }

            // Copied so the queued update uses this tick's number after currentIndex moves on;
            // with MaxCount 3, the sources go 1, 2, 3, 1.
            int index = currentIndex;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
              {
                 mediaElement.Source = PlayEnrollImageHelp.GetImage(index);
              }));
            currentIndex++;
        }

        public void Dispose()
        {
            // Stops further ticks; updates already queued on the Dispatcher can still run.
            timer.Dispose();
        }
    }
}
