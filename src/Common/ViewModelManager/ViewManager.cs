/*
 * Keeps a list of live WPF controls, and creates, shows and finds windows and views for view
 * models. A view is registered once it sits in a window: with no window yet, registration waits
 * for its Loaded event, and the entry is dropped when the hosting window closes. Dialogs and
 * windows are built by reflection from their types and get the view model as DataContext. They are
 * wired so that dragging with the left mouse button moves them and loading or unloading registers
 * them with the manager from ViewManagerLocator. Owner windows for dialogs are found by matching a
 * view model by reference against the registered controls' DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using NORROLIO.Common.Helper;
using NORROLIO.ViewModel;

namespace NORROLIO.Common.ViewModelManager
{
    public class ViewManager    
    {
        /// <summary>
        /// Registered controls, searched by exact view type or by DataContext; both RegisterView
        /// and GetView add without checking for an existing entry.
        /// </summary>
        private readonly List<Control> controlList;

        public ViewManager()
        {
            controlList = new List<Control>();
        }

        public void RegisterView(Control view)
        {
            try
            {
                Window owner = Window.GetWindow(view);
                if (owner == null)
                {
                    // LateRegister unhooks this handler before calling RegisterView again, so each
                    // wait is retried on one Loaded event.
                    view.Loaded += LateRegister;
                }
                else
                {
                    // Every registration hooks Closed again, and each Closed call removes one
                    // matching control.
                    owner.Closed += OwnerOnClosed;
                    controlList.Add(view);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "Register");
            }
        }

        public void UnRegisterView(Control view)
        {
            // List.Remove drops the first equal entry and does nothing when the control is not in
            // the list.
            controlList.Remove(view);
        }

        private void RegisterWindowEvent(Window win)
        {
            // A left-button press on the window is marked handled and then drags the window
            // through its native handle.
            win.MouseLeftButtonDown += (sender, e) =>
            {
                e.Handled = true;
                Window window = sender as Window;
                var helper = new WindowInteropHelper(window);
                WindowHelper.DragMoving(window, helper.Handle);
            };
            // Loading and unloading register the window with the manager resolved through
            // ViewManagerLocator rather than with this instance.
            win.Loaded += (sender, args) =>
            {
                ViewManagerLocator.ResolveViewManager<ViewManager>().RegisterView(win);
            };

            win.Unloaded += (sender, args) =>
            {
                ViewManagerLocator.ResolveViewManager<ViewManager>().UnRegisterView(win);
            };
        }

        private void LateRegister(object sender, RoutedEventArgs e)
        {
            try
            {
                Control owner = sender as Control;
                if (owner != null)
                {
                    owner.Loaded -= LateRegister;
                    // If the control still has no window, RegisterView hooks Loaded again and
                    // waits for the next load.
                    RegisterView(owner);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "LateRegister");
            }
        }

        private void OwnerOnClosed(object sender, EventArgs e)
        {
            try
            {
                // this must be a window
                Control owner = sender as Control;
                if (owner != null)
                {
                    // Takes the first registered control whose window is the closed one. If none
                    // matches, null is passed on and UnRegisterView removes nothing.
                    Control view = controlList.Where(view1 => Window.GetWindow(view1) == owner).FirstOrDefault();
                    UnRegisterView(view);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "OwnerClosed");
            }
        }

        public void DisposeView(Type viewType)
        {
            // Matching is on the exact runtime type, so a subclass of viewType is not removed.
            Control control = controlList.FirstOrDefault(p => p.GetType() == viewType);
            if (control != null)
            {
                controlList.Remove(control);
            }
        }

        public bool? ShowDialog<T>(object ownerViewModel, object viewModel) where T : Window
        {
            return ShowDialog(ownerViewModel, viewModel, typeof (T));
        }

        /// <summary>
        /// Creates a fresh view model of type V through its parameterless constructor before
        /// building the dialog.
        /// </summary>
        public bool? ShowDialog<T, V>(object ownerViewModel) where T : Window where V : DialogViewModelBase
        {
            return ShowDialog(ownerViewModel, typeof (V), typeof (T));
        }

        private bool? ShowDialog(object ownerViewModel, Type viewModelType, Type dialogType)
        {
            var viewModel = Activator.CreateInstance(viewModelType);
            return ShowDialog(ownerViewModel, viewModel, dialogType);
        }

        private bool? ShowDialog(object ownerViewModel, object viewModel, Type dialogType)
        {
            // The window is created outside the try, so a constructor failure reaches the caller,
            // while failures in the setup below are logged and the dialog is still shown.
            var dlg = (Window) Activator.CreateInstance(dialogType);
            try
            {
                // Only dialog view models get IsShowDialog set; any other object is bound as it
                // is.
                if (viewModel is DialogViewModelBase)
                {
                    (viewModel as DialogViewModelBase).IsShowDialog = true;
                }
                dlg.DataContext = viewModel;
                // The owner is the window holding the control bound to ownerViewModel, or null
                // when none is registered, which centres the dialog on the screen instead.
                dlg.Owner = FindOwnerWindow(ownerViewModel);
                RegisterWindowEvent(dlg);
                if (dlg.Owner == null)
                {
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    if (dlg.Owner == Application.Current.MainWindow)
                    {
                        App.SubView = dlg;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "ShowDialog");
            }
            // Blocks until the dialog closes and returns its DialogResult.
            return dlg.ShowDialog();
        }

        public void ShowView<T>(object viewModel) where T : Window
        {
            ShowView(viewModel, typeof (T));
        }

        public void ShowView<T, V>() where T : Window where V : ViewModelBase
        {
            var viewModel = Activator.CreateInstance(typeof (V));
            ShowView(viewModel, typeof (T));
        }

        /// <summary>
        /// Non-modal: Show returns at once, and any failure in creating or wiring the window is
        /// logged, with nothing shown.
        /// </summary>
        private void ShowView(object viewModel, Type dialogType)
        {
            try
            {
                var win = (Window)Activator.CreateInstance(dialogType);
                win.DataContext = viewModel;
                RegisterWindowEvent(win);
                win.Show();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "ShowView");
            }
        }

        public Control GetView(Type viewType, Type viewModelType)
        {
            // A cached view of this type is returned with its existing DataContext, and no view
            // model is created for it.
            Control control = controlList.FirstOrDefault(p => p.GetType() == viewType);
            if (control != null)
            {
                return control;
            }
            control = (Control) Activator.CreateInstance(viewType);
            var viewModel = Activator.CreateInstance(viewModelType);
            if (control != null && viewModel != null)
            {
                control.DataContext = viewModel;
                // Caching the new view means later calls for the same view type return this
                // instance.
                controlList.Add(control);
                return control;
            }
            return null;
        }

        private Control GetView(Type viewType, object viewModelType)
        {
            Control control = controlList.FirstOrDefault(p => p.GetType() == viewType);
            if (control != null)
            {
                return control;
            }
            control = (Control) Activator.CreateInstance(viewType);
            // Binds the given object itself; a null object returns null and leaves the created
            // view uncached.
            var viewModel = viewModelType;
            if (control != null && viewModel != null)
            {
                control.DataContext = viewModel;
                controlList.Add(control);
                return control;
            }
            return null;
        }

        public T GetView<T, K>() where T : Control
        {
            // K is the view model type, instantiated only when no T is cached yet.
            return (T) GetView(typeof (T), typeof (K));
        }

        public T GetView<T>(object viewModelType) where T : Control
        {
            return (T)GetView(typeof(T), viewModelType);
        }

        public Window FindOwnerWindow(object viewModel)
        {
            Window owner = null;
            try
            {
                var view = FindWindow(viewModel);
                owner = view as Window;
                // A matched control that is itself a Window is the owner; otherwise the window
                // containing it is used.
                if (owner == null && view != null)
                {
                    owner = Window.GetWindow(view);
                }
                if (owner == null)
                {
                    LogHelper.Write("<FindOwnerWindow> {0} owner is null", view);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "FindOwnerWindow");
            }
            return owner;
        }

        public Control FindWindow(object viewModel)
        {
            try
            {
                // Matching is by reference, not Equals. If two registered controls share the view
                // model, SingleOrDefault throws and the catch returns null.
                Control view = controlList.Where(v => ReferenceEquals(v.DataContext, viewModel)).SingleOrDefault();
                if (view == null)
                {
                    // A null viewModel makes GetType throw here, and the catch then logs it and
                    // returns null.
                    LogHelper.Write("<FindWindow> {0} viewModel's window is null", viewModel.GetType());
                }
                return view;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "FindWindow");
                return null;
            }
        }
    }
}
