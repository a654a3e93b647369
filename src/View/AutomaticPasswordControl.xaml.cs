/*
 * Keeps the view model's SelectedWebSiteItems collection in step with the website list's own
 * selection. Key handlers switch the list's selection mode (Ctrl to Multiple, Shift to Extended)
 * and record which modifier is held and which was pressed last. The mouse-down handler reads those
 * flags to drop back to Single mode and reset the collection on a plain click on text. The
 * mouse-up handler then rebuilds the collection from the list's selected rows while a modifier is
 * held. Other handlers move focus on Tab, open editing on double-click and tell App.SettingClass
 * when the control unloads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NORROLIO.Common;
using NORROLIO.ViewModel;
using NORROLIO.Model;
using System.Windows.Threading;

namespace NORROLIO.View
{
    /// <summary>
    /// AutomaticPasswordControl.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticPasswordControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// True only while the matching modifier is physically held: set in the list's KeyDown
        /// handler and cleared in its KeyUp handler.
        /// </summary>
        bool IsCtrlKeyDown, IsShiftKeyDown;
        /// <summary>
        /// Remembers whether Ctrl (true) or Shift (false) was pressed last; key release never
        /// clears it, so it picks the branch of the next mouse-down even after both keys are up.
        /// </summary>
        bool IsCtrlKey;
        public AutomaticPasswordControl()
        {
            InitializeComponent();
            // Tab on the close button makes the main window select its first item.
            closeBtn.PreviewKeyDown += new KeyEventHandler(delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Tab)
                {
                    MainWindowViewModel.Instance.SetFirstItemSelected();
                }
            });
            // DataContext is read once, right after InitializeComponent; the arrow-key handler
            // below uses this captured reference and skips its update when it is null.
            AutomaticPasswordViewModel automaticPasswordViewModel = this.DataContext as AutomaticPasswordViewModel;
            // The preview phase runs before the list moves. Down sets the view model index one
            // past the current row and stops at the last row. Up sets it one before and stops at
            // row 0.
            this.listView.PreviewKeyDown += new KeyEventHandler(delegate(object sender, KeyEventArgs e)
            {

                if (e.Key == Key.Down)
                {
                    if ((this.listView.SelectedIndex < this.listView.Items.Count - 1) && automaticPasswordViewModel != null)
                    {
                        automaticPasswordViewModel.ItemSelectIndex = this.listView.SelectedIndex + 1;
                    }
                }
                if (e.Key == Key.Up)
                {
                    if (this.listView.SelectedIndex > 0 && automaticPasswordViewModel != null)
                    {
                        automaticPasswordViewModel.ItemSelectIndex = this.listView.SelectedIndex - 1;
                    }
                }
            });

            // KeyDown only fires while the list has focus. The selection mode set here stays after
            // the key is released; only the mouse-down reset puts it back to Single.
            this.listView.KeyDown += new KeyEventHandler(delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    listView.SelectionMode = SelectionMode.Multiple;
                    IsCtrlKeyDown = true;
                    IsCtrlKey = true;
                }
                if (e.Key == Key.RightShift || e.Key == Key.LeftShift)
                {
                    listView.SelectionMode = SelectionMode.Extended;
                    IsShiftKeyDown = true;
                    IsCtrlKey = false;
                }
            });

            // Clears only the held flags; SelectionMode and IsCtrlKey keep their values.
            this.listView.KeyUp += new KeyEventHandler(delegate(object sender, KeyEventArgs e)
            {
                if (e.Key ==Key.LeftCtrl || e.Key==Key.RightCtrl)
                {
                    IsCtrlKeyDown = false;
                }
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    IsShiftKeyDown = false;
                }
            });

            // The preview phase runs before the ListView applies the click to its selection, so a
            // reset here happens before the clicked row is selected.
            this.listView.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(delegate(object sender, MouseButtonEventArgs e)
            {
                if (IsCtrlKey)
                {
           
                    // Example: press and release Ctrl, then click a row's text. IsCtrlKey is true
                    // and IsCtrlKeyDown is false, so the collection is cut back to the single
                    // selected item and the list returns to Single mode.
                    if (!IsCtrlKeyDown)
                    {
                        if (e.OriginalSource.GetType() == typeof(TextBlock))
                        {
                            ClearSelectedItems();
                            listView.SelectionMode = SelectionMode.Single;
                        }
                    }
                    else
                    {
                        // With Ctrl still held, the collection is emptied so the mouse-up handler
                        // can refill it from the list's current selection.
                        if (listView.SelectedItems != null && listView.SelectedItems.Count > 0)
                        {
                            AutomaticPasswordViewModel viewModel = this.DataContext as AutomaticPasswordViewModel;
                            if (viewModel != null)
                            {
                                viewModel.SelectedWebSiteItems.Clear();

                            }
                        }
                    }
                }
                else
                {
                    // In the Shift branch, a click without Shift held resets only when it lands on
                    // a TextBlock; a click on any other element leaves both the mode and the
                    // collection unchanged.
                    if (!IsShiftKeyDown)
                    {
                        if (e.OriginalSource.GetType() == typeof(TextBlock))
                        {
                            ClearSelectedItems();
                            listView.SelectionMode = SelectionMode.Single;
                        }
                    }
                }
                
            });
            this.listView.MouseLeftButtonUp += new MouseButtonEventHandler(delegate(object sender, MouseButtonEventArgs e)
            {
                // Runs after the click has changed the list's selection, so SelectedItems already
                // includes the clicked row.
                if (IsCtrlKeyDown || IsShiftKeyDown )
                {
                    AutomaticPasswordViewModel viewModel = this.DataContext as AutomaticPasswordViewModel;

                        if (viewModel != null && listView.SelectedItems != null)
                        {

                            viewModel.SelectedWebSiteItems.Clear();
                            // When the list reports no selected rows but the view model still
                            // holds a single SelectedWebSiteItem, that item is kept as the only
                            // entry.
                            if(viewModel.SelectedWebSiteItem!=null && listView.SelectedItems.Count==0)
                            {
                                viewModel.SelectedWebSiteItems.Add(viewModel.SelectedWebSiteItem);
                            }
                            else
                            {
                                foreach (object item in listView.SelectedItems)
                                {
                                    viewModel.SelectedWebSiteItems.Add(item as WebSiteItemViewModel);
                                }
                            }
                        }

                }
                else
                {
                    // A click with no modifier held leaves the collection holding at most the view
                    // model's single selected item.
                    ClearSelectedItems();
                }
                
            });

            
            this.Unloaded += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                try
                {
                    // A COMException from the leave notification is logged rather than allowed to
                    // escape the Unloaded event.
                    App.SettingClass.OnBrowserPasswordLeave();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    LogHelper.WriteException(ex);
                }
            });
        }
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

        }
        /// <summary>
        /// Editing opens only when at most one row is selected and the double-click landed on a
        /// TextBlock; a double-click anywhere else is marked handled and does nothing.
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.listView.SelectedItems.Count > 1)
                return;
            AutomaticPasswordViewModel viewModel = this.DataContext as AutomaticPasswordViewModel;
            if (e.OriginalSource.GetType() != typeof(TextBlock))
            {
                e.Handled = true;
                return;
            }
            if (viewModel != null)
            {
                viewModel.ToEdit();
            }
        }

        /// <summary>
        /// Resets the collection to exactly the view model's single SelectedWebSiteItem, or leaves
        /// it empty when that item is null.
        /// </summary>
        private void ClearSelectedItems()
        {

            AutomaticPasswordViewModel vm = this.DataContext as AutomaticPasswordViewModel;

            if (vm != null && vm.SelectedWebSiteItems != null)
            {
                vm.SelectedWebSiteItems.Clear();                
            }
            if (vm != null && vm.SelectedWebSiteItem != null)
            {   
                vm.SelectedWebSiteItems.Add(vm.SelectedWebSiteItem);
            }
          
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The edit button is enabled for exactly one selected row; zero or two or more rows
            // disable it.
            if (this.listView.SelectedItems.Count == 1)
            {
               this. BtnEdit.IsEnabled = true;
            }
            else
            {
                this. BtnEdit.IsEnabled = false;
            }
            Console.WriteLine(this.listView.SelectedItems.Count.ToString());
        }

    }
}
