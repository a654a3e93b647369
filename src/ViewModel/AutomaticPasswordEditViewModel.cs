/*
 * The constructor fills InputItems by reading the site's fields from the settings service. Edit
 * opens the information dialog on the selected field and restores the field's value unless that
 * dialog is applied. Delete removes the selected fields from the service at once. Apply renames
 * the site if its name changed, writes back every remaining field and saves. Each step logs a
 * COMException, but only Apply also shows the error and keeps the dialog open.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using NORROLIO.Common;
using NORROLIO.Model;
using NORROLIO.View;
using TFPUWBFClientLib;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// Edits one saved web site: its name and its fields. Apply writes them through the service
    /// and closes with true.
    /// </summary>
    public class AutomaticPasswordEditViewModel : DialogViewModelBase
    {
        /// <summary>
        /// These are the type strings that the service gives fields. They choose the list label,
        /// and "text" also drives the site rename in Edit.
        /// </summary>
        private const string TextType = "text";
        private const string PasswordType = "password";

        private readonly WebSiteItemViewModel webSite;
        /// <summary>
        /// Not read here; it is only handed on to the information dialog.
        /// </summary>
        private readonly ObservableCollection<WebSiteItemViewModel> webList;
        private string webName;
        private AutomaticPasswordItemViewModel selectedItem;
        private RelayCommand editCommand;
        private RelayCommand deleteCommand;
        private RelayCommand applyCommand;

        /// <summary>
        /// Set once a field was removed from the service, so that the page saves the removal even
        /// when this dialog is not applied.
        /// </summary>
        public bool isDelete = false;

        public string WebName
        {
            get
            {
                return this.webName;
            }

            set
            {
                if (this.webName != value)
                {
                    this.webName = value;
                    this.OnPropertyChanged("WebName");
                }
            }
        }

        /// <summary>
        /// The site's fields.
        /// </summary>
        public ObservableCollection<AutomaticPasswordItemViewModel> InputItems { get; private set; }

        public AutomaticPasswordItemViewModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;
                    this.OnPropertyChanged("SelectedItem");
                }
            }
        }

        public ObservableCollection<AutomaticPasswordItemViewModel> SelectedItems { get; private set; }

        public RelayCommand EditCommand
        {
            get
            {
                return this.editCommand ?? (this.editCommand = new RelayCommand(p => this.Edit()));
            }
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                return this.deleteCommand ?? (this.deleteCommand = new RelayCommand(p => this.Delete()));
            }
        }

        public RelayCommand ApplyCommand
        {
            get
            {
                return this.applyCommand ?? (this.applyCommand = new RelayCommand(p => this.Apply()));
            }
        }

        public AutomaticPasswordEditViewModel(WebSiteItemViewModel webSite, ObservableCollection<WebSiteItemViewModel> webList)
        {
            this.webSite = webSite;
            this.webList = webList;
            // This is the editable copy of the site's stored name. Apply compares the two to
            // decide whether to rename.
            this.WebName = webSite.WebName;
            this.InputItems = new ObservableCollection<AutomaticPasswordItemViewModel>();
            this.SelectedItems = new ObservableCollection<AutomaticPasswordItemViewModel>();
            // Loading in the constructor means InputItems is filled by the time the constructor
            // returns.
            this.LoadInputItems();
        }

        /// <summary>
        /// Opens the selected field in the information dialog. Its value stands only when that
        /// dialog is applied.
        /// </summary>
        public void Edit()
        {
            if (this.SelectedItem == null)
            {
                return;
            }
            // The item itself goes to the dialog, so its old value is kept to restore it if the
            // dialog isn't applied.
            string oldValue = this.SelectedItem.ElementValue;
            AutomaticPasswordInformationViewModel viewModel = new AutomaticPasswordInformationViewModel(this.SelectedItem, this.webList, this.webSite);
            // Both null and false count as not applied. On success, take a text field whose old
            // value formed the name: address "a" and old value "bob" give "a-bob". If the value
            // becomes "ann", the site becomes "a-ann". A custom name is left alone.
            if (viewManager.ShowDialog<AutomaticPasswordInformation>(this, viewModel) != true)
            {
                this.SelectedItem.ElementValue = oldValue;
            }
            else if (this.SelectedItem.Type == TextType && this.WebName == this.webSite.Url + "-" + oldValue)
            {
                // A site named by its address and user name, as AutomaticPasswordInformationViewModel
                // keys it, follows the new user name.
                this.WebName = this.webSite.Url + "-" + this.SelectedItem.ElementValue;
            }
        }

        private void Delete()
        {
            try
            {
                // Each removal reaches the service at once, not on Apply. A COMException ends the
                // loop: items removed before it stay removed, and later ones stay listed.
                foreach (AutomaticPasswordItemViewModel item in this.SelectedItems)
                {
                    // This uses the stored site name, because a rename typed into WebName only
                    // takes effect in Apply.
                    App.SettingClass.RemoveInputItem(this.webSite.WebName, item.ID);
                    this.InputItems.Remove(item);
                    // The flag is set only after a removal succeeded.
                    this.isDelete = true;
                }
            }
            catch (COMException ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        private void Apply()
        {
            try
            {
                // The rename comes first, so the field writes below, keyed by the new name, find
                // the site.
                if (this.WebName != this.webSite.WebName)
                {
                    App.SettingClass.ModifyWebName(this.webSite.WebName, this.WebName);
                }
                foreach (AutomaticPasswordItemViewModel item in this.InputItems)
                {
                    // Every field is written back, whether it was edited or not.
                    App.SettingClass.ModifyInputItem(this.WebName, new _WebInputItem()
                    {
                        m_strId = item.ID,
                        m_strName = item.Name,
                        m_strType = item.Type,
                        m_strValue = item.ElementValue
                    });
                }
                // Reached only when every call above succeeded; any COMException skips the save
                // and the close.
                App.SettingClass.SaveChange();
            }
            catch (COMException ex)
            {
                LogHelper.WriteException(ex);
                NORROLIOMessageBoxViewModel.ShowMessage(this, COMHelper.Instance.GetResource(ex), MessageType.OKType, IconType.ErrorImageTemplate);
                return;
            }
            this.ViewDialogResult = true;
            this.CloseView();
        }

        /// <summary>
        /// Reads the site's fields from the service through an unmanaged buffer, as
        /// AutomaticPasswordInformationViewModel does.
        /// </summary>
        private void LoadInputItems()
        {
            try
            {
                uint itemCount = App.SettingClass.QueryInputItemCount(this.webSite.WebName);
                if (itemCount == 0)
                {
                    return;
                }
                int itemSize = Marshal.SizeOf(typeof(_WebInputItem));
                // One block holds itemCount structures back to back, and slot i starts itemSize *
                // i bytes in. If itemSize were 16, the third slot would start at byte 32.
                IntPtr itemIntPtr = Marshal.AllocHGlobal(itemSize * (int)itemCount);
                for (int i = 0; i < itemCount; i++)
                {
                    // The final false tells StructureToPtr not to free old contents, which is
                    // needed because fresh AllocHGlobal memory holds none.
                    _WebInputItem empty = new _WebInputItem() { m_strId = string.Empty, m_strName = string.Empty, m_strType = string.Empty, m_strValue = string.Empty };
                    Marshal.StructureToPtr(empty, new IntPtr(itemIntPtr.ToInt64() + itemSize * i), false);
                }
                // The count is passed by ref and the service can change it, so the read loop uses
                // the value that comes back.
                App.SettingClass.QueryInputItem(this.webSite.WebName, itemIntPtr, ref itemCount);
                for (int i = 0; i < itemCount; i++)
                {
                    _WebInputItem inputItem = (_WebInputItem)Marshal.PtrToStructure(new IntPtr(itemIntPtr.ToInt64() + itemSize * i), typeof(_WebInputItem));
                    this.InputItems.Add(new AutomaticPasswordItemViewModel()
                    {
                        ElementName = inputItem.m_strType == TextType ? (string)Application.Current.TryFindResource("IDS_PBI_LIST_USERNAME")
                            : inputItem.m_strType == PasswordType ? (string)Application.Current.TryFindResource("IDS_PBI_LIST_USERPASSWORD")
                            : inputItem.m_strName,
                        Name = inputItem.m_strName,
                        ElementValue = inputItem.m_strType == TextType && string.IsNullOrEmpty(inputItem.m_strValue) ? inputItem.m_strId : inputItem.m_strValue,
                        ID = inputItem.m_strId,
                        Type = inputItem.m_strType
                    });
                }
                // The buffer is freed only after every slot has been read into InputItems.
                Marshal.FreeHGlobal(itemIntPtr);
            }
            catch (COMException ex)
            {
                LogHelper.WriteException(ex);
            }
        }
    }
}
