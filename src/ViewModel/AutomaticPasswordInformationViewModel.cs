/*
 * Backs the dialog that edits one auto-fill entry of a saved web login. The constructor stores the
 * entry, the site list and the current site, and, unless the entry is the password row, records
 * its starting value and calls InitData. InitData asks App.SettingClass for each site's input
 * items through unmanaged memory and keeps the first text field of each site as a known user name.
 * Apply runs Verify against those names and the site list before closing with a true result; Close
 * closes with false. Verify reads userList, so InitData must finish in the constructor before
 * Apply can judge duplicates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using NORROLIO.Common;
using NORROLIO.Model;
using TFPUWBFClientLib;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// 自动密码输入详细内容窗体
    /// </summary>
    public class AutomaticPasswordInformationViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Input items whose type equals this value are the ones InitData treats as user-name
        /// fields.
        /// </summary>
        private const string TextType = "text";

        /// <summary>
        /// Verify looks here for a WebName built as the current site URL, a hyphen and the entered
        /// user name.
        /// </summary>
        private ObservableCollection<WebSiteItemViewModel> WebList = new ObservableCollection<WebSiteItemViewModel>();

        private WebSiteItemViewModel CurrentWebItem;

        /// <summary>
        /// Filled by InitData with at most one entry per site; stays empty for the password row.
        /// </summary>
        List<AutomaticPasswordItemViewModel> userList = new List<AutomaticPasswordItemViewModel>();

        /// <summary>
        /// Value of the entry when the dialog opened, so Verify does not report a duplicate when
        /// the name was left unchanged.
        /// </summary>
        string oldUserName = string.Empty;

        #region ViewModel

        AutomaticPasswordItemViewModel item = new AutomaticPasswordItemViewModel();

        public AutomaticPasswordItemViewModel Item
        {
            get
            {
                return item;
            }
            set
            {
                if (item != value)
                {
                    item = value;
                    OnPropertyChanged("Item");
                }
            }
        }
        #endregion

        #region Property
        /// <summary>
        /// 对话框结果
        /// </summary>
        bool? dialogResult = null;
        public bool? DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                if (dialogResult != value)
                {
                    dialogResult = value;
                    OnPropertyChanged("DialogResult");
                }
            }
        }

        public ICommand ApplyCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public AutomaticPasswordInformationViewModel(AutomaticPasswordItemViewModel inputItem, ObservableCollection<WebSiteItemViewModel> webList, WebSiteItemViewModel currentWebItem)
        {
            try
            {
                WebList = webList;
                Item = inputItem;
                CurrentWebItem = currentWebItem;
                // The password row needs no duplicate check, so the existing user names are not
                // loaded for it; Verify's third branch excludes it as well.
                if (inputItem.ElementName != (string)Application.Current.TryFindResource("IDS_PBI_LIST_USERPASSWORD"))
                {
                    oldUserName = Item.ElementValue;
                    InitData();
                }
            }
            catch (COMException ex)
            {
                LogHelper.WriteException(ex);
            }
            catch (Exception e)
            {
                LogHelper.WriteException(e);
            }

            // Commands are created after the try block, so the buttons still work even if loading
            // the existing names failed.
            ApplyCommand = new RelayCommand(p => Apply());
            CloseCommand = new RelayCommand(p => Close());
        }

        /// <summary>
        /// 校验输入项是否为空和密码名称是否重复
        /// </summary>
        /// <returns>true表示校验通过</returns>
        private bool Verify()
        {
            bool result = true;
            // Empty user name and empty password each get their own message; the branches are
            // exclusive, so one Apply shows at most one message.
            if (Item.ElementName == (string)Application.Current.TryFindResource("IDS_PBI_LIST_USERNAME") && string.IsNullOrEmpty(Item.ElementValue))
            {
                NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_PBIEI_EMPTY_USERNAME"), MessageType.OKType, IconType.ErrorImageTemplate);
                result = false;
            }
            else if (Item.ElementName == (string)Application.Current.TryFindResource("IDS_PBI_LIST_USERPASSWORD") && string.IsNullOrEmpty(Item.ElementValue))
            {
                NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_PBIEI_EMPTY_PASSWORD"), MessageType.OKType, IconType.ErrorImageTemplate);
                result = false;
            }
            else if (Item.ElementName != (string)Application.Current.TryFindResource("IDS_PBI_LIST_USERPASSWORD"))
            {
                // Example: URL "a.com", opened as "bob", changed to "amy"; this fails only if
                // WebList has "a.com-amy" and userList has "amy". Typing "bob" again passes
                // because the match equals oldUserName.
                string currentUrl = CurrentWebItem.Url + "-" + Item.ElementValue;
                var currentItem = WebList.FirstOrDefault(p => p.WebName == currentUrl);
                var sameUserItem = userList.FirstOrDefault(p => p.ElementValue == Item.ElementValue);
                if (sameUserItem != null && currentItem != null && sameUserItem.ElementValue != oldUserName)
                {
                    NORROLIOMessageBoxViewModel.ShowMessage(this, (string)Application.Current.TryFindResource("IDS_PBIEI_SAME_NAME"), MessageType.OKType, IconType.ErrorImageTemplate);
                    result = false;
                }
            }


            return result;
        }

        /// <summary>
        /// 应用
        /// </summary>
        private void Apply()
        {
            if (Verify())
            {
                // The dialog closes only after validation passes; on failure the message has been
                // shown and the dialog stays open for correction.
                ViewDialogResult = true;
                CloseView();
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Close()
        {
            ViewDialogResult = false;
            CloseView();
        }

        /// <summary>
        /// 初始化待修改值的信息，以便更好的判断用户名是否重复
        /// </summary>
        private void InitData()
        {
            // Each site is read inside its own try, so an error on one site is logged and the
            // remaining sites are still read.
            foreach (var web in WebList)
            {
                try
                {
                    // With a count of zero, oInputItem[0] below throws, and the catch logs it and
                    // moves on to the next site.
                    int itemCount = (int)App.SettingClass.QueryInputItemCount(web.WebName);
                    // Strings are set to empty before marshalling so each struct copied to
                    // unmanaged memory has defined fields.
                    _WebInputItem[] oInputItem = new _WebInputItem[itemCount];
                    for (int index = 0; index < itemCount; index++)
                    {
                        oInputItem[index].m_strId = string.Empty;
                        oInputItem[index].m_strName = string.Empty;
                        oInputItem[index].m_strType = string.Empty;
                        oInputItem[index].m_strValue = string.Empty;
                    }
                    // One contiguous block holds the structs back to back; item i sits at the base
                    // address plus i times the struct size, so 3 items of 40 bytes need 120 bytes
                    // with item 2 at offset 80.
                    int itemSize = Marshal.SizeOf(oInputItem[0]) * itemCount;
                    IntPtr itemIntPtr = Marshal.AllocHGlobal(itemSize);
                    for (int index = 0; index < itemCount; index++)
                    {
                        IntPtr itemPtr = new IntPtr(itemIntPtr.ToInt64() + Marshal.SizeOf(typeof(_WebInputItem)) * index);
                        // fDeleteOld is false because the block is freshly allocated and holds no
                        // earlier structures to release.
                        Marshal.StructureToPtr(oInputItem[index], itemPtr, false);
                    }
                    uint newItemCount = (uint)itemCount;
                    // The count goes by ref, and the read-back loop uses whatever value it holds
                    // after the call.
                    App.SettingClass.QueryInputItem(web.WebName, itemIntPtr, ref newItemCount);
                    bool isFindUserName = false;
                    for (int index = 0; index < newItemCount; index++)
                    {
                        IntPtr itemPtr = new IntPtr(itemIntPtr.ToInt64() + Marshal.SizeOf(typeof(_WebInputItem)) * index);
                        oInputItem[index] = (_WebInputItem)Marshal.PtrToStructure(itemPtr, typeof(_WebInputItem));
                        if (oInputItem[index].m_strType == TextType)
                        {
                            // Only the first text item of a site is taken; a second text item ends
                            // the scan of that site.
                            if (isFindUserName)
                            {
                                break;
                            }
                            // The user name falls back to the item's id when its value is empty.
                            userList.Add(new AutomaticPasswordItemViewModel()
                            {
                                ElementName = (string)Application.Current.TryFindResource("IDS_PBI_LIST_USERNAME"),
                                Name = oInputItem[index].m_strName,
                                ElementValue = string.IsNullOrEmpty(oInputItem[index].m_strValue) ? oInputItem[index].m_strId : oInputItem[index].m_strValue,
                                ID = oInputItem[index].m_strId,
                                Type = oInputItem[index].m_strType
                            });
                            isFindUserName = true;
                        }
                    }
                    // Releases the block allocated above for this site before the next site is
                    // read.
                    Marshal.FreeHGlobal(itemIntPtr);
                }
                catch (COMException ex)
                {
                    LogHelper.WriteException(ex);
                }
                catch (Exception e)
                {
                    LogHelper.WriteException(e);
                }

            }

        }
    }
}
