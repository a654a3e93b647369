/*
 * Lists enrolled fingerprints and deletes the ones the user selects. The list is built from the
 * current user's local finger records, or for an administrator from every user's fingers held by
 * MainWindowViewModel, with each row given a running display ID starting at 1. DeleteCommand
 * passes a list of those display IDs to ToDelete, which asks for confirmation, maps them back to
 * rows and sends the finger numbers to App.NORROLIOCom in an unmanaged int array. A normal user's
 * list is then edited in place and renumbered, while an administrator's list is reloaded in full
 * through InitFinger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NORROLIO.Common;
using NORROLIO.Model;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// 指纹管理VIEWMODEL
    /// </summary>
    public class FingerManageViewModel : ViewModelBase
    {
        /// <summary>
        /// -1 means no row is selected, which keeps DeleteCommand disabled.
        /// </summary>
        private int itemSelectIndex = -1;
        private RelayCommand deleteCommand;

        /// <summary>
        /// 指纹数据
        /// </summary>
        public ObservableCollection<FingerManagerInfoMoel> FingerItems { get; set; }

        #region public properties

        public int ItemSelectIndex
        {
            get 
            { 
                return itemSelectIndex; 
            }
            set
            {
                if (itemSelectIndex != value)
                {
                    itemSelectIndex = value;
                    OnPropertyChanged("ItemSelectIndex");
                }
            }
        }
      
        #endregion 

        #region  command
        /// <summary>
        /// 删除指纹命令
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get
            {
                // Created once on first access; CanExecute depends only on ItemSelectIndex, so the
                // command is enabled whenever some row is selected.
                return this.deleteCommand ?? (this.deleteCommand = new RelayCommand(p => this.ToDelete(p),
                        () => this.ItemSelectIndex >= 0));
            }
        }
        #endregion

        public FingerManageViewModel()
        {
            FingerItems = new ObservableCollection<FingerManagerInfoMoel>();

            InitFinger();
        }


        /// <summary>
        /// 删除指纹
        /// </summary>
        /// <param name="parameter"></param>
        private void ToDelete(object parameter)
        {
            var result = NORROLIOMessageBoxViewModel.ShowMessage(
                (string)Application.Current.TryFindResource("IDS_MES_FINGERDELETE_SELECTED_TEXT"),
                MessageType.YesNoType, IconType.QuestImageTemplate);
            // Both a null result and No cancel the deletion before the parameter is examined.
            if (result == null || result == false)
            {
                LogHelper.Write("User delete cancel....");
                return;
            }
           if (parameter == null)
            {
                return;
            }
            try
            {
                // The parameter must be a List<int> of row display IDs, not finger numbers; any
                // other type makes the as-cast yield null and the foreach throw, which the catch
                // below logs.
                List<int> deleteFingerList = parameter as List<int>;

                List<FingerManagerInfoMoel> deleteList = new List<FingerManagerInfoMoel>();
                foreach (var fID in deleteFingerList)
                {
                    // Display IDs that match no current row are skipped, so stale IDs delete
                    // nothing.
                    FingerManagerInfoMoel row = FingerItems.FirstOrDefault(p => p.ID == fID);
                    if (row != null)
                    {
                        deleteList.Add(row);
                    }
                }

                if (App.IsAdministrator)
                {
                    DeleteByAdministrator(deleteList);
                }
                else
                {
                    DeleteByNormalUser(deleteList);
                }

                // Refreshes enabled states in the main window after the list has changed.
                MainWindowViewModel.Instance.SetItemIsEnabled();
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteException(ex);
                return;
            }
           
        }

        /// <summary>
        /// 普通用户删除指纹
        /// </summary>
        /// <param name="deleteFingerList"></param>
        private void DeleteByNormalUser(List<FingerManagerInfoMoel> deleteFingerList)
        {
            try
            {
                //调用TFPUWBFClient.dll接口
                var fingerID = from item in deleteFingerList
                               select item.FingerID;
                
                // With an empty list fArray[0] throws before anything is allocated; the catch
                // below logs it and nothing is deleted.
                int[] fArray = fingerID.ToArray();
                // Buffer size is 4 bytes per Int32, e.g. three fingers need 12 bytes, copied as
                // one contiguous native array for the unmanaged call.
                int size = Marshal.SizeOf(fArray[0]) * fArray.Length;
                IntPtr pArr = Marshal.AllocHGlobal(size);
                Marshal.Copy(fArray, 0, pArr, fArray.Length);

                App.NORROLIOCom.DeleteCurrentUserFingers(pArr, (uint)fArray.Length);
                Marshal.FreeHGlobal(pArr);
                // fingerID is a deferred query over deleteFingerList, not FingerItems, so removing
                // rows in this loop does not change what it enumerates.
                foreach (var item in fingerID)
                {
                    //更新本地数据
                    FingerprintModel fModel = FingerDataAccess.Instance.GetFingerModel((FingerEnum)item);
                    // Keeps the shared FingerDataAccess record in step with the deletion without
                    // reloading.
                    fModel.IsHasRecord = false;

                    FingerItems.Remove(FingerItems.FirstOrDefault(p => p.FingerID == item));
                }

                // Removal leaves gaps in the display IDs, so they are renumbered.
                ReOrderItems();

            }
            catch (System.Exception ex)
            {
                LogHelper.WriteException(ex, "DeleteByNormalUser");
                return;
            }

        }

        /// <summary>
        /// 域管理员删除指纹
        /// </summary>
        /// <param name="deleteFingerList"></param>
        private void DeleteByAdministrator(List<FingerManagerInfoMoel> deleteFingerList)
        {
            

            try
            {
                List<string> domainuserList = deleteFingerList.Select(p => p.DomainUserName).Distinct().ToList();
                if (domainuserList == null)
                {
                    LogHelper.Write("domainuserList is null");
                    return;
                }
                foreach (string domainUserName in domainuserList)
                {
                    List<FingerManagerInfoMoel> deleteList = deleteFingerList.FindAll(p => p.DomainUserName == domainUserName);
                    if (deleteList == null)
                    {
                        LogHelper.Write("deleteList is null");
                        continue;
                    }
                    var fingerIDS = from item in deleteList
                                   select item.FingerID;
                    int[] fArray = fingerIDS.ToArray();
                    int size = Marshal.SizeOf(fArray[0]) * fArray.Length;
                    IntPtr pArr = Marshal.AllocHGlobal(size);
                    Marshal.Copy(fArray, 0, pArr, fArray.Length);

                    var currentData = MainWindowViewModel.Instance.AllUserFingerList;
                    // DeleteUserFingers needs the separate DomainName and UserName, which are
                    // taken from the first entry in AllUserFingerList with the same combined name.
                    var updateUser = currentData.FirstOrDefault(p => p.DomainUserName == domainUserName);
                    App.NORROLIOCom.DeleteUserFingers(updateUser.DomainName, updateUser.UserName, pArr, (uint)fArray.Length);
                    Marshal.FreeHGlobal(pArr);
                    
                }
                // Instead of editing rows in place, the whole list is rebuilt from freshly loaded
                // data for every user.
                InitFinger();
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteException(ex, "DeleteByAdministrator");
                return;
            }
        }

        /// <summary>
        /// 删除后的列表重新排序
        /// </summary>
        private void ReOrderItems()
        {
            // Example: after deleting the row with ID 2 from IDs 1, 2, 3, 4, the remaining rows 1,
            // 3, 4 become 1, 2, 3.
            for (int i = 0; i < FingerItems.Count; i++)
            {
                FingerItems[i].ID = i + 1;
            }
        }

        /// <summary>
        /// 获取初始化的数据
        /// </summary>
        private void InitFinger()
        {
            // Posted at Send priority so the wait cursor is set ahead of other queued work.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() =>
            {
                //显示Wait光标 
                Application.Current.MainWindow.Cursor = Cursors.Wait;
                return;
            }));

            BackgroundWorker worker = new BackgroundWorker();
            try
            {
                worker.DoWork += (sender, args) =>
                {
                    // DoWork only queues the reload onto the UI dispatcher, so LoadFingerData and
                    // every change to FingerItems run on the UI thread, where WPF requires changes
                    // to a bound ObservableCollection to happen.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() =>
                        {
                    //重新获取指纹数据
                    MainWindowViewModel.Instance.LoadFingerData(true);
                    FingerItems.Clear();
                    if (App.IsAdministrator)
                    {
                        LoadFingerAsAdministrator();
                        // When no user has any fingers at all, the local finger records are reset
                        // as well.
                        if (MainWindowViewModel.Instance.AllUserFingerList.Count == 0)
                        {
                            FingerDataAccess.Instance.ResetFingerList();
                        }
                    }
                    else
                    {
                        LoadFingerAsNormalUser();
                    }

                    // True when at least one local record is still enrolled; with an empty
                    // FingerList it is false.
                    MainWindowViewModel.Instance.IsHasFinger = FingerDataAccess.Instance.FingerList.Exists(p => p.IsHasRecord == true);
                    
                    MainWindowViewModel.Instance.SetItemIsEnabled();

                          }));
                };
                // Restores the normal cursor once the worker finishes.
                worker.RunWorkerCompleted += (sender, args) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        Application.Current.MainWindow.Cursor = Cursors.Arrow;
                        return;
                    }));
                };
                worker.RunWorkerAsync();
            }
            finally
            {
                worker.Dispose();
            }
        }

        /// <summary>
        /// 加载当前用户指纹
        /// </summary>
        private void LoadFingerAsNormalUser()
        {
            try
            {
                int id = 0;
                foreach (var item in FingerDataAccess.Instance.FingerList)
                {
                    if (item.IsHasRecord)
                    {
                        // A finger number already in the list is not added again, so duplicate
                        // records produce only one row.
                        if (!FingerItems.ToList().Exists(p => p.FingerID == int.Parse(item.FingerprintID)))
                        {
                            string str = "";
                            // Finger numbers 1 to 10 use the FingerEnum name as a resource key,
                            // e.g. 3 looks up ((FingerEnum)3).ToString(); anything outside that
                            // range, such as 0 or 11, gets the IDS_UNSPECIFIED_FINGER text.
                            if (int.Parse(item.FingerprintID) > 10 || int.Parse(item.FingerprintID) <= 0)
                            {
                                str = (string)Application.Current.TryFindResource("IDS_UNSPECIFIED_FINGER");
                            }
                            else
                            {
                                 str = (string)Application.Current.TryFindResource(((FingerEnum)int.Parse(item.FingerprintID)).ToString());
                            }
                            FingerItems.Add(new FingerManagerInfoMoel()
                            {
                                ID = ++id,
                                FingerID = int.Parse(item.FingerprintID),
                                FingerName = String.IsNullOrEmpty(str) ? str : str.TrimStart(),
                                UserName = App.CurrentUserName,
                                DomainUserName = String.IsNullOrEmpty(App.CurrentDomain) ? App.CurrentUserName : App.CurrentDomain + "\\" + App.CurrentUserName
                            });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        /// <summary>
        /// 加载域管理员指纹
        /// </summary>
        private void LoadFingerAsAdministrator()
        {
            try
            {
                int id = 0;
                foreach (var item in MainWindowViewModel.Instance.AllUserFingerList)
                {
                    // Rows are unique per finger number and user name, so two users with the same
                    // finger number both get a row.
                    if (!FingerItems.ToList().Exists(p => p.FingerID == item.FingerID && p.UserName == item.UserName))
                    {
                        string str = "";
                        // Same 1-to-10 resource-key rule as the normal-user loader.
                        if (item.FingerID > 10 || item.FingerID <= 0)
                        {
                            str = (string)Application.Current.TryFindResource("IDS_UNSPECIFIED_FINGER");
                        }
                        else
                        {
                             str = (string)Application.Current.TryFindResource(((FingerEnum)item.FingerID).ToString());
                        }
                        FingerItems.Add(new FingerManagerInfoMoel()
                        {
                            ID = ++id,
                            FingerID = item.FingerID,
                            FingerName = String.IsNullOrEmpty(str) ? str : str.TrimStart(),
                            UserName = item.UserName,
                            DomainUserName = item.DomainUserName
                        });
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        protected override void OnDispose()
        {
            // Disposing this view model closes the main window through MainWindowViewModel.
            MainWindowViewModel.Instance.CloseMain();
            
        }
        
    }
}
