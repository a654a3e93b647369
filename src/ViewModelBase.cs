/*
 * Base for view models: it shares one ViewManager and offers a close command that disposes the
 * view model through an overridable hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NORROLIO.Common;
using NORROLIO.Common.ViewModelManager;

namespace NORROLIO
{
    public abstract class ViewModelBase :ModelBase ,IDisposable
    {
        /// <summary>
        /// Static, so the first view model constructed registers and resolves it, and every later
        /// instance reuses that one object.
        /// </summary>
        protected static ViewManager viewManager;
        protected ViewModelBase()
        {  
            if (viewManager == null)
            {
                ViewManagerLocator.RegisterInstance<ViewManager>();
                viewManager = ViewManagerLocator.ResolveViewManager<ViewManager>();
            }
        }
        private RelayCommand closeCommand;

        /// <summary>
        /// Created on first read and reused afterwards; running it with any parameter calls
        /// Dispose.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(
                        p =>
                        { 
                            Dispose();
                        });
                }
                return closeCommand;

            }
        }

        #region IDisposable 成员
        /// <summary>
        /// Runs the subclass cleanup hook first, then forces a full garbage collection on every
        /// call.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
            System.GC.Collect();            
        }

        protected virtual void OnDispose() { }
        #endregion
    }
}
