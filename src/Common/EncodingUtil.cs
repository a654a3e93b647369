/*
 * Null or empty input comes back unchanged; other text is encoded to UTF-8 bytes and decoded
 * again, and any exception is logged with the original string returned.
 */
using System;
using System.Linq;
using System.Text;

namespace NORROLIO.Common
{
    public static class EncodingUtil
    {
        public static string GetUnicode(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            try
            {
                return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(s.ToArray()));
            }
            catch(Exception ex)
            {
                LogHelper.WriteException(ex);
                return s;
            }
        }
    }
}
