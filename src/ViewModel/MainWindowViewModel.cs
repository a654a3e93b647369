/*
 * Backs the main window: it holds five menu collections of one entry each, keeps their selection
 * exclusive and builds the right-hand page for the chosen entry. It also loads fingerprint data
 * from the COM object on App into FingerDataAccess or AllUserFingerList, and from that derives
 * IsHasFinger, which decides which menu entries are enabled. The constructor attaches one shared
 * CollectionChanged handler before it adds the entries, so every entry gets a PropertyChanged
 * handler that reacts when the entry is selected. A 30-second timer shuts the application down
 * unless RefreshRightContent has flagged a sensor re-insertion before it fires. One instance is
 * shared through the static Instance property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input; 
using System.Diagnostics; 
using System.Windows.Interop;
using System.Windows.Threading;
using System.Timers;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using Microsoft.Win32.SafeHandles;
using NORROLIO.Common;
using NORROLIO.Common.ViewModelManager;
using NORROLIO.Model;
using NORROLIO.View;
namespace NORROLIO.ViewModel
{
    /// <summary>
    /// Backs the main window. It holds five menu collections with one entry each and keeps their
    /// selection mutually exclusive. It builds the page for each entry, loads fingerprints through
    /// App.NORROLIOCom, and runs the close timer after sensor re-insertion.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        #region Field
        /// <summary>
        /// The help path is built as program folder + "/help/" + language + "/help" + ".hta", so
        /// language "de-DE" gives "&lt;folder&gt;/help/de-DE/help.hta".
        /// </summary>
        private const string HelpFolderPath = "/help/";
        private const string HelpFileName = "/help";
        private const string HelpExtensions = ".hta";
        /// <summary>
        /// Language folder used when the help file for App.CurrentLanguage does not exist.
        /// </summary>
        private const string DefaultLanguage = "en-US";
        /// <summary>
        /// Interval of the close timer in milliseconds: 30000 ms is the 30 seconds the comment
        /// states.
        /// </summary>
        private const int TIMESPAN = 30000;//Announced 30 seconds due. 
        /// <summary>
        /// When a handler is attached, RefreshRightContent raises this event instead of rebuilding
        /// the current page itself.
        /// </summary>
        public event NotifyReloadEventHandler NotifyReLoadLogonEvent;
        /// <summary>
        /// Raised only by SetFirstItemSelected, and only when a handler is attached.
        /// </summary>
        public event Action CloseOnTabEvent;
        /// <summary>
        /// Set when Instance first creates the view model and also at the end of every constructor
        /// run that does not fail, so it points to the most recently constructed view model.
        /// </summary>
        private static MainWindowViewModel _instance;
        
        private RelayCommand _aboutCommand;
        
        private RelayCommand _helpCommand;
        private Object rightContentObject;
        /// <summary>
        /// Created on the first LoadCloseTimer call and reused afterwards, so its Elapsed handler
        /// is attached only once.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// The order matters: the collections must exist before RegisterUserEvent subscribes to
        /// them, and that must happen before LoadItemData adds entries, because the selection
        /// handler is attached only when an Add is reported. IsHasFinger is still false here, so
        /// the browser, finger-management and setting entries start disabled until SetItemIsEnabled
        /// runs. SystemSettingViewModel.Instance.Init runs before CopySettingItem is read. Only a
        /// NullReferenceException is caught and logged; in that case _instance is not set to this
        /// object.
        /// </summary>
        public MainWindowViewModel()
        {
            try
            {
                Items = new ObservableCollection<ItemModel>();
                SettingItems = new ObservableCollection<ItemModel>();
                BrowserItems = new ObservableCollection<ItemModel>();
                ImportItems = new ObservableCollection<ItemModel>();
                FingerManageItems = new ObservableCollection<ItemModel>();
                IsLogon = false;
                IsDeviceReInsert = false;
                RegisterUserEvent();
                LoadItemData();
                IsCanSetting = App.IsAdministrator;
                
                SystemSettingViewModel.Instance.Init();
                this.SetBrowserItemsEnabled(SystemSettingViewModel.Instance.CopySettingItem.IsCheckedBrowser);
                _instance = this;
            }
            catch (NullReferenceException ex)
            {
                LogHelper.WriteException(ex, string.Format("{0}:Constructor", this.GetType().Name));
                
            }
        }
        #endregion

        #region 公共属性

        

        /// <summary>
        /// Returns the shared view model and constructs one on first access; the constructor also
        /// stores itself, so a later `new` replaces what this returns.
        /// </summary>
        public static MainWindowViewModel Instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new MainWindowViewModel();
                }
                return _instance;
            }
        }
        /// <summary>
        /// 获取主窗体的viewManager属性
        /// </summary>
        public ViewManager MainWindowViewManager
        {
            get
            {
                return viewManager;
            }
        }
        /// <summary>
        /// 主界面菜单左侧，功能选项卡
        /// </summary>
        public ObservableCollection<ItemModel> Items { get; set; }
        /// <summary>
        /// 主界面菜单左侧，设置选项卡
        /// </summary>
        public ObservableCollection<ItemModel> SettingItems { get; set; }
        /// <summary>
        /// 导入导出
        /// </summary>
        public ObservableCollection<ItemModel> ImportItems { get; set; }
        /// <summary>
        /// 浏览器
        /// </summary>
        public ObservableCollection<ItemModel> BrowserItems { get; set; }
        /// <summary>
        /// 指纹管理
        /// </summary>
        public ObservableCollection<ItemModel> FingerManageItems { get; set; }
        /// <summary>
        /// Is Administrator
        /// </summary>
        public bool IsCanSetting { get; set; }

        /// <summary>
        /// Is Logon
        /// </summary>
        public bool IsLogon { get; set; }

        /// <summary>
        /// Has window password.
        /// </summary>
        public bool IsHasWindowPassword { get; set; }

        /// <summary>
        /// Has Finger.
        /// </summary>
        public bool IsHasFinger { get; set; }

        /// <summary>
        /// 全局的所有指纹数据
        /// </summary>
        public List<AllFingerInfoModel> AllUserFingerList { get; set; }

        /// <summary>
        /// 当前用户指纹排列顺序中存在的、记录中不存在的指纹索引数据
        /// </summary>
        public int iUnspecifiedFingerCount { get; set; }

        /// <summary>
        /// 界面加载的右侧内容对象
        /// </summary>
        public Object RightContentObject
        {
            get
            {
                return this.rightContentObject;
            }
            set
            {
                // Notifies only when the reference changes, so assigning the page that is already
                // shown raises nothing.
                if (this.rightContentObject != value)
                {
                    this.rightContentObject = value;
                    this.OnPropertyChanged("RightContentObject");
                }
            }
        }

        /// <summary>
        /// IsDeviceReInsert
        /// 是否w指纹传感器重新插入了
        /// </summary>
        public bool IsDeviceReInsert { get; private set; }

        #region 指纹传感器未重新插入时关闭程序
        /// <summary>
        /// 30秒内指纹传感器未重新插入则关闭程序
        /// </summary>
        public void LoadCloseTimer()
        {
            // Starts a 30-second check. When the timer fires, on a thread-pool thread, a false
            // IsDeviceReInsert queues Application.Shutdown on the UI dispatcher. Trace: Start at 0
            // s, RefreshRightContent at 10 s sets the flag, and at 30 s the flag is true, so the
            // application keeps running. Without that call, shutdown is queued at 30 s.
            if (this.timer == null)
            {
                this.timer = new System.Timers.Timer();
                this.timer.Interval = TIMESPAN;
                this.timer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)；   
                this.timer.Elapsed += new System.Timers.ElapsedEventHandler((object sender, System.Timers.ElapsedEventArgs e) =>
                    {
                        if (!this.IsDeviceReInsert)
                        {
                            // Application.Shutdown must run on the UI thread, so the Elapsed
                            // thread only posts it to the dispatcher.
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                Application.Current.Shutdown();
                            }));
                        }
                        // AutoReset is true, so the timer would fire every 30 seconds; stopping it
                        // here limits each Start to one check, and clearing the flag makes the
                        // next check require a new re-insertion.
                        this.timer.Stop();
                        this.IsDeviceReInsert = false;
                    });
            }
            this.timer.Start();
        } 
        #endregion

        #endregion

        #region 公共方法


        #region Has Window Password
        /// <summary>
        /// 是否设置过windows密码
        /// </summary>
        private void IsHasWindowPwd()
        {
            
            // Probes by calling VerifyWindowsPassword with string.Empty. A normal return leaves
            // the flag false, and any exception, which is logged, sets it to true.
            this.IsHasWindowPassword = false;

            try
            {
                App.WindowRelated.VerifyWindowsPassword(string.Empty);
                this.IsHasWindowPassword = false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "IsHasWindowPwd");
                this.IsHasWindowPassword = true;
            }
        } 
        #endregion

        #region GetCurrentFingerPrint

        /// <summary>
        /// Get current finger print.
        /// </summary>
        public void GetCurrentFingerPrint()
        {
            // Reads the current user's enrolled finger slots into an 11-int unmanaged buffer,
            // marks the matching FingerDataAccess models as recorded, and adds a model for each
            // slot value above 10 that is not yet in FingerList. Any exception outside the COM
            // call leaves IsHasFinger false.
            LogHelper.Write("GetCurrentFingerPrint() start");
            this.IsHasFinger = false;

            try
            {
                uint uiFingerCount = 0;
                //oringin count is 10, but count 11 for Vista or window7 system user bug,the 1th finger id =0
                //window8.1 system the 1th finger Id = 6
                int[] dataArray = new int[11];
                // 11 slots × Marshal.SizeOf(int), which is 4 bytes, gives a 44-byte buffer for the
                // COM call to fill.
                int sizeOfData = Marshal.SizeOf(typeof(int)) * 11;
                IntPtr allocatedIntPt = Marshal.AllocHGlobal(sizeOfData);

                try
                {
                    LogHelper.WriteWithMethod(" App.NORROLIOCom.QueryCurrentUserFingers");
                    // Passes the slot capacity (11) and the buffer; the number of enrolled fingers
                    // comes back in uiFingerCount and is also published as
                    // FingerDataAccess.CurrentFingerCount.
                    App.NORROLIOCom.QueryCurrentUserFingers(11, allocatedIntPt, out uiFingerCount);
                    FingerDataAccess.Instance.CurrentFingerCount = (int)uiFingerCount;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // A COMException is logged and does not stop the method: processing continues
                    // with whatever count is in uiFingerCount.
                    LogHelper.WriteException(ex, "QueryCurrentUserFingers()");
                    
                    // The HRESULT is matched against the end of the exception message; when
                    // another enrollment is in progress, the user gets an error box.
                    if (ex.Message.Trim().EndsWith(COMResult.WINBIO_E_ENROLLMENT_IN_PROGRESS))
                    {
                        NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource("IDS_STRING_MUTEXENROLLMENT"),
                                MessageType.OKType, IconType.ErrorImageTemplate);
                    }
                }
                
                // The finger list is reset before the loop marks entries, so the marks show only
                // this query's result.
                FingerDataAccess.Instance.ResetFingerList();

                LogHelper.Write(String.Format("current user finger count {0}", uiFingerCount.ToString()));

                // With no enrolled fingers, the buffer is freed and the method returns with
                // IsHasFinger still false.
                if (uiFingerCount == 0)
                {
                    this.iUnspecifiedFingerCount = 0;
                    Marshal.FreeHGlobal(allocatedIntPt);

                    return;
                }
                this.iUnspecifiedFingerCount = 0;
                //比较指纹排序，存在的指纹赋值指纹对象，不存在指纹的设置 iUnspecifiedFingerCount
                for (int i = 0; i < dataArray.Length; i++)
                {
                    // Slot i lies at byte offset 4 × i from the start of the buffer, so slot 3 is
                    // read at offset 12.
                    IntPtr currentIntPtr = new IntPtr(allocatedIntPt.ToInt32() + Marshal.SizeOf(typeof(int)) * i);

                    dataArray[i] = (int)Marshal.PtrToStructure(currentIntPtr, typeof(int));
                    LogHelper.Write(String.Format("Current user finger data from COM: {0}", dataArray[i]));
                    // Every one of the 11 slots is read, not only uiFingerCount of them;
                    // GetFingerModel returns null for values it has no model for, and such slots
                    // mark nothing here.
                    FingerprintModel fingerModel = FingerDataAccess.Instance.GetFingerModel((FingerEnum)dataArray[i]);

                    if (fingerModel != null)
                    {
                        fingerModel.IsHasRecord = true;
                        fingerModel.IsCheckedFinger = false;
                        this.IsHasFinger = true;
                        LogHelper.Write(String.Format("Current user finger data: {0}", fingerModel.FingerprintID));
                    }

                    // Values above 10 are counted as unspecified fingers. A model keyed by the
                    // value's string is added to FingerList once, but the counter goes up for
                    // every such slot. Example: slots {12, 12, …} add one model "12" and give
                    // iUnspecifiedFingerCount 2.
                    if (dataArray[i] > 10)
                    {
                        if (FingerDataAccess.Instance.FingerList.Exists((FingerprintModel p) => p.FingerprintID == dataArray[i].ToString()) == false)
                        {
                            FingerprintModel updateFingerPrint = new FingerprintModel(dataArray[i].ToString());

                            updateFingerPrint.IsHasRecord = true;
                            updateFingerPrint.IsCheckedFinger = false;
                            this.IsHasFinger = true;
                            FingerDataAccess.Instance.FingerList.Add(updateFingerPrint);
                        }

                        this.iUnspecifiedFingerCount++;
                        LogHelper.Write(String.Format("run in else, get an unspecified fingers.finger id = {0}.", dataArray[i]));
                    }
                }

                LogHelper.Write(String.Format("unspecified fingers count {0}***************", this.iUnspecifiedFingerCount));
                Marshal.FreeHGlobal(allocatedIntPt);
                LogHelper.Write("GetCurrentFingerPrint() end");
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "GetCurrentFingerPrint()");
                this.IsHasFinger = false;
            }
        }
        /// <summary>
        /// Get All finger as admin
        /// </summary>
        private void GetAllFingerAsAdmin()
        {
            // Fills AllUserFingerList with one entry per enrolled finger of every registered user.
            // BeginQueryFingers must come first because it yields the user count, and
            // EndQueryFingers closes the query after the loop. AllUserFingerList must already
            // exist (LoadComData creates it); any exception is logged.
            try
            {
                LogHelper.Write("GetAllFingerAsAdmin() start");
                UInt32 usUserCount = 0;
                App.NORROLIOCom.BeginQueryFingers(ref usUserCount);
                this.AllUserFingerList.Clear();

                for (int userindex = 0; userindex < usUserCount; userindex++)
                {
                    String domainNameString = string.Empty;
                    String userNameString = string.Empty;
                    UInt32 fingerCountofUser = 0;
                    //oringin count is 10, but count 11 for Vista or win7 system user bug, the 1th finger id =0
                    int[] fingerDataOfUser = new int[11];
                    int dataOfFingers = Marshal.SizeOf(typeof(Int32)) * 11;
                    // A fresh 11-int buffer is allocated for each user and freed on both the skip
                    // path and the normal path.
                    IntPtr allocatedFingerIntPt = Marshal.AllocHGlobal(dataOfFingers);
                    //Get the data of one reigistered user.
                    App.NORROLIOCom.QueryUserFingers((uint)userindex, ref domainNameString, ref userNameString, allocatedFingerIntPt, ref fingerCountofUser);

                    LogHelper.Write(string.Format("domainName:{0}", domainNameString));
                    LogHelper.Write(String.Format("All user finger count {0}", fingerCountofUser.ToString()));

                    // A user with no fingers is skipped without reading the slots.
                    if (fingerCountofUser == 0)
                    {
                        Marshal.FreeHGlobal(allocatedFingerIntPt);
                        continue;
                    }

                    for (int fingerIndex = 0; fingerIndex < 11; fingerIndex++)
                    {
                        IntPtr currentFingerIntPtr = new IntPtr(allocatedFingerIntPt.ToInt32() + Marshal.SizeOf(typeof(Int32)) * fingerIndex);

                        fingerDataOfUser[fingerIndex] = (int)Marshal.PtrToStructure(currentFingerIntPtr, typeof(Int32));
                        LogHelper.Write(String.Format("All user finger data from COM,user name:{0},finger data:{1}",
                            userNameString,
                            fingerDataOfUser[fingerIndex]
                            ));

                        // Unlike the current-user query, any positive slot value becomes an entry
                        // here, with no mapping to a finger model.
                        if (fingerDataOfUser[fingerIndex] > 0)
                        {
                            AllFingerInfoModel fingerModel = new AllFingerInfoModel()
                            {
                                ID = userindex,
                                FingerID = fingerDataOfUser[fingerIndex],
                                UserName = userNameString,
                                DomainName = domainNameString,
                                DomainUserName = string.IsNullOrEmpty(domainNameString) ? userNameString : domainNameString + "\\" + userNameString
                            };

                            this.AllUserFingerList.Add(fingerModel);
                            LogHelper.Write(String.Format("All user finger data: {0}", fingerModel.ToString()));
                        }
                    }

                    Marshal.FreeHGlobal(allocatedFingerIntPt);
                }

                LogHelper.Write("App.NORROLIOCom.EndQueryFingers() now");
                App.NORROLIOCom.EndQueryFingers();
                LogHelper.Write("GetAllFingerAsAdmin() end");
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "GetAllFingerAsAdmin()");
            }
        } 
        #endregion

        #region ShowFirstPage
        /// <summary>
        /// Selecting the first Items entry triggers its PropertyChanged handler, which deselects
        /// the other menus and shows the enrollment page; LoadItemData must have run first.
        /// </summary>
        public void ShowFirstPage()
        {
            this.Items.FirstOrDefault().ItemIsSelect = true;
        }
        #endregion 

        #region Load COM data
        /// <summary>
        /// Load COM data.
        /// </summary>
        public void LoadComData()
        {
            // Order: the Windows password probe, then a new AllUserFingerList (so a later all-user
            // load can clear it), then the current user's fingers. Exceptions are logged, not
            // rethrown.
            try
            {
                this.IsHasWindowPwd();
                this.AllUserFingerList = new List<AllFingerInfoModel>();
                this.LoadFingerData(false);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        #endregion

        #region Load Finger Data.

        ///<summary>
        /// Load Finger Data, Register user.
        /// True: All user, False: Current user
        /// </summary>
        public void LoadFingerData(bool isAllUser)
        {
            // Only an administrator asking for all users gets GetAllFingerAsAdmin; every other
            // case reloads the current user, which is the only path that updates FingerDataAccess
            // and IsHasFinger.
            if (isAllUser == false)
            {
                this.GetCurrentFingerPrint();
            }
            else
            {
                if (App.IsAdministrator)
                {
                    this.GetAllFingerAsAdmin();
                }
                else
                {
                    this.GetCurrentFingerPrint();
                }
            }
        }
        /// <summary>
        /// RefreshFingerDataAndLeftItemState
        /// </summary>
        public void RefreshFingerDataAndLeftItemState()
        {
            // Data is reloaded first because SetItemIsEnabled derives IsHasFinger from the
            // refreshed FingerList.
            this.LoadFingerData(false);
            this.SetItemIsEnabled();
        }
        #endregion

        #region 加载数据

        #region 主菜单数据
        private void LoadItemData()
        {   
            // Each Add raises CollectionChanged, whose handler attaches the selection logic to the
            // new entry. The enabled flags read IsHasFinger as it is at this moment and are
            // recalculated later by SetItemIsEnabled.
            Items.Add(new ItemModel()
            {
                DisplayName = (string)Application.Current.TryFindResource("IDS_ENROLL_CAPTION"),
                ItemIndex = ItemNameEnum.FingerprintEnroll,
                ItemIsSelect = false
            });
            
            BrowserItems.Add(new ItemModel()
            {
                DisplayName = (string)Application.Current.TryFindResource("IDS_PASSWORDBANK_CAPTION"),
                ItemIndex = ItemNameEnum.Automaticpassword,
                ItemIsEnabled = this.IsHasFinger
            });

            FingerManageItems.Add(new ItemModel()
            {
                DisplayName = (string)Application.Current.TryFindResource("IDS_FINGERCONTROL_CAPTION"),
                ItemIndex = ItemNameEnum.FingerprintManagement,
                ItemIsEnabled = this.IsHasFinger
            });

            ImportItems.Add(new ItemModel()
            {
                DisplayName = (string)Application.Current.TryFindResource("IDS_IMPORTEXPORT_CAPTION"),
                ItemIndex = ItemNameEnum.ImportExport,
            });

            // The setting entry needs both administrator rights and at least one enrolled finger.
            SettingItems.Add(new ItemModel()
            {
                DisplayName = (string)Application.Current.TryFindResource("IDS_SETTING_CAPTION"),
                ItemIndex = ItemNameEnum.Setting,
                //设置菜单，根据指纹的注册情况来设置，如果没有指纹则不准许登录进行设置。
                ItemIsEnabled = App.IsAdministrator && this.IsHasFinger
            });
        } 
        #endregion

 
        #endregion


        #region 属性更改事件

        /// <summary>
        /// Set item is enabled.
        /// </summary>
        public void SetItemIsEnabled()
        {
            // Recomputes IsHasFinger from FingerList (any entry with IsHasRecord), without
            // querying COM, and updates the three dependent entries. Each collection must hold its
            // entry; any exception is logged.
            try
            {
                LogHelper.Write("SetItemIsEnabled()");

                this.IsHasFinger = FingerDataAccess.Instance.FingerList.Exists(p => p.IsHasRecord == true);

                //Setting item enabled
                this.SettingItems.FirstOrDefault().ItemIsEnabled = App.IsAdministrator && this.IsHasFinger;

                //Finger manage
                this.FingerManageItems.FirstOrDefault().ItemIsEnabled = this.IsHasFinger;

                //Browser item enabled
                this.SetBrowserItemsEnabled(SystemSettingViewModel.Instance.CopySettingItem.IsCheckedBrowser);
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        /// <summary>
        /// Set browser item is enabled.
        /// </summary>
        public void SetBrowserItemsEnabled(bool isEnabled)
        {
            // Resulting state: with no enrolled finger the browser entry is disabled whatever
            // isEnabled says; otherwise it follows isEnabled, which the callers take from the
            // browser setting's check box.
            this.BrowserItems.FirstOrDefault().ItemIsEnabled = true;

            if (this.IsHasFinger == false)
            {
                this.BrowserItems.FirstOrDefault().ItemIsEnabled = false;
                return;
            }

            this.BrowserItems.FirstOrDefault().ItemIsEnabled = isEnabled;
        }

        /// <summary>
        /// 集合更改事件.
        /// </summary>
        private void RegisterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add notifications are handled, and only the first new item gets a handler;
            // LoadItemData adds one item per call, so each entry gets exactly one.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            if (e.NewItems == null || e.NewItems.Count == 0)
            {
                return;
            }

            ItemModel item = e.NewItems[0] as ItemModel;

            // Reacts only when ItemIsSelect becomes true. It re-evaluates enabled states, finds
            // which of the five collections owns the item, sets the other four entries to
            // unselected, and builds the page. Deselecting the others fires their handlers with
            // ItemIsSelect false, so they do nothing.
            item.PropertyChanged += new PropertyChangedEventHandler((object itemSender, PropertyChangedEventArgs ea) =>
            {
                if (ea.PropertyName == "ItemIsSelect" && item.ItemIsSelect == true)
                {
                    //当菜单被选中时，激发该事件，这里重新调用一次IsAdmistatori()语句，是判断当前用户是否是管理员，是管理员，设置菜单才允许进入
                    this.SetItemIsEnabled();

                    if (this.Items.FirstOrDefault() == item)
                    {
                        item.ItemIsSelect = true;

                        this.SettingItems.FirstOrDefault().ItemIsSelect = this.ImportItems.FirstOrDefault().ItemIsSelect =
                            this.BrowserItems.FirstOrDefault().ItemIsSelect = this.FingerManageItems.FirstOrDefault().ItemIsSelect = false;
                    }

                    if (this.SettingItems.FirstOrDefault() == item)
                    {
                        item.ItemIsSelect = true;

                        this.Items.FirstOrDefault().ItemIsSelect = this.ImportItems.FirstOrDefault().ItemIsSelect =
                            this.BrowserItems.FirstOrDefault().ItemIsSelect = this.FingerManageItems.FirstOrDefault().ItemIsSelect = false;
                    }

                    if (this.ImportItems.FirstOrDefault() == item)
                    {
                        item.ItemIsSelect = true;
                        this.Items.FirstOrDefault().ItemIsSelect = this.SettingItems.FirstOrDefault().ItemIsSelect =
                            this.BrowserItems.FirstOrDefault().ItemIsSelect = this.FingerManageItems.FirstOrDefault().ItemIsSelect = false;
                    }

                    if (this.BrowserItems.FirstOrDefault() == item)
                    {
                        item.ItemIsSelect = true;

                        this.Items.FirstOrDefault().ItemIsSelect = this.SettingItems.FirstOrDefault().ItemIsSelect =
                            this.ImportItems.FirstOrDefault().ItemIsSelect = this.FingerManageItems.FirstOrDefault().ItemIsSelect = false;
                   }

                    if (this.FingerManageItems.FirstOrDefault() == item)
                    {
                        item.ItemIsSelect = true;
                        this.Items.FirstOrDefault().ItemIsSelect = this.SettingItems.FirstOrDefault().ItemIsSelect =
                            this.ImportItems.FirstOrDefault().ItemIsSelect = this.BrowserItems.FirstOrDefault().ItemIsSelect = false;
                    }

                    // The page is rebuilt on every selection, even of the entry already selected,
                    // and a change notice is raised again explicitly.
                    RightContentObject = GetObject(item.ItemIndex);
                    OnPropertyChanged("RightContentObject");
                }
            });
        }
        /// <summary>
        /// Register user event
        /// </summary>
        private void RegisterUserEvent()
        {
            // All five collections share one handler; it tells the menus apart by comparing the
            // item with each collection's first entry.
            this.Items.CollectionChanged += RegisterCollectionChanged;
            this.SettingItems.CollectionChanged += RegisterCollectionChanged;
            this.FingerManageItems.CollectionChanged += RegisterCollectionChanged;
            this.ImportItems.CollectionChanged += RegisterCollectionChanged;
            this.BrowserItems.CollectionChanged += RegisterCollectionChanged;
        }
        #endregion


        public void SetFirstItemSelected()
        {
    
            // Only raises the event; nothing here changes the selection.
            if (this.CloseOnTabEvent != null)
            {
                this.CloseOnTabEvent();
            }
        }
        /// <summary>
        /// 刷新右边内容
        /// </summary>
        public void RefreshRightContent()
        {
            // Marks the sensor as re-inserted, so a pending close-timer check does not shut the
            // application down.
            this.IsDeviceReInsert = true;
            
            //通知前台界面进行重新加载
            if (this.NotifyReLoadLogonEvent != null)
            {

                this.NotifyReLoadLogonEvent();
            }
            else
            {
                // The rebuild branch requires RightContentObject to be non-null. It replaces only
                // the finger-management, import/export and fourth/fifth enrollment pages with
                // fresh controls and view models, and any other page stays as it is.
                AsynCallBack.Instance.Sender = null;
                if (RightContentObject.GetType() == typeof(FingerManageControl))
                {
                    RightContentObject = new FingerManageControl()
                    {
                        DataContext = new FingerManageViewModel()
                    };
                }
                else if (RightContentObject.GetType() == typeof(ImportExportControl))
                {
                    RightContentObject = new ImportExportControl()
                    {
                        DataContext = new ImportExportViewModel()
                    };
                }
                else if (RightContentObject.GetType() == typeof(EnrollFourthControl))
                {
                    EnrollFourthControl pageEnrollFourth = RightContentObject as EnrollFourthControl;
                    // The enrollment steps carry SelectFingerID into the new view model, so the
                    // same finger stays selected after the reload.
                    string fingerID = (pageEnrollFourth.DataContext as EnrollFourthViewModel).SelectFingerID;
                    RightContentObject = new EnrollFourthControl()
                    {
                        DataContext = new EnrollFourthViewModel(fingerID)
                    };
                }
                else if (RightContentObject.GetType() == typeof(EnrollFifthControl))
                {
                    EnrollFifthControl pageEnrollFifth = RightContentObject as EnrollFifthControl;
                    string fingerID = (pageEnrollFifth.DataContext as EnrollFifthViewModel).SelectFingerID;
                    RightContentObject = new EnrollFifthControl()
                    {
                        DataContext = new EnrollFifthViewModel(fingerID)
                    };
                } 
            }
        }
        #region 菜单切换到不同的UserControl
        /// <summary>
        /// 根据菜单ID返回对应的UserControl对象
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        public object GetObject(ItemNameEnum itemIndex)
        {
            // Maps a menu entry to a new page. Every page except the setting page first resets the
            // enroll COM session: Export for import/export and Normal otherwise. Any exception is
            // logged and null is returned, which leaves the right side empty.
            object obj = null;
            try
            {
                switch (itemIndex)
                {
                    case ItemNameEnum.Automaticpassword:
                        App.ResetEnrollCom(TFPUWBFClientLib.OpenSessionCode.Normal); 
                        obj = new AutomaticPasswordControl()
                        {
                            DataContext = new AutomaticPasswordViewModel()
                        };
                        break;
                    case ItemNameEnum.FingerprintEnroll:
                        // Goes through the static Instance, which refers to the most recently
                        // constructed view model, to reload fingers before the branches read
                        // IsHasFinger.
                        this.Items.FirstOrDefault().ItemIsSelect = true;
                        Instance.RefreshFingerDataAndLeftItemState();
                        // Decision: logged on → second enrollment step. Not logged on with a
                        // finger → second step plus a finger logon dialog. With no finger → first
                        // step, whose argument equals IsHasWindowPassword.
                        if (this.IsLogon == true)
                        {
                            obj = new EnrollSecondControl()
                            {
                                DataContext = new EnrollSecondViewModel(string.Empty)
                            };
                        }
                        else if (this.IsHasWindowPassword == true)
                        {
                            if (this.IsHasFinger == true)
                            {
                                obj = new EnrollSecondControl()
                                {
                                    DataContext = new EnrollSecondViewModel(string.Empty)
                                };
                                this.FirstVerifyLogonByFinger();
                            }
                            else
                            {
                                obj = new EnrollFirstControl()
                                {
                                    DataContext = new EnrollFirstViewModel(true)
                                };
                            }
                        }
                        else
                        {
                            if (this.IsHasFinger == true)
                            {
                                obj = new EnrollSecondControl()
                                {
                                    DataContext = new EnrollSecondViewModel(string.Empty)
                                };
                                this.FirstVerifyLogonByFinger();
                            }
                            else
                            {
                                obj = new EnrollFirstControl()
                                {
                                    DataContext = new EnrollFirstViewModel(false)
                                };
                            }

                        }
                        break;
                    case ItemNameEnum.FingerprintManagement:
                        App.ResetEnrollCom(TFPUWBFClientLib.OpenSessionCode.Normal);
                        obj = new FingerManageControl()
                        {
                            DataContext = new FingerManageViewModel()
                        };
                        break;
                    case ItemNameEnum.ImportExport:
                        App.ResetEnrollCom(TFPUWBFClientLib.OpenSessionCode.Export);
                        obj = new ImportExportControl()
                        {
                            DataContext = new ImportExportViewModel()
                        };
                        break;
                    case ItemNameEnum.Setting:
                        //Load data of setting
                        this.LoadSettingData();
                        obj = new SystemSettingControl() { DataContext = SystemSettingViewModel.Instance };
                        break;
                    default:
                        App.ResetEnrollCom(TFPUWBFClientLib.OpenSessionCode.Normal);
                        obj = new EnrollFirstControl()
                        {
                            DataContext = new EnrollFirstViewModel(true)
                        };
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }

            return obj;
        }

        /// <summary>
        /// Load data of setting
        /// </summary>
        private void LoadSettingData()
        {
            // The wait cursor is queued at Send priority so it shows before the reload runs.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
            {
                Application.Current.MainWindow.Cursor = Cursors.Wait;
            }));
            using (BackgroundWorker updateUI = new BackgroundWorker())
            {
                // The worker thread only posts the session reset and Init back to the dispatcher,
                // so both run on the UI thread and the worker finishes as soon as they are queued.
                updateUI.DoWork += new DoWorkEventHandler((object sender, DoWorkEventArgs e) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
                    {
                        App.ResetEnrollCom(TFPUWBFClientLib.OpenSessionCode.Normal);
                        SystemSettingViewModel.Instance.Init();
                    }));
                });
                // The arrow cursor is queued at Normal priority, which is below Send, so the
                // already queued Init runs before the cursor is restored.
                updateUI.RunWorkerCompleted += new RunWorkerCompletedEventHandler((object sender, RunWorkerCompletedEventArgs e) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Application.Current.MainWindow.Cursor = Cursors.Arrow;
                    }));
                });
                updateUI.RunWorkerAsync();
            }   
        }

        /// <summary>
        /// First verify logon by finger to open browser.
        /// </summary>
        private void FirstVerifyLogonByFinger()
        {
            // Runs only when nobody is logged on.
            if (this.IsLogon == true)
            {
                return;
            }
            // Posted to the dispatcher so the modal dialog opens after the current selection
            // handling has finished and the page has been assigned.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    FingerLogonViewModel viewModel = new FingerLogonViewModel();
                    this.MainWindowViewManager.ShowDialog<FingerLogonControl>(this, viewModel);

                    // A null verification result (dialog closed without a decision) ends the
                    // application; true or false keep it running.
                    if (viewModel.IsVerifySuccess == null)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteException(ex);
                }
            }));
        }


        #endregion

        #region Command
        #region 关于菜单的命令
        /// <summary>
        /// AboutCommand
        /// </summary>
        public RelayCommand AboutCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                if (_aboutCommand == null)
                {
                    _aboutCommand = new RelayCommand((p) => ToOpenAbout());

                }
                return _aboutCommand;
            }
        }

        /// <summary>
        /// HelpCommand
        /// </summary>
        public RelayCommand HelpCommand
        {
            get
            {
                if (_helpCommand == null)
                {
                    _helpCommand = new RelayCommand((p) => ToOpenHelp());

                }
                return _helpCommand;
            }
        }

        /// <summary>
        /// Command的相应方法，用于加载关于指纹的详细观点.end.
        /// </summary>
        private void ToOpenHelp()
        {
            try
            {
                // The help folder is looked up next to the running executable, not in the current
                // working directory.
                string currentAppPath = Process.GetCurrentProcess().MainModule.FileName;
                string currentDirectory = Directory.GetParent(currentAppPath).FullName;
                
                string helpFilePath = currentDirectory + HelpFolderPath + App.CurrentLanguage + HelpFileName + HelpExtensions;

                if (!File.Exists(helpFilePath))
                {
                    LogHelper.Write(String.Format("Help File Path :{0} not found, use defaule language {1}",helpFilePath, DefaultLanguage));
                    helpFilePath = currentDirectory + HelpFolderPath + DefaultLanguage + HelpFileName + HelpExtensions;
                }
                
                // Above the DPI150 level, the integer value of SystemDPIEnum.DPI165 is inserted
                // before ".hta", selecting a separate high-DPI help file.
                if(App.CurrentDPI > (int)SystemDPIEnum.DPI150)
                {
                    helpFilePath = helpFilePath.Replace(HelpExtensions, ((int)SystemDPIEnum.DPI165).ToString() + HelpExtensions);
                }

                // This check runs after the language fallback and the DPI change, so a missing
                // high-DPI file is not retried without the DPI suffix; the method just logs and
                // returns.
                if (!File.Exists(helpFilePath))
                {
                    LogHelper.Write(String.Format("Help File Path :{0} Not Found", helpFilePath));
                    return;
                }
                LogHelper.Write(String.Format("Help File Path :{0}", helpFilePath));
                // Opens the .hta file through its shell association; only FileNotFoundException is
                // caught.
                Process.Start(helpFilePath);
            }
            catch (FileNotFoundException ex)
            {
                LogHelper.WriteException(ex, "ToOpenHelp");
                
            }

        }

        /// <summary>
        /// 打开关于菜单的视图
        /// </summary>
        private void ToOpenAbout()
        {
            // Shows the About view as a dialog owned by this view model.
            viewManager.ShowDialog<AboutView>(this, new AboutViewModel());
        }

        /// <summary>
        /// 从这开始，是关于指纹关闭操作相关的动作.
        /// </summary>
        public void CloseMain()
        {
            // Shuts down only after the user confirms; AsynCallBack's Sender is cleared first.
            if (ShowCloseConfirm())
            {
                AsynCallBack.Instance.Sender = null;
                
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// OnDispose
        /// </summary>
        protected override void OnDispose()
        {
            // Disposing asks for the same confirmation, but base.OnDispose runs whether or not the
            // user agreed to quit.
            CloseMain();
            base.OnDispose();
        }


        /// <summary>
        /// 显示关闭确认.
        /// </summary>
        /// <returns></returns>
        public bool ShowCloseConfirm()
        {
            bool? dialogResult = NORROLIOMessageBoxViewModel.ShowMessage(
                (string)Application.Current.TryFindResource("IDS_MAIN_QUITCONFIRM"), MessageType.YesNoType, IconType.QuestImageTemplate);

            // A closed box (null) and "No" both count as not confirmed.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                return true;
            }

            return false;

        }
        #endregion


        #endregion


        #region Delegate

        /// <summary>
        /// RefreshContent
        /// </summary>
        public delegate void NotifyReloadEventHandler();

        #endregion


        #endregion

        /// <summary>
        /// Shows the given page directly. AsynCallBack's Sender is cleared for every page except
        /// the fourth and fifth enrollment steps, which keep it, matching RefreshRightContent
        /// rebuilding those steps in place.
        /// </summary>
        public void ShowPage(UserControl userControl)
        {
            this.RightContentObject = userControl;

            if (!(userControl is EnrollFourthControl) && !(userControl is EnrollFifthControl))
            {
                AsynCallBack.Instance.Sender = null;
            }
        }

        public void OnUserSwitch()
        {
            LogHelper.WriteWithMethod(" Call ResetEnrollCom");
            // The session is reset with the UserSwitch code before the exit message is sent.
            App.ResetEnrollCom(TFPUWBFClientLib.OpenSessionCode.UserSwitch);
            LogHelper.WriteWithMethod("NORROLIO EXIT");
            // PostMessage queues the exit message to the main window and returns at once, so the
            // following log line records the post, not the exit.
            App.SafeNativeMethods.PostMessage(App.NORROLIOMainWindowHandle, NORROLIOMessageDefine.NORROLIO_EXIT, IntPtr.Zero, IntPtr.Zero);
            LogHelper.WriteWithMethod("NORROLIO EXITED");
        }
    }
}
