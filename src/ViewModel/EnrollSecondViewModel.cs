using System.Collections.Generic;
using System.Linq;
using NORROLIO.Common;
using NORROLIO.Model;
using NORROLIO.View;
using TFPUWBFClientLib;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// Second enrolment step: choosing a finger that has no record yet.
    /// </summary>
    public class EnrollSecondViewModel : EnrollViewModelBase
    {
        private string selectFinger;

        private RelayCommand selectFingerCommand;

        /// <summary>
        /// The ten fingers, right thumb first; IsHasRecord marks an enrolled one and
        /// IsCheckedFinger the chosen one.
        /// </summary>
        public List<FingerprintModel> FingerList { get; private set; }

        public string SelectFinger
        {
            get
            {
                return this.selectFinger;
            }

            set
            {
                if (this.selectFinger != value)
                {
                    this.selectFinger = value;
                    this.OnPropertyChanged("SelectFinger");
                }
            }
        }

        /// <summary>
        /// Takes the finger number as its parameter.
        /// </summary>
        public RelayCommand SelectFingerCommand
        {
            get
            {
                return this.selectFingerCommand ?? (this.selectFingerCommand = new RelayCommand(p => this.SetSelectFinger(p as string)));
            }
        }

        /// <summary>
        /// A non-empty finger number preselects that finger, as the third step's Previous does.
        /// </summary>
        public EnrollSecondViewModel(string fingerID)
        {
            this.IsEnabledPrevious = false;
            this.IsEnalbedNext = false;
            // The store's first ten slots are the fingers 1 to 10.
            this.FingerList = FingerDataAccess.Instance.FingerList.Take((int)FingerEnum.IDS_LEFT_PINKIE).ToList();
            FingerDataAccess.Instance.SetSelectFinger(string.Empty);
            if (!string.IsNullOrEmpty(fingerID))
            {
                this.SetSelectFinger(fingerID);
            }
        }

        /// <summary>
        /// Only a finger without a record can be chosen.
        /// </summary>
        private void SetSelectFinger(string fingerID)
        {
            FingerprintModel finger = this.FingerList.FirstOrDefault(p => p.FingerprintID == fingerID);
            if (finger == null || finger.IsHasRecord)
            {
                return;
            }

            FingerDataAccess.Instance.SetSelectFinger(fingerID);
            FingerDataAccess.Instance.SelectFingerPrintID = int.Parse(fingerID);
            this.SelectFingerID = fingerID;
            this.SelectFinger = GetFingerName(fingerID);
            this.IsEnalbedNext = true;
        }

        protected override void ToNext()
        {
            App.ResetEnrollCom(OpenSessionCode.OSC_ENROLLMENT);
            MainWindowViewModel.Instance.ShowPage(new EnrollThirdControl() { DataContext = new EnrollThirdViewModel(this.SelectFingerID) });
            base.ToNext();
        }
    }
}
