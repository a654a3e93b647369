/*
 * User control that shows a list of finger records and keeps, for a delete button, the IDs of the
 * currently selected items. Keyboard handlers switch the list between multiple and extended
 * selection, depending on whether Ctrl or Shift was pressed last. Mouse handlers use those flags
 * to either reset the collected IDs or rebuild them from the list's selection. AddItems is the one
 * place that rebuilds the IDs and hands them to the delete button as its command parameter. On
 * load, the list's visual tree is walked to make every Rectangle transparent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NORROLIO.Common;
using NORROLIO.ViewModel;
using System.Windows.Media;
namespace NORROLIO.View
{
    public partial class FingerManageControl : UserControl
    {
        private const int MINWIDTH = 160;

        /// <summary>
        /// True only while a Ctrl key is held down on the list; KeyUp clears it.
        /// </summary>
        private bool IsCtrlKeyDown = false;

        private bool IsShiftKeyDown = false;

        /// <summary>
        /// Records which modifier was pressed last: true after Ctrl, false after Shift. It is never
        /// reset on key release, and it picks the branch taken in the mouse-down handler.
        /// </summary>
        private bool IsCtrlKey=false;

        /// <summary>
        /// A single instance created in the constructor and kept for the control's lifetime; it is
        /// cleared and refilled, never replaced.
        /// </summary>
        private List<int> selectedFingerIDs;

        public FingerManageControl()
        {
            InitializeComponent();
            this.Loaded += (sender, args) =>
            {
                this.EnumVisual(this.listView as Visual);
            };
            this.closeBtn.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key==Key.Tab)
                {
                    MainWindowViewModel.Instance.SetFirstItemSelected();
                }
            };
            // DataContext is read once, during construction; if it is not a FingerManageViewModel
            // at that moment, viewModel stays null and the arrow-key handlers below do nothing.
            var viewModel = this.DataContext as FingerManageViewModel;
            this.listView.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Down)
                {
                    // Down moves the view model's index by one unless the last item is already
                    // selected; with 5 items and index 4, nothing changes. Up stops at index 0 in
                    // the same way.
                    if (this.listView.SelectedIndex<this.listView.Items.Count - 1)
                    {
                        if (viewModel!=null)
                        {
                            viewModel.ItemSelectIndex = this.listView.SelectedIndex + 1;
                        }
                    }
                }
                if (e.Key == Key.Up)
                {
                    if (this.listView.SelectedIndex>0)
                    {
                        if (viewModel != null)
                        {
                            viewModel.ItemSelectIndex = this.listView.SelectedIndex - 1;
                        }
                    }
                }
            };
            this.listView.KeyDown += (sender, e) =>
            {
                // Ctrl allows toggling several items by clicking, and Shift allows range
                // selection. Neither mode is undone on key release; only a plain click on item
                // text returns the list to single selection.
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    this.listView.SelectionMode = SelectionMode.Multiple;
                    this.IsCtrlKeyDown = true;
                    IsCtrlKey = true;
                }
                else if (e.Key == Key.RightShift || e.Key == Key.LeftShift)
                {
                    this.listView.SelectionMode = SelectionMode.Extended;
                    this.IsShiftKeyDown = true;
                    IsCtrlKey = false;
                }
            };
            this.listView.KeyUp += (sender, e) =>
            {
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    this.IsCtrlKeyDown = false;
                }
                else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    this.IsShiftKeyDown = false;
                }
            };
            this.listView.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // With Ctrl last pressed but now released, a click on item text drops the
                // collected IDs and switches back to single selection. With Ctrl held and
                // something selected, the IDs are rebuilt before the click changes the selection.
                if (IsCtrlKey)
                {
                    if (!IsCtrlKeyDown)
                    {
                        if (e.OriginalSource.GetType() == typeof(TextBlock))
                        {
                            ClearSelectedItems();
                            listView.SelectionMode = SelectionMode.Single;
                            return;
                        }
                    }
                    else
                    {
                        if (this.listView.SelectedItems != null && this.listView.SelectedItems.Count > 0)
                        {
                            AddItems();
                            return;
                        }
                    }
                }
                else
                {
                    // When Shift is not held, a click on text clears the IDs and goes to single
                    // selection; the event is not marked handled, so the list still processes the
                    // click.
                    if (!IsShiftKeyDown)
                    {
                        if (e.OriginalSource.GetType() == typeof(TextBlock))
                        {
                            ClearSelectedItems();
                            listView.SelectionMode = SelectionMode.Single;
                        }
                    }
                }
            };
            // After a click with a modifier held, the IDs are rebuilt again so they match the
            // selection that the click produced.
            this.listView.MouseLeftButtonUp += (sender, e) =>
            {
                if (this.IsCtrlKeyDown||IsShiftKeyDown)
                {
                    AddItems();
                }
            };
            this.listView.SelectionChanged += (sender, e) =>
            {
                AddItems();
            };
            this.selectedFingerIDs = new List<int>();
        }

        private void ClearSelectedItems()
        {
            selectedFingerIDs.Clear();
        }

        /// <summary>
        /// Rebuilds the IDs from scratch in selection order and skips duplicates; selected items
        /// with IDs 3, 7 and 3 give [3, 7]. An empty selection leaves the list empty, and each
        /// selected item must be a FingerManagerInfoMoel or the cast throws.
        /// </summary>
        private void AddItems()
        {
            selectedFingerIDs.Clear();
            if (this.listView.SelectedItems != null && this.listView.SelectedItems.Count > 0)
            {
                for (int i = 0; i < this.listView.SelectedItems.Count; i++)
                {
                    NORROLIO.Model.FingerManagerInfoMoel finger = (NORROLIO.Model.FingerManagerInfoMoel)this.listView.SelectedItems[i];
                    if (!selectedFingerIDs.Exists(p => p == finger.ID))
                    {
                        selectedFingerIDs.Add(finger.ID);
                    }
                }
            }
            // The same list instance is assigned every time, so ClearSelectedItems also empties
            // what the delete button holds.
            this.btnDelete.CommandParameter = selectedFingerIDs;
        }

        /// <summary>
        /// Walks the tree depth-first, descending into each child before checking whether it is a
        /// Rectangle. Each call has its own try, so an exception is logged and ends only the loop
        /// of the call that raised it, and the parent's remaining children are still visited.
        /// </summary>
        private void EnumVisual(Visual visual)
        {
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
                {
                    Visual child = (Visual)VisualTreeHelper.GetChild(visual, i);
                    EnumVisual(child);

                    if (child is System.Windows.Shapes.Rectangle)
                    {
                        System.Windows.Shapes.Rectangle rectangle = child as System.Windows.Shapes.Rectangle;
                        rectangle.Fill = Brushes.Transparent;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
        }
    }
}
