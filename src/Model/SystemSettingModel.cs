/*
 * Holds six on/off settings for binding, each raising a change by its own property name only when
 * its value actually changes. The constructor links two of them: turning IsCheckedBoot off also
 * turns IsCheckedSingle off. Turning IsCheckedBoot on leaves IsCheckedSingle as it was, and
 * IsCheckedSingle can be set true while IsCheckedBoot is false.
 */
using NORROLIO.Common;

namespace NORROLIO.Model
{
    /// <summary>
    /// The system setting model class.
    /// </summary>
    public class SystemSettingModel : ModelBase
    {
        /// <summary>
        /// The backing fields are not initialized, so every setting starts as false until it is
        /// assigned.
        /// </summary>
        private bool isCheckedShow;

        private bool isCheckedLogon;

        private bool isCheckedProtection;

        private bool isCheckedBrowser;

        private bool isCheckedBoot;
        
        private bool isCheckedSingle;

        public bool IsCheckedShow
        {
            get 
            {
                return this.isCheckedShow; 
            }

            set
            {
                if (this.isCheckedShow != value)
                {
                    this.isCheckedShow = value;
                    this.OnPropertyChanged("IsCheckedShow");
                }
            }
        }

        public bool IsCheckedLogon
        {
            get 
            {
                return this.isCheckedLogon; 
            }

            set
            {
                if (this.isCheckedLogon != value)
                {
                    this.isCheckedLogon = value;
                    this.OnPropertyChanged("IsCheckedLogon");
                }
            }
        }

        public bool IsCheckedProtection
        {
            get
            {
                return this.isCheckedProtection;
            }

            set
            {
                if (this.isCheckedProtection != value)
                {
                    this.isCheckedProtection = value;
                    this.OnPropertyChanged("IsCheckedProtection");
                }
            }
        }

        public bool IsCheckedBrowser
        {
            get
            {
                return this.isCheckedBrowser;
            }

            set
            {
                if (this.isCheckedBrowser != value)
                {
                    this.isCheckedBrowser = value;
                    this.OnPropertyChanged("IsCheckedBrowser");
                }
            }
        }

        public bool IsCheckedBoot
        {
            get
            {
                return this.isCheckedBoot;
            }

            set
            {
                if (this.isCheckedBoot != value)
                {
                    this.isCheckedBoot = value;
                    this.OnPropertyChanged("IsCheckedBoot");
                }
            }
        }

        public bool IsCheckedSingle
        {
            get 
            {
                return this.isCheckedSingle; 
            }

            set
            {
                if (this.isCheckedSingle != value)
                {
                    this.isCheckedSingle = value;
                    this.OnPropertyChanged("IsCheckedSingle");
                }
            }
        }

        public SystemSettingModel()
        {
            // The handler is attached to the model's own change event and acts only when the
            // changed name is IsCheckedBoot. Example: Boot and Single both true, then Boot is set
            // to false. The handler sees IsCheckedBoot, reads Boot as false and sets Single to
            // false, which raises a nested change for IsCheckedSingle that this handler then
            // ignores. If Single was already false, its setter raises nothing.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsCheckedBoot")
                {
                    if (!this.IsCheckedBoot)
                    {
                        this.IsCheckedSingle = false;
                    }
                }
            };
        }
    }
}
