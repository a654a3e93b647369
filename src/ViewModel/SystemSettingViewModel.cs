/*
 * Shows the system settings for editing and writes them back through a COM settings client. Init
 * reads the stored settings with GetSetting, hands that read and the bound SystemSettingItem to
 * CloneUtil.CopyObject, and records the boot flag. ApplyCommand runs ToApply, which compares the
 * bound values with a fresh read, writes them through App.SettingClass, reports the outcome and
 * calls Init again. IsEnabledSingle is recomputed from IsCheckedBoot and a WBF logon query
 * whenever IsCheckedBoot changes. Both _instance and oldBootValue are static, so they are shared
 * by every instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using NORROLIO.Common;
using NORROLIO.Config;
using NORROLIO.Model;
using TFPUWBFClientLib;

namespace NORROLIO.ViewModel
{
    public class SystemSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Each constructor call overwrites this, so Instance returns the most recently constructed
        /// view model, not necessarily the first.
        /// </summary>
        private static SystemSettingViewModel _instance;
        private string settingMessage = string.Empty;
        private bool isEnabledSingle;
        public SystemSettingViewModel()
        {
            SystemSettingItem = new SystemSettingModel();
            CopySettingItem = new SystemSettingModel();
            // The handler is attached to this particular SystemSettingItem object; assigning a new
            // object to the property would leave the handler on the old one.
            SystemSettingItem.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "IsCheckedBoot")
                {
                    SetEnabledSingle();
                }
            };

            _instance = this;
        }
        public static SystemSettingViewModel Instance
        {
            get
            {
                // Lazily creates an instance only when none has been constructed yet; the
                // constructor already stores itself in _instance.
                if (_instance == null)
                {
                    _instance = new SystemSettingViewModel();
                }
                return _instance;
            }
        }

        public SystemSettingModel SystemSettingItem
        {
            get;
            set;
        }

        public SystemSettingModel CopySettingItem
        {
            get;
            set;
        }

        public string SettingMessage
        {
            get
            {
                return settingMessage;
            }
            set
            {
                if (this.settingMessage != value)
                {
                    settingMessage = value;
                    this.OnPropertyChanged("SettingMessage");
                }
            }
        }

        public bool IsEnabledSingle
        {
            get
            {
                return isEnabledSingle;
            }
            set
            {
                if (this.isEnabledSingle != value)
                {
                    this.isEnabledSingle = value;
                    this.OnPropertyChanged("IsEnabledSingle");
                }
            }
        }

        private RelayCommand applyCommand;
        public RelayCommand ApplyCommand
        {
            get
            {
                // The command is created once and cached; its parameter is ignored.
                return applyCommand ?? (applyCommand = new RelayCommand(p => { ToApply(); }));
            }
        }

        public void Init()
        {
            CopySettingItem = GetSetting();
            CloneUtil.CopyObject(CopySettingItem, SystemSettingItem);
            // Keeps the stored boot state so ToApply can tell when boot is being switched from off
            // to on.
            oldBootValue = SystemSettingItem.IsCheckedBoot;
            SetEnabledSingle();
        }

        /// <summary>
        /// The result equals IsCheckedBoot AND the queried permission: boot true and not allowed
        /// gives false, boot false always gives false. If the COM query throws, the value set from
        /// IsCheckedBoot alone remains.
        /// </summary>
        private void SetEnabledSingle()
        {
            try
            {
                // The initial true is overwritten by the out parameter when the query succeeds.
                bool isSingleAllowed = true;
                this.IsEnabledSingle = this.SystemSettingItem.IsCheckedBoot;
                ISetting settingClient = new SettingClass();
                settingClient.QueryWBFLogonSetting(out isSingleAllowed);
                if (!isSingleAllowed)
                {
                    this.IsEnabledSingle = this.SystemSettingItem.IsCheckedBoot ? isSingleAllowed : false;
                }
            }
            catch (COMException ex)
            {
                LogHelper.WriteWithMethod(ex.Message);
            }        
        }

        /// <summary>
        /// On a COM failure the logged exception is swallowed and a fresh model with default values
        /// is returned. Each call also clears SettingMessage and sets it again only for the
        /// disabled result.
        /// </summary>
        private SystemSettingModel GetSetting()
        {
            SystemSettingModel systemSettingItem = new SystemSettingModel();
            try
            {
                SettingMessage = string.Empty;
                ISetting settingClient = new SettingClass();
                _MainSetting mainSetting = new _MainSetting();
                PBASettingResult pbaSettingResult = new PBASettingResult();
                settingClient.QueryMainSetting(ref mainSetting, out pbaSettingResult);

                if (pbaSettingResult == PBASettingResult.PBA_SETTING_SUCCESS_DISABLED)
                {
                    SettingMessage = (string)Application.Current.TryFindResource(@"IDS_SettingMessage");
                }
                // The stored values are integers, so any nonzero value maps to true.
                systemSettingItem.IsCheckedSingle = Convert.ToBoolean(mainSetting.SSO);
                systemSettingItem.IsCheckedShow = Convert.ToBoolean(mainSetting.m_EnrollWizard);
                systemSettingItem.IsCheckedBoot = Convert.ToBoolean(mainSetting.PBA);
                systemSettingItem.IsCheckedBrowser = Convert.ToBoolean(mainSetting.m_AutoPasswordBrow);
                systemSettingItem.IsCheckedLogon = Convert.ToBoolean(mainSetting.m_DisablePassword);
                systemSettingItem.IsCheckedProtection = Convert.ToBoolean(mainSetting.m_FileProtection);
                
            }
            catch (COMException e)
            {
                LogHelper.WriteException(e);
            }
            return systemSettingItem;
        }

        /// <summary>
        /// Static, so every instance shares it; it is updated by Init and after the boot prompt.
        /// </summary>
        private static bool oldBootValue=false;
        private void ToApply()
        {
            // When nothing differs from the stored settings, ToApply does nothing at all, not even
            // SetEnabledSingle.
            if (IsValueChanged())
            {
                try
                {
                    // The BIOS password notice is shown only on an off-to-on change of the boot
                    // option.
                    if (oldBootValue == false && SystemSettingItem.IsCheckedBoot)
                    {
                        NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource(@"IDS_STRING_MSGBIOPWD"), MessageType.OKType, IconType.InformationImageTemplate);
                        oldBootValue = SystemSettingItem.IsCheckedBoot;
                    }
                    PBASettingResult pbaSettingResult = new PBASettingResult();
                    _MainSetting mainSetting = new _MainSetting();

                    mainSetting.m_AutoPasswordBrow = Convert.ToInt32(SystemSettingItem.IsCheckedBrowser);
                    mainSetting.m_DisablePassword = Convert.ToInt32(SystemSettingItem.IsCheckedLogon);
                    mainSetting.m_EnrollWizard = Convert.ToInt32(SystemSettingItem.IsCheckedShow);
                    mainSetting.m_FileProtection = Convert.ToInt32(SystemSettingItem.IsCheckedProtection);
                    mainSetting.PBA = Convert.ToInt32(SystemSettingItem.IsCheckedBoot);
                    mainSetting.SSO = Convert.ToInt32(SystemSettingItem.IsCheckedSingle);
                    
                    // The pbaSettingResult returned by the write is not examined.
                    App.SettingClass.SetMainSetting(mainSetting, out pbaSettingResult);

                    NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource(@"IDS_SETTING_SAVE_SUCCESS"), MessageType.OKType, IconType.InformationImageTemplate);

                    // Re-reading makes the bound item show what was actually stored before the
                    // browser items are enabled from it.
                    Init();
                    MainWindowViewModel.Instance.SetBrowserItemsEnabled(SystemSettingItem.IsCheckedBrowser);
                }
                catch (COMException)
                {
                    // On failure Init is skipped, so the edited, unsaved values stay in the form.
                    NORROLIOMessageBoxViewModel.ShowMessage((string)Application.Current.TryFindResource(@"IDS_SETTING_SAVE_FAIL"), MessageType.OKType, IconType.ErrorImageTemplate);
                }
                // Runs after both a successful and a failed save.
                SetEnabledSingle();                
            }
        }

        public bool IsValueChanged()
        {
            // This performs a full COM read through GetSetting, which also resets SettingMessage
            // as a side effect.
            return !IsEqual(this.SystemSettingItem, this.GetSetting());
        }

        /// <summary>
        /// Compares the public properties declared on T by reflection, skipping RelayCommand-typed
        /// ones; either argument being null makes the result false. Values go through
        /// Object.Equals, so boxed booleans compare by value.
        /// </summary>
        private bool IsEqual<T>(T obj1, T obj2)
        {
            if (obj1 == null || obj2 == null)
            {
                return false;
            }
            Type type = typeof(T);
            System.Reflection.PropertyInfo[] properties = type.GetProperties();
            foreach (System.Reflection.PropertyInfo propertyInfo in properties)
            {
                if (propertyInfo.PropertyType != typeof(RelayCommand))//避免比较Command
                {
                    object value1 = propertyInfo.GetValue(obj1, null);
                    object value2 = propertyInfo.GetValue(obj2, null);
                    if (!Object.Equals(value1, value2))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected override void OnDispose()
        {
            // Disposing this view model closes the main window through MainWindowViewModel.
            MainWindowViewModel.Instance.CloseMain();
        }
    }
}
