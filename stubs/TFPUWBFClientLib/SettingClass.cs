// Stand-in for the fingerprint service's COM library (TFPUWBFClientLib): the settings object. The
// main settings are stored at once; the browser options and the saved web sites are changed in a
// working copy that SaveChange stores and leaving the password bank drops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace TFPUWBFClientLib
{
    public class SettingClass : Setting
    {
        private static StoreData working;

        private static StoreData Working
        {
            get { return working ?? (working = Store.Clone(Store.Data)); }
        }

        public void QueryMainSetting(ref _MainSetting mainSetting, out PBASettingResult result)
        {
            mainSetting = Store.Data.MainSetting;
            result = PBASettingResult.PBA_SETTING_SUCCESS;
        }

        public void SetMainSetting(_MainSetting mainSetting, out PBASettingResult result)
        {
            Store.Data.MainSetting = mainSetting;
            Store.Save();
            result = PBASettingResult.PBA_SETTING_SUCCESS;
        }

        public void QueryWBFLogonSetting(out bool enabled)
        {
            enabled = true;
        }

        public void QueryBrowserSetting(out bool autoInput, out bool notify)
        {
            autoInput = Working.AutoInput;
            notify = Working.Notify;
        }

        public void SetBrowserSetting(bool autoInput, bool notify)
        {
            Working.AutoInput = autoInput;
            Working.Notify = notify;
        }

        public void SaveChange()
        {
            Store.Data.AutoInput = Working.AutoInput;
            Store.Data.Notify = Working.Notify;
            Store.Data.Sites = Working.Sites;
            Store.Save();
            working = null;
        }

        public void OnBrowserPasswordLeave()
        {
            working = null;
        }

        public void GetTotalWebItemNum(out uint count)
        {
            count = (uint)Working.Sites.Count;
        }

        public void QueryWebItems(IntPtr webItems, ref uint count)
        {
            count = WriteItems(webItems, count, Working.Sites.Select(p => new _WebItem
            {
                m_nIndex = p.Index,
                m_strFormId = p.FormId,
                m_strFormName = p.FormName,
                m_strURL = p.Url,
                m_strWebName = p.WebName
            }).ToList());
        }

        public void removeWebItem(string webName)
        {
            Working.Sites.Remove(Site(webName));
        }

        public uint QueryInputItemCount(string webName)
        {
            return (uint)Site(webName).Fields.Count;
        }

        public void QueryInputItem(string webName, IntPtr inputItems, ref uint count)
        {
            count = WriteItems(inputItems, count, Site(webName).Fields.Select(p => new _WebInputItem
            {
                m_strId = p.Id,
                m_strName = p.Name,
                m_strType = p.Type,
                m_strValue = p.Value
            }).ToList());
        }

        public void ModifyWebName(string oldWebName, string newWebName)
        {
            WebSite site = Site(oldWebName);
            if (newWebName != oldWebName && Working.Sites.Any(p => p.WebName == newWebName))
            {
                throw Store.Error(0x8004027F);
            }
            site.WebName = newWebName;
        }

        public void ModifyInputItem(string webName, _WebInputItem inputItem)
        {
            WebField field = Site(webName).Fields.FirstOrDefault(p => p.Id == inputItem.m_strId);
            if (field == null)
            {
                throw Store.Error(0x80040273);
            }
            field.Value = inputItem.m_strValue;
        }

        public void RemoveInputItem(string webName, string itemId)
        {
            Site(webName).Fields.RemoveAll(p => p.Id == itemId);
        }

        private static WebSite Site(string webName)
        {
            WebSite site = Working.Sites.FirstOrDefault(p => p.WebName == webName);
            if (site == null)
            {
                throw Store.Error(0x80040280);
            }
            return site;
        }

        /// <summary>
        /// Copies at most <paramref name="room"/> structures into the caller's buffer, replacing
        /// what it held, and returns how many it copied.
        /// </summary>
        private static uint WriteItems<T>(IntPtr buffer, uint room, List<T> items)
        {
            int count = (int)Math.Min(room, (uint)items.Count);
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
            {
                Marshal.StructureToPtr(items[i], new IntPtr(buffer.ToInt64() + size * i), true);
            }
            return (uint)count;
        }
    }
}
