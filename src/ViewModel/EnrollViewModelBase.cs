/*
 * Shared state and navigation for the enrollment steps. It holds three sample slots, each with a
 * result flag, a waiting flag, an image brush and a text, along with the current sample number,
 * the selected finger ID and the enabled state of Previous and Next. Every setter raises a change
 * only on a real change. The Previous and Next commands route to virtual ToPrevious and ToNext,
 * which do nothing here and are overridden by each step. The third command relaunches the program
 * elevated. Disposing calls ToClose, which by default calls CloseMain on the main window view
 * model.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using NORROLIO.Common;

namespace NORROLIO.ViewModel
{
    /// <summary>
    ///     Enroll view model
    /// </summary>
    public class EnrollViewModelBase : ViewModelBase
    {
        #region [Fields]

        /// <summary>
        /// Milliseconds. Derived steps use it as a timer interval; the fifth step sets its timer to
        /// 1000 ms, and each tick clears its good-sample indicator.
        /// </summary>
        protected const int TIMESPAN = 1000;

        /// <summary>
        ///     current sample no
        /// </summary>
        private int currentSampleNo = 1;

        /// <summary>
        ///     The first sample.
        /// </summary>
        private bool? firstSample;

        /// <summary>
        ///     The second sample.
        /// </summary>
        private bool? secondSample;

        /// <summary>
        ///     The third sample.
        /// </summary>
        private bool? thirdSample;

        /// <summary>
        /// The constructor sets these so that only the first slot is not waiting while the second
        /// and third are.
        /// </summary>
        private bool firstIsWait;
        private bool secondIsWait;
        private bool thirdIsWait;

        /// <summary>
        ///     The first image.
        /// </summary>
        private Brush firstImage;

        /// <summary>
        ///     The second image.
        /// </summary>
        private Brush secondImage;

        /// <summary>
        ///     The third image.
        /// </summary>
        private Brush thirdImage;

        /// <summary>
        /// The texts start empty rather than null, so assigning an empty string the first time
        /// raises no change.
        /// </summary>
        private string firstSampleString = string.Empty;
        private string secondSampleString = string.Empty;
        private string thirdSampleString = string.Empty;
        /// <summary>
        /// Any value stored here must parse as a number. GetFingerName and the fifth step both
        /// parse it and cast it to FingerEnum.
        /// </summary>
        private string selectFingerID = "0";

        /// <summary>
        /// The field starts enabled, but the constructor turns it off; steps that allow going back,
        /// such as the fifth, turn it on again.
        /// </summary>
        private bool isEnabledPrevious = true;
        private bool isEnalbedNext = true;

        private bool isShowRun = true;

        /// <summary>
        /// Each command is built on the first read of its property and reused afterwards. Because
        /// it calls a virtual method, a step's override runs even though the command is created
        /// here.
        /// </summary>
        private RelayCommand previousCommand;

        private RelayCommand nextCommand;

        private RelayCommand runasAdministratorCommand;

        #endregion

        #region [Property]

        /// <summary>
        ///     Gets or sets currentSampleNo
        /// </summary>
        public int CurrentSampleNo
        {
            get
            {
                return this.currentSampleNo;
            }

            set
            {
                if (this.currentSampleNo != value)
                {
                    // Sample numbers wrap, so any value above 3 is stored as 1. Example: going
                    // from 3 to 4 stores 1. The equality test runs before the wrap, so going from
                    // 1 to 4 also stores 1 and still raises a change. A derived class can hide
                    // this property with new, as the fifth step does with a cap of 8. Code typed
                    // as this base class still reaches this setter.
                    if (value > 3)
                    {
                        value = 1;
                    }

                    this.currentSampleNo = value;
                    this.OnPropertyChanged("CurrentSampleNo");
                }
            }
        }

        /// <summary>
        ///     Gets or sets FirstSample
        /// </summary>
        public bool? FirstSample
        {
            get
            {
                return this.firstSample;
            }

            set
            {
                if (this.firstSample != value)
                {
                    this.firstSample = value;
                    this.OnPropertyChanged("FirstSample");
                }
            }
        }

        /// <summary>
        ///     Gets or sets SecondSample
        /// </summary>
        public bool? SecondSample
        {
            get
            {
                return this.secondSample;
            }

            set
            {
                if (this.secondSample != value)
                {
                    this.secondSample = value;
                    this.OnPropertyChanged("SecondSample");
                }
            }
        }

        /// <summary>
        ///     Gets or sets ThirdSample
        /// </summary>
        public bool? ThirdSample
        {
            get
            {
                return this.thirdSample;
            }

            set
            {
                if (this.thirdSample != value)
                {
                    this.thirdSample = value;
                    this.OnPropertyChanged("ThirdSample");
                }
            }
        }

        public bool FirstIsWait
        {
            get
            {
                return this.firstIsWait;
            }

            set
            {
                if (this.firstIsWait != value)
                {
                    this.firstIsWait = value;
                    this.OnPropertyChanged("FirstIsWait");
                }
            }
        }

        public bool SecondIsWait
        {
            get
            {
                return this.secondIsWait;
            }

            set
            {
                if (this.secondIsWait != value)
                {
                    this.secondIsWait = value;
                    this.OnPropertyChanged("SecondIsWait");
                }
            }
        }

        public bool ThirdIsWait
        {
            get
            {
                return this.thirdIsWait;
            }

            set
            {
                if (this.thirdIsWait != value)
                {
                    this.thirdIsWait = value;
                    this.OnPropertyChanged("ThirdIsWait");
                }
            }
        }

        /// <summary>
        ///     Gets or sets FirstImage
        /// </summary>
        public Brush FirstImage
        {
            get
            {
                return this.firstImage;
            }

            set
            {
                if (this.firstImage != value)
                {
                    this.firstImage = value;
                    this.OnPropertyChanged("FirstImage");
                }
            }
        }

        /// <summary>
        ///     Gets or sets SecondImage
        /// </summary>
        public Brush SecondImage
        {
            get
            {
                return this.secondImage;
            }

            set
            {
                if (this.secondImage != value)
                {
                    this.secondImage = value;
                    this.OnPropertyChanged("SecondImage");
                }
            }
        }

        /// <summary>
        ///     Gets or sets ThirdImage
        /// </summary>
        public Brush ThirdImage
        {
            get
            {
                return this.thirdImage;
            }

            set
            {
                if (this.thirdImage != value)
                {
                    this.thirdImage = value;
                    this.OnPropertyChanged("ThirdImage");
                }
            }
        }

        /// <summary>
        ///     Gets or sets FirstSampleString
        /// </summary>
        public string FirstSampleString
        {
            get
            {
                return this.firstSampleString;
            }

            set
            {
                if (this.firstSampleString != value)
                {
                    this.firstSampleString = value;
                    this.OnPropertyChanged("FirstSampleString");
                }
            }
        }

        /// <summary>
        ///     Gets or sets SecondSampleString
        /// </summary>
        public string SecondSampleString
        {
            get
            {
                return this.secondSampleString;
            }

            set
            {
                if (this.secondSampleString != value)
                {
                    this.secondSampleString = value;
                    this.OnPropertyChanged("SecondSampleString");
                }
            }
        }

        /// <summary>
        ///     Gets or sets ThirdSampleString
        /// </summary>
        public string ThirdSampleString
        {
            get
            {
                return this.thirdSampleString;
            }

            set
            {
                if (this.thirdSampleString != value)
                {
                    this.thirdSampleString = value;
                    this.OnPropertyChanged("ThirdSampleString");
                }
            }
        }

        /// <summary>
        ///     Gets or sets SelectFingerID
        /// </summary>
        public string SelectFingerID
        {
            get
            {
                return this.selectFingerID;
            }

            set
            {
                if (this.selectFingerID != value)
                {
                    this.selectFingerID = value;
                    this.OnPropertyChanged("SelectFingerID");
                }
            }
        }

        /// <summary>
        ///     Gets or sets IsEnabledPrevious
        /// </summary>
        public bool IsEnabledPrevious
        {
            get
            {
                return this.isEnabledPrevious;
            }

            set
            {
                // The notification name must keep the property's spelling "IsEnabledPrevious".
                if (this.isEnabledPrevious != value)
                {
                    this.isEnabledPrevious = value;
                    this.OnPropertyChanged("IsEnabledPrevious");
                }
            }
        }

        /// <summary>
        ///     Gets or sets IsEnalbedNext
        /// </summary>
        public bool IsEnalbedNext
        {
            get
            {
                return this.isEnalbedNext;
            }

            set
            {
                if (this.isEnalbedNext != value)
                {
                    this.isEnalbedNext = value;
                    this.OnPropertyChanged("IsEnalbedNext");
                }
            }
        }

        /// <summary>
        ///     Gets or sets IsShowRun
        /// </summary>
        public bool IsShowRun
        {
            get
            {
                return this.isShowRun;
            }

            set
            {
                if (this.isShowRun != value)
                {
                    this.isShowRun = value;
                    this.OnPropertyChanged("IsShowRun");
                }
            }
        }

        /// <summary>
        /// Gets the previous command.
        /// </summary>
        public RelayCommand PreviousCommand
        {
            get
            {
                return this.previousCommand ?? (this.previousCommand = new RelayCommand(p => this.ToPrevious()));
            }
        }

        /// <summary>
        /// Gets the next command.
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return this.nextCommand ?? (this.nextCommand = new RelayCommand(p => this.ToNext()));
            }
        }

        /// <summary>
        /// Gets the run as administrator command.
        /// </summary>
        public RelayCommand RunasAdministratorCommand
        {
            get
            {
                return this.runasAdministratorCommand ?? (this.runasAdministratorCommand = new RelayCommand(p => this.ToRunasAdmin()));
            }
        }

        #endregion

        /// <summary>
        /// This is the starting state for every step: back disabled, next enabled, sample 1,
        /// transparent images, and only the first slot active.
        /// </summary>
        public EnrollViewModelBase()
        {
            this.IsEnabledPrevious = false;
            this.IsEnalbedNext = true;
            // The field already holds 1, so this assignment raises no change.
            this.CurrentSampleNo = 1;
            this.FirstImage = Brushes.Transparent;
            this.SecondImage = Brushes.Transparent;
            this.ThirdImage = Brushes.Transparent;
            this.FirstIsWait = false;
            this.SecondIsWait = true;
            this.ThirdIsWait = true;
            // This is a virtual call from the base constructor, so a derived override runs after
            // the derived field initializers but before the derived constructor body.
            this.ImagePropertyChange();
        }

        /// <summary>
        /// Restarts the application as administrator.
        /// </summary>
        private void ToRunasAdmin()
        {
            App.InitAdminMutex();

            try
            {
                // The path of the running executable is passed so that the same program starts
                // again. Shutdown is reached only if StartProcess returns without throwing. On an
                // exception it is logged and this instance keeps running.
                App.WindowRelated.StartProcess(Convert.ToInt32(true), App.RunAsAdmin, System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }
        }

        /// <summary>
        /// The finger's name from the language dictionary, without leading spaces. The ID must be a
        /// finger number.
        /// </summary>
        protected static string GetFingerName(string fingerID)
        {
            // The ID is parsed as a short and cast to FingerEnum, and the member's name becomes
            // the resource key. A non-numeric ID throws. A number with no named member yields its
            // digits as the key. A missing resource, or one that is not a string, gives null.
            string name = System.Windows.Application.Current.TryFindResource(((FingerEnum)short.Parse(fingerID)).ToString()) as string;
            // TrimStart removes any leading whitespace, not only spaces. A null or empty name is
            // returned unchanged, so callers can receive null.
            return string.IsNullOrEmpty(name) ? name : name.TrimStart();
        }

        /// <summary>
        /// Hook called once, from the constructor; it is empty here.
        /// </summary>
        protected virtual void ImagePropertyChange()
        {
        }

        /// <summary>
        /// Empty by default, so Previous does nothing unless a step overrides this. The fifth step
        /// overrides it to clear the callback sender and show the fourth page.
        /// </summary>
        protected virtual void ToPrevious()
        {
        }

        /// <summary>
        /// Empty by default. The fifth step clears the callback sender in its override before
        /// calling this.
        /// </summary>
        protected virtual void ToNext()
        {
        }

        protected override void OnDispose()
        {
            // Disposal routes through ToClose, so overriding ToClose also changes what disposing a
            // step does.
            this.ToClose();
        }

        protected virtual void ToClose()
        {
            // Overrides that should keep this behavior must call base.ToClose, as the fifth step
            // does.
            MainWindowViewModel.Instance.CloseMain();
        }
    }
}
