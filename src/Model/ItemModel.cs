/*
 * Holds a display name, an ItemNameEnum index, a selected flag and an enabled flag that starts
 * true. Each setter stores a new value and raises PropertyChanged with the property's name only
 * when the value differs from the stored one, so an equal assignment stays silent.
 */
using NORROLIO.Common;

namespace NORROLIO.Model
{
    /// <summary>
    /// A menu entry, or a step of the enrolment progress bar. The setters raise only on a change.
    /// </summary>
    public class ItemModel : ModelBase
    {
        private string displayName;
        private ItemNameEnum itemIndex;
        private bool itemIsSelect;
        /// <summary>
        /// A new item counts as enabled until something sets this to false.
        /// </summary>
        private bool itemIsEnabled = true;

        public string DisplayName
        {
            get
            {
                return this.displayName;
            }

            set
            {
                // String inequality compares text, so assigning an equal string raises nothing.
                if (this.displayName != value)
                {
                    this.displayName = value;
                    // The literal must match the property name exactly, or bound views never hear
                    // of the change.
                    this.OnPropertyChanged("DisplayName");
                }
            }
        }

        public ItemNameEnum ItemIndex
        {
            get
            {
                return this.itemIndex;
            }

            set
            {
                if (this.itemIndex != value)
                {
                    this.itemIndex = value;
                    this.OnPropertyChanged("ItemIndex");
                }
            }
        }

        public bool ItemIsSelect
        {
            get
            {
                return this.itemIsSelect;
            }

            set
            {
                if (this.itemIsSelect != value)
                {
                    this.itemIsSelect = value;
                    this.OnPropertyChanged("ItemIsSelect");
                }
            }
        }

        public bool ItemIsEnabled
        {
            get
            {
                return this.itemIsEnabled;
            }

            set
            {
                if (this.itemIsEnabled != value)
                {
                    this.itemIsEnabled = value;
                    this.OnPropertyChanged("ItemIsEnabled");
                }
            }
        }
    }
}
