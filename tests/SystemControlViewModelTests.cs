/*
 * Tests SystemControlViewModel against the laptop object from Host.Reset. Reading the device mode
 * maps the laptop's string code to DeviceModes, and setting a mode writes the code and returns
 * what is read back. The OLED toggle switches both the laptop flag and a named task, and an
 * energy-saver change on the laptop raises BatterySaverStatusChanged.
 */
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Xunit;

namespace IXVEVO.PowerManagerClientLibrary.Tests
{
    public class SystemControlViewModelTests
    {
        /// <summary>
        /// A null code falls back to SmartSense, the same as code 3.
        /// </summary>
        [Theory]
        [InlineData("2", DeviceModes.Cool)]
        [InlineData("5", DeviceModes.Quiet)]
        [InlineData("4", DeviceModes.Performance)]
        [InlineData("3", DeviceModes.SmartSense)]
        [InlineData(null, DeviceModes.SmartSense)]
        public void DeviceModeFollowsTheLaptop(string laptopMode, DeviceModes expected)
        {
            var laptop = Host.Reset();
            laptop.DeviceMode = laptopMode;
            Host.OnUiThread(async () => Assert.Equal(expected, await new SystemControlViewModel().GetCurrentDeviceMode()));
        }

        [Fact]
        public void SettingTheDeviceModeAnswersWhatTheLaptopReadsBack()
        {
            var laptop = Host.Reset();
            Host.OnUiThread(async () =>
            {
                var viewModel = new SystemControlViewModel();
                Assert.Equal(DeviceModes.Quiet, await viewModel.SetDeviceMode(DeviceModes.Quiet));
                Assert.Equal("5", laptop.DeviceMode);
                // BatterySaver writes code 6, but 6 reads back as SmartSense, so the result is the
                // read-back mode, not the requested one.
                Assert.Equal(DeviceModes.SmartSense, await viewModel.SetDeviceMode(DeviceModes.BatterySaver));
                Assert.Equal("6", laptop.DeviceMode);

                // Without the custom capability, setting returns null and leaves the laptop's code
                // at 6.
                laptop.CustomCapabilityAvailable = false;
                Assert.Null(await new SystemControlViewModel().SetDeviceMode(DeviceModes.Cool));
                Assert.Equal("6", laptop.DeviceMode);
            });
        }

        [Fact]
        public void OledProtectionTogglesWithItsTask()
        {
            var laptop = Host.Reset();
            var viewModel = new SystemControlViewModel();
            Assert.True(viewModel.IsOledSupported());
            Assert.True(viewModel.OledToggleOn());
            Assert.True(laptop.OledOn);
            Assert.True(viewModel.GetOledToggleStatus());
            Assert.True(Host.HasTask(PowerConstants.OLEDTaskName));

            Assert.True(viewModel.OledToggleOff());
            Assert.False(viewModel.GetOledToggleStatus());
            Assert.False(Host.HasTask(PowerConstants.OLEDTaskName));

            // When the laptop reports no OLED support, turning it on fails and neither the flag
            // nor the task is set.
            laptop.OledSupported = false;
            Assert.False(viewModel.IsOledSupported());
            Assert.False(viewModel.OledToggleOn());
            Assert.False(laptop.OledOn);
            Assert.False(Host.HasTask(PowerConstants.OLEDTaskName));
        }

        [Fact]
        public void BatterySaverChangesAreRaised()
        {
            var laptop = Host.Reset();
            var viewModel = new SystemControlViewModel();
            int raised = 0;
            viewModel.BatterySaverStatusChanged += (sender, e) => raised++;
            // The count is checked right after the set, so the event is raised once,
            // synchronously, within the property change.
            laptop.EnergySaverOn = true;
            Assert.Equal(1, raised);
        }
    }
}
