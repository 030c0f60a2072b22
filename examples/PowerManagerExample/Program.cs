// The library's example: it plays the app host (the UI thread and the intelligent-charging service), creates the
// library's view models as the app does, calls each job on the simulated laptop and prints what comes back.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Analytics.Consent;
using IXVEVO.Analytics.Session;
using IXVEVO.PowerManagerBackgroundTask.Helpers;
using IXVEVO.PowerManagerClientLibrary.CASLAccess;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Stubs;
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Background;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Xaml;

namespace PowerManagerExample
{
    /// <summary>
    /// Runs every job on the Application's thread while an intelligent-charging service listens on
    /// the pipe named by ICSConstants.ICSCommunicator. All jobs share SimulatedLaptop.Current and
    /// the app's local settings, so each section sees the state the earlier ones left behind.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            using (var service = new IntelligentChargingService(ICSConstants.ICSCommunicator))
            {
                Application.Start(async p =>
                {
                    try
                    {
                        // The callback is an async lambda with no task for Main to await, so an
                        // exception escaping RunJobs would never reach Main; catching it here
                        // turns it into exit code 1.
                        await RunJobs();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        Environment.ExitCode = 1;
                    }
                    finally
                    {
                        // Exit runs on success and on failure alike, so the app ends even when a
                        // job throws, and Main goes on to report and return.
                        Application.Current.Exit();
                    }
                });
                // The pipe messages the library defines are ICSConstants.ICSArgs and
                // ICSArgsForDisable; an empty list means nothing was written to the pipe during
                // the run.
                Console.WriteLine($"Intelligent-charging service received: {string.Join(", ", service.Messages)}");
            }

            return Environment.ExitCode;
        }

        /// <summary>
        /// Prints each selected day with its start and end, using "--" for a missing time, so a day
        /// without times prints as its name followed by "-----".
        /// </summary>
        private static string Schedule(SetBatteryScheduleViewModel schedule)
        {
            return string.Join(", ", schedule.SelectedPeakList.Select(day => $"{day.PeakDay} {day.PeakStartTime ?? "--"}-{day.PeakEndTime ?? "--"}"));
        }

        private static async Task RunJobs()
        {
            #region App start
            var common = new CommonViewModel();
            Console.WriteLine($"Fusion available: {common.CheckIfFusionAvailable()}");
            Console.WriteLine($"Validation: {await common.ValidatePowerManager()}");
            common.BackgroundServiceRegistration();
            Console.WriteLine($"Background tasks: {string.Join(", ", BackgroundTaskRegistration.AllTasks.Values.Select(t => t.Name))}");
            Console.WriteLine($"System control supported: {await common.CheckIfSystemControlSupported()}");
            #endregion

            #region Battery status
            var status = new BatteryStatusViewModel();
            var battery = await status.GetBatteryInfo();
            Console.WriteLine($"Battery: design {battery.DesignCapacity}, full charge {battery.FullChargeCapacity}, {battery.Temperature}, serial {battery.SerialNumber}, cycles {battery.CycleCount}");
            Console.WriteLine($"Battery health: {status.GetBatteryHealthStatusDetails()}");
            Console.WriteLine($"Remaining charge: {status.GetRemainingBatteryPercentage()}%");
            // Against the laptop's full charge of 41580 mWh, the default remaining 24948 mWh is
            // 60% and 33264 mWh is 80%. The setter raises the battery report update.
            SimulatedLaptop.Current.RemainingCapacityInMilliwattHours = 33264;
            // The yield gives the report-updated work a turn before the property is read.
            await Task.Yield();
            Console.WriteLine($"Remaining charge after the battery report changed: {status.RemainingBatteryPercentage}%");
            Console.WriteLine($"Battery mode: {await status.GetCurrentBatteryModeSelection()}");
            #endregion

            #region Battery charge modes
            var charge = new BatteryChargeViewModel();
            Console.WriteLine($"Charge mode: {await charge.GetCurrentBatteryModeSelection()}");
            Console.WriteLine($"Health manager: {charge.CheckIfBatteryHealthModeManagerSupported()}, ICS: {await charge.CheckIfICSSupported()}, IHS: {await charge.CheckIHSSupported()}");
            // Each set is followed by the laptop's charge control, showing what reached the
            // firmware; the stub refuses any value outside ChargeControlValues.
            Console.WriteLine($"Maximize battery health: {await charge.SetMaximizeBatteryHealthSelection()}, laptop: {SimulatedLaptop.Current.BatteryChargeControl}");
            Console.WriteLine($"Minimize battery health management: {await charge.SetMinimizeBatteryHealthSelection()}, laptop: {SimulatedLaptop.Current.BatteryChargeControl}");
            Console.WriteLine($"Let IXVEVO manage: {await charge.SetLetHPManageMyBatterySelection()}, laptop: {SimulatedLaptop.Current.BatteryChargeControl}, mode: {await charge.GetCurrentBatteryModeSelection()}");
            Console.WriteLine($"Background tasks: {string.Join(", ", BackgroundTaskRegistration.AllTasks.Values.Select(t => t.Name))}");
            // The background task clears this once its exchange with the intelligent-charging service is done.
            ApplicationData.Current.LocalSettings.Values[ICSConstants.IsCommunicationOngoing] = "false";
            Console.WriteLine($"Intelligent charging off: {await charge.SetIntelligentChargeScheulerOff()}, mode: {await charge.GetCurrentBatteryModeSelection()}");
            Console.WriteLine($"Set your battery schedule: {await charge.SetYourBatterySchedulerSelection()}");
            Console.WriteLine($"Background tasks: {string.Join(", ", BackgroundTaskRegistration.AllTasks.Values.Select(t => t.Name))}");
            Console.WriteLine($"Model supports the scheduler: {new PowerAccesser().ModelNameValue}");
            #endregion

            #region Charging schedule and threshold
            var schedule = new SetBatteryScheduleViewModel();
            // Reads before writing: the laptop starts with threshold 80 and an empty schedule, so
            // every day prints "--" for its times.
            await schedule.GetCurrentPeakShiftAndThresholdValues();
            Console.WriteLine($"Threshold: {schedule.ThresholdSliderValue}, schedule: {Schedule(schedule)}");
            DateTime today = DateTime.Today;
            Console.WriteLine($"Monday 17:00-20:00: {schedule.SetPeakShiftInput(DayOfWeek.Monday, today.AddHours(17), today.AddHours(20))}");
            // The quarter-hour start shows whether the view model accepts times off the full hour.
            Console.WriteLine($"Tuesday 17:15-20:00: {schedule.SetPeakShiftInput(DayOfWeek.Tuesday, today.AddHours(17.25), today.AddHours(20))}");
            // Reading the slider back shows whether the property keeps 43 or changes it. The stub
            // firmware itself accepts 15 to 99.
            schedule.ThresholdSliderValue = 43;
            Console.WriteLine($"Threshold slider set to 43: {schedule.ThresholdSliderValue}");
            AnalyticsSession.Consent.ProcessingPermissions.ProductEnhancement = ProcessingPermissions.ProcessingPermissionValue.Granted;
            var applied = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler is attached before the apply call, which is not awaited, so a change
            // raised before the call returns is not missed. TrySetResult tolerates the property
            // changing more than once.
            schedule.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(schedule.SelectedPeakList))
                {
                    applied.TrySetResult(true);
                }
            };
            schedule.ApplyChargeSchedulerAndBatteryThresholdChanges();
            await applied.Task;
            // The Monday lookup throws if the apply wrote no Monday to the laptop, which ends the
            // run with exit code 1.
            Console.WriteLine($"Applied: laptop threshold {SimulatedLaptop.Current.BatterySwitchThreshold}, laptop's Monday {string.Join("-", SimulatedLaptop.Current.PeakShift["Monday"].Values)}, read back: {Schedule(schedule)}");
            Console.WriteLine($"Analytics sent: {string.Join(", ", AnalyticsSession.Sent.Select(e => e["eventname"] + " " + e["eventpar1"]))}");
            schedule.RestoreDefaultsForChargeSchedulerAndBatteryThresholdChanges();
            Console.WriteLine($"Restored: threshold {schedule.ThresholdSliderValue}, schedule: {Schedule(schedule)}");
            #endregion

            #region System control
            var system = new SystemControlViewModel();
            system.BatterySaverStatusChanged += (sender, e) => Console.WriteLine("Battery saver status changed");
            Console.WriteLine($"Device mode: {await system.GetCurrentDeviceMode()}");
            // The stub stores the mode number as a string in place of the laptop's default "6", so
            // the second read shows the number Cool was sent as.
            Console.WriteLine($"Set device mode Cool: {await system.SetDeviceMode(DeviceModes.Cool)}, now {await system.GetCurrentDeviceMode()}");
            // After both on and off, the task check shows whether the toggle registers or removes
            // OLEDBackgroundTask.
            Console.WriteLine($"OLED supported: {system.IsOledSupported()}, on: {system.OledToggleOn()}, status: {system.GetOledToggleStatus()}, task: {BackgroundTaskRegistration.AllTasks.Values.Any(t => t.Name == "OLEDBackgroundTask")}");
            Console.WriteLine($"OLED off: {system.OledToggleOff()}, status: {system.GetOledToggleStatus()}, task: {BackgroundTaskRegistration.AllTasks.Values.Any(t => t.Name == "OLEDBackgroundTask")}");
            SimulatedLaptop.Current.EnergySaverOn = true;
            #endregion

            #region Through the bridge
            // Without the custom capability the app reaches the firmware through the desktop bridge, a Windows program
            // that does not run here: the example answers in its place, as its MainWindow does on a managed (MIK) machine.
            SimulatedLaptop.Current.CustomCapabilityAvailable = false;
            AppServiceConnection.Listen("PowerManagerService", CommonViewModel.SetAppServiceConnection);
            var bridge = new AppServiceConnection { AppServiceName = "PowerManagerService" };
            bridge.RequestReceived += (sender, args) =>
            {
                Console.WriteLine($"Bridge received: {string.Join(", ", args.Request.Message.Select(m => m.Key + "=" + m.Value))}");
                args.Request.SendResponseAsync(new ValueSet { { "response", SimulatedLaptop.Current.BatteryChargeControl }, { "mik", "true" } });
            };
            Console.WriteLine($"Bridge connection: {await bridge.OpenAsync()}");
            // These view models are new and are created after the custom capability was switched
            // off, so they must go through the bridge rather than the firmware SDK.
            var charged = new BatteryChargeViewModel();
            Console.WriteLine($"Charge mode through the bridge: {await charged.GetCurrentBatteryModeSelection()}");
            var managed = new SetBatteryScheduleViewModel();
            await managed.GetCurrentPeakShiftAndThresholdValues();
            Console.WriteLine($"Managed mode: {managed.IsManagedMode}, warning: {managed.PeakWarning}");
            Console.WriteLine($"Let IXVEVO manage through the bridge: {await charged.SetLetHPManageMyBatterySelection()}");
            #endregion
        }
    }
}
