/*
 * Holds state shared by the power manager views and manages their background task registrations.
 * The constructor resets IsFusionAccess, creates a new PowerControl and PowerAccesser, calls
 * AppServiceAccess.Instance.IsFusionAvailable(), and opens an analytics session that it publishes
 * through the static IsAnalyticSession. Most members are static, so every instance and every
 * static method reads and writes the same flags, and each new instance overwrites them. Background
 * tasks are handled by name: each register step checks BackgroundTaskRegistration.AllTasks and
 * registers through BackgroundTaskHelper only when the name is absent, otherwise it reuses the
 * existing registration. In both cases OnProgress and OnCompleted are attached, and they write
 * status text into static strings.
 */
using IXVEVO.Analytics.Emitters;
using IXVEVO.Analytics.Session;
using IXVEVO.PowerManagerClientLibrary.AnalyticsDataClasses;
using IXVEVO.PowerManagerClientLibrary.CASLAccess;
using IXVEVO.PowerManagerClientLibrary.Helpers;
using Hp.Bridge.Client.SDKs.CaslSDK.Commands;
using Microsoft.Toolkit.Uwp.Helpers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.Background;
using Windows.Storage;
using Windows.UI.Core;

namespace IXVEVO.PowerManagerClientLibrary.ViewModel
{
    /// <summary>
    /// Common logics used by PowerManagerViews are holded in this 
    /// </summary>
    public class CommonViewModel : INotifyPropertyChanged
    {

        #region Member

        internal const string UltronSystemId = "8A05";


        /// <summary>
        /// Static, so one connection is shared by every instance; it stays null until
        /// SetAppServiceConnection is called.
        /// </summary>
        internal static AppServiceConnection AppServiceConnection { get; set; }

        /// <summary>
        /// Replaced by each constructor call, so all code sees the PowerControl created by the most
        /// recently constructed view model.
        /// </summary>
        internal static PowerControl fusionPowerInstance { get; set; }

        /// <summary>
        /// Per instance and virtual, so a derived class can supply its own accesser;
        /// CheckIfSystemControlSupported makes all its device queries through it.
        /// </summary>
        internal virtual PowerAccesser powerAccesser { get; set; }

        /// <summary>
        /// Within this class it is only ever set to false, by the constructor;
        /// CheckIfFusionAvailable reads it straight after calling
        /// AppServiceAccess.Instance.IsFusionAvailable().
        /// </summary>
        internal static Boolean IsFusionAccess { get; set; }

        internal static PowerManagerErrors IsValidationFailure { get; set; }

        internal static Boolean IsBatteryChargeSupported { get; set; }

        internal static Boolean IsPeakShiftSupported { get; set; }

        /// <summary>
        /// Within this class it is only set to true, in the constructor when RegisterDataClass
        /// succeeds, and it is never cleared here.
        /// </summary>
        internal static Boolean IsAnalyticAvailable { get; set; }

        /// <summary>
        /// Status text written by OnProgress and OnCompleted; it starts empty until a registered
        /// task reports progress or completes.
        /// </summary>
        internal static string BackgroundTaskProgress { get; set; } = "";
        internal static string BackgroundTaskResult { get; set; } = "";
        /// <summary>
        /// One shared ApplicationTrigger, used for ApplicationTriggeredICSService; a task on an
        /// ApplicationTrigger runs only when RequestAsync is called on that trigger object.
        /// </summary>
        internal static Windows.ApplicationModel.Background.ApplicationTrigger BackgroundTastAppTrigger = new ApplicationTrigger();

        /// <summary>
        /// Holds the session from the most recent constructor call, so other code can use analytics
        /// without keeping a view model reference.
        /// </summary>
        internal static AnalyticsSession IsAnalyticSession { get; set; }

        /// <summary>
        /// Starts as NoError and is not changed anywhere in this class.
        /// </summary>
        internal static PowerManagerErrors IsCaslApiFailure { get; set; } = PowerManagerErrors.NoError;

        private AnalyticsSession analyticsSession { get; set; }
        /// <summary>
        /// Result of registering the analytics data class; the constructor logs it.
        /// </summary>
        private AnalyticsResult retCode;

        /// <summary>
        /// Used only by the constructor, to store UniqueEventId in the app's local settings.
        /// </summary>
        ApplicationDataContainer appSettings = ApplicationData.Current.LocalSettings;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CommonViewModel()
        {
            // Cleared before the availability call, so a true left by an earlier instance does not
            // carry over.
            IsFusionAccess = false;
            fusionPowerInstance = new PowerControl();
            // The return value is discarded; only the call's side effects matter here.
            AppServiceAccess.Instance.IsFusionAvailable();
            powerAccesser = new PowerAccesser();

            analyticsSession = new AnalyticsSession("IXVEVO PowerManager", AppVersion.GetAppVersion(), DataEmitterType.HTTP_REST, "", "initiated_default_setting");

            if (analyticsSession != null)
            {
                IsAnalyticSession = analyticsSession;
                // A new GUID is stored on every construction and overwrites the previous value,
                // which LocalSettings would otherwise keep across launches.
                appSettings.Values["UniqueEventId"] = Guid.NewGuid().ToString();
                retCode = analyticsSession.RegisterDataClass(typeof(PeakShiftTempDataClasses));
                // Only Success sets IsAnalyticAvailable; any other result leaves the flag as it
                // was.
                if (retCode == AnalyticsResult.Success)
                {
                    IsAnalyticAvailable = true;
                }
            }

            // Logged whatever the outcome, so the log shows the registration result each time a
            // view model is created.
            FileLogger.LogInfo(string.Format("IXVEVO Power Manager Analytics Register Data class result: {0}", retCode));
        }

        /// <summary>
        /// Set the connection application 
        /// </summary>
        /// <param name="appService"></param>
        public static void SetAppServiceConnection(AppServiceConnection appService)
        {
            // Overwrites any earlier connection for all instances; passing null clears it.
            AppServiceConnection = appService;
        }

        /// <summary>
        /// Check whether Fusion API is accessible
        /// </summary>
        /// <returns>It returns true when it accessible, else it returns false</returns>
        public virtual Boolean CheckIfFusionAvailable()
        {
            // Any exception from the availability call is logged and reported as false instead of
            // being thrown to the caller.
            try
            {
                AppServiceAccess.Instance.IsFusionAvailable();
                return IsFusionAccess;
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Check If System Control on Peak Shift supported
        /// </summary>
        /// <returns></returns>
        public async Task<Boolean> CheckIfSystemControlSupported()
        {
            // The mode query's result is discarded; it is awaited before the two support queries,
            // so it always finishes first.
            await powerAccesser.GetCurrentDeviceMode();
            var ISV_Support = await powerAccesser.GetSystemControlFeatureByteSupport();
            bool systemBoard = await powerAccesser.GetSystemBoardId();
            // Compares case-insensitively with "true", since true.ToString() is "True". A stored
            // "True" gives "true" and matches; a missing key makes GetSettings return "false", so
            // the mode counts as off.
            Boolean isSystemControlMode = GetSettings(PowerConstants.SystemControlSupported).ToLower() == true.ToString().ToLower();

            // Needs the stored setting plus either the board check or the feature byte. Example:
            // setting "true", board false, feature true registers the task and returns true. Any
            // other case unregisters it, so a registration does not outlive support.
            if (isSystemControlMode == true && (systemBoard || ISV_Support))
            {
                RegisterSystemControlBackgroundTask();
                return true;
            }
            else
            {
                UnRegisterSystemControlBackgroundTask();
                return false;
            }
        }

        /// <summary>
        /// Validate by Power Number and Bios version
        /// </summary>
        /// <returns>PowerManagerErrors</returns>
        public async Task<PowerManagerErrors> ValidatePowerManager()
        {
            // A new validator is created on each call, and Task.Run moves the synchronous check
            // off the calling thread.
            ValidationAccesser validationAccesser = new ValidationAccesser();
            return await Task.Run(() => validationAccesser.CheckPowerValidation());
        }

        /// <summary>
        /// Background Task
        /// Registers the application, user login and time triggered background tasks
        /// </summary>
        public void BackgroundServiceRegistration()
        {
            // Registrations persist between launches, so the name lookup keeps a task from being
            // registered twice; the next two blocks follow the same pattern.
            if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "ApplicationTriggeredICSService"))
            {
                AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                    "ApplicationTriggeredICSService",
                    "IXVEVO.PowerManagerBackgroundTask.MonitorDataCollectionActivity",
                    BackgroundTastAppTrigger, true, true));
            }
            else
            {
                // Event handlers belong to the running process, so an existing registration is
                // hooked up again on every run so that its progress is still seen.
                AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "ApplicationTriggeredICSService").Value as BackgroundTaskRegistration);
            }

            if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "UserLoginTriggeredPMNotificationService"))
            {
                AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                    "UserLoginTriggeredPMNotificationService",
                    "IXVEVO.PowerManagerBackgroundTask.TilePushUpdateService",
                    new SystemTrigger(SystemTriggerType.UserPresent, false), true, true));
            }
            else
            {
                AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "UserLoginTriggeredPMNotificationService").Value as BackgroundTaskRegistration);
            }

            if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "TimeTriggeredPMNotificationService"))
            {
                AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                    "TimeTriggeredPMNotificationService",
                    "IXVEVO.PowerManagerBackgroundTask.TilePushUpdateService",
                    new TimeTrigger(1440u, false), true, true,
                    new SystemCondition(SystemConditionType.UserPresent)));
            }
            else
            {
                AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "TimeTriggeredPMNotificationService").Value as BackgroundTaskRegistration);
            }
        }

        /// <summary>
        /// Setting Details
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        internal virtual string GetSettings(string key)
        {
            // Returns lowercase "false" for a null or empty key or a missing value; otherwise it
            // returns the stored value's ToString(). A stored bool true comes back as "True",
            // which is why callers lowercase the result.
            Boolean result = false;
            if (!String.IsNullOrEmpty(key))
            {
                // This local hides the field and reads LocalSettings again on each call.
                ApplicationDataContainer appSettings = ApplicationData.Current.LocalSettings;
                if (appSettings.Values[key] == null) return result.ToString().ToLower();
                else return appSettings.Values[key].ToString();

            }
            else
            {
                return result.ToString().ToLower();
            }
        }

        /// <summary>
        /// which unregisters bgt which has registered with name of "DataCollectionMonitoringTask" and "ChargeTimeMonitoringTaskName"
        /// </summary>
        internal static void UnRegisterBackgroundICS()
        {
            // An exception in any step stops the remaining unregistrations and is only logged.
            try
            {
                // When the name is absent, FirstOrDefault returns a default KeyValuePair whose
                // Value is null, so the cast yields null and the block is skipped; every lookup
                // below works the same way.
                var DataCollectionTask = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "DataCollectionMonitoringTask").Value as BackgroundTaskRegistration;
                if (DataCollectionTask != null)
                {
                    BackgroundTaskHelper.Unregister(DataCollectionTask, true);
                }
                var ChargeTimeTask = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "ChargeTimeMonitoringTaskName").Value as BackgroundTaskRegistration;
                if (ChargeTimeTask != null)
                {
                    BackgroundTaskHelper.Unregister(ChargeTimeTask, true);
                }
                // This task and DelayECStartupIfUserPresent are removed here but are not
                // registered by RegisterICSTask.
                var StartECDelayTask = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "StartECDelayProcessTask").Value as BackgroundTaskRegistration;
                if (StartECDelayTask != null)
                {
                    BackgroundTaskHelper.Unregister(StartECDelayTask, true);
                }
                var UserPresentECStartTask = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "DelayECStartupIfUserPresent").Value as BackgroundTaskRegistration;
                if (UserPresentECStartTask != null)
                {
                    BackgroundTaskHelper.Unregister(UserPresentECStartTask, true);
                }
                var ICSTimeZoneEntryPointTask = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "ICSTimeZoneTaskName").Value as BackgroundTaskRegistration;
                if (ICSTimeZoneEntryPointTask != null)
                {
                    BackgroundTaskHelper.Unregister(ICSTimeZoneEntryPointTask, true);
                }
                var ICSSleepPowerStateChangeTask = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "ICSPowerStateChanged").Value as BackgroundTaskRegistration;
                if (ICSSleepPowerStateChangeTask != null)
                {
                    BackgroundTaskHelper.Unregister(ICSSleepPowerStateChangeTask, true);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Registers the battery-triggered task by name. UnRegisterBackgroundPeakShiftTask removes
        /// it by the same name, so the two strings must stay identical; any exception is logged and
        /// not thrown.
        /// </summary>
        internal static void RegisterPeakShiftTask()
        {
            try
            {
                if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "BatteryTriggeredPMNotificationService"))
                {
                    // PowerStateChange fires when the power source changes; ICSPowerStateChanged
                    // uses the same trigger type, so both tasks fire on the same event.
                    AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                                        "BatteryTriggeredPMNotificationService",
                                        "IXVEVO.PowerManagerBackgroundTask.TilePushUpdateService",
                                        new SystemTrigger(SystemTriggerType.PowerStateChange, false), true, true));
                }
                else
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "BatteryTriggeredPMNotificationService").Value as BackgroundTaskRegistration);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// which unregisters the PeakShift task.
        /// </summary>
        internal static void UnRegisterBackgroundPeakShiftTask()
        {
            try
            {
                // A missing name gives null here, so calling this when nothing is registered does
                // nothing.
                var peakShifteTask = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "BatteryTriggeredPMNotificationService").Value as BackgroundTaskRegistration;
                if (peakShifteTask != null)
                {
                    BackgroundTaskHelper.Unregister(peakShifteTask, true);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// which Registers the ICS background tasks
        /// </summary>
        internal static void RegisterICSTask()
        {
            try
            {
                // These names match the ones UnRegisterBackgroundICS removes, so the two methods
                // must be changed together.
                if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "DataCollectionMonitoringTask"))
                {
                    // MonitorDataCollectionActivity is the entry point for this daily task, for
                    // ChargeTimeMonitoringTaskName and for ApplicationTriggeredICSService, so one
                    // change to that class affects all three.
                    AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                    "DataCollectionMonitoringTask",
                    "IXVEVO.PowerManagerBackgroundTask.MonitorDataCollectionActivity",
                    new TimeTrigger(1440u, false), true, true));
                }
                else
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "DataCollectionMonitoringTask").Value as BackgroundTaskRegistration);
                }
                if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "ChargeTimeMonitoringTaskName"))
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                                        "ChargeTimeMonitoringTaskName",
                                        "IXVEVO.PowerManagerBackgroundTask.MonitorDataCollectionActivity",
                                        new SystemTrigger(SystemTriggerType.UserPresent, false), true, true));
                }
                else
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "ChargeTimeMonitoringTaskName").Value as BackgroundTaskRegistration);
                }
                if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "ICSTimeZoneTaskName"))
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                                  "ICSTimeZoneTaskName",
                                  "IXVEVO.PowerManagerBackgroundTask.MonitorICSTimeZoneChangeEntryPoint",
                                  new SystemTrigger(SystemTriggerType.TimeZoneChange, false), true, true));
                }
                else
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "ICSTimeZoneTaskName").Value as BackgroundTaskRegistration);
                }
                if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "ICSPowerStateChanged"))
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskHelper.Register(
                                 "ICSPowerStateChanged",
                                 "IXVEVO.PowerManagerBackgroundTask.MonitorICSPowerStateChange",
                                 new SystemTrigger(SystemTriggerType.PowerStateChange, false), true, true));
                }
                else
                {
                    AttachProgressAndCompletedHandlers(BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "ICSPowerStateChanged").Value as BackgroundTaskRegistration);
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Register System Control Background Task
        /// </summary>
        internal virtual void RegisterSystemControlBackgroundTask()
        {
            // Registers a task on the SessionConnected trigger only when its name is absent, so
            // repeated calls from CheckIfSystemControlSupported add no duplicates.
            if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "SessionConnectedTriggeredTaskName"))
            {
                var systemTriggerBGTask = BackgroundTaskHelper.Register(
                    "SessionConnectedTriggeredTaskName",
                    "IXVEVO.PowerManagerBackgroundTask.SessionConnectedBackgroundTask",
                    new SystemTrigger(SystemTriggerType.SessionConnected, false), true, true);

            }
            else
            {
                var task = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "SessionConnectedTriggeredTaskName").Value as BackgroundTaskRegistration;
            }
        }

        /// <summary>
        /// UnRegister System Control Background Task
        /// </summary>
        internal virtual void UnRegisterSystemControlBackgroundTask()
        {
            // Called when system control is unsupported; it does nothing if the task was never
            // registered.
            var task = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "SessionConnectedTriggeredTaskName").Value as BackgroundTaskRegistration;
            if (task != null)
            {
                BackgroundTaskHelper.Unregister(task, true);
            }
        }

        /// <summary>
        /// Attach ProgressEvent and CompletedEvent to registred background task
        /// </summary>
        /// <param name="task">registered background task</param>
        private static void AttachProgressAndCompletedHandlers(IBackgroundTaskRegistration task)
        {
            // Each call adds another subscription, so attaching twice to the same registration
            // object would run each handler twice per event.
            task.Progress += new BackgroundTaskProgressEventHandler(OnProgress);
            task.Completed += new BackgroundTaskCompletedEventHandler(OnCompleted);
        }

        /// <summary>
        /// Handle background task progress.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="args"></param>
        private static void OnProgress(IBackgroundTaskRegistration task, BackgroundTaskProgressEventArgs args)
        {
            // Progress events arrive on a background thread, which has no current window, so the
            // update is queued on the main view's dispatcher. The RunAsync result is not awaited.
            CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                // For example, progress 75 gives "Progress: 75%". Every registered task writes
                // this same string, so the last update wins.
                BackgroundTaskProgress = "Progress: " + args.Progress + "%";
            });
        }

        /// <summary>
        /// Handle background task completion
        /// </summary>
        /// <param name="task"></param>
        /// <param name="args"></param>
        private static void OnCompleted(IBackgroundTaskRegistration task, BackgroundTaskCompletedEventArgs args)
        {
            // The completion of any registered task sets this same text, so it does not say which
            // task finished.
            BackgroundTaskProgress = "Process completed";
        }

        #region PropertyChanged

        /// <summary>
        /// PropertyChanged Event Handller
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged Event
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising the event a no-op when there are no
            // subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
