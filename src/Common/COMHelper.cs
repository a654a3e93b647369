/*
 * Turns the code at the end of a COMException message into a localized string. A lazily created
 * single instance fills a static table from hexadecimal code strings to resource keys when it is
 * constructed. GetResource matches the trimmed exception message against those codes and looks the
 * matching key up in the current WPF application's resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Resources;

namespace NORROLIO.Common
{
    public class COMHelper
    {
        /// <summary>
        /// Creates the only instance on first access. Its constructor is what fills the shared code
        /// table, so GetResource can only be reached after the table is loaded.
        /// </summary>
        public static COMHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new COMHelper();
                }
                return COMHelper.instance;
            }
          
        }
        /// <summary>
        /// Private, so the table is filled once, through Instance.
        /// </summary>
        private COMHelper() 
        {
            InitCache();
           
        }

        /// <summary>
        /// Static table from code strings to resource keys; several codes map to an empty key.
        /// </summary>
        private static Dictionary<string, string> cache = new Dictionary<string, string>();

        private void InitCache()
        {
            // Dictionary.Add throws on a repeated key, so each code must appear only once. A throw
            // is logged by the catch below, and every entry after it is left out.
            try
            {
                cache.Add("0x80040266", "IDS_STRING_USERNOACCESS");
                cache.Add("0x80040267", "IDS_SETPWD_FAILED");
                cache.Add("0x80040268", "");
                cache.Add("0x80040269", "");
                cache.Add("0x8004026A", "IDS_EXPORT_ERROR");
                cache.Add("0x8004026B", "IDS_IMPORT_ERROR");
                cache.Add("0x8004026C", "");
                cache.Add("0x8004026D", "IDS_FILE_TYPE_ERROR");
                cache.Add("0x8004026E", "IDS_PASSWORD_INVALID");
                cache.Add("0x8004026F", "IDS_SETTING_FILE_AUTHORITY");
                cache.Add("0x80040270", "IDS_MULTI_USERS_AUTHORITY");
                cache.Add("0x80040271", "IDS_OTHER_USER_AUTHORITY");
                cache.Add("0x80040272", "");
                cache.Add("0x80040273", "");
                cache.Add("0x80040274", "");
                cache.Add("0x80040275", "");
                cache.Add("0x80040276", "");
                cache.Add("0x80040277", "");
                cache.Add("0x80040278", "");
                cache.Add("0x80040279", "");
                cache.Add("0x8004027A", "");
                cache.Add("0x8004027B", "");
                cache.Add("0x8004027C", "");
                cache.Add("0x8004027D", "");
                cache.Add("0x8004027E", "");

                cache.Add("0x8004027F", "IDS_PBIEI_SAME_NAME");
                cache.Add("0x80040280", "");
                cache.Add("0x80040281", "");
                cache.Add("0x80040282", "");
                cache.Add("0x80040283", "");
                cache.Add("0x80040284", "");

                cache.Add("0x80040285", "IDC_FP_FULL");
                cache.Add("0x80040286", "");
                cache.Add("0x80040287", "");
                cache.Add("0x80040288", "");

                cache.Add("0x80040289", "IDS_STRING_MUTEXENROLLMENT");
                cache.Add("0x8004028A", "");
                cache.Add("0x8004028B", "");
                cache.Add("0x8004028C", "");
                cache.Add("0x8004028D", "");

                cache.Add("0x8004028E", "IDC_IMPORT_EXISTING_FP");
                cache.Add("0x8004028F", "");
                cache.Add("0x80040290", "IDS_NOSLOT");
                cache.Add("0x80040291", "");
                cache.Add("0x80040292", "");
                cache.Add("0x80040293", "");
                cache.Add("0x80040294", "");
                cache.Add("0x80040295", "");

                cache.Add("0x80098018", "IDS_NOSLOT");

                cache.Add("0x8009802B", "IDC_IMPORT_EXISTING_FP");
                cache.Add("0x8004029C", "IDS_IMPORT_INCOMPLETED");

            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

        }

        /// <summary>
        /// Returns String.Empty when the message is null or empty, or when no code matches. Every
        /// code in the table is ten characters long, so at most one can be a suffix of the message
        /// and the search order does not matter. For example, a message ending in 0x8004026E
        /// selects IDS_PASSWORD_INVALID.
        /// </summary>
        public string GetResource(COMException exception)
        {

            string content = exception.Message;
            if (String.IsNullOrEmpty(content))
            {
                return String.Empty;
            }
            String key = cache.Where(p => content.Trim().EndsWith(p.Key)).Select(p => p.Value).FirstOrDefault();

            if (key != null)
            {
                // The as cast yields null when the resource is missing or is not a string, so
                // callers can get null here rather than String.Empty.
                return Application.Current.TryFindResource(key) as string;
            }
            return String.Empty;
        }

        /// <summary>
        /// Backing field for Instance, set on first access.
        /// </summary>
        private static COMHelper instance = null;





    }
}
