/*
 * Checks BatteryStatusViewModel: the battery details it formats, the health status it derives from
 * the battery test result, the remaining-charge percentage it tracks, and the battery mode it
 * reads. Details are read once through the fused custom capability, which is the default, and once
 * through the bridge from Host.ConnectBridge, where the response is raw XML. Each test runs the
 * view model on a UI thread after Host.Reset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Windows.Storage;
using Xunit;
using static IXVEVO.PowerManagerClientLibrary.PowerConstants;

namespace IXVEVO.PowerManagerClientLibrary.Tests
{
    public class BatteryStatusViewModelTests
    {
        [Fact]
        public void BatteryDetailsComeFromTheBatteryTest()
        {
            var laptop = Host.Reset();
            Host.OnUiThread(async () =>
            {
                var details = await new BatteryStatusViewModel().GetBatteryInfo();
                // Formatted strings for the default laptop: capacity in WHr, full charge as a
                // percentage, temperature in both scales, and cycle count shown against 1000.
                Assert.Equal("46 WHr", details.DesignCapacity);
                Assert.Equal("89%", details.FullChargeCapacity);
                Assert.Equal("86°F (30.0°C)", details.Temperature);
                Assert.Equal(laptop.SerialNumber, details.SerialNumber);
                Assert.Equal("120/1000", details.CycleCount);

                // A full-charge capacity of 5000 reads as "100%".
                laptop.FullChargeCapacity = 5000;
                Assert.Equal("100%", (await new BatteryStatusViewModel().GetBatteryInfo()).FullChargeCapacity);
                // A design capacity of 0 makes GetBatteryInfo return null as a whole instead of a
                // formatted result.
                laptop.DesignCapacity = 0;
                Assert.Null(await new BatteryStatusViewModel().GetBatteryInfo());
            });
        }

        [Theory]
        [InlineData(null, BatteryHealthStatus.Unknown)]
        [InlineData(4u, BatteryHealthStatus.Normal)]
        [InlineData(33u, BatteryHealthStatus.Calibrate)]
        [InlineData(52u, BatteryHealthStatus.Weak)]
        [InlineData(73u, BatteryHealthStatus.Replace)]
        [InlineData(96u, BatteryHealthStatus.No_Battery)]
        [InlineData(112u, BatteryHealthStatus.Very_Weak)]
        [InlineData(145u, BatteryHealthStatus.Unknown)]
        [InlineData(148u, BatteryHealthStatus.Unknown)]
        public void HealthFollowsTheTestResult(uint? testResult, BatteryHealthStatus expected)
        {
            var laptop = Host.Reset();
            // A null case stores 0 on the laptop but never calls GetBatteryInfo, so the status has
            // nothing to go on and must read Unknown.
            laptop.BatteryTestResult = testResult ?? 0;
            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryStatusViewModel();
                if (testResult != null)
                {
                    await viewModel.GetBatteryInfo();
                }

                // Each test result code maps to one status; 145 and 148 both fall back to Unknown.
                Assert.Equal(expected, viewModel.GetBatteryHealthStatusDetails());
            });
        }

        [Fact]
        public void RemainingChargeFollowsTheBatteryReport()
        {
            var laptop = Host.Reset();
            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryStatusViewModel();
                // The first read returns 60 and also stores 60 in roaming settings under
                // "BatteryPercent".
                Assert.Equal(60, viewModel.GetRemainingBatteryPercentage());
                Assert.Equal(60, ApplicationData.Current.RoamingSettings.Values["BatteryPercent"]);

                laptop.RemainingCapacityInMilliwattHours = 20790;
                // Task.Yield lets the laptop's change report run on the UI thread, after which the
                // property already holds the new percentage without another Get call.
                await Task.Yield();
                Assert.Equal(50, viewModel.RemainingBatteryPercentage);

                laptop.RemainingCapacityInMilliwattHours = 50000;
                await Task.Yield();
                Assert.Equal(100, viewModel.RemainingBatteryPercentage);

                // A null remaining capacity leaves the last value, 100, in place.
                laptop.RemainingCapacityInMilliwattHours = null;
                await Task.Yield();
                Assert.Equal(100, viewModel.GetRemainingBatteryPercentage());
            });
        }

        /// <summary>
        /// Here the maximize text is "Maximize Battery Health", and any known text with a
        /// peak-shift window on the laptop reads as the schedule mode.
        /// </summary>
        [Theory]
        [InlineData("Let IXVEVO manage my battery charging", false, BatteryChargeControlMode.Let_HP_Manage_My_Battery)]
        [InlineData("Maximize Battery Health", false, BatteryChargeControlMode.Maximize_My_Battery_Health)]
        [InlineData("Minimize Battery Health Management", false, BatteryChargeControlMode.Minimize_My_Battery_Health_Management)]
        [InlineData("Something else", false, BatteryChargeControlMode.Unknown)]
        [InlineData("Maximize my battery health", true, BatteryChargeControlMode.Set_Your_Batter_Schedule)]
        public void BatteryModeFollowsTheChargeControlAndTheSchedule(string chargeControl, bool scheduled, BatteryChargeControlMode expected)
        {
            var laptop = Host.Reset();
            laptop.BatteryChargeControl = chargeControl;
            if (scheduled)
            {
                laptop.PeakShift["Friday"] = new Dictionary<string, string> { { "Start", "17:00" }, { "Stop", "20:00" } };
            }

            Host.OnUiThread(async () => Assert.Equal(expected, await new BatteryStatusViewModel().GetCurrentBatteryModeSelection()));
        }

        [Fact]
        public void BatteryDetailsComeThroughTheBridgeWithoutFusion()
        {
            var laptop = Host.Reset();
            laptop.CustomCapabilityAvailable = false;
            // Bridge answer for Battery.Info: capacity 4000, last full charge 3600, design voltage
            // 11550, temperature 30.
            string info = "<GetBatteryInfoOutput xmlns=\"schemas-hp-com.casl\"><Output><Data><DesignCapacity>4000</DesignCapacity><LastFullChargeCapacity>3600</LastFullChargeCapacity>"
                + "<CycleCount>120</CycleCount><Temperature>30</Temperature><DesignVoltage>11550</DesignVoltage><SerialNumber>S1</SerialNumber></Data></Output></GetBatteryInfoOutput>";
            var requests = Host.ConnectBridge(request => info);

            Host.OnUiThread(async () =>
            {
                var details = await new BatteryStatusViewModel().GetBatteryInfo();
                // 4000 × 11550 / 1,000,000 = 46.2, shown as "46 WHr"; 3600 / 4000 gives "90%"; 30
                // °C gives 86 °F.
                Assert.Equal("46 WHr", details.DesignCapacity);
                Assert.Equal("90%", details.FullChargeCapacity);
                Assert.Equal("86°F (30.0°C)", details.Temperature);
                // Over the bridge the cycle count is shown as the plain number, without the
                // "/1000" of the fused path.
                Assert.Equal("120", details.CycleCount);

                // The bridge's lambda captures info, so this replacement changes the next answer
                // to a design capacity of 0, which has to yield null.
                info = info.Replace("<DesignCapacity>4000", "<DesignCapacity>0");
                Assert.Null(await new BatteryStatusViewModel().GetBatteryInfo());
            });

            // The first request the bridge got is an executeCasl for Battery.Info.
            Assert.Equal("executeCasl", requests[0]["request"]);
            Assert.Equal("Battery.Info", requests[0]["value"]);
        }
    }
}
