/*
 * Checks how BatteryChargeViewModel reads the battery mode from the simulated laptop's
 * charge-control text and schedules, and how each Set call writes the laptop, the local settings,
 * background tasks and toasts. Every test starts from Host.Reset and runs the view model on a UI
 * thread through Host.OnUiThread. Tests that switch intelligent charging on or off create an
 * IntelligentChargingService first and read the message it received after the UI thread ends.
 * Several tests reuse one view model and change the laptop between calls, because
 * GetCurrentBatteryModeSelection reads the laptop again each time and the support checks report on
 * that last read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.PowerManagerBackgroundTask.Helpers;
using IXVEVO.PowerManagerClientLibrary.CASLAccess;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Stubs;
using Windows.Data.Xml.Dom;
using Windows.Storage;
using Windows.UI.Notifications;
using Xunit;
using static IXVEVO.PowerManagerClientLibrary.PowerConstants;

namespace IXVEVO.PowerManagerClientLibrary.Tests
{
    public class BatteryChargeViewModelTests
    {
        /// <summary>
        /// One row per BIOS type, ordered managed, maximize, minimize.
        /// MaximizeAndMinimizeWriteTheTextsOfTheBiosType picks a row with biosType - 1, so types 1,
        /// 2 and 3 map to rows 0, 1 and 2.
        /// </summary>
        private static readonly string[][] BiosTypeTexts =
        {
            new[] { LetHPManageMyBatteryCharging, MaximizeMyBattery, MinimizeBatteryHealth },
            new[] { LetHPManageMyBatteryHealth, MaximizeBatteryHealth, MinimizeBatteryHealthManagement },
            new[] { LetHPManageMyBatteryHealthQ600, MaximizeMyBatteryHealthQ600, MinimizeBatteryHealthQ600 }
        };

        /// <summary>
        /// Local settings values, which Host.Reset clears before every test; the view model stores
        /// its flags here as the strings "true" and "false".
        /// </summary>
        private static ApplicationDataContainerSettings Settings => ApplicationData.Current.LocalSettings.Values;

        /// <summary>
        /// A single peak-shift window for one day, in the Start and Stop keys the laptop's
        /// PeakShift entries use.
        /// </summary>
        private static Dictionary<string, string> Window(string start, string stop)
        {
            return new Dictionary<string, string> { { "Start", start }, { "Stop", stop } };
        }

        /// <summary>
        /// With no schedules on the laptop, the mode follows the charge-control text alone, and any
        /// text outside the known ones reads as Unknown.
        /// </summary>
        [Theory]
        [InlineData("Let IXVEVO manage my battery charging", BatteryChargeControlMode.Let_HP_Manage_My_Battery)]
        [InlineData("Maximize my battery health", BatteryChargeControlMode.Maximize_My_Battery_Health)]
        [InlineData("Minimize Battery Health Management", BatteryChargeControlMode.Minimize_My_Battery_Health_Management)]
        [InlineData("Unknown text", BatteryChargeControlMode.Unknown)]
        public void ModeFollowsTheChargeControl(string chargeControl, BatteryChargeControlMode expected)
        {
            var laptop = Host.Reset();
            // The default laptop supports the intelligent charge scheduler, as
            // SupportChecksFollowTheLaptop shows, so it is switched off here to keep the mode tied
            // to the text alone.
            laptop.IntelligentChargeSchedulerSupported = false;
            laptop.BatteryChargeControl = chargeControl;
            Host.OnUiThread(async () => Assert.Equal(expected, await new BatteryChargeViewModel().GetCurrentBatteryModeSelection()));
        }

        [Fact]
        public void ReadingTheModeReconcilesTheStoredFlagsAndTasks()
        {
            var laptop = Host.Reset();
            Settings[ICSConstants.ICSChangedSetting] = "true";
            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryChargeViewModel();

                // A stored peak-shift flag with no window on the laptop is corrected on read: the
                // flag drops to "false" and the battery-triggered task gets registered.
                Settings[Constants.isPeakShiftEnabled] = "true";
                Assert.Equal(BatteryChargeControlMode.Let_HP_Manage_My_Battery, await viewModel.GetCurrentBatteryModeSelection());
                Assert.Equal("false", Settings[Constants.isPeakShiftEnabled]);
                Assert.True(Host.HasTask(BatteryTriggeredTaskName));

                // Adding a Monday window on the same view model flips the result to the schedule
                // mode and sets the flag back to "true", so every read checks the laptop again.
                laptop.PeakShift["Monday"] = Window("17:00", "20:00");
                Assert.Equal(BatteryChargeControlMode.Set_Your_Batter_Schedule, await viewModel.GetCurrentBatteryModeSelection());
                Assert.Equal("true", Settings[Constants.isPeakShiftEnabled]);

                // Once the peak-shift windows are gone and an intelligent schedule is present, the
                // read picks the scheduler mode, turns its toggle on, requests data collection,
                // adds the monitoring task and drops the battery-triggered task.
                laptop.PeakShift.Clear();
                laptop.IntelligentChargeScheduler["Monday"] = new Dictionary<string, string> { { "Start1", "1:00" }, { "Stop1", "5:00" } };
                Assert.Equal(BatteryChargeControlMode.Intelligent_Charging_Scheduler, await viewModel.GetCurrentBatteryModeSelection());
                Assert.Equal("true", Settings[ICSConstants.ICSToggleStatus]);
                Assert.Equal(DataCollectionDoneSettingsValue.Requested.ToString(), Settings[ICSConstants.dataCollectionDoneSettings]);
                Assert.True(Host.HasTask(DataCollectionMonitoringTaskName));
                Assert.False(Host.HasTask(BatteryTriggeredTaskName));
            });
        }

        /// <summary>
        /// The support checks follow the laptop at the time they are called, and the ICS and IHS
        /// answers are also stored in settings as "true" or "false".
        /// </summary>
        [Fact]
        public void SupportChecksFollowTheLaptop()
        {
            var laptop = Host.Reset();
            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryChargeViewModel();
                await viewModel.GetCurrentBatteryModeSelection();
                Assert.True(viewModel.CheckIfBatteryHealthModeManagerSupported());
                Assert.True(await viewModel.CheckIfICSSupported());
                Assert.False(await viewModel.CheckIHSSupported());

                laptop.IntelligentChargeSchedulerSupported = false;
                laptop.IntelligentHibernateSupported = true;
                Assert.False(await viewModel.CheckIfICSSupported());
                Assert.True(await viewModel.CheckIHSSupported());
                Assert.Equal("false", Settings[ICSConstants.ICSSupported]);
                Assert.Equal("true", Settings[ICSConstants.IHSSupported]);

                // CheckIfBatteryHealthModeManagerSupported takes no laptop call of its own; it
                // reflects the last mode read, so the read on the next line has to come first for
                // the null text to count.
                laptop.BatteryChargeControl = null;
                await viewModel.GetCurrentBatteryModeSelection();
                Assert.False(viewModel.CheckIfBatteryHealthModeManagerSupported());
            });
        }

        /// <summary>
        /// Each BIOS type uses its own three texts, and Maximize and Minimize have to write the
        /// ones from the laptop's ChargeControlValues.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void MaximizeAndMinimizeWriteTheTextsOfTheBiosType(int biosType)
        {
            var laptop = Host.Reset();
            laptop.IntelligentChargeSchedulerSupported = false;
            laptop.ChargeControlValues = BiosTypeTexts[biosType - 1];
            // Starting from the managed text shows that each Set call really changes the value.
            laptop.BatteryChargeControl = laptop.ChargeControlValues[0];
            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryChargeViewModel();
                await viewModel.GetCurrentBatteryModeSelection();
                // A window and the "true" flag are put in place so the maximize step can be seen
                // clearing both.
                laptop.PeakShift["Monday"] = Window("17:00", "20:00");
                Settings[Constants.isPeakShiftEnabled] = "true";

                Assert.True(await viewModel.SetMaximizeBatteryHealthSelection());
                Assert.Equal(laptop.ChargeControlValues[1], laptop.BatteryChargeControl);
                Assert.Empty(laptop.PeakShift["Monday"]);
                Assert.Equal("false", Settings[Constants.isPeakShiftEnabled]);

                Assert.True(await viewModel.SetMinimizeBatteryHealthSelection());
                Assert.Equal(laptop.ChargeControlValues[2], laptop.BatteryChargeControl);
                // Reading the mode back shows that the third text of each BIOS type maps to the
                // minimize mode.
                Assert.Equal(BatteryChargeControlMode.Minimize_My_Battery_Health_Management, await viewModel.GetCurrentBatteryModeSelection());
            });
        }

        /// <summary>
        /// On a laptop that supports the scheduler, choosing to let the laptop manage writes the
        /// managed text and also switches intelligent charging on.
        /// </summary>
        [Fact]
        public void LettingTheLaptopManageSwitchesIntelligentChargingOn()
        {
            var laptop = Host.Reset();
            laptop.BatteryChargeControl = MaximizeMyBattery;
            // The service has to be listening while the UI thread runs; its Messages collection
            // keeps what the app sent, and disposing it at the end of the block stops it.
            using (var service = new IntelligentChargingService(ICSConstants.ICSCommunicator))
            {
                Host.OnUiThread(async () =>
                {
                    var viewModel = new BatteryChargeViewModel();
                    await viewModel.GetCurrentBatteryModeSelection();
                    // The peak-shift task is registered before the switch; the last check expects
                    // the battery-triggered task to be gone afterwards.
                    CommonViewModel.RegisterPeakShiftTask();

                    Assert.True(await viewModel.SetLetHPManageMyBatterySelection());
                    Assert.Equal(LetHPManageMyBatteryCharging, laptop.BatteryChargeControl);
                    Assert.Equal("true", Settings[ICSConstants.ICSToggleStatus]);
                    Assert.Equal(BatteryChargeControlMode.Intelligent_Charging_Scheduler, await viewModel.GetCurrentBatteryModeSelection());
                });

                // TryTake waits up to 5000 ms for the app's message, which has to equal
                // ICSConstants.ICSArgs.
                Assert.True(service.Messages.TryTake(out string message, 5000));
                Assert.Equal(ICSConstants.ICSArgs, message);
            }

            // Four tasks come with switching intelligent charging on, and each must be registered.
            Assert.All(new[] { DataCollectionMonitoringTaskName, ChargeTimeMonitoringTaskName, ICSTimeZoneTaskName, ICSPowerStateChanged }, name => Assert.True(Host.HasTask(name)));
            Assert.False(Host.HasTask(BatteryTriggeredTaskName));
        }

        /// <summary>
        /// Without the custom capability the write goes through the bridge, which answers every
        /// request with the managed text; the scheduler is switched on only after that write.
        /// </summary>
        [Fact]
        public void IntelligentChargingIsSwitchedOnOnceTheBridgeHasWrittenTheManagedText()
        {
            var laptop = Host.Reset();
            laptop.CustomCapabilityAvailable = false;
            Host.ConnectBridge(request => LetHPManageMyBatteryCharging);
            using (var service = new IntelligentChargingService(ICSConstants.ICSCommunicator))
            {
                Host.OnUiThread(async () => Assert.True(await new BatteryChargeViewModel().SetIntelligentChargeScheulerON()));
            }

            Assert.True(Host.HasTask(DataCollectionMonitoringTaskName));
        }

        /// <summary>
        /// With no IntelligentChargingService listening, the Set call returns false even though the
        /// managed text is still written to the laptop.
        /// </summary>
        [Fact]
        public void IntelligentChargingFailsWithAToastWhileItsServiceIsDown()
        {
            var laptop = Host.Reset();
            laptop.BatteryChargeControl = MaximizeMyBattery;
            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryChargeViewModel();
                await viewModel.GetCurrentBatteryModeSelection();
                Assert.False(await viewModel.SetLetHPManageMyBatterySelection());
            });

            Assert.Equal(LetHPManageMyBatteryCharging, laptop.BatteryChargeControl);
            // Single requires exactly one shown toast, carrying both the failure text and the
            // details prompt.
            XmlDocument toast = ToastNotificationManager.CreateToastNotifier().Shown.Single().Content;
            Assert.Contains("could not turn on the Intelligent Charging Scheduler", toast.GetXml());
            Assert.Contains("Click here for details.", toast.GetXml());
        }

        /// <summary>
        /// Switching intelligent charging off waits while an exchange is still marked as ongoing,
        /// and only a later call with none pending clears the laptop's schedules.
        /// </summary>
        [Fact]
        public void SwitchingIntelligentChargingOffClearsItsSchedulesOnceNoExchangeIsPending()
        {
            var laptop = Host.Reset();
            laptop.IntelligentHibernateSupported = true;
            Settings[ICSConstants.ICSChangedSetting] = "true";
            var notifier = ToastNotificationManager.CreateToastNotifier();
            // One scheduled toast carries the scheduler's before-start id and one does not; only
            // the second may survive switching off.
            notifier.AddToSchedule(new ScheduledToastNotification(new XmlDocument(), DateTimeOffset.Now.AddHours(1)) { Id = ICSConstants.icsNotifBeforeStartTimeIdString });
            notifier.AddToSchedule(new ScheduledToastNotification(new XmlDocument(), DateTimeOffset.Now.AddHours(1)) { Id = "other" });
            using (var service = new IntelligentChargingService(ICSConstants.ICSCommunicator))
            {
                Host.OnUiThread(async () =>
                {
                    var viewModel = new BatteryChargeViewModel();
                    await viewModel.GetCurrentBatteryModeSelection();
                    laptop.IntelligentChargeScheduler["Monday"] = new Dictionary<string, string> { { "Start1", "1:00" }, { "Stop1", "5:00" } };
                    laptop.IntelligentHibernateTimes["Friday"] = new Dictionary<string, string> { { "Start1", "2:00" }, { "Stop1", "4:00" } };

                    // While communication is marked ongoing the call still succeeds and the toggle
                    // goes to "false", but the Monday schedule stays on the laptop.
                    Settings[ICSConstants.IsCommunicationOngoing] = "true";
                    Assert.True(await viewModel.SetIntelligentChargeScheulerOff());
                    Assert.Equal("false", Settings[ICSConstants.ICSToggleStatus]);
                    Assert.NotEmpty(laptop.IntelligentChargeScheduler["Monday"]);

                    // With nothing pending, the second call is the one that sends
                    // ICSConstants.ICSArgsForDisable and empties the ICS and hibernate schedules.
                    Settings[ICSConstants.IsCommunicationOngoing] = "false";
                    Assert.True(await viewModel.SetIntelligentChargeScheulerOff());
                });

                Assert.True(service.Messages.TryTake(out string message, 5000));
                Assert.Equal(ICSConstants.ICSArgsForDisable, message);
            }

            Assert.Empty(laptop.IntelligentChargeScheduler["Monday"]);
            Assert.Empty(laptop.IntelligentHibernateTimes["Friday"]);
            // Switching off brings back the battery-triggered task and removes only the
            // scheduler's own scheduled toast.
            Assert.True(Host.HasTask(BatteryTriggeredTaskName));
            Assert.Equal("other", notifier.GetScheduledToastNotifications().Single().Id);
        }

        /// <summary>
        /// With the scheduler unsupported, choosing your own schedule writes the managed text, sets
        /// the peak-shift flag and registers the battery-triggered task.
        /// </summary>
        [Fact]
        public void SettingYourScheduleWritesTheManagedTextAndTurnsTheScheduleOn()
        {
            var laptop = Host.Reset();
            laptop.BatteryChargeControl = MaximizeMyBattery;
            laptop.IntelligentChargeSchedulerSupported = false;
            Host.OnUiThread(async () =>
            {
                var viewModel = new BatteryChargeViewModel();
                await viewModel.GetCurrentBatteryModeSelection();
                Assert.True(await viewModel.SetYourBatterySchedulerSelection());
            });

            Assert.Equal(LetHPManageMyBatteryCharging, laptop.BatteryChargeControl);
            Assert.Equal("true", Settings[Constants.isPeakShiftEnabled]);
            Assert.True(Host.HasTask(BatteryTriggeredTaskName));
        }

        /// <summary>
        /// PowerAccesser.ModelNameValue is true for the default laptop's model name and false once
        /// the name is changed to a G8 model.
        /// </summary>
        [Fact]
        public void OnlyAG9ModelSupportsTheScheduler()
        {
            var laptop = Host.Reset();
            Assert.True(new PowerAccesser().ModelNameValue);
            laptop.ModelName = "IXVEVO Laptop 14 G8";
            Assert.False(new PowerAccesser().ModelNameValue);
        }
    }
}
