/*
 * Holds one shared list of eleven fingerprint entries and tracks which entry is checked. The
 * Instance getter creates the object lazily, but the public constructor also overwrites the shared
 * instance, so Instance returns the most recently constructed object.
 */
using System.Collections.Generic;
using System.Linq;
using NORROLIO.Model;
using NORROLIO.Common;

namespace NORROLIO.ViewModel
{
    public class FingerDataAccess
    {
        private static FingerDataAccess _instance;
        public List<FingerprintModel> FingerList { get; private set; }

        public int SelectFingerPrintID { get; set; }

        public int CurrentFingerCount { get; set; }
        public static FingerDataAccess Instance
        {
            get
            {
                if (_instance==null)
                {
                    _instance = new FingerDataAccess();
                }

                return _instance;
            }
        }

        public FingerDataAccess()
        {
            FingerList = new List<FingerprintModel>();
            InitListData();
            SelectFingerPrintID = 0;
            _instance = this;
        }

        private void InitListData()
        {
            FingerList.Clear();
            // Entry IDs are the strings "1" to "11". GetFingerModel casts a FingerEnum to short
            // and looks up that string, so an enum value outside 1 to 11 returns null.
            for (int i = 1; i <= 11; i++)
            {
                if (!FingerList.Exists(p => p.FingerprintID == i.ToString()))
                {
                    FingerList.Add(new FingerprintModel(i.ToString()));
                }
            }
        }

        public void SetSelectFinger(string selectID)
        {
            // A matching ID leaves exactly one entry checked, and an unknown ID unchecks them all.
            FingerList.ForEach(p => p.IsCheckedFinger = p.FingerprintID == selectID);
        }

        public FingerprintModel GetFingerModel(FingerEnum fingerID)
        {
            var model = FingerList.FirstOrDefault(p => p.FingerprintID == ((short)fingerID).ToString());
            return model;
        }

        public void ResetFingerList()
        {
            // The chained assignment clears both flags on every entry but keeps the entries
            // themselves.
            FingerList.ForEach(p => p.IsCheckedFinger = p.IsHasRecord = false);
            
        }


    }
}
