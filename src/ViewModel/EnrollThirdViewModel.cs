/*
 * Holds the finger chosen in the second step, with both Previous and Next enabled. Previous
 * rebuilds the second step and Next opens the fourth, each passing SelectFingerID on.
 */
using NORROLIO.View;

namespace NORROLIO.ViewModel
{
    /// <summary>
    /// Third enrolment step: how to place the finger. EnrollThirdControl plays the animation.
    /// </summary>
    public class EnrollThirdViewModel : EnrollViewModelBase
    {
        private string selectFinger;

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

        public EnrollThirdViewModel(string fingerID)
        {
            this.IsEnabledPrevious = true;
            this.IsEnalbedNext = true;
            this.SelectFingerID = fingerID;
            // Shows the chosen finger's name on this page.
            this.SelectFinger = GetFingerName(fingerID);
        }

        protected override void ToPrevious()
        {
            // The non-empty ID makes EnrollSecondViewModel preselect this finger, so stepping back
            // keeps the choice.
            MainWindowViewModel.Instance.ShowPage(new EnrollSecondControl() { DataContext = new EnrollSecondViewModel(this.SelectFingerID) });
            base.ToPrevious();
        }

        protected override void ToNext()
        {
            // The fourth step receives the same finger ID to capture.
            MainWindowViewModel.Instance.ShowPage(new EnrollFourthControl() { DataContext = new EnrollFourthViewModel(this.SelectFingerID) });
            base.ToNext();
        }
    }
}
