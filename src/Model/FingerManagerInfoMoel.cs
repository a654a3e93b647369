/*
 * Holds one enrolled fingerprint as a bindable model. ID, UserName and FingerName call
 * OnPropertyChanged only when the new value differs from the stored one, while DomainUserName and
 * FingerID are plain properties that raise no notification. AllFingerInfoModel adds a domain name
 * and replaces the text form.
 */
using NORROLIO.Common;

namespace NORROLIO.Model
{
    public class FingerManagerInfoMoel : ModelBase
    {
        #region Model
        /// <summary>
        /// Starts at 1, not 0, when no value has been assigned.
        /// </summary>
        int id = 1;
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// Text form is the finger name alone.
        /// </summary>
        public override string ToString()
        {
            return FingerName.ToString();
        }

        string userName = string.Empty;
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        string fingerName = string.Empty;
        public string FingerName
        {
            get
            {
                return fingerName;
            }
            set
            {
                if (fingerName != value)
                {
                    fingerName = value;
                    OnPropertyChanged("FingerName");
                }
            }
        }

        public string DomainUserName { get; set; }
        
        public int FingerID { get; set; }
        #endregion
    }

    public class AllFingerInfoModel : FingerManagerInfoMoel
    {
        public string DomainName { get; set; }

        /// <summary>
        /// Joins the two values with no separator, so DomainUserName "ann" and FingerID 3 give
        /// "ann3".
        /// </summary>
        public override string ToString()
        {
            return DomainUserName + FingerID.ToString();
        }
    }
}
