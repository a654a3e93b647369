using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using NORROLIO.Common;
using NORROLIO.Model;
using NORROLIO.View;
using TFPUWBFClientLib;

namespace NORROLIO.ViewModel
{
    /// <summary>
    ///     Fifth enroll step view model
    /// </summary>
    public class EnrollFifthViewModel : EnrollViewModelBase
    {
        /// <summary>
        /// Caps both samplerNo and CurrentSampleNo. The progress bar has MAXNUMBER / 2 = 4 items.
        /// </summary>
        private const int MAXNUMBER = 8;
        private const int MAXPROGRESSVALUE = 100;

        #region [Fields]

        /// <summary>
        ///     The sampler number
        /// </summary>
        private int samplerNo = 1;
        /// <summary>
        /// Backs this class's CurrentSampleNo, which hides the base property and caps at MAXNUMBER
        /// instead of wrapping above 3.
        /// </summary>
        private int currentSampleNo = 1;

        /// <summary>
        ///     Selected finger
        /// </summary>
        private string selectFinger;

        /// <summary>
        /// The timer
        /// </summary>
        private System.Timers.Timer timer;
        private bool isShowGoodSample = false;
        private int progressValue;
        private int thirdNumber;
        #endregion

        #region [Property]

        /// <summary>
        ///     Gets or sets SelectFinger
        /// </summary>
        public string SelectFinger
        {
            get
            {
                return this.selectFinger;
            }

            set
            {
                if (this.selectFinger != value)
                {
                    this.selectFinger = value;
                    this.OnPropertyChanged("SelectFinger");
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress bar list.
        /// </summary>
        /// <value>The progress bar list.</value>
        public ObservableCollection<ItemModel> ProgressBarList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is show good sample.
        /// </summary>
        /// <value><c>true</c> if this instance is show good sample; otherwise, <c>false</c>.</value>
        public bool IsShowGoodSample
        {
            get
            {
                return isShowGoodSample;
            }

            set
            {
                if (this.isShowGoodSample != value)
                {
                    this.isShowGoodSample = value;
                    this.OnPropertyChanged("IsShowGoodSample");
                }
            }
        }

        /// <summary>
        ///     Gets or sets currentSampleNo
        /// </summary>
        public new int CurrentSampleNo
        {
            get
            {
                return this.currentSampleNo;
            }

            set
            {
                if (this.currentSampleNo != value)
                {
                    this.currentSampleNo = value;
                    // Clamps instead of wrapping: setting 9 stores 8.
                    if (this.currentSampleNo >= MAXNUMBER)
                    {
                        this.currentSampleNo = MAXNUMBER;
                    }

                    this.OnPropertyChanged("CurrentSampleNo");
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        /// <value>The progress value.</value>
        public int ProgressValue
        {
            get
            {
                return progressValue;
            }
            set
            {
                if (progressValue != value)
                {
                    progressValue = value;
                    this.OnPropertyChanged("ProgressValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the third number.
        /// </summary>
        /// <value>The third number.</value>
        public int ThirdNumber
        {
            get
            {
                return thirdNumber;
            }

            set
            {
                if (thirdNumber != value)
                {
                    thirdNumber = value;
                    this.OnPropertyChanged("ThirdNumber");
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollFifthViewModel"/> class.
        /// </summary>
        public EnrollFifthViewModel()
        {
            // The enroll session is reset before any state is set or BeginEnroll is called.
            App.ResetEnrollCom(OpenSessionCode.NORROLIO_OPEN_ENROLL_SELECT);
            this.IsEnabledPrevious = true;
            this.IsEnalbedNext = true;
            this.CurrentSampleNo = 1;
            samplerNo = 1;
            // Elapsed fires on a thread-pool thread. AutoReset is true, but the handler stops the
            // timer, so each Start gives roughly one tick after 1000 ms.
            this.timer = new System.Timers.Timer();
            this.timer.Interval = TIMESPAN;
            this.timer.AutoReset = true;
            this.timer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);
            LoadProgressData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollFifthViewModel" /> class.
        /// </summary>
        /// <param name="finger">The finger.</param>
        public EnrollFifthViewModel(string finger)
            : this()
        {
            this.SelectFingerID = finger;
            // The ID goes through int and FingerEnum, and the enum member's name is used as
            // the resource key. A non-numeric ID throws here, outside the try below. A missing
            // resource gives null.
            this.SelectFinger = (string)Application.Current.TryFindResource(((FingerEnum)int.Parse(this.SelectFingerID)).ToString());
            // TrimStart is applied only to non-empty text; null or empty stays as it is.
            this.SelectFinger = string.IsNullOrEmpty(this.SelectFinger) ? this.SelectFinger : this.SelectFinger.TrimStart();

            try
            {
                // Sender refers to this instance before enrollment begins. ToNext and ToPrevious
                // clear it when leaving the page.
                AsynCallBack.Instance.Sender = this;
                App.NORROLIOCom.SetCallBack(AsynCallBack.Instance);
                // short.Parse throws for IDs outside the short range. The exception is logged and
                // the page stays up.
                App.NORROLIOCom.BeginEnroll(short.Parse(this.SelectFingerID));
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
        }

        /// <summary>
        /// Loads the progress data.
        /// </summary>
        private void LoadProgressData()
        {
            this.ProgressBarList = new ObservableCollection<ItemModel>();
            for (int i = 0; i < MAXNUMBER / 2; i++)
            {
                ProgressBarList.Add(new ItemModel() { ItemIsEnabled = false });
            }
        }

        /// <summary>
        /// Sets the progress bar value.
        /// </summary>
        private void SetProgressBarValue()
        {
            // Only samples 1 to 3 advance the bar, using integer division. Sample 2 gives 2 * 100
            // / 4 = 50, and sample 3 gives 75. Only SetProgressBarEnrollSuccess reaches 100.
            if (this.CurrentSampleNo <= 3)
            {
                for (int i = 0; i < this.CurrentSampleNo; i++)
                {
                    ProgressBarList[i].ItemIsEnabled = true;
                }

                this.ProgressValue = (this.CurrentSampleNo * MAXPROGRESSVALUE) / this.ProgressBarList.Count;
            }
        }

        /// <summary>
        /// Sets the progress bar enroll success.
        /// </summary>
        public void SetProgressBarEnrollSuccess()
        {
            // Fills all 4 items and 100 whatever the sample count.
            this.IsShowGoodSample = true;
            this.ProgressValue = MAXPROGRESSVALUE;
            foreach (ItemModel model in ProgressBarList)
            {
                model.ItemIsEnabled = true;
            }
        }

        /// <summary>
        /// Sets the current sample no.
        /// </summary>
        public void SetCurrentSampleNo()
        {
            // samplerNo starts at 1, so calls 1 to 7 raise CurrentSampleNo. The eighth call
            // reaches 9, is clamped to 8 and shows the prompt. Every later call prompts again.
            this.samplerNo++;
            if (this.samplerNo > MAXNUMBER)
            {
                this.samplerNo = MAXNUMBER;
                // The message box and page change go through the dispatcher because they must run
                // on the UI thread.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    bool? result = NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_FINGERDLG_NOSUCCESS"), MessageType.OKCancelType, IconType.QuestImageTemplate);
                    if (result.HasValue
                        && result.Value)
                    {
                        // OK builds a fresh view model for the same finger, which resets the
                        // session and calls BeginEnroll again. Cancel returns to the second step
                        // with an empty string.
                        MainWindowViewModel.Instance.ShowPage(new EnrollFifthControl() { DataContext = new EnrollFifthViewModel(this.SelectFingerID) });
                    }
                    else
                    {
                        MainWindowViewModel.Instance.ShowPage(new EnrollSecondControl { DataContext = new EnrollSecondViewModel(string.Empty) });
                    }
                }));
            }
            else
            {
                this.CurrentSampleNo++;
            }
        }

        /// <summary>
        /// Timers the elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Both the property change and Stop are marshalled onto the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    this.IsShowGoodSample = false;
                    this.timer.Stop();
                 }
                catch (Exception ee)
                {
                    LogHelper.WriteException(ee);
                }
            }));
        }

        /// <summary>
        /// Shows the enroll result to UI.
        /// </summary>
        public void ShowEnrollResultToUI()
        {
            // Shows the good-sample indicator and updates the bar. The timer hides the indicator
            // about one second later.
            this.IsShowGoodSample = true;

            this.SetProgressBarValue();

            this.timer.Start();
        }

        /// <summary>
        /// Tos the close.
        /// </summary>
        protected override void ToClose()
        {
            base.ToClose();
        }

        /// <summary>
        /// Tos the next.
        /// </summary>
        protected override void ToNext()
        {
            AsynCallBack.Instance.Sender = null;
            base.ToNext();
        }

        /// <summary>
        /// Tos the previous.
        /// </summary>
        protected override void ToPrevious()
        {
            AsynCallBack.Instance.Sender = null;
            MainWindowViewModel.Instance.ShowPage(new EnrollFourthControl { DataContext = new EnrollFourthViewModel(this.SelectFingerID) });
            base.ToPrevious();
        }
    }
}
