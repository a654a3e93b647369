/*
 * Checks that CloneUtil.CopyObject copies the four flags set on one SystemSettingModel into
 * another, raising the target's IsCheckedBoot change notification and leaving its unset flags
 * false. It then checks that turning IsCheckedBoot off on the target also turns IsCheckedSingle
 * off.
 */
using NORROLIO.Config;
using NORROLIO.Model;
using Xunit;

namespace NORROLIO.Tests
{
    public class SystemSettingTests
    {
        [Fact]
        public void SettingsReadAreCopiedIntoTheBoundModelAndBootOffClearsSingleSignOn()
        {
            SystemSettingModel bound = new SystemSettingModel();
            bool bootRaised = false;
            // The |= keeps the flag true once any IsCheckedBoot notification has come, whatever
            // other property names follow.
            bound.PropertyChanged += (sender, e) => bootRaised |= e.PropertyName == "IsCheckedBoot";
            SystemSettingModel read = new SystemSettingModel() { IsCheckedShow = true, IsCheckedBoot = true, IsCheckedSingle = true, IsCheckedBrowser = true };

            CloneUtil.CopyObject(read, bound);

            Assert.True(bootRaised);
            Assert.True(bound.IsCheckedShow && bound.IsCheckedBoot && bound.IsCheckedSingle && bound.IsCheckedBrowser);
            Assert.False(bound.IsCheckedLogon || bound.IsCheckedProtection);

            bound.IsCheckedBoot = false;
            Assert.False(bound.IsCheckedSingle);
        }
    }
}
