/*
 * Checks CommonViewModel: whether the custom capability is available, the validation result and
 * its stored error, registration of background services and their progress, and the system-control
 * check with its task. The last theory drives BatteryChargeViewModel through the bridge to show
 * which getCasl and setCasl requests it sends and how bridge error codes and the MIK flag turn
 * into validation errors. Host.Reset restores the valid default laptop and clears tasks and the
 * static CommonViewModel state first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.PowerManagerClientLibrary.CASLAccess;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Windows.ApplicationModel.Background;
using Xunit;

namespace IXVEVO.PowerManagerClientLibrary.Tests
{
    public class CommonViewModelTests
    {
        /// <summary>
        /// Peak-shift answer with an empty Timespan for all seven days, so reading through the
        /// bridge finds no schedule.
        /// </summary>
        private const string EmptyPeakShift = "<GetPeakShiftTimesOutput><Output><Data><Sunday><Timespan /></Sunday><Monday><Timespan /></Monday><Tuesday><Timespan /></Tuesday>"
            + "<Wednesday><Timespan /></Wednesday><Thursday><Timespan /></Thursday><Friday><Timespan /></Friday><Saturday><Timespan /></Saturday></Data></Output></GetPeakShiftTimesOutput>";

        [Fact]
        public void FusionIsAvailableOnlyWithTheCustomCapability()
        {
            var laptop = Host.Reset();
            var viewModel = new CommonViewModel();
            Assert.True(viewModel.CheckIfFusionAvailable());

            laptop.CustomCapabilityAvailable = false;
            Assert.False(viewModel.CheckIfFusionAvailable());
        }

        /// <summary>
        /// The default laptop passes validation, both static support flags are set to true, and the
        /// battery charge command answers "Charging".
        /// </summary>
        [Fact]
        public async Task ValidatingTheDefaultLaptopAnswersNoErrorWithBothFeatures()
        {
            Host.Reset();
            var viewModel = new CommonViewModel();

            Assert.Equal(PowerManagerErrors.NoError, await viewModel.ValidatePowerManager());
            Assert.True(CommonViewModel.IsPeakShiftSupported);
            Assert.True(CommonViewModel.IsBatteryChargeSupported);
            Assert.Equal("Charging", await AppServiceAccess.Instance.ServiceGetCasl(PowerConstants.Batterychargecommand));
        }

        /// <summary>
        /// Each case breaks exactly one check while the others pass, and the returned error is also
        /// kept in CommonViewModel.IsValidationFailure.
        /// </summary>
        [Theory]
        [InlineData("manufacturer", PowerManagerErrors.NotHPMachine)]
        [InlineData("powercontrol2", PowerManagerErrors.PowerControlNotSupported)]
        [InlineData("enabled", PowerManagerErrors.BiosPowerControlNotEnabled)]
        public async Task ValidationNamesTheFirstFailingCheck(string failing, PowerManagerErrors expected)
        {
            var laptop = Host.Reset();
            laptop.Manufacturer = failing == "manufacturer" ? "Other" : laptop.Manufacturer;
            laptop.PowerControl2Supported = failing != "powercontrol2";
            laptop.PowerControlEnabled = failing != "enabled";
            var viewModel = new CommonViewModel();

            Assert.Equal(expected, await viewModel.ValidatePowerManager());
            Assert.Equal(expected, CommonViewModel.IsValidationFailure);
        }

        [Fact]
        public void BackgroundServicesAreRegisteredOnceEach()
        {
            Host.Reset();
            var viewModel = new CommonViewModel();

            // Calling registration twice must not register a task twice: the sorted list holds
            // three names, each once.
            viewModel.BackgroundServiceRegistration();
            viewModel.BackgroundServiceRegistration();

            var names = new List<string>();
            foreach (var task in Windows.ApplicationModel.Background.BackgroundTaskRegistration.AllTasks.Values)
            {
                names.Add(task.Name);
            }

            // Sorting makes the comparison independent of the order AllTasks returns.
            names.Sort();
            Assert.Equal(new[] { "ApplicationTriggeredICSService", "TimeTriggeredPMNotificationService", "UserLoginTriggeredPMNotificationService" }, names);
        }

        [Fact]
        public void ProgressReportedFromABackgroundThreadIsShown()
        {
            Host.Reset();
            Host.OnUiThread(async () =>
            {
                new CommonViewModel().BackgroundServiceRegistration();
                // Progress of 40 is reported through the registration, and Task.Yield lets the
                // handler update BackgroundTaskProgress before it is read.
                await BackgroundTaskRegistration.AllTasks.Values.Cast<BackgroundTaskRegistration>().First(task => task.Name == "TimeTriggeredPMNotificationService").ReportProgress(40);
                await Task.Yield();
                Assert.Equal("Progress: 40%", CommonViewModel.BackgroundTaskProgress);
            });
        }

        [Fact]
        public async Task SystemControlIsSupportedAndItsTaskFollowsTheLaptop()
        {
            var laptop = Host.Reset();
            var viewModel = new CommonViewModel();
            Assert.True(await viewModel.CheckIfSystemControlSupported());
            // A supported check registers the session-connected task.
            Assert.True(Host.HasTask("SessionConnectedTriggeredTaskName"));

            // A different system board id keeps the answer true, but the feature switched off
            // turns it false and unregisters the task.
            laptop.SystemBoardId = "1234";
            Assert.True(await viewModel.CheckIfSystemControlSupported());
            laptop.SystemControlFeatureSupported = false;
            Assert.False(await viewModel.CheckIfSystemControlSupported());
            Assert.False(Host.HasTask("SessionConnectedTriggeredTaskName"));

            // Reset gives a fresh laptop and clears tasks while the same view model is kept; a
            // null device mode then turns the check false without a task.
            laptop = Host.Reset();
            Assert.True(await viewModel.CheckIfSystemControlSupported());
            laptop.DeviceMode = null;
            Assert.False(await viewModel.CheckIfSystemControlSupported());
            Assert.False(Host.HasTask("SessionConnectedTriggeredTaskName"));
        }

        [Theory]
        [InlineData("Let IXVEVO manage my battery charging", "false", PowerManagerErrors.NoError, PowerConstants.BatteryChargeControlMode.Let_HP_Manage_My_Battery)]
        [InlineData("Maximize my battery health", "true", PowerManagerErrors.MIKEnabled, PowerConstants.BatteryChargeControlMode.Unknown)]
        [InlineData("0x80000006", "false", PowerManagerErrors.ProcessNotSigned, PowerConstants.BatteryChargeControlMode.Unknown)]
        [InlineData("0x80000004", "false", PowerManagerErrors.InValidCommandType, PowerConstants.BatteryChargeControlMode.Unknown)]
        public void RequestsGoThroughTheBridgeWithoutFusion(string response, string mik, PowerManagerErrors validation, PowerConstants.BatteryChargeControlMode mode)
        {
            var laptop = Host.Reset();
            laptop.CustomCapabilityAvailable = false;
            // The bridge answers the peak-shift command with the empty schedule and every other
            // request with the case's response, passing the case's MIK flag alongside.
            var requests = Host.ConnectBridge(request => (string)request["value"] == PowerConstants.Peakshiftcommand ? EmptyPeakShift : response, mik);

            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryChargeViewModel();
                // An error code as response or an enabled MIK leaves the mode Unknown and sets the
                // matching validation error, yet setting the managed mode still succeeds.
                Assert.Equal(mode, await viewModel.GetCurrentBatteryModeSelection());
                Assert.Equal(validation, CommonViewModel.IsValidationFailure);
                Assert.True(await viewModel.SetLetHPManageMyBatterySelection());
            });

            // The first request reads the charge-control command with getCasl, and the last writes
            // the managed text to it with setCasl.
            Assert.Equal("getCasl", requests[0]["request"]);
            Assert.Equal(PowerConstants.BatteryChargeControlCaslcommand, requests[0]["value"]);
            var set = requests[requests.Count - 1];
            Assert.Equal("setCasl", set["request"]);
            Assert.Equal(PowerConstants.BatteryChargeControlCaslcommand, set["value"]);
            Assert.Equal(PowerConstants.LetHPManageMyBatteryCharging, set["setvalue"]);
        }
    }
}
