/*
 * Holds the program's COM error codes as constants: as hex strings, and for five codes also as
 * signed 32-bit integers. Most strings form one run from 0x80040266 to 0x80040295 that rises by
 * one per constant. One more code lies in that block at 0x8004029C, and three sit in a separate
 * 0x80098 range. Each INT32_ constant holds the same code as the string constant with the matching
 * name, read as a signed Int32.
 */
namespace NORROLIO.Common
{
    /// <summary>
    /// COMAPI error code and info
    /// </summary>
    public class COMResult
    {
        // common error code
        public const string COMMON_ERROR_ACCESS_DENIED = "0x80040266"; // -2147220890;
        /// <summary>
        /// The strings are '0x' plus eight hex digits with uppercase letters, as in 0x8004026A, so
        /// a code written in lowercase will not equal them under ordinal string comparison.
        /// </summary>
        public const string COMMON_ERROR_INVALID_PASSWORD = "0x80040267";
        public const string COMMON_ERROR_CRYPT = "0x80040268";
        public const string COMMON_ERROR_KEY = "0x80040269";
        public const string COMMON_ERROR_EXPORT = "0x8004026A";
        public const string COMMON_ERROR_IMPORT = "0x8004026B";
        public const string COMMON_ERROR_IMPORT_NOT_ENCOUNT = "0x8004026C";
        public const string COMMON_ERROR_IMPORT_INVALID_FILE = "0x8004026D";
        public const string COMMON_ERROR_IMPORT_INVALID_PWD = "0x8004026E";
        public const string COMMON_ERROR_IMPORT_SETTING_FILE_AUTHORITY = "0x8004026F";
        public const string COMMON_ERROR_IMPORT_MULTI_USERS_AUTHORITY = "0x80040270";
        public const string COMMON_ERROR_IMPORT_OTHER_USER_AUTHORITY = "0x80040271";
        public const string COMMON_ERROR_REGISTRY = "0x80040272";
        public const string COMMON_ERROR_INVALID_PARAM = "0x80040273";   // -2147220877
        public const string COMMON_ERROR_BAD_USERINFOFILE = "0x80040274";
        public const string COMMON_NERR_InvalidComputer = "0x80040275";
        public const string COMMON_NERR_NotPrimary = "0x80040276";
        public const string COMMON_NERR_UserNotFound = "0x80040277";
        public const string COMMON_NERR_PasswordTooShort = "0x80040278";
        /// <summary>
        /// This differs from COMMON_NERR_UserNotFound (0x80040277), so a check for one will not
        /// match the other.
        /// </summary>
        public const string COMMON_ERROR_UserNotFound = "0x80040279";
        public const string COMMON_ERROR_UserNotExists = "0x8004027A";
        public const string COMMON_ERROR_UserExists = "0x8004027B";
        public const string COMMON_ERROR_NotSupportPrivilege = "0x8004027C";
        public const string COMMON_ERROR_AddUser = "0x8004027D";
        public const string COMMON_ERROR_SetUserGroup = "0x8004027E";
        public const string COMMON_ERROR_NEWWEBNAME_EXIST = "0x8004027F";
        public const string COMMON_ERROR_OLDWEBNAME_NOTEXIST = "0x80040280";
        public const string COMMON_ERROR_LOAD_PWB = "0x80040281";
        public const string COMMON_ERROR_SAVE_PWB = "0x80040282";
        public const string COMMON_ERROR_LOAD_APPCONFIG = "0x80040283";
        public const string COMMON_ERROR_SAVE_APPCONFIG = "0x80040284";
        public const string COMMON_ERROR_NO_ENOUGH_BUFFER = "0x80040285";
        public const string COMMON_HAVE_ROOTKEY = "0x80040286";
        public const string COMMON_HAVE_PWDBANK = "0x80040287";
        public const string COMMON_ERROR_PWD = "0x80040288";
        public const string COMMON_FP_ENROLL_INPROCESS = "0x80040289";
        public const string COMMON_FP_NOT_MATCHED = "0x8004028A";
        public const string COMMON_FP_DEVICE_ERROR = "0x8004028B";
        public const string COMMON_FP_ENROLL_FAILED_OVER_MAX_ENROLL_SWIPES = "0x8004028C";
        public const string COMMON_FP_NO_TEMPLATE = "0x8004028D";
        public const string COMMON_FP_DUPLICATE_TEMPLATE = "0x8004028E";
        public const string COMMON_FAIL = "0x8004028F";
        public const string COMMON_FP_NO_ENOUGH_SLOT = "0x80040290";
        public const string COMMON_LACK_FPTEMPLATE = "0x80040291";
        public const string COMMON_NO_RIGHT_TO_IMPORT = "0x80040292";
        public const string COMMON_IGNORE_VERIFY = "0x80040293";
        public const string COMMON_ERROR_DISABLE_SETTING = "0x80040294";
        /// <summary>
        /// This is a separate code from COMMON_ERROR_INVALID_PARAM (0x80040273), and the two are
        /// not interchangeable when matching a result.
        /// </summary>
        public const string COMMON_ERROR_INVALID_PARAMETER = "0x80040295";

        /// <summary>
        /// The WINBIO_ codes lie in the 0x80098 range and are not listed in numeric order.
        /// </summary>
        public const string WINBIO_E_DATABASE_FULL = "0x80098018";
        public const string WINBIO_E_DUPLICATE_TEMPLATE = "0x8009802B";
        public const string WINBIO_E_ENROLLMENT_IN_PROGRESS = "0x80098007";
        /// <summary>
        /// This belongs to the 0x80040 block but leaves 0x80040296 through 0x8004029B unused in
        /// this class.
        /// </summary>
        public const string COMMON_ERROR_IMPORT_INCOMPLETE = "0x8004029C";
        
        /// <summary>
        /// Example: 0x80040294 is 0x80040266 plus 0x2E (46), so its signed value is -2147220890 +
        /// 46 = -2147220844, the same code as the string COMMON_ERROR_DISABLE_SETTING; the other
        /// four pairs match the same way.
        /// </summary>
        public const int INT32_COMMON_ERROR_DISABLE_SETTING = -2147220844;
        public const int INT32_COMMON_FP_NOT_MATCHED = -2147220854; 
        public const int INT32_COMMON_ERROR_ACCESS_DENIED = -2147220890;
        public const int INT32_COMMON_ERROR_INVALID_PARAM = -2147220877;
        public const int INT32_COMMON_FAIL = -2147220849;
    }
}
