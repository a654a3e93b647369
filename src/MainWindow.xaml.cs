/*
 * Hosts the main window of a fingerprint enrollment app and routes Win32 and system events into
 * the view model. A WndProc hook added in OnSourceInitialized receives display, power,
 * device-arrival and the app's own posted messages, then dispatches them to resizing,
 * enrollment-result, logon and exit handling. InitWindowsPosition and UpdateWindowsPosition share
 * the DPI factor dDpi and the last work-area size (LastDisplayX and LastDisplayY), so a resize
 * happens only when the monitor's work area changes. The isCallShutDown flag is shared by every
 * shutdown path and, once set, makes WndProc ignore all further messages. Arrow and Tab handlers
 * chain the five list boxes into one vertical keyboard path.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using NORROLIO.Common;
using NORROLIO.Common.Helper;
using NORROLIO.Model;
using NORROLIO.View;
using NORROLIO.ViewModel;
using App = NORROLIO.App;

namespace NORROLIO
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region system define

        /// <summary>
        /// Passed to EnumDisplaySettings to ask for the display mode that is currently active
        /// rather than one from the mode list.
        /// </summary>
        private const int ENUM_CURRENT_SETTINGS = -1;
        /// <summary>
        /// GetDeviceCaps index for the horizontal logical pixels per inch of a device context.
        /// </summary>
        private const int LOGPIXELSX = 88;
        /// <summary>
        /// Win32 message IDs handled in WndProc; WM_DISPLAYCHANGE is also posted by this window to
        /// itself to replay a resize that was deferred while minimized.
        /// </summary>
        private const int WM_DISPLAYCHANGE = 0x007E;
        private const int WM_SETTINGCHANGE = 0x001A;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int WM_POWERBROADCAST = 0x0218;
        private const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// wParam values of WM_POWERBROADCAST that are treated like a user switch: suspend, standby
        /// and the two resume notifications.
        /// </summary>
        private const int PBT_APMRESUMEAUTOMATIC = 0x0012;
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMSTANDBY = 0x0005;
        private const int PBT_APMRESUMECRITICAL = 0x0006;
        /// <summary>
        /// MonitorFromRect flag that returns the monitor closest to the rectangle even when the
        /// window is entirely off-screen.
        /// </summary>
        private const int MONITOR_DEFAULTTONEAREST = 2;

        #endregion system define

        #region ctor

        public MainWindow()
        {
            // Named elements from the XAML exist only after InitializeComponent, so every handler
            // below has to be attached after this call.
            InitializeComponent();
            borderHeader.MouseLeftButtonDown += borderHeader_MouseLeftButtonDown;
            // Each list box has a companion text element that is shown only while its list is
            // hidden, so exactly one of each pair is visible at a time.
            settinglistbox.IsVisibleChanged += (sender, args) =>
            {
                txtSetting.Visibility = settinglistbox.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            };

            browseListbox.IsVisibleChanged += (sender, args) =>
            {
                txtBrowse.Visibility = browseListbox.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            };

            fingerListbox.IsVisibleChanged += (sender, args) =>
            {
                txtFinger.Visibility = fingerListbox.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            };

            enrollListbox.Loaded += (sender, args) =>
            {
                enrollListbox.Focus();
            };

            // Device notifications need the window handle, which exists only after the window is
            // shown, so registration waits for Loaded rather than running in the constructor.
            Loaded += (sender, args) =>
            {
                RegisterHidNotification();
                enrollListbox.Focus();

                enrollListbox.SelectedIndex = 0;
            };

            OnListBoxKeyDown();

            // Up or Shift+Tab from the help control returns to the bottom of the list chain: the
            // settings list when it is visible, otherwise the import list, with its first item
            // selected.
            help.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Up || (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift))
                {
                    if (settinglistbox.Visibility == Visibility.Visible)
                    {
                        settinglistbox.SelectedIndex = 0;
                        settinglistbox.Focus();
                    }
                    else
                    {
                        importlistbox.SelectedIndex = 0;
                        importlistbox.Focus();
                    }
                }
            };

            // These are static events, so they keep this window referenced until OnClosing
            // detaches them.
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            // Maximizing is undone at once so the window keeps the size computed for the monitor;
            // every state change, including restore from minimized, recenters the window.
            this.StateChanged += (sender, args) =>
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                UpdateWindowsPosition();
            };
            // Returns focus to the first list box that still holds a selection, checked in the
            // order enroll, browse, finger, import, settings; if none has a selection, focus is
            // left where it is.
            MainWindowViewModel.Instance.CloseOnTabEvent += () => { if (enrollListbox.SelectedIndex >= 0) { enrollListbox.Focus(); return; } if (browseListbox.SelectedIndex >= 0) { browseListbox.Focus(); return; } if (fingerListbox.SelectedIndex >= 0) { fingerListbox.Focus(); return; } if (importlistbox.SelectedIndex >= 0) { importlistbox.Focus(); return; } if (settinglistbox.SelectedIndex >= 0) { settinglistbox.Focus(); return; } };
            // Runs before the window is shown, so the monitor lookup uses the Left, Top, Width and
            // Height values set in XAML.
            InitWindowsPosition();
        }

        /// <summary>
        /// Links the list boxes into a vertical chain, enroll, browse, finger, import, settings,
        /// wrapping from settings back to enroll. Leaving a list clears its selection (index -1)
        /// and the target list gets focus with item 0 selected, so only one list shows a selection.
        /// Hidden lists are skipped by checking Visibility. Tab in any list jumps to the help
        /// control and is marked handled so WPF's own tab navigation does not also move focus.
        /// </summary>
        private void OnListBoxKeyDown()
        {
            enrollListbox.PreviewKeyDown += (sender, e) =>
            {
                // Down from enroll goes to the first visible of browse or finger, else straight to
                // import, which is assumed visible.
                if (e.Key == Key.Down)
                {
                    enrollListbox.SelectedIndex = -1;
                    if (browseListbox.Visibility == Visibility.Visible)
                    {
                        browseListbox.Focus();
                        browseListbox.SelectedIndex = 0;
                    }
                    else if (fingerListbox.Visibility == Visibility.Visible)
                    {
                        fingerListbox.Focus();
                        fingerListbox.SelectedIndex = 0;
                    }
                    else
                    {
                        importlistbox.Focus();
                        importlistbox.SelectedIndex = 0;
                    }
                }
                else if (e.Key == Key.Tab)
                {
                    help.Focus();
                    e.Handled = true;
                }
            };
            browseListbox.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)
                {
                    browseListbox.SelectedIndex = -1;
                    if (fingerListbox.Visibility == Visibility.Visible)
                    {
                        fingerListbox.Focus();
                        fingerListbox.SelectedIndex = 0;
                    }
                    else
                    {
                        importlistbox.Focus();
                        importlistbox.SelectedIndex = 0;
                    }
                }
                else if (e.Key == Key.Tab)
                {
                    help.Focus();
                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    browseListbox.SelectedIndex = -1;
                    enrollListbox.Focus();
                    enrollListbox.SelectedIndex = 0;
                }
            };
            // Down from finger always goes to import; Up goes to browse or enroll, whichever is
            // visible first.
            fingerListbox.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)
                {
                    fingerListbox.SelectedIndex = -1;
                    importlistbox.Focus();
                    importlistbox.SelectedIndex = 0;
                }
                else if (e.Key == Key.Tab)
                {
                    e.Handled = true;
                    help.Focus();
                }
                else if (e.Key == Key.Up)
                {
                    fingerListbox.SelectedIndex = -1;
                    if (browseListbox.Visibility == Visibility.Visible)
                    {
                        browseListbox.Focus();
                        browseListbox.SelectedIndex = 0;
                    }
                    else if (enrollListbox.Visibility == Visibility.Visible)
                    {
                        enrollListbox.Focus();
                        enrollListbox.SelectedIndex = 0;
                    }
                }
            };
            // Down from import goes to settings if visible, else wraps to enroll; Up walks back
            // through finger, browse, then enroll.
            importlistbox.PreviewKeyDown += (sender, e) =>
             {
                 if (e.Key == Key.Down)
                 {
                     importlistbox.SelectedIndex = -1;
                     if (settinglistbox.Visibility == Visibility.Visible)
                     {
                         settinglistbox.Focus();
                         settinglistbox.SelectedIndex = 0;
                     }
                     else if (enrollListbox.Visibility == Visibility.Visible)
                     {
                         enrollListbox.Focus();
                         enrollListbox.SelectedIndex = 0;
                     }
                 }
                 else if (e.Key == Key.Tab)
                 {
                     e.Handled = true;
                     help.Focus();
                 }
                 else if (e.Key == Key.Up)
                 {
                     importlistbox.SelectedIndex = -1;
                     if (fingerListbox.Visibility == Visibility.Visible)
                     {
                         fingerListbox.Focus();
                         fingerListbox.SelectedIndex = 0;
                     }
                     else if (browseListbox.Visibility == Visibility.Visible)
                     {
                         browseListbox.Focus();
                         browseListbox.SelectedIndex = 0;
                     }
                     else
                     {
                         enrollListbox.Focus();
                         enrollListbox.SelectedIndex = 0;
                     }
                 }
             };
            // Down from settings wraps to enroll and is marked handled; Up goes back to import
            // only when import is visible.
            settinglistbox.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)
                {
                    settinglistbox.SelectedIndex = -1;
                    if (enrollListbox.Visibility == Visibility.Visible)
                    {
                        enrollListbox.Focus();
                        enrollListbox.SelectedIndex = 0;
                    }
                    e.Handled = true;
                }
                else if (e.Key == Key.Tab)
                {
                    e.Handled = true;
                    help.Focus();
                }
                else if (e.Key == Key.Up)
                {
                    settinglistbox.SelectedIndex = -1;
                    if (importlistbox.Visibility == Visibility.Visible)
                    {
                        importlistbox.Focus();
                        importlistbox.SelectedIndex = 0;
                    }
                }
            };
        }

        #endregion ctor

        #region system message

        /// <summary>
        /// A session switch is handled like a power event: it sets the same app flag and lets the
        /// view model react through OnUserSwitch.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            LogHelper.Write("SystemEvents_SessionSwitch:Occurs when the currently logged-in user has changed.");
            App.IsReceivePowerMessage = true;
            MainWindowViewModel.Instance.OnUserSwitch();
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Raising the width by one and lowering it again leaves the size unchanged but makes
            // WPF process two size changes, so layout is redone for the new display settings.
            this.Width += 1;
            this.Width -= 1;
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            // If another handler has already cancelled the logoff or shutdown, the app keeps
            // running and does nothing here.
            if (e.Cancel)
            {
                return;
            }
            LogHelper.Write("SystemEvents_SessionEnding:System shutdown or log off");
            // isCallShutDown makes shutdown happen once across this handler, the logon dialog
            // result and the exit message, and from then on WndProc ignores all messages.
            if (!isCallShutDown)
            {
                isCallShutDown = true;
                App.Current.Shutdown();
            }
        }

        #endregion system message

        #region event handle

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void borderHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, which holds inside MouseLeftButtonDown;
            // marking the event handled stops it bubbling to parent elements.
            DragMove();
            e.Handled = true;
        }

        #endregion event handle

        #region const

        private HwndSource hwndSource;
        /// <summary>
        /// Ratio of physical pixels to WPF device-independent units, for example 144 DPI / 96 =
        /// 1.5; it is public and static, so any code can read the value last computed here.
        /// </summary>
        public static double dDpi;
        /// <summary>
        /// Set when a setting change arrives while the window is minimized, so the next system
        /// command can replay the resize.
        /// </summary>
        private bool settingHasChanged = false;
        private bool isCallShutDown;

        #endregion const

        #region process message

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The HWND exists from this point on, so this is the earliest place where the message
            // hook can be attached.
            hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (hwndSource != null)
            {
                hwndSource.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero in every case; handled is set only for the display and setting
        /// messages and the app's own display-size message, so all other messages still reach WPF's
        /// default processing. Only the app's activate message sets needActive, and activation runs
        /// after the switch so it follows any work done in a case.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msgType, IntPtr winParam, IntPtr ptrParam, ref bool handled)
        {
            var needActive = false;
            if (isCallShutDown)
            {
                return IntPtr.Zero;
            }
            switch (msgType)
            {
                case WM_DISPLAYCHANGE:
                    LogHelper.Write("Reveive message  WM_DISPLAYCHANGE");
                    needActive = false;
                    // The resize is posted rather than run here. It then happens after this
                    // message returns, through the NORROLIO_DISPLAYSIZECHANGE case.
                    App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, NORROLIOMessageDefine.NORROLIO_DISPLAYSIZECHANGE, IntPtr.Zero, IntPtr.Zero);
                    handled = true;
                    break;

                case WM_SETTINGCHANGE:
                    LogHelper.Write("Reveive message  WM_SETTINGCHANGE");
                    needActive = false;
                    // Any setting change triggers the same deferred resize as a display change.
                    App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, NORROLIOMessageDefine.NORROLIO_DISPLAYSIZECHANGE, IntPtr.Zero, IntPtr.Zero);
                    if (WindowState == WindowState.Minimized)
                    {
                        settingHasChanged = true;
                    }
                    handled = true;
                    break;

                // A system command, such as restoring from minimized, replays a setting change
                // that arrived while the window was minimized by posting WM_DISPLAYCHANGE to this
                // window, which in turn posts the resize message. The flag is cleared on every
                // system command, so the replay happens once.
                case WM_SYSCOMMAND:
                    needActive = false;
                    if (settingHasChanged)
                    {
                        LogHelper.Write("Reveive message  WM_SYSCOMMAND");
                        App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, WM_DISPLAYCHANGE, IntPtr.Zero, IntPtr.Zero);
                    }

                    settingHasChanged = false;
                    break;

                case NORROLIOMessageDefine.NORROLIO_ACTIVEWINDOW:
                    needActive = true;
                    break;

                case NORROLIOMessageDefine.NORROLIO_DISPLAYSIZECHANGE:
                    // The deferred resize posted by the display and setting cases runs here,
                    // outside the handling of the original system message.
                    UpdateWindowsPosition();
                    handled = true;
                    break;

                case WM_POWERBROADCAST:

                    LogHelper.Write(String.Format("System  Msg:0x218  {0}  {1}", msgType.ToString(), ((int)winParam).ToString()));
                    // Only these four power notifications reach OnUserSwitch; any other wParam is
                    // logged and ignored.
                    if ((int)winParam == PBT_APMRESUMEAUTOMATIC || (int)winParam == PBT_APMSUSPEND
                        || (int)winParam == PBT_APMSTANDBY || (int)winParam == PBT_APMRESUMECRITICAL)
                    {
                        App.IsReceivePowerMessage = true;
                        MainWindowViewModel.Instance.OnUserSwitch();
                    }
                    break;

                case NORROLIOMessageDefine.NORROLIO_SHOWLOGON:
                    LogHelper.WriteWithMethod("ShowFingerLogon");
                    // ShowDialog blocks inside the message hook until the logon dialog closes. A
                    // null IsVerifySuccess means the dialog closed with no verdict, and the app
                    // shuts down; any true or false result resets the sub views and continues.
                    var viewModel = new FingerLogonViewModel();
                    MainWindowViewModel.Instance.MainWindowViewManager.ShowDialog<FingerLogonControl>(this.DataContext, viewModel);
                    if (!viewModel.IsVerifySuccess.HasValue)
                    {
                        if (!isCallShutDown)
                        {
                            isCallShutDown = true;
                            System.Windows.Application.Current.Shutdown();
                        }
                        return IntPtr.Zero;
                    }
                    App.ResetSubView();
                    break;

                case NORROLIOMessageDefine.NORROLIO_ENROLLEND:
                    // OnEnrollEnd shows its own modal dialogs; messages handled while they are
                    // open, such as device arrival, can change the sensorDeviceChanged flag it
                    // reads afterwards.
                    OnEnrollEnd();
                    break;

                case NORROLIOMessageDefine.NORROLIO_TOOLEFT:
                    // Enrollment feedback messages each show a different image brush from the
                    // application resources in the enroll image view.
                    EnrollShowImageViewModel.ShowImageView((ImageBrush)Application.Current.TryFindResource("TooLeftBrush"));
                    break;

                case NORROLIOMessageDefine.NORROLIO_TOORIGHT:
                    EnrollShowImageViewModel.ShowImageView((ImageBrush)Application.Current.TryFindResource("TooRightBrush"));
                    break;

                case NORROLIOMessageDefine.NORROLIO_TOOSHORT:
                    EnrollShowImageViewModel.ShowImageView((ImageBrush)Application.Current.TryFindResource("TooShortBrush"));
                    break;

                case NORROLIOMessageDefine.NORROLIO_SAVEENROLLEDFIRST:
                    EnrollShowImageViewModel.ShowImageView((ImageBrush)Application.Current.TryFindResource("UnKnowtBrush"));
                    break;

                case WM_DEVICECHANGE:

                    // Any arrival, HID or not, sets sensorDeviceChanged after the recovery
                    // attempt, so an enrollment result pending in OnEnrollEnd is discarded.
                    // Removal is only logged.
                    if (winParam.ToInt32() == USBDeviceHelper.DBT_DEVICEARRIVAL)
                    {
                        LogHelper.Write("Receive device arrival message.");
                        OnNORROLIODeviceChanged(ptrParam);
                        sensorDeviceChanged = true;

                    }
                    else if (winParam.ToInt32() == USBDeviceHelper.DBT_DEVICEREMOVECOMPLETE)
                    {
                        LogHelper.Write("Receive device remove message.");
                    }
                    break;

                case NORROLIOMessageDefine.NORROLIO_EXIT:
                    LogHelper.WriteWithMethod("NORROLIO EXITED");
                    if (!isCallShutDown)
                    {
                        isCallShutDown = true;
                        // Environment.Exit ends the process directly, without going through the
                        // close confirmation in OnClosing.
                        Environment.Exit(0);//关闭应用程序
                        LogHelper.WriteWithMethod($"App.Current.MainWindow: {App.Current.MainWindow}");
                    }
                    LogHelper.WriteWithMethod("App.Current.Shutdown");
                    break;

                default:
                    // The bounds are exclusive, so only IDs strictly between the app's start and
                    // end markers are logged as unhandled; other unknown messages pass silently.
                    if (msgType > NORROLIOMessageDefine.NORROLIO_START && msgType < NORROLIOMessageDefine.NORROLIO_END)
                    {
                        LogHelper.Write("Unhandled message:" + msgType.ToString());
                    }
                    break;
            }
            if (needActive)
            {
                ActivateWindow();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// [en] App.NORROLIOCom.SetFingerCredential, Need to renew password, 0x8004028A
        /// [ch] App.NORROLIOCom.SetFingerCredential，需要重新输入密码, 0x8004028A
        /// </summary>
        private bool ResetCredentialPassword()
        {
            // Returns true only when the password dialog closes with OK; cancel or closing it
            // (null) gives false, which ends the credential retry loop in OnEnrollEnd.
            var dialog = new CredentialPassword();
            bool? bRtn = dialog.ShowDialog();
            if (bRtn == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs when enrollment finishes and asks the user whether to save. The flag is cleared
        /// before the modal question because a sensor arrival during the dialog sets it again; a
        /// Yes after such an arrival is turned into a "Session reset" error instead of a commit. On
        /// Yes the template is committed with 1, the default credential is set, the finger list and
        /// count are updated and the flow returns to step two. On No, or a closed dialog, with no
        /// device change, the commit is made with 0 and step five is shown again for the same
        /// finger.
        /// </summary>
        private void OnEnrollEnd()
        {
            sensorDeviceChanged = false;
            var result = NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_FINGERDLG_SUCCESS"), Common.MessageType.YesNoType, Common.IconType.QuestImageTemplate);
            if (result.HasValue && result.Value)
            {
                if (sensorDeviceChanged)
                {
                    // "Session reset" matches neither suffix in CommitEnrollErrorShow, so the user
                    // sees the generic save-failed message and is sent back to step two.
                    CommitEnrollErrorShow("Session reset");
                    return;
                }
                try
                {
                    App.NORROLIOCom.commitEnroll(1);
                    NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_MES_SAVEOK_TEXT"), Common.MessageType.OKType, Common.IconType.InformationImageTemplate);
                }
                catch (Exception ex)
                {
                    CommitEnrollErrorShow(ex.Message);
                    LogHelper.WriteException(ex);
                    return;
                }

                // 设置默认凭据
                try
                {
                    // The loop repeats only for the not-matched code and only while the user
                    // confirms a new password; any other code, success included, runs the body
                    // once. Error codes show a message but do not undo the commit made above.
                    bool repeat = true;
                    while (repeat)
                    {
                        int iRetValue = App.NORROLIOCom.SetFingerCredential();
                        repeat = false;
                        switch (iRetValue)
                        {
                            case COMResult.INT32_COMMON_ERROR_ACCESS_DENIED:
                                NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_STRING_CREDACCESSDENIED"), Common.MessageType.OKType, Common.IconType.ErrorImageTemplate);
                                break;
                            case COMResult.INT32_COMMON_ERROR_INVALID_PARAM:
                            case COMResult.INT32_COMMON_FAIL:
                                NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_STRING_FALSESAVECRED"), Common.MessageType.OKType, Common.IconType.ErrorImageTemplate);
                                break;
                            case COMResult.INT32_COMMON_ERROR_DISABLE_SETTING:
                                NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_STRING_CREDDISABLE"), Common.MessageType.OKType, Common.IconType.ErrorImageTemplate);
                                break;
                            case COMResult.INT32_COMMON_FP_NOT_MATCHED: // need to renew password.
                                repeat = ResetCredentialPassword();
                                break;
                            default:
                                repeat = false;
                                break;
                        }
                    }
                }
                catch
                {
                    NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_STRING_FALSESAVECRED"), Common.MessageType.OKType, Common.IconType.ErrorImageTemplate);
                }
                //手指编号
                var lastControl = MainWindowViewModel.Instance.RightContentObject as EnrollFifthControl;
                if (lastControl != null)
                {
                    var viewModel = lastControl.DataContext as EnrollFifthViewModel;
                    var fpStatus = FingerDataAccess.Instance.FingerList.FirstOrDefault(p => p.FingerprintID == viewModel.SelectFingerID);
                    if (fpStatus != null)
                    {
                        fpStatus.IsHasRecord = true;
                    }
                    FingerDataAccess.Instance.CurrentFingerCount = FingerDataAccess.Instance.CurrentFingerCount + 1;
                }
                MainWindowViewModel.Instance.SetItemIsEnabled();
                // A count of exactly one means this was the first enrolled finger, and the
                // recommendation message is shown once at that point.
                if (FingerDataAccess.Instance.FingerList.Count(p => p.IsHasRecord == true) == 1)
                {
                    NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_RECOMMAND"), Common.MessageType.OKType, Common.IconType.WarningImageTemplate);
                }
                MainWindowViewModel.Instance.RightContentObject = new EnrollSecondControl { DataContext = new EnrollSecondViewModel(String.Empty) };
            }
            else if (!sensorDeviceChanged)
            {
                try
                {
                    App.NORROLIOCom.commitEnroll(0);
                }
                catch (Exception ex)
                {
                    CommitEnrollErrorShow(ex.Message);
                    LogHelper.WriteException(ex);
                    return;
                }
                MainWindowViewModel.Instance.ShowPage(new EnrollFifthControl { DataContext = new EnrollFifthViewModel(FingerDataAccess.Instance.SelectFingerPrintID.ToString()) });
            }
        }
        bool sensorDeviceChanged = false;
        private double LastDisplayX;
        private double LastDisplayY;

        /// <summary>
        /// Reads the device broadcast that lParam points to and ignores anything whose interface
        /// class is not the HID class; the notification is registered for all interface classes, so
        /// this filter is required. A marshaling failure is logged and the class check still runs
        /// on the struct. Session recovery runs only when AsynCallBack.Instance.Sender is set, and
        /// after it the right pane is refreshed so the user is led to the next step. Exceptions are
        /// logged and never leave this method.
        /// </summary>
        private void OnNORROLIODeviceChanged(IntPtr ptrParam)
        {
            try
            {
                USBDeviceHelper.DEV_BROADCAST_DEVICEINTERFACE structDev = new USBDeviceHelper.DEV_BROADCAST_DEVICEINTERFACE();
                if (ptrParam != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.PtrToStructure(ptrParam, structDev);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex, "OnNORROLIODeviceChanged : Marshal.PtrToStructure(ptrParam, structDev)");
                    }
                }
                if (structDev.dbcc_classguid != USBDeviceHelper.GUID_DEVINTERFACE_HID)
                {
                    LogHelper.Write("Not fingerprint device, ignore.");
                    return;
                }
                try
                {
                    if (AsynCallBack.Instance.Sender != null)
                    {
                        LogHelper.WriteWithMethod("Try to recovery NORROLIO session caused by ESD or sensor device change.");
                        // try recovery session
                        App.NORROLIOCom.EsdRecovery(TFPUWBFClientLib.OpenSessionCode.CLIENT_ID_ENROLL);
                        LogHelper.WriteWithMethod("Recovery NORROLIO session succeeded.");
                        MainWindowViewModel.Instance.RefreshRightContent();//Guiding user to next step
                    }
                }
                catch (Exception exp)
                {
                    LogHelper.WriteException(exp, "App.NORROLIOCom.EsdRecovery(TFPUWBFClientLib.OpenSessionCode.CLIENT_ID_ENROLL)");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "OnNORROLIODeviceChanged");
            }
        }

        private IntPtr devNotificationHandle;

        /// <summary>
        /// UnRegisterHidNotification
        /// </summary>
        private void UnRegisterHidNotification()
        {
            USBDeviceHelper.UnregisterDeviceNotification(devNotificationHandle);
        }

        /// <summary>
        /// RegisterHidNotification
        /// </summary>
        private void RegisterHidNotification()
        {
            // Builds the notification filter. dbcc_size must hold the marshaled size of the
            // struct, and the struct is copied into unmanaged memory because
            // RegisterDeviceNotification takes a pointer.
            USBDeviceHelper.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDevInterface = new USBDeviceHelper.DEV_BROADCAST_DEVICEINTERFACE();
            int size = Marshal.SizeOf(devBroadcastDevInterface);
            devBroadcastDevInterface.dbcc_size = size;
            devBroadcastDevInterface.dbcc_devicetype = USBDeviceHelper.DBT_DEVTYP_DEVICEINTERFACE;
            devBroadcastDevInterface.dbcc_reserved = 0;
            devBroadcastDevInterface.dbcc_classguid = USBDeviceHelper.GUID_DEVINTERFACE_HID;
            devBroadcastDevInterface.dbcc_name = 0;
            IntPtr devBroadcastDevInterfaceBuffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(devBroadcastDevInterface, devBroadcastDevInterfaceBuffer, true);

            // With DEVICE_NOTIFY_ALL_INTERFACE_CLASSES the class GUID in the filter is not used to
            // limit notifications, which is why OnNORROLIODeviceChanged checks the GUID itself.
            // The buffer is needed only during the call and is freed right after it.
            devNotificationHandle = USBDeviceHelper.RegisterDeviceNotification(App.NORROLIOMainWindowHandle, devBroadcastDevInterfaceBuffer, USBDeviceHelper.DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            Marshal.FreeHGlobal(devBroadcastDevInterfaceBuffer);

            // A failed registration is only logged; the window keeps running without
            // device-arrival messages.
            if (devNotificationHandle == IntPtr.Zero)
            {
                LogHelper.Write("RegisterHidNotification is 0, USB listen regist  failed");
            }
        }

        /// <summary>
        /// Maps a commit error text to a localized message by its ending: database full, duplicate
        /// template, or a generic save failure. Afterwards the user is always sent to step two to
        /// scan again. An empty or null message returns at once, with no dialog and no page change.
        /// Any exception, such as a missing resource, is logged and swallowed.
        /// </summary>
        private void CommitEnrollErrorShow(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }
                string strMessage = string.Empty;
                if (message.EndsWith(COMResult.WINBIO_E_DATABASE_FULL))
                {
                    strMessage = Application.Current.TryFindResource("IDS_NOSLOT").ToString();
                }
                else if (message.EndsWith(COMResult.WINBIO_E_DUPLICATE_TEMPLATE))
                {
                    strMessage = Application.Current.TryFindResource("IDS_ENROLLAPP_DEVICEBADTITEL").ToString();
                }
                else
                {
                    strMessage = Application.Current.TryFindResource("IDS_FPSAVEFAILED").ToString();
                }
                NORROLIOMessageBoxViewModel.ShowMessage(strMessage, Common.MessageType.OKType, Common.IconType.ErrorImageTemplate);
                // go step 2 to scan again
                var control = new EnrollSecondControl { DataContext = new EnrollSecondViewModel(String.Empty) };
                MainWindowViewModel.Instance.ShowPage(control);
            }
            catch (Exception e)
            {
                Common.LogHelper.WriteException(e);
            }
        }

        /// <summary>
        /// Restores a minimized window first, because activating it while minimized would leave it
        /// hidden on the taskbar.
        /// </summary>
        private void ActivateWindow()
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                WindowState = System.Windows.WindowState.Normal;
            }
            this.Activate();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // If the view model's confirmation returns false the close is cancelled and nothing is
            // torn down; otherwise device notification and the static system events are released
            // before the base close runs.
            e.Cancel = !MainWindowViewModel.Instance.ShowCloseConfirm();
            if (e.Cancel)
            {
                return;
            }
            UnRegisterHidNotification();
            SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            base.OnClosing(e);
        }

        #endregion process message

        #region Override

        /// <summary>
        /// 获取显示器DPI
        /// </summary>
        private int GetDeviceDPI()
        {
            // Marks the process DPI aware first so that GetDeviceCaps reports the real screen DPI
            // rather than a scaled value. The screen DC is released after reading; any exception
            // yields 0.
            App.SafeNativeMethods.SetProcessDPIAware();
            try
            {
                IntPtr hdc = App.SafeNativeMethods.GetDC(IntPtr.Zero);    //得到屏幕的DC,即全屏幕的句柄
                int dpi = App.SafeNativeMethods.GetDeviceCaps(hdc, LOGPIXELSX);   //屏幕水平方向DPI
                App.SafeNativeMethods.ReleaseDC(IntPtr.Zero, hdc);
                return dpi;
            }
            catch (System.Exception e)
            {
                LogHelper.WriteException(e);
                return 0;
            }
        }

        /// <summary>
        /// init windows size
        /// </summary>
        private void InitWindowsPosition()
        {
            // Sizes the window for the work area of the nearest monitor and centers it there. The
            // DPI factor is clamped to at least 1, so a 0 from GetDeviceDPI gives 1. If the window
            // or the view box maximum, scaled by dDpi, does not fit, the size becomes work area /
            // dDpi - 40; otherwise the view box maximum is used. Example: work area 1366 px, dDpi
            // 1.5, MaxWidth 1000: 1500 > 1366, so width = 1366 / 1.5 - 40 ≈ 870.7.
            int nMonitorWidth = 0;
            int nMonitorHeight = 0;

            dDpi = GetDeviceDPI() / 96f;
            dDpi = dDpi < 1 ? 1 : dDpi;

            App.RECT windowRect = new App.RECT
            {
                left = (int)this.Left,
                right = (int)(this.Left + this.Width),
                top = (int)this.Top,
                bottom = (int)(this.Top + this.Height)
            };

            App.MONITORINFO monitorInfo = new App.MONITORINFO();

            try
            {
                IntPtr monitorHandle = App.MonitorFromRect(ref windowRect, MONITOR_DEFAULTTONEAREST);
                monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
                App.GetMonitorInfo(monitorHandle, ref monitorInfo);

                nMonitorWidth = monitorInfo.rcWork.right - monitorInfo.rcWork.left;
                nMonitorHeight = monitorInfo.rcWork.bottom - monitorInfo.rcWork.top;

                LogHelper.Write("Current Work Area: {0}*{1}", nMonitorWidth, nMonitorHeight);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

            // Stores the work area so that UpdateWindowsPosition resizes only when a later work
            // area differs from this one.
            if ((nMonitorWidth != this.LastDisplayX) || (nMonitorHeight != this.LastDisplayY))
            {
                this.LastDisplayX = nMonitorWidth;
                this.LastDisplayY = nMonitorHeight;
            }

            var widthExceed = this.Width * dDpi > nMonitorWidth;
            // The chained assignment gives MinWidth, Width and the view box the same value, so the
            // user cannot shrink the window below the computed size.
            this.MinWidth = this.Width = this.viewBox.MinWidth = this.viewBox.Width = widthExceed || this.viewBox.MaxWidth * dDpi > nMonitorWidth ? nMonitorWidth / dDpi - 40 : this.viewBox.MaxWidth;
            var heightExceed = this.Height * dDpi > nMonitorHeight;
            this.MinHeight = Height = this.viewBox.MinHeight = this.viewBox.Height = heightExceed || this.viewBox.MaxHeight * dDpi > nMonitorHeight ? nMonitorHeight / dDpi - 40 : this.viewBox.MaxHeight;

            // Centers within the work area in device-independent units; with the numbers above,
            // Left = (910.7 - 870.7) / 2 + rcWork.left / 1.5 = 20 + rcWork.left / 1.5.
            this.Left = ((nMonitorWidth / dDpi - this.Width) / 2) + monitorInfo.rcWork.left / dDpi;
            this.Top = ((nMonitorHeight / dDpi - this.Height) / 2) + monitorInfo.rcWork.top / dDpi;
            LogHelper.Write("Set Windows position: {0}*{1}", Left, Top);
        }

        /// <summary>
        /// update windows size
        /// </summary>
        private void UpdateWindow()
        {
            int nWidth;
            int nHeight;
            App.DEVMODE devmode = new App.DEVMODE();

            App.SafeNativeMethods.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref devmode);

            // Here the factor is the screen's pixel width divided by WPF's work-area width in
            // device-independent units, for example 1920 / 1280 = 1.5. When the window is larger
            // than the screen on an axis it is pinned to 0 on that axis instead of being centered.
            dDpi = (1.0 * devmode.dmPelsWidth / System.Windows.SystemParameters.WorkArea.Width);

            nWidth = devmode.dmPelsWidth;
            nHeight = devmode.dmPelsHeight;

            var widthExceed = this.Width * dDpi > nWidth;
            var heightExceed = this.Height * dDpi > nHeight;

            this.Left = widthExceed ? 0 : (nWidth / dDpi - this.Width) / 2;
            this.Top = heightExceed ? 0 : (nHeight / dDpi - this.Height) / 2;
        }

        /// <summary>
        /// Recomputes size and position after a display change or a window state change. The
        /// current display mode gives a fallback size if the monitor query throws; a minimized
        /// window is left alone. Size is recomputed only when the work area differs from the last
        /// one seen, using the dDpi from InitWindowsPosition. Every other open window is then
        /// centered over this one, and this window is centered on the work area of its nearest
        /// monitor.
        /// </summary>
        private void UpdateWindowsPosition()
        {
            int nMonitorWidth;
            int nMonitorHeight;
            App.DEVMODE devmode = new App.DEVMODE();

            App.SafeNativeMethods.EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref devmode);
            nMonitorWidth = devmode.dmPelsWidth;
            nMonitorHeight = devmode.dmPelsHeight;

            if (WindowState == WindowState.Minimized)
            {
                return;
            }

            //计算窗体移动到那个屏幕
            App.RECT windowRect = new App.RECT();
            App.MONITORINFO monitorInfo = new App.MONITORINFO();

            windowRect.left = (int)this.Left;
            windowRect.right = (int)(this.Left + this.Width);
            windowRect.top = (int)this.Top;
            windowRect.bottom = (int)(this.Top + this.Height);

            try
            {
                IntPtr monitorHandle = App.MonitorFromRect(ref windowRect, MONITOR_DEFAULTTONEAREST);
                monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
                App.GetMonitorInfo(monitorHandle, ref monitorInfo);

                nMonitorWidth = monitorInfo.rcWork.right - monitorInfo.rcWork.left;
                nMonitorHeight = monitorInfo.rcWork.bottom - monitorInfo.rcWork.top;

                LogHelper.Write("Current Work Area: {0}*{1}", nMonitorWidth, nMonitorHeight);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

            if ((nMonitorWidth != this.LastDisplayX) || (nMonitorHeight != this.LastDisplayY))
            {
                this.LastDisplayX = nMonitorWidth;
                this.LastDisplayY = nMonitorHeight;
                var widthExceed = this.Width * dDpi > nMonitorWidth;
                this.MinWidth = this.Width = this.viewBox.MinWidth = this.viewBox.Width = widthExceed || this.viewBox.MaxWidth * dDpi > nMonitorWidth ? nMonitorWidth / dDpi - 40 : this.viewBox.MaxWidth;
                var heightExceed = this.Height * dDpi > nMonitorHeight;
                this.MinHeight = this.Height = this.viewBox.MinHeight = this.viewBox.Height = heightExceed || this.viewBox.MaxHeight * dDpi > nMonitorHeight ? nMonitorHeight / dDpi - 40 : this.viewBox.MaxHeight;
            }

            foreach (var item in Application.Current.Windows)
            {
                var window = item as Window;
                if (window != null && !(window is MainWindow))
                {
                    double offsetX = (Width - window.Width) / 2;
                    window.Left = Left + offsetX;
                    double offsetY = (Height - window.Height) / 2;
                    window.Top = Top + offsetY;
                    // Nudging MaxWidth and Width up by one and back leaves the size unchanged but
                    // makes WPF redo layout for each child window; MaxWidth is raised first so
                    // that Width + 1 is not clamped.
                    window.MaxWidth += 1;
                    window.Width += 1;
                    window.Width -= 1;
                    window.MaxWidth -= 1;
                }
            }

            // Same nudge for this window, before the centering below uses its final Width.
            this.MaxWidth += 1;
            this.Width += 1;
            this.Width -= 1;
            this.MaxWidth -= 1;
            this.Left = ((nMonitorWidth / dDpi - this.Width) / 2) + monitorInfo.rcWork.left / dDpi;
            this.Top = ((nMonitorHeight / dDpi - this.Height) / 2) + monitorInfo.rcWork.top / dDpi;

            LogHelper.Write("Set Windows position: {0}*{1}", Left, Top);
        }

        #endregion Override

        #region bing help

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter from the binding is passed straight to the view model's help
            // command.
            MainWindowViewModel.Instance.HelpCommand.Execute(e.Parameter);
        }

        #endregion bing help
    }
}
