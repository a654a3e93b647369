namespace NORROLIO.Common
{
    /// <summary>
    /// The numeric values 0 and 1 match a C-style BOOL.
    /// </summary>
    public enum BOOL
    {
        FALSE = 0,
        TRUE = 1,
    }


    /// <summary>
    /// The three enrolment samples are numbered from 1.
    /// </summary>
    public enum FingerEnrollEnum : short
    {
        FirstSample = 1,
        SecondSample = 2,
        ThirdSample = 3,
    }

    /// <summary>
    /// Fingers are numbered 1 to 10. IDS_SPEC_MAX_COUNT is one past the last finger.
    /// </summary>
    public enum FingerEnum : short
    {
        IDS_RIGHT_THUMB = 1,
        IDS_RIGHT_INDEX_FINGER = 2,
        IDS_RIGHT_MIDDLE_FINGER = 3,
        IDS_RIGHT_RING_FINGER = 4,
        IDS_RIGHT_PINKIE = 5,
        IDS_LEFT_THUMB = 6,
        IDS_LEFT_INDEX_FINGER = 7,
        IDS_LEFT_MIDDLE_FINGER = 8,
        IDS_LEFT_RING_FINGER = 9,
        IDS_LEFT_PINKIE = 10,
        IDS_SPEC_MAX_COUNT = 11,
        /// <summary>
        /// This shares the value 10 with IDS_LEFT_PINKIE, so converting 10 to a name may yield
        /// either one.
        /// </summary>
        IDS_ACCOUNT_MAX_COUNT = 10,
    }

    public enum IconType
    {
        None,

        QuestImageTemplate,

        WarningImageTemplate,

        InformationImageTemplate,

        ErrorImageTemplate,
    }

    public enum MessageType
    {
        YesNoType,

        OKCancelType,

        OKType,

        YesNoDisableType,
    }

    public enum LogDest
    {
        None = 0,

        Debugger = 1,

        File = 2,

        FileAppend = 3
    }

    /// <summary>
    /// System resoulution enum
    /// </summary>
    public enum SystemDPIEnum : int
    {
        /// <summary>
        /// Resoulution 100DPI
        /// </summary>
        DPI100 = 100,

        /// <summary>
        /// Resoulution 150DPI
        /// </summary>
        DPI150 = 150,

        /// <summary>
        /// Resoulution 165DPI
        /// </summary>
        DPI165 = 165
    }

    /// <summary>
    /// The values start at WM_USER + 1, since WM_USER is 1024. SentinelStart and SentinelEnd bound
    /// the messages 1026 to 1032; WM_UPDATE_WINDOW lies outside that range.
    /// </summary>
    public enum WindowMessageEnum : int
    {
        /*This const means the sentinel single*/
        SentinelStart= 1025,
        /*Show the fingerprints file of the logon user*/
        ShowFingerLogon = 1026,
        /*Too left*/
        ShowEnrollTooLeft = 1027,
        /*Too right*/
        ShowEnrollTooRight = 1028,
        /*Too short*/
        ShowEnrollTooShort = 1029,
        /*Unknown*/
        ShowEnrollUnknown = 1030,
        /*Finger commit*/
        FingerCommit = 1031,
        /*Window Close*/
        WindowClose = 1032,
        /*This const means the end of the sentinel single*/
        SentinelEnd= 1033,

        /*Update Window*/
        WM_UPDATE_WINDOW = 1034,
    }

    /// <summary>
    /// Code elsewhere treats any value that is not Export as Import, and vice versa.
    /// </summary>
    public enum WindowType
    {
        Import,

        Export,
    }

    /// <summary>
    /// The private window messages MainWindow handles, tied to WindowMessageEnum. App posts
    /// NORROLIO_ACTIVEWINDOW to a running instance, and OnUserSwitch posts NORROLIO_EXIT.
    /// </summary>
    public static class NORROLIOMessageDefine
    {
        public const int NORROLIO_START = (int)WindowMessageEnum.SentinelStart;
        public const int NORROLIO_ACTIVEWINDOW = (int)WindowMessageEnum.SentinelStart;
        public const int NORROLIO_SHOWLOGON = (int)WindowMessageEnum.ShowFingerLogon;
        public const int NORROLIO_TOOLEFT = (int)WindowMessageEnum.ShowEnrollTooLeft;
        public const int NORROLIO_TOORIGHT = (int)WindowMessageEnum.ShowEnrollTooRight;
        public const int NORROLIO_TOOSHORT = (int)WindowMessageEnum.ShowEnrollTooShort;
        public const int NORROLIO_SAVEENROLLEDFIRST = (int)WindowMessageEnum.ShowEnrollUnknown;
        public const int NORROLIO_ENROLLEND = (int)WindowMessageEnum.FingerCommit;
        public const int NORROLIO_EXIT = (int)WindowMessageEnum.WindowClose;
        public const int NORROLIO_END = (int)WindowMessageEnum.SentinelEnd;
        public const int NORROLIO_DISPLAYSIZECHANGE = (int)WindowMessageEnum.WM_UPDATE_WINDOW;
    }
}
