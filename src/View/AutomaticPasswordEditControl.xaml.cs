/*
 * Window that edits the items listed in lvWebsitList, keeping the view model's SelectedItems
 * collection in step with the list's selection. Ctrl and Shift key handlers switch the list to
 * Multiple or Extended mode and set flags for the held and last-pressed modifier. Mouse-down reads
 * those flags to reset to Single mode on a plain click on text, and mouse-up rebuilds
 * SelectedItems from the list while a modifier is held. A double-click asks the view model to edit
 * its selected item.
 */
using System;
using System.Windows;
using NORROLIO.ViewModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NORROLIO.Model;

namespace NORROLIO.View
{
    /// <summary>
    /// AutomaticPasswordEditControl.xaml 的交互逻辑
    /// </summary>
    public partial class AutomaticPasswordEditControl : System.Windows.Window
    {
        /// <summary>
        /// True only while the matching modifier is held; set on KeyDown and cleared on KeyUp.
        /// </summary>
        bool IsCtrlKeyDown, IsShiftKeyDown;
        /// <summary>
        /// True when Ctrl was the last modifier pressed and false after Shift; it survives key
        /// release and picks the mouse-down branch.
        /// </summary>
        bool IsCtrlKey;

        public AutomaticPasswordEditControl()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                // ActualWidth is 0 until layout has run, so the width is set on Loaded. Example:
                // ActualWidth 100 with left margins of 10 and 10 gives 460 - 100 - 10 - 10 = 340.
                borderWebName.Width = 460 - txbName.ActualWidth - txbName.Margin.Left - borderWebName.Margin.Left;

            });
            // The mode set here stays after release; only a mouse-down reset returns the list to
            // Single.
            lvWebsitList.KeyDown += new KeyEventHandler(delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    lvWebsitList.SelectionMode = SelectionMode.Multiple;
                    IsCtrlKeyDown = true;
                    IsCtrlKey = true;
                }
                if (e.Key == Key.RightShift || e.Key == Key.LeftShift)
                {
                    lvWebsitList.SelectionMode = SelectionMode.Extended;
                    IsShiftKeyDown = true;
                    IsCtrlKey = false;

                }
            });

            lvWebsitList.KeyUp += new KeyEventHandler(delegate(object sender, KeyEventArgs e)
            {
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    IsCtrlKeyDown = false;
                }
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    IsShiftKeyDown = false;
                }
            });

            // Preview handler, so it runs before the click changes the list's selection.
            lvWebsitList.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(delegate(object sender, MouseButtonEventArgs e)
            {
                if (IsCtrlKey)
                {

                    if (!IsCtrlKeyDown)
                    {
                        if (e.OriginalSource.GetType() == typeof(TextBlock))
                        {
                            ClearSelectedItems();
                            lvWebsitList.SelectionMode = SelectionMode.Single;                            
                        }
                    }
                    else
                    {
                        // While Ctrl is held, SelectedItems is emptied so the mouse-up handler can
                        // refill it from the list.
                        if (lvWebsitList.SelectedItems != null && lvWebsitList.SelectedItems.Count > 0)
                        {
                            AutomaticPasswordEditViewModel model = this.DataContext as AutomaticPasswordEditViewModel;
                            if (model != null)
                            {
                                model.SelectedItems.Clear();

                            }
                        }
                    }
                }
                else
                {
                    // In the Shift branch, only a click on a TextBlock without Shift held triggers
                    // the reset.
                    if (!IsShiftKeyDown)
                    {
                        if (e.OriginalSource.GetType() == typeof(TextBlock))
                        {
                            ClearSelectedItems();
                            lvWebsitList.SelectionMode = SelectionMode.Single;
                        }
                    }
                }

            });
            lvWebsitList.MouseLeftButtonUp += new MouseButtonEventHandler(delegate(object sender, MouseButtonEventArgs e)
            {
                if (IsCtrlKeyDown || IsShiftKeyDown)
                {
                    AutomaticPasswordEditViewModel vm = this.DataContext as AutomaticPasswordEditViewModel;

                    if (vm != null && lvWebsitList.SelectedItems != null)
                    {

                        vm.SelectedItems.Clear();
                        // An empty list selection with a single SelectedItem still set keeps that
                        // item as the only entry; otherwise each selected row is added.
                        if (vm.SelectedItem != null && lvWebsitList.SelectedItems.Count == 0)
                        {
                            vm.SelectedItems.Add(vm.SelectedItem);
                        }
                        else
                        {
                            foreach (object item in lvWebsitList.SelectedItems)
                            {
                                vm.SelectedItems.Add(item as AutomaticPasswordItemViewModel);
                            }
                        }
                    }
                    return;
                }
                else
                {
                    // A click with no modifier held leaves SelectedItems holding at most the
                    // single SelectedItem.
                    ClearSelectedItems();
                }


            });

        }
        /// <summary>
        /// Edit runs whenever SelectedItem is set, with no check on how many rows are selected or
        /// where the click landed.
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AutomaticPasswordEditViewModel viewModel = this.DataContext as AutomaticPasswordEditViewModel;
            if (viewModel != null && viewModel.SelectedItem != null)
            {
                viewModel.Edit();
            }
        }

        /// <summary>
        /// Resets SelectedItems to just SelectedItem, or leaves it empty when SelectedItem is null.
        /// </summary>
        private void ClearSelectedItems()
        {

            AutomaticPasswordEditViewModel vm = this.DataContext as AutomaticPasswordEditViewModel;

            if (vm != null && vm.SelectedItems != null)
            {
                vm.SelectedItems.Clear();
            }
            if (vm != null && vm.SelectedItem != null)
            {
                vm.SelectedItems.Add(vm.SelectedItem);
            }
        }
    }
}
