/*
 * Holds one saved site's form id, form name, index, address and name as bindable properties. Each
 * setter raises PropertyChanged only when the value differs.
 */
using NORROLIO.Common;

namespace NORROLIO.Model
{
    /// <summary>
    /// A web site saved in the password bank.
    /// </summary>
    public class WebSiteItemViewModel : ModelBase
    {
        private string formID;
        private string formName;
        private int index;
        private string url;
        private string webName;

        public string FormID
        {
            get
            {
                return this.formID;
            }

            set
            {
                // Strings compare by value, so reassigning the same text does nothing.
                if (this.formID != value)
                {
                    this.formID = value;
                    this.OnPropertyChanged("FormID");
                }
            }
        }

        public string FormName
        {
            get
            {
                return this.formName;
            }

            set
            {
                if (this.formName != value)
                {
                    this.formName = value;
                    this.OnPropertyChanged("FormName");
                }
            }
        }

        public int Index
        {
            get
            {
                return this.index;
            }

            set
            {
                if (this.index != value)
                {
                    this.index = value;
                    this.OnPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// AutomaticPasswordEditViewModel joins this address with "-" and a user name to form a
        /// default site name. It renames the site when that user name changes.
        /// </summary>
        public string Url
        {
            get
            {
                return this.url;
            }

            set
            {
                if (this.url != value)
                {
                    this.url = value;
                    this.OnPropertyChanged("Url");
                }
            }
        }

        /// <summary>
        /// AutomaticPasswordEditViewModel passes this name to the settings service as the key to
        /// read, modify and remove the site's fields. It also compares an edited name with this one
        /// to decide whether to rename.
        /// </summary>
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
    }
}
