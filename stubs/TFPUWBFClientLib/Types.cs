// Stand-in for the fingerprint service's COM library (TFPUWBFClientLib): the enums, structures and
// interfaces that NORROLIO calls. On Windows with the service installed, the project references the
// service's type library instead (see README).
using System;
using System.Runtime.InteropServices;

namespace TFPUWBFClientLib
{
    public enum OpenSessionCode
    {
        RR_OPENSESSIONCODE_NORMAL,
        Normal,
        Export,
        UserSwitch,
        OSC_INJECTION,
        OSC_ENROLLMENT,
        NORROLIO_OPEN_ENROLL_SELECT,
        DeviceControl,
        CLIENT_ID_ENROLL,
    }

    public enum NotifyCode
    {
        FP_GOOD_FINGER,
        FP_GOOD_IMAGE,
        FP_POOR_IMAGE,
        FP_PART_IMAGE,
        FP_WRONG_FINGER,
        FP_VERIFY_SUCCESS,
        FP_ENROLL_COMPELETE,
        FP_ENROLL_SUCCESS,
        FP_NO_FREE_SLOTS,
        FP_INTERNAL_SOFTWARE_ERROR,
        FP_READER_NOT_READY,
        FP_LESS_MIN_TEMPLATES,
        FP_BAD_TEMPLATE,
        FP_MUTEX_ENROLLMENT,
        FP_DEVICE_ERROR,
        FP_USER_NOT_ENROLLED,
        FP_INVALID_DEVICE,
    }

    public enum PBASettingResult
    {
        PBA_SETTING_SUCCESS,
        PBA_SETTING_SUCCESS_DISABLED,
    }

    /// <summary>
    /// Messages the service posts to the main window. WM_VERIFY_ENROLL is the window's
    /// NORROLIO_ENROLLEND; the others lie above the window's own range.
    /// </summary>
    public enum UserMessageCode : uint
    {
        WM_VERIFY_ENROLL = 1031,
        WM_SHOWVERIFYFIN = 1040,
        WM_READER_NOT_READY = 1041,
        WM_LESS_MIN_TEMPLATES = 1042,
        WM_ENROLL_ERROR = 1043,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _MainSetting
    {
        public int SSO;
        public int m_EnrollWizard;
        public int PBA;
        public int m_AutoPasswordBrow;
        public int m_DisablePassword;
        public int m_FileProtection;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _WebInputItem
    {
        [MarshalAs(UnmanagedType.BStr)] public string m_strId;
        [MarshalAs(UnmanagedType.BStr)] public string m_strName;
        [MarshalAs(UnmanagedType.BStr)] public string m_strType;
        [MarshalAs(UnmanagedType.BStr)] public string m_strValue;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _WebItem
    {
        public int m_nIndex;
        [MarshalAs(UnmanagedType.BStr)] public string m_strFormId;
        [MarshalAs(UnmanagedType.BStr)] public string m_strFormName;
        [MarshalAs(UnmanagedType.BStr)] public string m_strURL;
        [MarshalAs(UnmanagedType.BStr)] public string m_strWebName;
    }

    public interface ICallBack
    {
        void EnrollCallBack(NotifyCode lRejectDetail);
        void IdentifyCallBack(NotifyCode lRejectDetail);
        void ImageCallBack(NotifyCode lRejectDetail);
        void VerifyCallBack(NotifyCode lRejectDetail);
    }

    public interface CallBack : ICallBack
    {
    }

    public interface IFPEnroll
    {
        void OpenSession(OpenSessionCode code);
        void ResetBioDevice(OpenSessionCode code);
        void EsdRecovery(OpenSessionCode code);
        void onProcessExit();
        void NotifyPWBank();
        void SetCallBack(CallBack callBack);
        void ImageCapture(bool open);
        void BeginEnroll(short fingerId);
        void commitEnroll(int save);
        void BeginVerify();
        int SetFingerCredential();
        void QueryCurrentUserFingers(uint maxCount, IntPtr fingers, out uint count);
        void BeginQueryFingers(ref uint userCount);
        void QueryUserFingers(uint userIndex, ref string domainName, ref string userName, IntPtr fingers, ref uint count);
        void EndQueryFingers();
        void DeleteCurrentUserFingers(IntPtr fingers, uint count);
        void DeleteUserFingers(string domainName, string userName, IntPtr fingers, uint count);
        void GetEverEnrolledCount(ref uint count);
        void ExportFingerprint(string fileName, string password, bool allUsers);
        void ImportFingerprint(string fileName, string password);
    }

    public interface FPEnroll : IFPEnroll
    {
    }

    public interface IWindowsRelated
    {
        void IsAdminProcess(ref int isAdmin);
        void GetCurrentUserName(ref string domainName, ref string userName);
        int IsBuiltInAccount();
        int IsGuestAccount();
        void VerifyWindowsPassword(string password);
        void SetWindowsPassword(string password);
        void StartProcess(int runAsAdmin, string arguments, string fileName);
    }

    public interface ISetting
    {
        void QueryMainSetting(ref _MainSetting mainSetting, out PBASettingResult result);
        void SetMainSetting(_MainSetting mainSetting, out PBASettingResult result);
        void QueryWBFLogonSetting(out bool enabled);
        void QueryBrowserSetting(out bool autoInput, out bool notify);
        void SetBrowserSetting(bool autoInput, bool notify);
        void SaveChange();
        void OnBrowserPasswordLeave();
        void GetTotalWebItemNum(out uint count);
        void QueryWebItems(IntPtr webItems, ref uint count);
        void removeWebItem(string webName);
        uint QueryInputItemCount(string webName);
        void QueryInputItem(string webName, IntPtr inputItems, ref uint count);
        void ModifyWebName(string oldWebName, string newWebName);
        void ModifyInputItem(string webName, _WebInputItem inputItem);
        void RemoveInputItem(string webName, string itemId);
    }

    public interface Setting : ISetting
    {
    }
}
