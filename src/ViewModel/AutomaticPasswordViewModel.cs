/*
 * Backs a settings page that reads two browser flags and a list of stored web site records through
 * App.SettingClass, shows them, and writes changes back. A PropertyChanged handler registered in
 * InitData keeps the two check boxes, the enable state of the second one and the Publish tip text
 * consistent, so the order in which these properties are assigned matters. The originalInput and
 * originalNotify fields and the isDelete flag record how the page differs from the saved state,
 * and ToApply uses them to decide whether to call SaveChange. RefreshUI fills WebSiteList by
 * marshalling an unmanaged buffer of _WebItem structures through QueryWebItems.
 */
namespace NORROLIO.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using NORROLIO.Common;
    using TFPUWBFClientLib;
    using NORROLIO.Model;
    using System.Windows;
    using System.Runtime.InteropServices;

    /// <summary>
    /// 自动登录视图模型
    /// </summary>
    public class AutomaticPasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// 网站记录最大个数
        /// </summary>
        private const int WebSiteRecordMax = 10;

        /// <summary>
        /// 提示
        /// </summary>
        private string publish = string.Empty;

        /// <summary>
        /// 实例
        /// </summary>
        private static AutomaticPasswordViewModel _instance;

        /// <summary>
        /// 获取实例
        /// </summary>
        public static AutomaticPasswordViewModel Instance
        {
            // Creates the shared instance on first read; the constructor is public, so other
            // instances can also be made directly.
            get
            {
                if (_instance == null)
                {
                    _instance = new AutomaticPasswordViewModel();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 获取或设置提示
        /// </summary>
        public string Publish
        {
            get
            {
                return this.publish;
            }

            set
            {
                if (this.publish != value)
                {
                    this.publish = value;
                    this.OnPropertyChanged("Publish");
                }
            }
        }

        /// <summary>
        /// 获取和设置数据源
        /// </summary>
        public ObservableCollection<WebSiteItemViewModel> WebSiteList
        {
            // Assigned once in the constructor before any loading, because RefreshUI adds to it.
            get;
            set;
        }

        /// <summary>
        /// 选择Item
        /// </summary>
        private WebSiteItemViewModel selectedWebSiteItem = null;
        /// <summary>
        /// 获取和设置选择Item
        /// </summary>
        public WebSiteItemViewModel SelectedWebSiteItem
        {
            get
            {
                return this.selectedWebSiteItem;
            }

            set
            {
                if (this.selectedWebSiteItem != value)
                {
                    this.selectedWebSiteItem = value;
                    this.OnPropertyChanged("SelectedWebSiteItem");
                }
            }
        }

        /// <summary>
        /// 选择索引
        /// </summary>
        private int itemSelectIndex = -1;
        /// <summary>
        /// 获取或设置选择索引
        /// </summary>
        public int ItemSelectIndex
        {
            get
            {
                return this.itemSelectIndex;
            }

            set
            {
                if (this.itemSelectIndex != value)
                {
                    this.itemSelectIndex = value;
                    this.OnPropertyChanged("ItemSelectIndex");
                }
            }
        }

        /// <summary>
        /// 选网站的集合
        /// </summary>
        public ObservableCollection<WebSiteItemViewModel> SelectedWebSiteItems { get; set; }

        /// <summary>
        /// 编辑按钮是否可用
        /// </summary>
        private bool isEnabledEdit = true;
        /// <summary>
        /// 编辑按钮是否可用
        /// </summary>
        public bool IsEnabledEdit
        {
            get
            {
                return this.isEnabledEdit;
            }

            set
            {
                if (this.isEnabledEdit != value)
                {
                    this.isEnabledEdit = value;
                    this.OnPropertyChanged("IsEnabledEdit");
                }
            }
        }

        /// <summary>
        /// 删除按钮是否可用
        /// </summary>
        private bool isEnalbedDelete = true;
        /// <summary>
        /// 删除按钮是否可用
        /// </summary>
        public bool IsEnalbedDelete
        {
            get
            {
                return this.isEnalbedDelete;
            }

            set
            {
                if (this.isEnalbedDelete != value)
                {
                    this.isEnalbedDelete = value;
                    this.OnPropertyChanged("IsEnalbedDelete");
                }
            }
        }

        /// <summary>
        /// 输入网址
        /// </summary>
        private bool isCheckedInput = true;
        /// <summary>
        /// 输入网址
        /// </summary>
        public bool IsCheckedInput
        {
            get
            {
                return this.isCheckedInput;
            }

            set
            {
                if (this.isCheckedInput != value)
                {
                    this.isCheckedInput = value;
                    this.OnPropertyChanged("IsCheckedInput");
                }
            }
        }

        /// <summary>
        /// 标识原始值
        /// </summary>
        private bool originalInput;

        /// <summary>
        /// 标识原始值
        /// </summary>
        private bool originalNotify;

        /// <summary>
        /// Set when a web item has been removed, here or in the edit dialog, without SaveChange
        /// having run yet; ToApply uses it to save even when neither check box changed.
        /// </summary>
        private bool isDelete = false;

        /// <summary>
        /// 通知
        /// </summary>
        private bool isCheckedNotify;
        /// <summary>
        /// 通知
        /// </summary>
        public bool IsCheckedNotify
        {
            get
            {
                return this.isCheckedNotify;
            }

            // Unlike most setters here, this raises PropertyChanged on every assignment, even an
            // unchanged one, so the InitData handler reruns and recomputes Publish each time.
            set
            {
                this.isCheckedNotify = value;
                this.OnPropertyChanged("IsCheckedNotify");
            }
        }

        private bool isEnableNotify;
        public bool IsEnableNotify
        {
            get
            {
                return this.isEnableNotify;
            }

            // Also raises on every assignment; each assignment of false makes the InitData handler
            // uncheck IsCheckedNotify and clear Publish.
            set
            {
                this.isEnableNotify = value;
                this.OnPropertyChanged("IsEnableNotify");
            }
        }

        /// <summary>
        /// 编辑命令
        /// </summary>
        private RelayCommand editCommand;

        /// <summary>
        /// 编辑命令
        /// </summary>
        public RelayCommand EditCommand
        {
            get
            {
                if (this.editCommand == null)
                {
                    // No can-execute check is passed here, so ToEdit guards against a missing
                    // selection itself.
                    this.editCommand = new RelayCommand(new Action<object>((p) =>
                      {
                          this.ToEdit();
                      }));
                }

                return this.editCommand;
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        private RelayCommand deleteCommand;

        /// <summary>
        /// 删除命令
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    // CanDelete is passed to the command and looks only at SelectedWebSiteItem,
                    // not at how many items SelectedWebSiteItems holds.
                    this.deleteCommand = new RelayCommand(new Action<object>((p) =>
                      {
                          this.ToDelete();
                      }), this.CanDelete);
                }

                return this.deleteCommand;
            }
        }

        /// <summary>
        /// 应用命令
        /// </summary>
        private RelayCommand applyCommand;

        /// <summary>
        /// 应用命令
        /// </summary>
        public RelayCommand ApplyCommand
        {
            get
            {
                if (this.applyCommand == null)
                {
                    this.applyCommand = new RelayCommand(new Action<object>((p) =>
                    {
                        this.ToApply();
                    }));
                }

                return this.applyCommand;
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public AutomaticPasswordViewModel()
        {
            // Both collections must exist before LoadDataByCom runs, since RefreshUI appends
            // records to WebSiteList.
            this.WebSiteList = new ObservableCollection<WebSiteItemViewModel>();
            this.SelectedWebSiteItems = new ObservableCollection<WebSiteItemViewModel>();
            // InitData registers the PropertyChanged handler first so that the assignments made in
            // LoadDataByCom already go through it.
            this.InitData();
            this.LoadDataByCom();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // Example: checking Input while Notify is unchecked enables Notify and shows the
            // CHECK1 tip. Unchecking Input sets IsEnableNotify to false, which re-enters this
            // handler and clears Notify and the tip. If Input is set while Notify is already
            // checked, the else branch runs too, so Notify is cleared.
            this.PropertyChanged += (sender, e) => 
            {
                if (e.PropertyName == "IsCheckedInput")
                {
                    if (this.IsCheckedInput && !this.IsCheckedNotify)
                    {
                        this.IsEnableNotify = true;
                        this.Publish = (string)Application.Current.TryFindResource("IDS_PBS_CHECK1TIP");
                        LogHelper.WriteWithMethod(" IsCheckedInput True");
                    }
                    else
                    {
                        this.IsEnableNotify = false;
                        this.Publish = string.Empty;
                    }
                }
                else if (e.PropertyName == "IsCheckedNotify")
                {
                    // The Notify tip takes priority; with Notify off, the Input tip comes back
                    // only while Input is still checked.
                    if (this.IsCheckedNotify)
                    {
                        this.Publish = (string)Application.Current.TryFindResource("IDS_PBS_CHECK2TIP");
                    }
                    else if (this.IsCheckedInput && !this.IsCheckedNotify)
                    {
                        this.Publish = (string)Application.Current.TryFindResource("IDS_PBS_CHECK1TIP");
                    }
                    else
                    {
                        this.Publish = string.Empty;
                    }
                }

                // Chained rule: Notify can't stay checked once it is disabled. This runs after the
                // branches above, so a disable raised from inside them ends with Publish empty.
                if (e.PropertyName == "IsEnableNotify" && !IsEnableNotify)
                {
                    this.IsCheckedNotify = false;
                    this.Publish = string.Empty;
                }
            };

            this.IsEnabledEdit = false;
            this.IsEnalbedDelete = false;
        }

        /// <summary>
        /// 通过COM加载数据
        /// </summary>
        private void LoadDataByCom()
        {
            try
            {
                bool queriedInput = false;
                bool queriedNotify = false;
                // Both flags come back as out parameters; the false initial values are what the
                // code keeps if the call throws.
                App.SettingClass.QueryBrowserSetting(out queriedInput, out queriedNotify);
                // Input is assigned before Notify on purpose: with Notify still false, a change to
                // Input can't go through the handler's clearing path. The field starts as true, so
                // assigning true raises no event, which is why the tip and enable state are set
                // explicitly below.
                this.IsCheckedInput = queriedInput;
                this.IsCheckedNotify = queriedNotify;
                // Kept as the saved baseline that ToApply compares against.
                this.originalInput = queriedInput;
                this.originalNotify = queriedNotify;

                if (this.IsCheckedInput)
                {
                    this.Publish = (string)Application.Current.TryFindResource("IDS_PBS_CHECK1TIP");
                }

                // When both flags are true, this later assignment wins, so the Notify tip is
                // shown.
                if (this.IsCheckedNotify)
                {
                    this.Publish = (string)Application.Current.TryFindResource("IDS_PBS_CHECK2TIP");
                }

                // Notify is enabled only when Input is checked; assigning false here also unchecks
                // Notify through the handler, e.g. queried Input false and Notify true ends with
                // Notify false.
                this.IsEnableNotify = this.IsCheckedInput;

                this.RefreshUI();
            }
            catch (COMException ex)
            {
                // On a COMException all flags and the tip are reset; any other exception is only
                // logged, leaving whatever state was reached.
                this.IsEnableNotify = false;
                this.IsCheckedNotify = false;
                this.IsCheckedInput = false;
                this.Publish = string.Empty;
                LogHelper.WriteWithMethod(ex.Message);
            }
            catch (Exception ex)
            {
                LogHelper.WriteWithMethod(ex.Message);
            }
        }

        /// <summary>
        /// 应用
        /// </summary>
        private void ToApply()
        {
            // Writes the flags only when one differs from the baseline. If both match, it falls
            // back to saving pending removals.
            if (this.originalNotify != this.IsCheckedNotify || this.originalInput != IsCheckedInput)
            {
                try
                {
                    App.SettingClass.SetBrowserSetting(this.IsCheckedInput, this.IsCheckedNotify);
                    App.SettingClass.SaveChange();
                    // The SaveChange that removals need has just run, so the pending-removal flag
                    // is cleared with the baseline. On failure neither is updated, so the next
                    // apply tries again.
                    this.isDelete = false;
                    this.originalInput = this.IsCheckedInput;
                    this.originalNotify = this.IsCheckedNotify;
                    // The message is two resource strings joined by a newline.
                    var msg = string.Format("{0}\n{1}", Application.Current.TryFindResource("IDS_MAIN_SAVE_T"), Application.Current.TryFindResource("IDS_WEB_SETTING_TAKE_EFFECT"));
                    NORROLIOMessageBoxViewModel.ShowMessage(this, msg, MessageType.OKType, IconType.InformationImageTemplate);
                }
                catch (COMException ex)
                {
                    LogHelper.WriteException(ex);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }
            }
            else if (isDelete)
            {
                // The flag is cleared only after saving, so a failed save is retried on the next
                // apply.
                try
                {
                    App.SettingClass.SaveChange();
                    isDelete = false;
                    var msg = string.Format("{0}\n{1}", Application.Current.TryFindResource("IDS_MAIN_SAVE_T"), Application.Current.TryFindResource("IDS_WEB_SETTING_TAKE_EFFECT"));
                    NORROLIOMessageBoxViewModel.ShowMessage(this, msg, MessageType.OKType, IconType.InformationImageTemplate);
                }
                catch (COMException ex)
                {
                    LogHelper.WriteException(ex);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void ToDelete()
        {
            // This local shadows the field; the field is set by each removal that succeeds.
            bool? isDelete = NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_PBI_DELETE1"), MessageType.OKCancelType, IconType.InformationImageTemplate);
            // Only an explicit OK (true) proceeds; false or null leaves everything unchanged.
            if (isDelete == true)
            {
                try
                {
                    // The loop iterates SelectedWebSiteItems and removes from WebSiteList, so the
                    // collection being enumerated is not modified. If one removal throws, the
                    // remaining items stay and the earlier removals are still pending.
                    foreach (var item in this.SelectedWebSiteItems)
                    {
                        // The settings entry is removed before the list entry, so if this call
                        // throws, the item also stays visible in WebSiteList.
                        App.SettingClass.removeWebItem(item.WebName);
                        this.WebSiteList.Remove(item);
                        this.isDelete = true;
                    }
                }
                catch (COMException ex)
                {
                    LogHelper.WriteException(ex);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// 编辑
        /// </summary>
        public void ToEdit()
        {
            // Guards the case where the command runs with nothing selected.
            if (this.selectedWebSiteItem != null)
            {
                AutomaticPasswordEditViewModel viewModel = new AutomaticPasswordEditViewModel(this.SelectedWebSiteItem, this.WebSiteList);
                var result = viewManager.ShowDialog<View.AutomaticPasswordEditControl>(MainWindowViewModel.Instance, viewModel);
                if (result == true)
                {
                    // The new name is copied to the old item before the list is cleared; RefreshUI
                    // then rebuilds WebSiteList with new item objects read from settings.
                    this.SelectedWebSiteItem.WebName = viewModel.WebName; //更名
                    //重新加载UI数据
                    this.WebSiteList.Clear();
                    this.RefreshUI();
                }
                else
                {
                    // When the dialog closes without a true result but removed its item, the
                    // removal is marked as pending so the next ToApply saves it.
                    if (viewModel.isDelete)
                    {
                        this.isDelete = true;
                    }
                }
            }
        }

        /// <summary>
        /// 关闭主窗口
        /// </summary>
        protected override void OnDispose()
        {
            // Disposing this view model closes the main window through the shared
            // MainWindowViewModel.
            MainWindowViewModel.Instance.CloseMain();
        }

        /// <summary>
        /// 是否可以删除
        /// </summary>
        /// <returns>bool</returns>
        public bool CanDelete()
        {
            // True whenever a single selected item exists, whatever the size of the
            // multi-selection.
            if (this.SelectedWebSiteItem != null)
                return true;
            return false;
        }

        /// <summary>
        /// 是否可以编辑
        /// </summary>
        /// <returns>bool</returns>
        private bool CanEdit()
        {
            // Unlike CanDelete, this requires the multi-selection to hold exactly one item.
            if (this.SelectedWebSiteItem != null && this.SelectedWebSiteItems.Count == 1)
                return true;
            return false;
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        private void RefreshUI()
        {
            try
            {
                // Stays 0 if the count query throws, in which case nothing is loaded.
                uint recordNum = 0;
                try
                {
                    App.SettingClass.GetTotalWebItemNum(out recordNum);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteWithMethod(ex.Message);
                }


                // Nothing is added when the count is zero. Existing list entries are not cleared
                // here, so callers that reload clear WebSiteList first, as ToEdit does.
                if (recordNum != 0)
                {
                    // _WebItem is a value type, so the array elements are assigned field by field.
                    // Each one starts with a zero index and empty strings before being marshalled.
                    _WebItem[] webData = new _WebItem[recordNum];
                    for (int i = 0; i < recordNum; i++)
                    {
                        webData[i].m_nIndex = 0;
                        webData[i].m_strFormId = string.Empty;
                        webData[i].m_strFormName = string.Empty;
                        webData[i].m_strURL = string.Empty;
                        webData[i].m_strWebName = string.Empty;

                    }

                    // Total bytes equal the marshalled size of one record times the count, e.g. 3
                    // records of S bytes each need 3S bytes.
                    int size = Marshal.SizeOf(webData[0]) * (int)recordNum;

                    // AllocHGlobal returns memory that is not zeroed, so each slot is written
                    // below before the query uses the buffer.
                    IntPtr pWebDataBuf = Marshal.AllocHGlobal(size);

                    for (int i = 0; i < recordNum; i++)
                    {
                        // Record i sits at base address plus i times the record size, e.g. i = 2
                        // starts 2S bytes in. StructureToPtr gets false because the slots hold no
                        // earlier structure to release.
                        IntPtr pTemp = new IntPtr(pWebDataBuf.ToInt64() + Marshal.SizeOf(typeof(_WebItem)) * i);
                        Marshal.StructureToPtr(webData[i], pTemp, false);
                    }

                    try
                    {
                        // recordNum is passed by reference, so the read loop below uses whatever
                        // count the call leaves in it.
                        App.SettingClass.QueryWebItems(pWebDataBuf, ref recordNum);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteWithMethod(ex.Message);
                    }

                    // Every returned record is logged, but only records with a non-empty URL
                    // become list items.
                    for (int i = 0; i < recordNum; i++)
                    {
                        IntPtr pTemp = new IntPtr(pWebDataBuf.ToInt64() + Marshal.SizeOf(typeof(_WebItem)) * i);
                        webData[i] = (_WebItem)Marshal.PtrToStructure(pTemp, typeof(_WebItem));
                        if (!string.IsNullOrEmpty(webData[i].m_strURL))
                        {
                            this.WebSiteList.Add(
                                new WebSiteItemViewModel()
                                {
                                    FormID = webData[i].m_strFormId,
                                    FormName = webData[i].m_strFormName,
                                    Index = webData[i].m_nIndex,
                                    Url = webData[i].m_strURL,
                                    WebName = webData[i].m_strWebName
                                });
                        }
                        LogHelper.WriteWithMethod(string.Format("{0};;{1}",webData[i].m_strFormName, webData[i].m_strURL));
                    }

                    // Reached only when nothing above threw outside the inner try blocks; query
                    // failures are caught and logged, so the buffer is still freed in that case.
                    Marshal.FreeHGlobal(pWebDataBuf);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteWithMethod(ex.Message);
            }

        }

    }
}
