/*
 * Receives fingerprint-device notifications through the ICallBack interface and hands them to the
 * view model held in Sender. One lazily created instance is shared. Each callback first checks
 * that Sender is the view model it serves: the fifth enrollment page for enrollment, the fourth
 * for image capture, and finger logon for verification. If it is not, the callback returns without
 * acting. Reactions either set view-model state directly, post a window message to the main window
 * handle, or queue UI work on the application dispatcher with BeginInvoke.
 * ToShowMessageResetEnroll, used by several callbacks, shows a warning and returns the user to the
 * second enrollment page.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NORROLIO.Common;
using NORROLIO.Model;
using NORROLIO.View;
using TFPUWBFClientLib;
namespace NORROLIO.ViewModel
{
public class AsynCallBack:CallBack, ICallBack
{

  private  static AsynCallBack _instance;
 /// <summary>
 /// Creates the shared instance on first access; later accesses return the same object, so Sender
 /// is shared by every user of Instance.
 /// </summary>
 public static AsynCallBack Instance
 {
     get 
    {  
     if(_instance==null)
     {
         _instance = new AsynCallBack(); 
     }
    return _instance; 
     }
 }
/// <summary>
/// Object that receives notifications; each callback acts only when this has the view-model type
/// that callback expects.
/// </summary>
public object Sender {get;set;}
	/// <summary>
	/// Logs every notification before the type check, so notifications that arrive for another page
	/// still leave a trace.
	/// </summary>
	void ICallBack.EnrollCallBack(NotifyCode lRejectDetail)
    {
        LogHelper.WriteWithMethod(String.Format("sender is :{0} \r\n NotifyCode:{1}", this.Sender,lRejectDetail.ToString()));
        if (!(this.Sender is EnrollFifthViewModel))
        {
            LogHelper.WriteWithMethod("sender is not EnrollFifthViewModel:return");

            return;
        }
        EnrollFifthViewModel eFifthVM= this.Sender as EnrollFifthViewModel ;
        switch (lRejectDetail)
        {
            // Shows the result and advances the sample number by calling the view model directly,
            // not through the dispatcher.
            case NotifyCode.FP_GOOD_FINGER:
                eFifthVM.ShowEnrollResultToUI();
                eFifthVM.SetCurrentSampleNo();
                break;
            case NotifyCode.FP_INTERNAL_SOFTWARE_ERROR:

                // Reloading finger data with false and showing the device-error warning are queued
                // together, so they run in that order on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    MainWindowViewModel.Instance.LoadFingerData(false);
                    ToShowMessageResetEnroll("IDS_ENROLLAPP_DEVICEBADTITEL");
                }));

                break;
            case NotifyCode.FP_NO_FREE_SLOTS: 
                                          ToShowMessageResetEnroll("IDS_NOSLOT");
                                             break;


            // Marks the progress bar as successful first, then queues posting WM_VERIFY_ENROLL to
            // the main window.
            case NotifyCode.FP_ENROLL_COMPELETE:
                                                    eFifthVM.SetProgressBarEnrollSuccess(); 
                                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => { App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, (uint)UserMessageCode.WM_VERIFY_ENROLL, IntPtr.Zero, IntPtr.Zero); }));
                                                    break;
            case NotifyCode.FP_ENROLL_SUCCESS:
                 // Posts straight to the main window handle without the dispatcher; PostMessage
                 // only queues the message and does not wait for it.
                 App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, (uint)UserMessageCode.WM_SHOWVERIFYFIN, IntPtr.Zero, IntPtr.Zero);
                 break;
            case NotifyCode.FP_READER_NOT_READY:
                 App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, (uint)UserMessageCode.WM_READER_NOT_READY, IntPtr.Zero, IntPtr.Zero);
           break;
            // Both codes lead to the same WM_LESS_MIN_TEMPLATES message.
            case NotifyCode.FP_LESS_MIN_TEMPLATES:
            case NotifyCode.FP_BAD_TEMPLATE:
                  App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, (uint)UserMessageCode.WM_LESS_MIN_TEMPLATES, IntPtr.Zero, IntPtr.Zero);
           break;
           case NotifyCode.FP_MUTEX_ENROLLMENT:
           ToShowMessageResetEnroll("IDS_STRING_MUTEXENROLLMENT");
           break;
           case NotifyCode.FP_WRONG_FINGER:
           eFifthVM.SetCurrentSampleNo();
           break;
           // These three codes end with no action, unlike the default case below, which posts
           // WM_ENROLL_ERROR.
           case NotifyCode.FP_DEVICE_ERROR:
           case NotifyCode.FP_USER_NOT_ENROLLED:
           case NotifyCode.FP_INVALID_DEVICE:
           break;
           // Any code not listed above is reported to the main window as an enrollment error.
           default:
                 Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => { App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, (uint)UserMessageCode.WM_ENROLL_ERROR, IntPtr.Zero, IntPtr.Zero); }));
           break;
        }           
    }    
   
 /// <summary>
 /// Queues all its work on the dispatcher. It shows an OK warning with the text found under the
 /// resource key msg, then shows a new second enrollment page whose view model is built from
 /// String.Empty.
 /// </summary>
 private void ToShowMessageResetEnroll(string msg)
   {
       Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
       {
           EnrollSecondControl secondEnroll = new EnrollSecondControl();
           secondEnroll.DataContext = new EnrollSecondViewModel(String.Empty);
           NORROLIOMessageBoxViewModel.ShowMessage(Application.Current.TryFindResource(msg) as string,
                                               MessageType.OKType,IconType.WarningImageTemplate);
           MainWindowViewModel.Instance.ShowPage(secondEnroll);                                                              

       }));
   }


	/// <summary>
	/// Identification notifications are ignored.
	/// </summary>
	void ICallBack.IdentifyCallBack(NotifyCode lRejectDetail)
	{
	}

	/// <summary>
	/// Records image quality for the current sample. Only sample numbers 1 to 3 are handled; any
	/// other number leaves every flag unchanged.
	/// </summary>
	void ICallBack.ImageCallBack(NotifyCode lRejectDetail)
    {
        LogHelper.WriteWithMethod(String.Format("sender is :{0} \r\n NotifyCode:{1}", this.Sender, lRejectDetail.ToString()));
        if (!(this.Sender is EnrollFourthViewModel))
        {
            LogHelper.WriteWithMethod("sender is not EnrollFourthViewModel:return");
            return;
        }
        EnrollFourthViewModel eFourthModel = this.Sender as EnrollFourthViewModel;
        switch (lRejectDetail)
        {
            case NotifyCode.FP_GOOD_FINGER:
            case NotifyCode.FP_GOOD_IMAGE:
                if (eFourthModel.CurrentSampleNo == 1)
                {
                    // Assigning null before true means the value always changes, even when the
                    // flag was already true from an earlier good image.
                    eFourthModel.FirstSample = null;
                    eFourthModel.FirstSample = true;                                                                           
                }
                else if (eFourthModel.CurrentSampleNo == 2)
                {
                    eFourthModel.SecondSample = null;
                    eFourthModel.SecondSample = true;                    
                }
                else if (eFourthModel.CurrentSampleNo == 3)
                {
                    eFourthModel.ThirdSample = null;
                    eFourthModel.ThirdSample = true;           
                }
                break;
            // A poor image sets the current sample's flag to false directly, with no null step
            // first.
            case NotifyCode.FP_POOR_IMAGE:
                if (eFourthModel.CurrentSampleNo == 1)
                {
                    eFourthModel.FirstSample = false;
                }
                else if (eFourthModel.CurrentSampleNo == 2)
                {
                    eFourthModel.SecondSample = false;
                }
                else if (eFourthModel.CurrentSampleNo == 3)
                {
                    eFourthModel.ThirdSample = false;
                }
                break;
            case NotifyCode.FP_DEVICE_ERROR:
                Common.LogHelper.WriteWithMethod("Device error when exercise.");
                break;
            case NotifyCode.FP_INVALID_DEVICE:
                LogHelper.WriteWithMethod("Receive FP_INVALID_DEVICE.");
                break;
            case NotifyCode.FP_MUTEX_ENROLLMENT: 
                ToShowMessageResetEnroll("IDS_STRING_MUTEXENROLLMENT");
                break;
            // These codes, like the default case, cause no action.
            case NotifyCode.FP_READER_NOT_READY:
                break;
            case NotifyCode.FP_USER_NOT_ENROLLED:
                break;
            case NotifyCode.FP_WRONG_FINGER:
                break;
            case NotifyCode.FP_PART_IMAGE:
                break;
            default:
                break;
        }      

    }

	/// <summary>
	/// Unlike the other callbacks, this one does not log Sender or the code before its type check.
	/// </summary>
	void ICallBack.VerifyCallBack(NotifyCode lRejectDetail)
	{
        if (!(this.Sender is FingerLogonViewModel))
        {
            return;
        }
        FingerLogonViewModel fingerLogOnModel = this.Sender as FingerLogonViewModel;
          
	 switch (lRejectDetail)
            {
                // Only a success or a wrong finger changes IsVerifySuccess; the codes handled
                // below leave it as it was.
                case NotifyCode.FP_VERIFY_SUCCESS:
                    fingerLogOnModel.IsVerifySuccess = true;
                    break;
                case NotifyCode.FP_WRONG_FINGER:
                    fingerLogOnModel.IsVerifySuccess = false;
                    break;
                case NotifyCode.FP_DEVICE_ERROR:
                    LogHelper.Write("NotifyCode.FP_DEVICE_ERROR");
                    break;            
                case NotifyCode.FP_INVALID_DEVICE:
                    LogHelper.Write("NotifyCode.FP_INVALID_DEVICE");
                    break;
                case NotifyCode.FP_MUTEX_ENROLLMENT:
                    ToShowMessageResetEnroll("IDS_STRING_MUTEXENROLLMENT");
                    // The shutdown is queued at the same Normal priority right after the
                    // reset-to-enrollment work, so the dispatcher starts that work first and then
                    // shuts the application down.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                   {
                       Application.Current.Shutdown();
                   }));
                    break;
            }
		
	}
}
}
