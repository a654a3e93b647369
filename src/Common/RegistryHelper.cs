/*
 * Reads string values from HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE and writes string values under
 * HKEY_CURRENT_USER. Each method opens the subkey, works on one named value, closes the key, and
 * maps a missing key or value to an empty string or false. Only NullReferenceException is caught
 * and logged through LogHelper; any other exception from the registry calls reaches the caller.
 */
using System;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace NORROLIO.Common
{
    /// <summary>
    /// 用以操作注册表的帮助方法
    /// </summary>
    public static class RegistryHelper
    {
        #region public methods

        /// <summary>
        /// [功能：读取当前用户，某注册表路径下的指定的键对应的值]
        /// </summary>
        /// <param name="regPath">注册表路径(相对HKEY_CURRENT_USER的路径)</param>
        /// <param name="key">注册表键</param>
        /// <returns>读取到的相应的键的值的字符串形式，如果读取失败，则返回string.empty</returns>
        public static string GetRegByCurrentUserValue(string regPath, string key)
        {
            // Stays empty when the subkey does not exist, so callers cannot tell a missing key
            // from a missing or empty value.
            string regValue = string.Empty;
            try
            {
                // ExecuteKey asks only for read access, which is enough for GetValue; OpenSubKey
                // returns null rather than throwing when the path is absent.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regPath, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
                if (regKey != null)
                {
                    object value = regKey.GetValue(key);
                    // Non-string values such as DWORDs come back through ToString, e.g. a DWORD of
                    // 1 becomes "1".
                    regValue = null == value ? string.Empty : value.ToString();

                    regKey.Close();
                }
            }
            catch (NullReferenceException exception)
            {
                LogHelper.WriteException(exception);
                return string.Empty;
            }

            return regValue;
        }


        /// <summary>
        /// [功能：读取当前计算机本地，某注册表路径下的指定的键对应的值]
        /// </summary>
        /// <param name="regPath">注册表路径(相对HKEY_LOCAL_MACHINE的路径)</param>
        /// <param name="key">注册表键</param>
        /// <returns>读取到的相应的键的值的字符串形式，如果读取失败，则返回string.empty</returns>
        public static string GetRegByLocalMachineValue(string regPath, string key)
        {
            string regValue = string.Empty;
            try
            {
                // Same read-only open as the current-user reader, but against HKEY_LOCAL_MACHINE.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(regPath, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
                if (regKey != null)
                {
                    object value = regKey.GetValue(key);
                    regValue = null == value ? string.Empty : value.ToString();

                    regKey.Close();
                }
            }
            catch (NullReferenceException exception)
            {
                LogHelper.WriteException(exception);
                return string.Empty;
            }

            return regValue;
        }


        /// <summary>
        /// [功能：在当前用户，某注册表路径下，在某键的位置插入某数据，如果中间路径中某项不存在，则创建此项。]
        /// </summary>
        /// <param name="regPath">注册表路径(相对HKEY_CURRENT_USER的路径)</param>
        /// <param name="key">注册表键</param>
        /// <param name="setValue">设置的相应键的值</param>
        /// <returns>成功创建则返回true，否则返回false</returns>
        public static bool ToInsertOrUpdateKey(string regPath, string key, string setValue)
        {
            bool createResult = false;//新建注册表默认设置为false
            try
            {
                // Opens writable first so an existing key is reused; only when it is absent does
                // CreateSubKey build the whole path, including any missing intermediate keys.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regPath, true);
                if (regKey == null)
                    regKey = Registry.CurrentUser.CreateSubKey(regPath);

                if (regKey != null)
                {
                    // The value is stored as a string (REG_SZ), replacing any existing value of
                    // the same name whatever its previous type.
                    regKey.SetValue(key, setValue);
                    createResult = true;

                    regKey.Close();
                }
            }
            catch (NullReferenceException exception)
            {
                LogHelper.WriteException(exception);
                return false;
            }

            return createResult;
        }
        #endregion
    }
}
