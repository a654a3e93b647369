/*
 * Bindable state for one finger slot: its ID, whether a record already exists for it, and whether
 * it is checked. Each setter notifies only on a real change. A new model starts with neither flag
 * set, and giving a finger a record unchecks it.
 */
using NORROLIO.Common;

namespace NORROLIO.Model
{
    public class FingerprintModel : ModelBase
    {
        private string fingerprintID;

        private bool isHasRecord;

        private bool isCheckedFinger;

        public FingerprintModel(string fingerID)
        {
            this.FingerprintID = fingerID;
            this.IsHasRecord = false;
            this.IsCheckedFinger = false;
        }

        public string FingerprintID
        {
            get 
            {
                return this.fingerprintID; 
            }

            set 
            {
                if (this.fingerprintID != value)
                {
                    this.fingerprintID = value;
                    this.OnPropertyChanged("FingerprintID");
                }
            }
        }

        public bool IsHasRecord
        {
            get 
            {
                return this.isHasRecord; 
            }

            set 
            {
                if (this.isHasRecord != value)
                {
                    // The uncheck happens before isHasRecord is stored, so a handler reacting to
                    // IsCheckedFinger still reads the old IsHasRecord value. Clearing the record
                    // leaves the checked state alone.
                    if (value)
                    {
                        this.IsCheckedFinger = false;
                    }
                    
                    this.isHasRecord = value;
                    this.OnPropertyChanged("IsHasRecord");
                }
            }
        }

        public bool IsCheckedFinger
        {
            get 
            {
                return this.isCheckedFinger; 
            }

            set
            {
                if (this.isCheckedFinger != value)
                {
                    this.isCheckedFinger = value;
                    this.OnPropertyChanged("IsCheckedFinger");
                }
            }
        }
    }
}
