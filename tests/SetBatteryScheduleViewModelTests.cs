/*
 * Exercises SetBatteryScheduleViewModel against the laptop object returned by Host.Reset. Each
 * test resets that object and seeds its threshold, schedule or capabilities. It then drives the
 * view model, mostly inside Host.OnUiThread, and checks the view model's properties, the values
 * written back to the laptop and the analytics events in AnalyticsSession.Sent. The helpers build
 * a start/stop window, look up one day's entry, and wait for an apply to finish by watching for
 * the SelectedPeakList change notification.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Analytics.Consent;
using IXVEVO.Analytics.Session;
using IXVEVO.PowerManagerClientLibrary.Model;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Windows.Storage;
using Xunit;

namespace IXVEVO.PowerManagerClientLibrary.Tests
{
    public class SetBatteryScheduleViewModelTests
    {
        /// <summary>
        /// Captured once for the class; times are built as offsets from this midnight with
        /// AddHours, so 17.5 means 17:30.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Same shape as the per-day entries of laptop.PeakShift, which the tests read back with
        /// the "Start" and "Stop" keys.
        /// </summary>
        private static Dictionary<string, string> Window(string start, string stop)
        {
            return new Dictionary<string, string> { { "Start", start }, { "Stop", stop } };
        }

        private static SelectedPeak Day(SetBatteryScheduleViewModel viewModel, string day)
        {
            // Single throws if a day is missing or listed twice, so every lookup also checks that
            // each day appears exactly once.
            return viewModel.SelectedPeakList.Single(peak => peak.PeakDay == day);
        }

        /// <summary>
        /// Apply is not awaited by the view model's caller, so the SelectedPeakList change that
        /// follows the write is used as the signal that the schedule has been read back.
        /// </summary>
        private static async Task ApplyAndReadBack(SetBatteryScheduleViewModel viewModel)
        {
            // RunContinuationsAsynchronously keeps the awaiting test body from running inline
            // inside the PropertyChanged handler.
            var readBack = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Subscribed before the apply call so a notification raised during that call is not
            // missed.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(viewModel.SelectedPeakList))
                {
                    // TrySetResult instead of SetResult because the list may be raised more than
                    // once; later notifications are ignored.
                    readBack.TrySetResult(true);
                }
            };
            viewModel.ApplyChargeSchedulerAndBatteryThresholdChanges();
            await readBack.Task;
        }

        [Fact]
        public void TheLaptopsThresholdAndScheduleAreRead()
        {
            var laptop = Host.Reset();
            laptop.BatterySwitchThreshold = 60;
            laptop.PeakShift["Monday"] = Window("17:00", "20:00");
            // Assertions placed after OnUiThread returns, in later tests, rely on this body and
            // all its awaits having finished by then.
            Host.OnUiThread(async () =>
            {
                var viewModel = new SetBatteryScheduleViewModel();
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                Assert.Equal(60, viewModel.ThresholdSliderValue);
                Assert.Equal(7, viewModel.SelectedPeakList.Count);
                Assert.Equal("17:00", Day(viewModel, "Monday").PeakStartTime);
                Assert.Equal("20:00", Day(viewModel, "Monday").PeakEndTime);
                // Days with no window on the laptop still get an entry, with a null start time.
                Assert.Null(Day(viewModel, "Sunday").PeakStartTime);
                Assert.False(viewModel.IsManagedMode);

                // A stored value below the slider's minimum is raised to 15 on screen and also
                // written back to the laptop, as the next two asserts show.
                laptop.BatterySwitchThreshold = 10;
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                Assert.Equal(15, viewModel.ThresholdSliderValue);
                Assert.Equal(15, laptop.BatterySwitchThreshold);
            });
        }

        /// <summary>
        /// Each case sets the shared CommonViewModel.IsValidationFailure before reading; the
        /// expected thresholds show the first two failures leave the slider at 15 instead of the
        /// laptop's 60, while MIKEnabled still reads 60.
        /// </summary>
        [Theory]
        [InlineData(PowerManagerErrors.NotHPMachine, "Not an IXVEVO Machine.", 15)]
        [InlineData(PowerManagerErrors.BiosPowerControlNotEnabled, "Power Control is not enabled in BIOS.", 15)]
        [InlineData(PowerManagerErrors.MIKEnabled, "Warning: Please contact your administrator to enable this menu in BIOS.", 60)]
        public void AFailedValidationIsShownAsAWarning(PowerManagerErrors failure, string warning, int threshold)
        {
            var laptop = Host.Reset();
            laptop.BatterySwitchThreshold = 60;
            Host.OnUiThread(async () =>
            {
                var viewModel = new SetBatteryScheduleViewModel();
                CommonViewModel.IsValidationFailure = failure;
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                Assert.Equal(warning, viewModel.PeakWarning);
                Assert.True(viewModel.IsManagedMode);
                Assert.Equal(threshold, viewModel.ThresholdSliderValue);
            });
        }

        [Fact]
        public void OnlyWholeAndHalfHoursEndingInALaterHourAreTaken()
        {
            Host.Reset();
            var viewModel = new SetBatteryScheduleViewModel();
            // 17:30 to 18:00 is accepted because the end falls in a later hour than the start.
            Assert.True(viewModel.SetPeakShiftInput(DayOfWeek.Monday, Today.AddHours(17.5), Today.AddHours(18)));
            Assert.Equal("17:30", Day(viewModel, "Monday").PeakStartTime);
            Assert.Equal("18:00", Day(viewModel, "Monday").PeakEndTime);
            Assert.True(viewModel.SetPeakShiftInput(DayOfWeek.Sunday, Today.AddHours(9.5), Today.AddHours(11)));
            Assert.Equal("09:30", Day(viewModel, "Sunday").PeakStartTime);

            // Rejected because 17:15 is neither a whole nor a half hour; the next line rejects a
            // 20:45 end for the same reason.
            Assert.False(viewModel.SetPeakShiftInput(DayOfWeek.Tuesday, Today.AddHours(17.25), Today.AddHours(20)));
            Assert.False(viewModel.SetPeakShiftInput(DayOfWeek.Tuesday, Today.AddHours(17), Today.AddHours(20.75)));
            // Rejected although the end is later, because 17:30 lies in the same hour as the 17:00
            // start.
            Assert.False(viewModel.SetPeakShiftInput(DayOfWeek.Tuesday, Today.AddHours(17), Today.AddHours(17.5)));
            Assert.False(viewModel.SetPeakShiftInput(DayOfWeek.Tuesday, Today.AddHours(20), Today.AddHours(17)));
            // Rejected inputs leave the day's entry untouched.
            Assert.Null(Day(viewModel, "Tuesday").PeakStartTime);
        }

        [Fact]
        public void ApplyingWritesTheScheduleAndThresholdAndSendsAnalytics()
        {
            var laptop = Host.Reset();
            // With MinimumAcceptedThreshold 25, the requested 20 ends as 25 on both the laptop and
            // the slider after read-back.
            laptop.MinimumAcceptedThreshold = 25;
            // Support consent is granted so the apply sends analytics; in the consent-less test
            // below nothing is sent.
            AnalyticsSession.Consent.ProcessingPermissions.Support = ProcessingPermissions.ProcessingPermissionValue.Granted;
            Host.OnUiThread(async () =>
            {
                var viewModel = new SetBatteryScheduleViewModel();
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                viewModel.SetPeakShiftInput(DayOfWeek.Monday, Today.AddHours(17), Today.AddHours(20));
                viewModel.ThresholdSliderValue = 20;

                await ApplyAndReadBack(viewModel);
                Assert.Equal("17:00", laptop.PeakShift["Monday"]["Start"]);
                Assert.Equal("20:00", laptop.PeakShift["Monday"]["Stop"]);
                // Days without a window are written as empty dictionaries rather than left out.
                Assert.Empty(laptop.PeakShift["Sunday"]);
                Assert.Equal("17:00", Day(viewModel, "Monday").PeakStartTime);
                Assert.Equal(25, laptop.BatterySwitchThreshold);
                Assert.Equal(25, viewModel.ThresholdSliderValue);
            });

            // Each event is flattened to its name and two parameters; PeakWindow carries the day
            // and the start time without its colon, 17:00 becoming 1700.
            var sent = AnalyticsSession.Sent.Select(e => $"{e["eventname"]} {e["eventpar1"]} {e["eventpar2"]}").ToList();
            // AppState parameters are not fixed, so only its name and position are compared; the
            // order of all three events is checked.
            Assert.Equal(new[] { "PeakWindow Monday 1700", "AppState", "ChargingThresh 15 25" }, sent.Select(e => e.StartsWith("AppState") ? "AppState" : e));
        }

        [Fact]
        public void TodaysWindowSetOnTheHourIsReadBackThroughTheBridge()
        {
            var laptop = Host.Reset();
            // With the custom capability off, the bridge connected below answers the peak-shift
            // command with the XML schedule and every other request with 80.
            laptop.CustomCapabilityAvailable = false;
            DayOfWeek today = DateTime.Now.DayOfWeek;
            var input = new SetBatteryScheduleViewModel();
            input.SetPeakShiftInput(today, Today.AddHours(9), Today.AddHours(17));
            // The start text is taken from what the view model formats for 09:00, so the XML
            // carries exactly the text expected back.
            string start = Day(input, today.ToString()).PeakStartTime;
            string schedule = $"<GetPeakShiftTimesOutput><Output><Data><{today}><Timespan><Start>{start}</Start><Stop>17:00</Stop></Timespan></{today}></Data></Output></GetPeakShiftTimesOutput>";
            Host.ConnectBridge(request => (string)request["value"] == PowerConstants.Peakshiftcommand ? schedule : "80");

            Host.OnUiThread(() => new SetBatteryScheduleViewModel().GetCurrentPeakShiftAndThresholdValues());
            // Reading stores today's window in local settings as a composite value keyed by the
            // day name, with the start under starttime.
            Assert.Equal(start, ((ApplicationDataCompositeValue)ApplicationData.Current.LocalSettings.Values[today.ToString()])["starttime"]);
        }

        [Fact]
        public void AThresholdTheLaptopRefusesEndsTheWrite()
        {
            var laptop = Host.Reset();
            // The laptop refuses any threshold below 100, so requesting 50 leaves its post-Reset
            // value of 80 unchanged.
            laptop.MinimumAcceptedThreshold = 100;
            Host.OnUiThread(async () =>
            {
                var viewModel = new SetBatteryScheduleViewModel();
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                viewModel.ThresholdSliderValue = 50;
                viewModel.SetBatteryThreshold();
            });

            Assert.Equal(80, laptop.BatterySwitchThreshold);
        }

        [Fact]
        public void OneWindowForEveryDayIsSentAsAllDays()
        {
            Host.Reset();
            // Marketing rather than Support consent is granted here, and the PeakWindow event is
            // still expected.
            AnalyticsSession.Consent.ProcessingPermissions.Marketing = ProcessingPermissions.ProcessingPermissionValue.Granted;
            Host.OnUiThread(async () =>
            {
                var viewModel = new SetBatteryScheduleViewModel();
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                {
                    viewModel.SetPeakShiftInput(day, Today.AddHours(9), Today.AddHours(11.5));
                }

                await ApplyAndReadBack(viewModel);
            });

            // When all seven days carry the same window, a single PeakWindow event is sent with
            // AllDays instead of a day name.
            Assert.Equal("AllDays", AnalyticsSession.Sent.Single(e => (string)e["eventname"] == "PeakWindow")["eventpar1"]);
        }

        [Fact]
        public void AnInvalidDayLeavesTheLaptopUnchangedAndNothingIsSentWithoutConsent()
        {
            var laptop = Host.Reset();
            Host.OnUiThread(async () =>
            {
                var viewModel = new SetBatteryScheduleViewModel();
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                // Start 18 and end 17 are set directly on the day, making Monday invalid without
                // going through SetPeakShiftInput.
                Day(viewModel, "Monday").SelectedStartTimeValue = 18;
                Day(viewModel, "Monday").SelectedEndTimeValue = 17;
                viewModel.ThresholdSliderValue = 50;

                // Not awaited through ApplyAndReadBack; the checks below show that neither the
                // schedule nor the valid threshold change reaches the laptop.
                viewModel.ApplyChargeSchedulerAndBatteryThresholdChanges();
                Assert.Equal("Please select a valid Charging Scheduler time interval", viewModel.ErrorPowerSetting);
            });

            Assert.Empty(laptop.PeakShift);
            Assert.Equal(80, laptop.BatterySwitchThreshold);
            Assert.Empty(AnalyticsSession.Sent);
        }

        [Fact]
        public void RestoringDefaultsTouchesOnlyTheScreen()
        {
            var laptop = Host.Reset();
            laptop.PeakShift["Monday"] = Window("17:00", "20:00");
            Host.OnUiThread(async () =>
            {
                var viewModel = new SetBatteryScheduleViewModel();
                await viewModel.GetCurrentPeakShiftAndThresholdValues();
                // Restoring resets the slider to 15 and clears every day's window on screen only;
                // the laptop keeps its 17:00 window and 80 threshold.
                viewModel.RestoreDefaultsForChargeSchedulerAndBatteryThresholdChanges();
                Assert.Equal(15, viewModel.ThresholdSliderValue);
                Assert.Equal(7, viewModel.SelectedPeakList.Count);
                Assert.All(viewModel.SelectedPeakList, day => Assert.Null(day.PeakStartTime));
            });

            Assert.Equal("17:00", laptop.PeakShift["Monday"]["Start"]);
            Assert.Equal(80, laptop.BatterySwitchThreshold);
        }

        /// <summary>
        /// Worked cases: 7 is raised to 15, 120 is cut to 99, 42 and 43 round to 40 and 45, 98
        /// would round to 100 and is capped at 99, and 60 stays.
        /// </summary>
        [Theory]
        [InlineData(7, 15)]
        [InlineData(120, 99)]
        [InlineData(42, 40)]
        [InlineData(43, 45)]
        [InlineData(98, 99)]
        [InlineData(60, 60)]
        public void TheThresholdSliderIsClampedAndRoundedToFive(int value, int expected)
        {
            Host.Reset();
            // The culture is fixed to en-US so the text is the number followed by a percent sign,
            // as the assert builds it by concatenation.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            var viewModel = new SetBatteryScheduleViewModel { ThresholdSliderValue = value };
            Assert.Equal(expected, viewModel.ThresholdSliderValue);
            Assert.Equal(expected + "%", viewModel.ThresholdTextValue);
        }

        [Fact]
        public void SelectingTimesValidatesTheDayAndEnablesApply()
        {
            Host.Reset();
            var viewModel = new SetBatteryScheduleViewModel();
            // Managed mode is switched off before the checks on IsApplyCancelEnabled that follow.
            viewModel.IsManagedMode = false;
            var day = Day(viewModel, "Monday");

            day.SelectedEndTimeValue = 20;
            Assert.Equal("Start time missing", day.ValidationStartErrorMessage);
            Assert.False(viewModel.IsApplyCancelEnabled);

            // The interval to 20 reads 2.5, so 17.3 is taken as 17:30.
            day.SelectedStartTimeValue = 17.3;
            Assert.Equal("2.5", day.PeakInterval);
            Assert.True(viewModel.IsApplyCancelEnabled);

            // A start after the end reports the error on the end time and shows the interval as
            // --.
            day.SelectedStartTimeValue = 21;
            Assert.Equal("End time must be after start time", day.ValidationEndErrorMessage);
            Assert.Equal("--", day.PeakInterval);
            Assert.False(viewModel.IsApplyCancelEnabled);

            // An end value of -1 is reported as a missing end time.
            day.SelectedEndTimeValue = -1;
            Assert.Equal("End time missing", day.ValidationEndErrorMessage);
        }
    }
}
