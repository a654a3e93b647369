/*
 * Drives the fourth enrollment page, where the user gives three fingerprint samples for the chosen
 * finger. The constructor switches the device session to injection mode, registers this instance
 * as the target of the shared asynchronous callback and starts image capture. Results arrive as
 * changes to the nullable sample flags: FirstSample, SecondSample and ThirdSample. A handler maps
 * each change to a good or bad image, a status text and the wait state of the next slot. Leaving
 * the page by Next, Previous or a device error first clears the callback target so that later
 * device events do not reach this instance.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Threading;
using NORROLIO.Common;
using System.Windows.Threading;
using NORROLIO.View;
using TFPUWBFClientLib;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// enroll fourth viewmodel
    /// </summary>
    public class EnrollFourthViewModel : EnrollViewModelBase
    {
        /// <summary>
        /// select finger
        /// </summary>
        private string selectFinger;

        /// <summary>
        /// select finger field
        /// </summary>
        /// <value>
        /// select finger.
        /// </value>
        public string SelectFinger
        {
            get { return selectFinger; }
            set
            {
                // The value is stored and the notification raised only when it really changes, so
                // bindings are not refreshed for repeated identical values.
                if (selectFinger != value)
                {
                    selectFinger = value;
                    OnPropertyChanged("SelectFinger");
                }
            }
        }

        /// <summary>
        /// Next or skip the content
        /// </summary>
        /// <value>
        /// The next content.
        /// </value>
        public string NextContent
        {
            get { return nextContent; }
            set
            {
                // Other code sets this to the resource text for Skip or Next; comparing first
                // avoids needless notifications.
                if (nextContent != value)
                {
                    nextContent = value;
                    OnPropertyChanged("NextContent");
                }
            }
        }

        /// <summary>
        /// next content
        /// </summary>
        string nextContent = string.Empty;

        /// <summary>
        /// EnrollFourthViewModel construct function
        /// </summary>
        public EnrollFourthViewModel()
        {
            // Switches the device session to injection mode before any capture starts; ToPrevious
            // switches it back to enrollment mode.
            App.ResetEnrollCom(OpenSessionCode.OSC_INJECTION);

            // the next page button is disabled initially
            IsEnabledPrevious = true;
            IsEnalbedNext = false;
            // The button shows Skip until the third sample succeeds, and the handler below then
            // changes it to Next.
            NextContent = Application.Current.TryFindResource("IDS_CONTROL_SKIP") as string;
        }

        /// <summary>
        /// EnrollFourthViewModel construct function
        /// </summary>
        /// <param name="finger">
        /// select finger
        /// </param>
        public EnrollFourthViewModel(string finger) : this()
        {
            // The chained parameterless constructor has already reset the session and button
            // state. Only the first slot starts active, and slots two and three wait for earlier
            // successes.
            SelectFingerID = finger;
            FirstImage = Brushes.Transparent;
            SecondImage = Brushes.Transparent;
            ThirdImage = Brushes.Transparent;
            FirstIsWait = false;
            SecondIsWait = true;
            ThirdIsWait = true;
            // The finger ID string is parsed as an integer and cast to FingerEnum, and the name of
            // that enum member is the resource key for the display text. A non-numeric ID throws
            // here, outside the try block below.
            SelectFinger = Application.Current.TryFindResource(((FingerEnum)int.Parse(SelectFingerID)).ToString()) as string;

            //remove the space.
            SelectFinger = string.IsNullOrEmpty(SelectFinger) ? SelectFinger : SelectFinger.TrimStart();

            try
            {
                // The sender must be set before the callback is registered and capture starts, so
                // device events have a target as soon as they fire.
                AsynCallBack.Instance.Sender = this;

                App.NORROLIOCom.SetCallBack(AsynCallBack.Instance);

                // open sensor
                App.NORROLIOCom.ImageCapture(true);
            }
            catch (Exception ex)
            {
                // A failure to register or open the sensor is only logged, so the page stays open
                // with no capture running.
                LogHelper.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the image when capture is bad.
        /// </summary>
        private void ShowImage()
        {
            // Sleeps on the calling thread for TIMESPAN, so the bad-fingerprint image stays
            // visible before its slot is cleared.
            Thread.Sleep(TIMESPAN);
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                // CurrentSampleNo was pinned to the failed slot just before this call. For
                // example, a failed second sample sets it to 2, and only SecondSample is cleared,
                // to null. The handler below treats null as the reset case for that slot.
                switch (CurrentSampleNo)
                {
                    case 1:
                        FirstSample = null;
                        break;
                    case 2:
                        SecondSample = null;
                        break;
                    case 3:
                        ThirdSample = null;
                        break;
                }
            }));

        }

        /// <summary>
        /// Called when [device error].
        /// </summary>
        public void OnDeviceError()
        {
            // Logs the error, shows the enrollment-conflict message, then returns to the third
            // page through ToPrevious, which also releases the callback and restores the
            // enrollment session.
            LogHelper.WriteWithMethod();
            NORROLIOMessageBoxViewModel.ShowMessage(Application.Current.TryFindResource("IDS_STRING_MUTEXENROLLMENT") as string, MessageType.OKType, IconType.InformationImageTemplate);
            ToPrevious();
        }

        /// <summary>
        /// Imagepropertychange event
        /// </summary>
        protected override void ImagePropertyChange()
        {
            // Each sample flag is a nullable bool: true means a good capture, false a bad one, and
            // null a cleared slot. The handler is added here, before the base logic runs.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "FirstSample")
                {
                    NextContent = Application.Current.TryFindResource("IDS_CONTROL_SKIP") as string;

                    // captrue image  success 
                    if (FirstSample == true)
                    {
                        // A good first sample opens slot two for capture and moves CurrentSampleNo
                        // forward by one.
                        SecondIsWait = false;
                        SecondImage = Brushes.Transparent;
                        SecondSampleString = string.Empty;
                        FirstImage = Application.Current.TryFindResource("GoodFingerprintImage") as ImageBrush;
                        CurrentSampleNo++;
                        FirstSampleString = Application.Current.TryFindResource("IDS_EXERCISE_IMAGETEXTGOOD") as string;
                    }
                    // capture image failed
                    else if (FirstSample == false)
                    {
                        // A failed first sample resets the whole row: slots two and three go back
                        // to waiting with no image or text, and CurrentSampleNo returns to 1
                        // before the delayed clear.
                        FirstImage = Application.Current.TryFindResource("BadFPImage") as ImageBrush;
                        FirstSampleString = Application.Current.TryFindResource("IDS_EXERCISE_IMAGETEXTBAD") as string;
                        SecondSampleString = string.Empty;
                        ThirdSampleString = string.Empty;
                        SecondImage = Brushes.Transparent;
                        ThirdImage = Brushes.Transparent;
                        SecondIsWait = true;
                        ThirdIsWait = true;
                        CurrentSampleNo = 1;
                        ShowImage();
                    }
                    // other 
                    else
                    {
                        // This branch runs when FirstSample is null, for example after ShowImage
                        // clears it. It restores the starting layout, with only slot one active.
                        FirstImage = Brushes.Transparent;
                        SecondImage = Brushes.Transparent;
                        ThirdImage = Brushes.Transparent;
                        FirstIsWait = false;
                        SecondIsWait = true;
                        ThirdIsWait = true;
                        FirstSampleString = string.Empty;
                        SecondSampleString = string.Empty;
                        ThirdSampleString = string.Empty;
                    }
                }
                if (e.PropertyName == "SecondSample")
                {
                    // Any change to the second sample keeps the button at Skip, because enrollment
                    // is complete only after the third good sample.
                    NextContent = Application.Current.TryFindResource("IDS_CONTROL_SKIP") as string;
                    // capture image success 
                    if (SecondSample == true)
                    {
                        ThirdImage = Brushes.Transparent;
                        ThirdIsWait = false;
                        ThirdSampleString = string.Empty;
                        SecondImage = Application.Current.TryFindResource("GoodFingerprintImage") as ImageBrush;
                        SecondSampleString = Application.Current.TryFindResource("IDS_EXERCISE_IMAGETEXTGOOD") as string;
                        CurrentSampleNo++;
                    }
                    // capture image failed 
                    else if (SecondSample == false)
                    {
                        // Unlike a first-sample failure, only slot two is marked bad and retried.
                        // Slot one keeps its good result.
                        SecondImage = Application.Current.TryFindResource("BadFPImage") as ImageBrush;
                        SecondSampleString = Application.Current.TryFindResource("IDS_EXERCISE_IMAGETEXTBAD") as string;
                        CurrentSampleNo = 2;
                        ShowImage();
                    }
                    // other 
                    else
                    {
                        // When the second slot is cleared it stays active (not waiting) so the
                        // user can retry it at once.
                        SecondImage = Brushes.Transparent;
                        SecondIsWait = false;
                        SecondSampleString = string.Empty;
                    }
                }
                if (e.PropertyName == "ThirdSample")
                {
                    // capture image success 
                    if (ThirdSample == true)
                    {
                        ThirdImage = Application.Current.TryFindResource("GoodFingerprintImage") as ImageBrush;
                        ThirdSampleString = Application.Current.TryFindResource("IDS_EXERCISE_IMAGETEXTGOOD") as string;

                        // A good third sample is the only case that changes the button text to
                        // Next.
                        NextContent = Application.Current.TryFindResource("IDS_CONTROL_NEXT") as string;
                        CurrentSampleNo++;
                    }
                    // capture image failed 
                    else if (ThirdSample == false)
                    {
                        // A failed third sample pins CurrentSampleNo to 3, so ShowImage clears
                        // only ThirdSample. The button then goes back to Skip.
                        ThirdImage = Application.Current.TryFindResource("BadFPImage") as ImageBrush;
                        ThirdSampleString = Application.Current.TryFindResource("IDS_EXERCISE_IMAGETEXTBAD") as string;
                        CurrentSampleNo = 3;
                        ShowImage();

                        NextContent = Application.Current.TryFindResource("IDS_CONTROL_SKIP") as string;
                    }
                    else
                    {
                        ThirdImage = Brushes.Transparent;
                        ThirdIsWait = false;
                        ThirdSampleString = string.Empty;

                        NextContent = Application.Current.TryFindResource("IDS_CONTROL_SKIP") as string;
                    }
                }
            };
            // The base logic runs after this handler is added, so this page's handling is in place
            // first.
            base.ImagePropertyChange();
        }

        /// <summary>
        /// Tocloses this instance.
        /// </summary>
        protected override void ToClose()
        {
            base.ToClose();
        }

        /// <summary>
        /// To next page
        /// </summary>
        protected override void ToNext()
        {
            // Clears the callback target before navigating, so late device events are not
            // delivered to this page.
            AsynCallBack.Instance.Sender = null;
            // The same finger ID is passed to the fifth page.
            MainWindowViewModel.Instance.ShowPage(new EnrollFifthControl() { DataContext = new EnrollFifthViewModel(SelectFingerID) });
            base.ToNext();
        }

        /// <summary>
        /// To previous page
        /// </summary>
        protected override void ToPrevious()
        {
            AsynCallBack.Instance.Sender = null;

            // Restores enrollment mode, undoing the switch to injection mode made in the
            // constructor, before the third page is rebuilt with the same finger ID.
            App.ResetEnrollCom(OpenSessionCode.OSC_ENROLLMENT);

            MainWindowViewModel.Instance.ShowPage(new EnrollThirdControl() { DataContext = new EnrollThirdViewModel(SelectFingerID) });
            base.ToPrevious();
        }
    }
}
