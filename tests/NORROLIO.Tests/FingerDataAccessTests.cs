/*
 * Checks, in one xUnit test, that a new FingerDataAccess holds eleven finger entries and that
 * selecting a finger by its number string marks just that entry. It also checks that giving the
 * chosen finger a record clears its selection, and that ResetFingerList then leaves no entry with
 * a record or a selection.
 */
using NORROLIO.Common;
using NORROLIO.ViewModel;
using Xunit;

namespace NORROLIO.Tests
{
    public class FingerDataAccessTests
    {
        [Fact]
        public void SlotsSelectionAndResetFollowTheRecords()
        {
            FingerDataAccess access = new FingerDataAccess();
            Assert.Equal(11, access.FingerList.Count);
            // Casting 0 asks for a FingerEnum value that has no entry, and the test expects null
            // rather than an exception.
            Assert.Null(access.GetFingerModel((FingerEnum)0));

            access.SetSelectFinger("3");
            Assert.True(access.GetFingerModel(FingerEnum.IDS_RIGHT_MIDDLE_FINGER).IsCheckedFinger);
            Assert.Single(access.FingerList, p => p.IsCheckedFinger);

            // A finger that gets a record cannot stay chosen.
            access.GetFingerModel(FingerEnum.IDS_RIGHT_MIDDLE_FINGER).IsHasRecord = true;
            Assert.False(access.GetFingerModel(FingerEnum.IDS_RIGHT_MIDDLE_FINGER).IsCheckedFinger);

            access.SetSelectFinger("7");
            access.ResetFingerList();
            Assert.DoesNotContain(access.FingerList, p => p.IsHasRecord || p.IsCheckedFinger);
        }
    }
}
