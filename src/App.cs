/*
 * Starts and shuts down a WPF fingerprint-enrollment client and shares its COM objects with the
 * rest of the program through static, lazily created properties. OnStartup loads the language
 * resources, reads the first command-line argument and may wait on an administrator mutex. It then
 * reads the interactive user through WMI and claims a named single-instance mutex. If another
 * instance holds that mutex, the other instance's window is brought forward and sent an activate
 * message, and this process exits. Otherwise built-in and guest accounts are refused, a COM
 * session is opened, user data is read and the main window is shown. Every exit path ends in
 * ExitApp, which notifies the COM object and ends the process with Environment.Exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using NORROLIO.Common;
using NORROLIO.Model;
using NORROLIO.ViewModel;
using TFPUWBFClientLib;

namespace NORROLIO
{
    public partial class App : System.Windows.Application, IDisposable
    {
        /// <summary>
        /// Named single-instance mutex, created in CheckMultiInstance and owned by this process
        /// only when that call created it; Dispose releases it.
        /// </summary>
        private Mutex NORROLIOMainMutex;
        /// <summary>
        /// Replaced by InitAdminMutex or by a successful CheckMultiAdministratorInstance; until
        /// then it holds the unnamed mutex made in the constructor.
        /// </summary>
        private static Mutex NORROLIOAdministratorMutex;
        private const string MutexName = "TFPUTFPUMainAppMutex";
        private const string MutexAdminName = "Administrator_NORROLIO_Mutex_";

        private const string DefaultLangPath = @"Lang\DefaultLanuage.xaml";
        /// <summary>
        /// GetDeviceCaps index for horizontal logical pixels per inch.
        /// </summary>
        private const int LOGPIXELSX = 88;
        /// <summary>
        /// Posted to an already running instance's main window to ask it to show itself.
        /// </summary>
        private const int ShowMainWindowMsg = NORROLIOMessageDefine.NORROLIO_ACTIVEWINDOW;

        /// <summary>
        /// Zero means not computed yet; once computed it holds a percentage of 96 dpi, not a raw
        /// dpi value.
        /// </summary>
        private static int _currentDPI = 0;
        /// <summary>
        /// Replaced by LoadLanguage with the name read from the language DLL, and reset to this
        /// value when that name is empty.
        /// </summary>
        private static String _currentLanguage = "en-US";
        /// <summary>
        /// Raw first command-line argument; StartArgs exposes it in upper case.
        /// </summary>
        private static String _startArgs = string.Empty;
        private static bool _isAdministrator = false;
        private static string _currentUserName = String.Empty;
        private static string _currentDomain = string.Empty;
        /// <summary>
        /// These three COM objects are created on first access; a failed creation leaves the field
        /// null, so the next access tries again.
        /// </summary>
        private static TFPUWBFClientLib.FPEnroll _norrolioCom = null;
        private static TFPUWBFClientLib.IWindowsRelated _windowRelated = null;
        private static TFPUWBFClientLib.Setting _settingClass = null;

        //NORROLIO main window handle
        private static IntPtr _TFPUmainWindowHandle = IntPtr.Zero;


        #region Properties
        /// <summary>
        /// Caches this process's main window handle on first non-zero read; while the window does
        /// not exist yet the value stays zero and is queried again. OnStartup overwrites the cache
        /// with another instance's handle.
        /// </summary>
        public static IntPtr NORROLIOMainWindowHandle
        {
            get
            {
                if (_TFPUmainWindowHandle == IntPtr.Zero)
                {
                    _TFPUmainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                }
                return _TFPUmainWindowHandle;
            }
        }
        /// <summary>
        /// Returns null when FPEnrollClass cannot be created, after logging the error;
        /// InitComSession and ExitApp check for null before using it.
        /// </summary>
        public static TFPUWBFClientLib.IFPEnroll NORROLIOCom
        {
            get
            {
                if (_norrolioCom == null)
                {
                    try
                    {
                        _norrolioCom = new FPEnrollClass();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex);
                    }
                }
                return _norrolioCom;
            }
        }

        /// <summary>
        /// Returns an empty string when no argument was given.
        /// </summary>
        public static string StartArgs
        {
            get
            {
                if (!string.IsNullOrEmpty(_startArgs))
                {
                    return _startArgs.ToUpper();
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Same lazy pattern as NORROLIOCom: null is returned and logged on failure, and creation
        /// is retried on the next read.
        /// </summary>
        public static TFPUWBFClientLib.ISetting SettingClass
        {
            get
            {
                if (_settingClass == null)
                {
                    try
                    {
                        _settingClass = new SettingClass();

                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex);
                    }
                }
                return _settingClass;
            }

        }


        /// <summary>
        /// The first read calls GetCurrentSystemDPI, e.g. 120 dpi gives 125. If the result is 0,
        /// each later read computes it again.
        /// </summary>
        public static int CurrentDPI
        {
            get
            {
                if (_currentDPI == 0)
                {
                    GetCurrentSystemDPI();
                }
                return _currentDPI;
            }
        }
        public static string CurrentLanguage
        {
            get
            {
                return App._currentLanguage;
            }
        }

        /// <summary>
        /// Compared exactly and case-sensitively against the raw first argument in OnStartup.
        /// </summary>
        public static string RunAsAdmin
        {
            get
            {
                return "RunAsAdmin";
            }
        }

        /// <summary>
        /// First set from WMI by GetCurrentUserName, then passed by reference to the COM call in
        /// InitUserData, which may overwrite it.
        /// </summary>
        public static string CurrentUserName
        {
            get
            {
                return App._currentUserName;
            }
        }
        public static string CurrentDomain
        {
            get
            {
                return App._currentDomain;
            }
        }
        /// <summary>
        /// Set only by InitUserData, which runs after the COM session opens.
        /// </summary>
        public static bool IsAdministrator
        {
            get
            {
                return App._isAdministrator;
            }
        }
        #endregion

        /// <summary>
        /// The sub view on display, set elsewhere; IsCanShowErrorDialog inspects it and
        /// ResetSubView clears it.
        /// </summary>
        public static object SubView { get; set; }
        /// <summary>
        /// Unlike the other lazy properties there is no try here, so a failed COM creation throws
        /// to the caller.
        /// </summary>
        public static TFPUWBFClientLib.IWindowsRelated WindowRelated
        {
            get
            {
                if (_windowRelated == null)
                {
                    _windowRelated = new WindowsRelatedClass();
                }
                return App._windowRelated;
            }
        }

        /// <summary>
        /// While false, ExitApp also calls NotifyPWBank on exit.
        /// </summary>
        public static bool IsReceivePowerMessage { get; set; }
        #region Init Method
        /// <summary>
        /// Init User data(Current User Name and Domain)
        /// </summary>
        private static void InitUserData()
        {
            // Stays 0 when a COM call throws, so the account is then treated as non-administrator.
            int Administrator = 0;
            try
            {
                if (WindowRelated == null) return;
                WindowRelated.IsAdminProcess(ref Administrator);
                WindowRelated.GetCurrentUserName(ref _currentDomain, ref _currentUserName);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "InitUserData");
            }
            // Set after the try so that the flag is always assigned, including after a failure.
            _isAdministrator = Administrator == 1;
        }

        /// <summary>
        /// Asks WMI for the process with this ID and returns its owner as "Domain\User", the same
        /// form Win32_ComputerSystem uses for UserName. Returns null when no process matches and
        /// "SYSTEM" when the query or GetOwner throws.
        /// </summary>
        private static string GetProcessUserName(int pID)
        {
            string processOwnerName = null;
            // Win32_Process.Handle holds the process ID, so the query selects at most one process.
            SelectQuery sq = new SelectQuery("Select * from Win32_Process WHERE Handle=" + pID);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(sq);

            try
            {
                foreach (ManagementObject p in searcher.Get())
                {
                    ManagementBaseObject inPar = p.GetMethodParameters("GetOwner");
                    ManagementBaseObject outPar = p.InvokeMethod("GetOwner", inPar, null);

                    processOwnerName = outPar["Domain"].ToString() + "\\" + outPar["User"].ToString();
                    break;
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteException(exp, "GetProcessUserName PID parameter:" + pID);
                processOwnerName = "SYSTEM";
            }

            return processOwnerName;
        }
        /// <summary>
        /// Reads the interactive user of the machine in "Domain\User" form. A null UserName, as
        /// with no one logged on, throws inside ToString; that is logged and the previous value is
        /// kept.
        /// </summary>
        private static void GetCurrentUserName()
        {
            try
            {
                using (ManagementClass computerSystemClass = new ManagementClass("Win32_ComputerSystem"))
                {
                    ManagementObjectCollection moc = computerSystemClass.GetInstances();
                    foreach (ManagementBaseObject mo in moc)
                    {
                        _currentUserName = mo["UserName"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "GetCurrentUserName()");
            }
        }

        /// <summary>
        /// Among processes with this program's name, returns the first one that has a main window
        /// and whose WMI owner equals CurrentUserName, or null.
        /// </summary>
        public static Process GetExistCurrentProcess()
        {
            try
            {
                Process norrolioProcess = Process.GetCurrentProcess();
                Process[] localProcess = Process.GetProcessesByName(norrolioProcess.ProcessName);
                if (localProcess == null || localProcess.Length == 0)
                {
                    return null;
                }

                foreach (Process p in localProcess)
                {
                    try
                    {
                        // Ordinal, case-sensitive comparison. A process whose owner lookup fell
                        // back to "SYSTEM" matches only if CurrentUserName is that exact string.
                        if ((p.MainWindowHandle != IntPtr.Zero) && (string.Equals(GetProcessUserName(p.Id), CurrentUserName)))
                        {
                            return p;
                        }
                    }
                    catch (AccessViolationException exp)
                    {
                        LogHelper.WriteException(exp, "GetExistCurrentProcess()");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Runs before OnStartup. LogHelper.Init comes first so that every later log call has a log
        /// to write to.
        /// </summary>
        public App()
        {
            try
            {
                LogHelper.Init();
                LogHelper.Write("---------------------------------------------Program start---------------------------------------------------");
                IsReceivePowerMessage = false;
                // Unnamed and not owned, so it is not shared between processes; OnStartup or
                // InitAdminMutex may replace it with the named one.
                NORROLIOAdministratorMutex = new Mutex();
            }
            catch (COMException cex)
            {
                LogHelper.WriteException(cex, "adminMutex exception");
            }
        }
        /// <summary>
        /// ReleaseMutex works only on the thread that owns NORROLIOMainMutex, which is the case
        /// when CheckMultiInstance created it with initial ownership.
        /// </summary>
        public void Dispose()
        {
            NORROLIOMainMutex.ReleaseMutex();
        }

        /// <summary>
        /// 重置指纹驱动
        /// </summary>
        public static void ResetEnrollCom(OpenSessionCode sessionCode)
        {
            // A null NORROLIOCom or a failing reset is logged and never thrown to the caller.
            LogHelper.WriteWithMethod();
            try
            {
                NORROLIOCom.ResetBioDevice(sessionCode);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "ResetEnrollCom");
            }

        }

        /// <returns>true 内置管理员与来宾账户 false：非内置账户</returns>
        private bool IsInvalidUser()
        {
            try
            {
                if (WindowRelated.IsBuiltInAccount() == 0 && WindowRelated.IsGuestAccount() == 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "IsInvalidUser");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order matters here. Language resources load first so that the dialogs below find their
        /// strings, and the user name is read before the instance check because
        /// GetExistCurrentProcess compares owners with it. Only NullReferenceException is caught
        /// here; any other exception propagates.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                #region 加载语言文件
                LoadLanguage();
                #endregion

                #region 获取启动参数
                if (e.Args != null && e.Args.Length > 0)
                {
                    // Only the first argument is used; further arguments are ignored.
                    _startArgs = e.Args[0];
                    LogHelper.Write(string.Format("Start Args:{0}", string.IsNullOrEmpty(_startArgs) ? "null" : _startArgs));
                    if (_startArgs.Equals(RunAsAdmin))
                    {
                        try
                        {
                            // When an administrator instance's mutex exists, its opened handle
                            // replaces the field and this process waits up to one second to
                            // acquire it. The wait result is ignored, and an abandoned-mutex
                            // exception is logged by the catch below.
                            if(CheckMultiAdministratorInstance())
                            NORROLIOAdministratorMutex.WaitOne(1000);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteException(ex, "Start Exception!");
                        }
                    }
                }
                #endregion

                GetCurrentUserName();

                #region 判断是否有其他实例
                // False means another process already holds the named main mutex.
                if (!CheckMultiInstance())
                {
                    Process norrolioProcess = GetExistCurrentProcess();
                    if (norrolioProcess != null)
                    {
                        // Sets the cached handle to the other instance's window, so the
                        // NORROLIOMainWindowHandle getter returns it instead of this process's handle.
                        _TFPUmainWindowHandle = norrolioProcess.MainWindowHandle;
                        // Uses the handle set just above, so the foreground change and the message
                        // both go to the other instance.
                        SafeNativeMethods.SetForegroundWindow(NORROLIOMainWindowHandle);
                        SafeNativeMethods.PostMessage(NORROLIOMainWindowHandle, ShowMainWindowMsg, IntPtr.Zero, IntPtr.Zero);
                        LogHelper.Write(string.Format("MainWindow Handle:{0}  Message Type:{1}", NORROLIOMainWindowHandle, ShowMainWindowMsg));
                    }
                    // Exits whether or not a matching window was found; ExitApp ends the process,
                    // so the return is not reached in practice.
                    ExitApp();
                    return;
                }
                #endregion

                #region 判断当前是否为合法账户
                if (IsInvalidUser())
                {
                    LogHelper.WriteWithMethod("IsInvalidUser() start");
                    // The text comes from the dictionary merged by LoadLanguage; TryFindResource
                    // yields null if the key is missing.
                    NORROLIOMessageBoxViewModel.ShowDialog((string)Application.Current.TryFindResource("IDS_STRING_USERNOACCESS"), MessageType.OKType, IconType.ErrorImageTemplate);
                    LogHelper.WriteWithMethod("IsInvalidUser() end");


                    // Shutdown raises the exit path in OnExit, which runs ExitApp.
                    Application.Current.Shutdown();
                    return;
                }

                #endregion
                ShowWindow();
                LogHelper.Write("start completed!");
                base.OnStartup(e);
            }
            catch (NullReferenceException ex)
            {
                LogHelper.WriteException(ex, "Start Exception!");
                Application.Current.Shutdown();
            }
        }



        #region private Method
        /// <summary>
        /// The COM session must open before anything reads user data or builds the main window; on
        /// failure the app shuts down and no window is shown.
        /// </summary>
        private void ShowWindow()
        {
            MainWindowViewModel mainViewModel = MainWindowViewModel.Instance;

            #region Open ComSession
            if (!InitComSession())
            {
                Application.Current.Shutdown();
                return;
            }
            #endregion

            InitUserData();

            mainViewModel.LoadComData();
            mainViewModel.ShowFirstPage();
            mainViewModel.MainWindowViewManager.ShowView<MainWindow>(mainViewModel);

        }



        /// <summary>
        /// Returns false either when the FPEnroll COM object cannot be created or when OpenSession
        /// throws; both cases show the device error dialog first.
        /// </summary>
        private bool InitComSession()
        {
            try
            {
                if (NORROLIOCom == null)
                {
                    LogHelper.Write("NORROLIOCom==null");
                    ShowErrorDialog();
                    return false;
                }
                NORROLIOCom.OpenSession(TFPUWBFClientLib.OpenSessionCode.RR_OPENSESSIONCODE_NORMAL);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "OpenSession(0)");
                ShowErrorDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// NORROLIO Asynchronous pop-up prompt window
        /// </summary>
        public static bool ShowErrorDialog()
        {
            string message = (string)Application.Current.TryFindResource("IDS_FINGERDLG_NOSUCCESS");
            string message2 = (string)Application.Current.TryFindResource("IDS_MSG_DEVICE_ERROR_TEXT");

            if (IsCanShowErrorDialog(message2) && IsCanShowErrorDialog(message))
            {
                NORROLIOMessageBoxViewModel.ShowMessage(message2, MessageType.OKType, IconType.ErrorImageTemplate);
            }
            return true;
        }

        public static bool IsCanShowErrorDialog(string msg)
        {
            try
            {
                // Returns false only when the current sub view is a NORROLIOMessageBoxView showing
                // exactly this message. Any other case, including an exception, allows the dialog.
                if (SubView == null)
                {
                    return true;
                }
                View.NORROLIOMessageBoxView norrolioMsgView = SubView as View.NORROLIOMessageBoxView;
                if (norrolioMsgView == null)
                {
                    return true;
                }
                ViewModel.NORROLIOMessageBoxViewModel norrolioMsgViewModel = norrolioMsgView.DataContext as ViewModel.NORROLIOMessageBoxViewModel;
                if (norrolioMsgViewModel == null)
                {
                    return true;
                }

                // String equality compares values, so a dialog showing the same text blocks a new
                // one even if it came from elsewhere.
                if (norrolioMsgViewModel.Message == msg)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteWithMethod(ex.Message);
            }
            return true;
        }


        /// <summary>
        /// Reading NORROLIOCom here may create the COM object just to notify it.
        /// Environment.Exit(0) ends the process at once, so nothing after this call runs, including
        /// base.OnExit in OnExit.
        /// </summary>
        private void ExitApp()
        {
            if (NORROLIOCom != null)
            {
                NORROLIOCom.onProcessExit();
                if (!IsReceivePowerMessage)
                {
                    NORROLIOCom.NotifyPWBank();
                }
            }
            LogHelper.Write("-------------------------------------------------Program exit------------------------------------------------");
            LogHelper.UnLoad();
            Environment.Exit(0);
        }

        /// <summary>
        /// ExitApp terminates the process, so base.OnExit below is not reached.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            ExitApp();
            base.OnExit(e);
        }

        /// <summary>
        /// Check whether there are other instance
        /// </summary>
        /// <returns>true:not instance</returns>
        private bool CheckMultiInstance()
        {
            bool isNotExist = true;
            NORROLIOMainMutex = new Mutex(true, MutexName, out isNotExist);
            if (!isNotExist)
            {
                LogHelper.Write("Program is already running");
            }
            return isNotExist;
        }

        /// <summary>
        /// Same pattern as CheckMultiInstance for the administrator mutex; it replaces the field in
        /// either case and returns true only when this call created it.
        /// </summary>
        public static bool InitAdminMutex()
        {
            bool isNotExist = true;
            NORROLIOAdministratorMutex = new Mutex(true, MutexAdminName, out isNotExist);
            if (!isNotExist)
            {
                LogHelper.Write("Program is already running as admin");
            }
            return isNotExist;
        }

        /// <summary>
        /// Check whether there are other Administrator's instance
        /// </summary>
        /// <returns>true: an administrator instance holds the mutex</returns>
        private bool CheckMultiAdministratorInstance()
        {
            bool exists = true;
            try
            {
                NORROLIOAdministratorMutex = Mutex.OpenExisting(MutexAdminName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                LogHelper.Write("Mutex does not exist.");
                exists = false;
            }
            catch (UnauthorizedAccessException ex)
            {
                LogHelper.Write("Unauthorized access: {0}", ex.Message);
                exists = false;
            }
            return exists;
        }


        /// <summary>
        /// Reads the language name from a resource-only DLL and loads "&lt;exe
        /// folder&gt;\Lang\&lt;name&gt;.xaml" as a ResourceDictionary, falling back to the embedded
        /// default dictionary. The merged dictionaries are then rebuilt with the shared resources
        /// first and the language second, and the later one wins on duplicate keys.
        /// </summary>
        private void LoadLanguage()
        {
            #region 获取语言包文件
            // Loading as a data file maps the DLL's resources without running any of its code.
            int LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
            int LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;
            ResourceDictionary currentLangResource = null;
            string languageFilePath = string.Empty;

            IntPtr wndLib = SafeNativeMethods.LoadLibraryEx("TosMUILang.dll", IntPtr.Zero,
                        LOAD_LIBRARY_AS_DATAFILE | LOAD_WITH_ALTERED_SEARCH_PATH);
            if (wndLib == IntPtr.Zero)
            {
                LogHelper.Write("load TosMUILang.dll failed");
            }
            else
            {
                uint resId = 101;
                byte[] buf = new byte[100];
                // ANSI call: at most nine characters plus a terminating zero are written, into the
                // start of the 100-byte buffer.
                SafeNativeMethods.LoadString(wndLib, resId, buf, 10);
                // Zero bytes are dropped so the unused part of the buffer does not end up in the
                // name.
                _currentLanguage = Encoding.ASCII.GetString(buf.Where(u => u != 0).ToArray());
                languageFilePath = @"\Lang\" + _currentLanguage + ".xaml";
                LogHelper.Write(string.Format("Current Language:{0}", _currentLanguage));
            }

            try
            {
                String s = Process.GetCurrentProcess().MainModule.FileName;
                // If the DLL failed to load, languageFilePath is empty and this is the exe folder
                // itself. File.Exists is false for a folder, so the default dictionary is used.
                String filePath = Directory.GetParent(s).FullName + languageFilePath;
                LogHelper.Write(String.Format("Will open Language path:{0}", filePath));
                // Only FileNotFoundException is caught here; a XAML parse error propagates out of
                // LoadLanguage.
                if (File.Exists(filePath))
                {
                    LogHelper.Write(string.Format("Current Language path:{0}", filePath));
                    using (FileStream langStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        currentLangResource = XamlReader.Load(langStream) as ResourceDictionary;
                    }
                }
            }
            catch (System.IO.FileNotFoundException ex)
            {
                LogHelper.WriteException(ex);
            }

            // Also reached when the file's root element is not a ResourceDictionary, since the
            // cast then yields null.
            if (currentLangResource == null)
            {
                LogHelper.Write(string.Format("Current Language path:{0}", DefaultLangPath));
                currentLangResource = LoadComponent(new Uri(DefaultLangPath, UriKind.Relative)) as ResourceDictionary;
            }
            #endregion

            #region 加载资源文件
            // Clearing first keeps repeated calls from stacking duplicate dictionaries.
            if (Resources.MergedDictionaries.Count > 0)
            { Resources.MergedDictionaries.Clear(); }

            Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"Resource\ResouceDictionary.xaml", UriKind.Relative)) as ResourceDictionary);
            Resources.MergedDictionaries.Add(currentLangResource);
            // Runs after the path was built, so an empty name has already caused a lookup of
            // "\Lang\.xaml" that falls through to the default.
            if (string.IsNullOrEmpty(_currentLanguage))
            {
                _currentLanguage = "en-US";
            }
            #endregion
        }

        /// <summary>
        /// 获取系统当前的DPI值
        /// </summary>
        private static int GetCurrentSystemDPI()
        {
            try
            {
                SafeNativeMethods.SetProcessDPIAware();
                IntPtr ptr = SafeNativeMethods.GetDC(IntPtr.Zero);
                _currentDPI = SafeNativeMethods.GetDeviceCaps(ptr, LOGPIXELSX);
                SafeNativeMethods.ReleaseDC(IntPtr.Zero, ptr);

            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            _currentDPI = (int)((_currentDPI / 96f) * 100f);
            LogHelper.Write(string.Format("Current System DPI:{0}%", _currentDPI));

            return _currentDPI;
        }

        /// <summary>
        /// 根据系统DPI获取TFPU font size参数
        /// </summary>
        public static string GetCurrentDPIValue(int currentDPI)
        {
            int fontSizeValue = (int)SystemDPIEnum.DPI100;
            try
            {
                if (currentDPI > (int)SystemDPIEnum.DPI150)
                {
                    fontSizeValue = (int)SystemDPIEnum.DPI165;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }

            LogHelper.Write(string.Format("NORROLIO Get DPI Value:{0}", fontSizeValue));

            return fontSizeValue.ToString();
        }
        #endregion


        /// <summary>
        /// P/Invoke declarations for user32, gdi32 and kernel32; the attribute skips the runtime's
        /// security stack walk on each call.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        protected internal static class SafeNativeMethods
        {
            // 重置输入焦点
            [DllImport("User32.dll", CharSet = CharSet.Auto)]
            internal static extern int SetActiveWindow(IntPtr hwnd);

            [DllImport("user32.dll", CharSet = CharSet.Ansi)]
            internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfer, int x, int y, int cx, int cy, uint uFlags);

            /// <summary>
            /// CharSet.Ansi binds the ANSI entry point, so buffSize counts single-byte characters.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Ansi)]
            internal static extern int LoadString(IntPtr intPtrLib, uint resId, byte[] buf, int buffSize);

            [DllImport("User32.dll", CharSet = CharSet.Auto)]
            internal static extern int SetForegroundWindow(IntPtr hwnd);

            [DllImport("User32.dll", CharSet = CharSet.Auto)]
            internal static extern int SendMessage(IntPtr wnd, int msg, IntPtr wP, IntPtr lP);

            [DllImport("User32.dll", CharSet = CharSet.Auto)]
            internal static extern int PostMessage(IntPtr wnd, int msg, IntPtr wP, IntPtr lP);

            /// <summary>
            /// Overload that takes the message as uint; the int overload above is the one used in
            /// OnStartup.
            /// </summary>
            [DllImport("User32.dll", CharSet = CharSet.Auto)]
            internal static extern int PostMessage(IntPtr wnd, uint msg, IntPtr wP, IntPtr lP);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            internal static extern IntPtr LoadLibraryEx(string fileName, IntPtr dummy, int flags);

            [DllImport("User32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr FindWindow(string className, string windowName);

            /// <summary>
            /// Fills the caller's DEVMODE, whose dmSize must be set to the structure size before
            /// the call.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = false, PreserveSig = true, SetLastError = false)]
            public static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref App.DEVMODE lpDevMode);
            #region 获取全局DC
            [DllImport("user32")]
            extern internal static IntPtr GetDC(IntPtr ptr);
            [DllImport("user32")]
            extern internal static int ReleaseDC(IntPtr hWnd, IntPtr hdc);
            [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware")]
            extern internal static bool SetProcessDPIAware();

            [DllImport("Gdi32.dll")]
            public extern static int GetDeviceCaps(IntPtr hdc, int nIndex);
            #endregion
        }

        #region DEVMODE
        /// <summary>
        /// Mirrors the Win32 display DEVMODE layout. Field order and sizes must stay as they are
        /// for marshaling, and both names are inline 32-character strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DEVMODE
        {
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public System.Windows.Forms.ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        };
        #endregion

        #region  MONITORINFO
        /// <summary>
        /// Rectangle edges in screen coordinates, laid out like the Win32 RECT.
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        /// <summary>
        /// cbSize must be set to the size of this structure before GetMonitorInfo is called.
        /// </summary>
        public struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }
        /// <summary>
        /// 切换窗口焦点
        /// </summary>
        public static void SwitchWindowFocus()
        {
            View.HideDialogView view = new View.HideDialogView();
            view.Show();
            view.Close();
            Application.Current.MainWindow.Activate();
        }
        #endregion


        /// <summary>
        /// flags chooses which monitor is returned when the rectangle touches none.
        /// </summary>
        [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi)]
        public static extern IntPtr MonitorFromRect([In] ref RECT lprc, int flags);

        /// <summary>
        /// Fills the monitor and work-area rectangles of lpmi for the given monitor handle.
        /// </summary>
        [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// 重置子视图
        /// </summary>
        public static void ResetSubView()
        {
            if (SubView != null)
            {
                SubView = null;
            }
        }
    }
}
