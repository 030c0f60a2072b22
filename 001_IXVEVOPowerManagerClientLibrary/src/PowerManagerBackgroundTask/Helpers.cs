using IXVEVO.PowerManagerClientLibrary;

namespace IXVEVO.PowerManagerBackgroundTask.Helpers
{
    /// <summary>
    /// Keys and messages of the intelligent charging scheduler, shared with the background task and the
    /// intelligent-charging service.
    /// </summary>
    public static class ICSConstants
    {
        #region Local settings keys
        public const string ICSSupported = "ICSSupported";
        public const string IHSSupported = "IHSSupported";
        public const string ICSChangedSetting = PowerConstants.icsChanged;
        public const string ICSToggleStatus = "ICSToggleStatus";
        public const string dataCollectionDoneSettings = "DataCollectionDone";
        public const string IsCommunicationOngoing = "IsCommunicationOngoing";
        #endregion

        #region Notifications
        /// <summary>
        /// Id of the toast scheduled before the intelligent charging start time.
        /// </summary>
        public const string icsNotifBeforeStartTimeIdString = "ICSNotifBeforeStartTime";

        /// <summary>
        /// Support page opened from the failure toast.
        /// </summary>
        public const string HPSupportPageLink = "https://support.ixvevo.example/powermanager";
        #endregion

        #region Intelligent-charging service pipe
        /// <summary>
        /// Name of the service's named pipe.
        /// </summary>
        public const string ICSCommunicator = "ICSCommunicator";

        /// <summary>
        /// Milliseconds to wait for the pipe to connect.
        /// </summary>
        public const int ICSConnectTimer = 1000;

        /// <summary>
        /// ASCII messages written to the pipe to switch intelligent charging on and off.
        /// </summary>
        public const string ICSArgs = "EnableICS";
        public const string ICSArgsForDisable = "DisableICS";
        #endregion
    }

    /// <summary>
    /// Commands that read the schedules from the firmware.
    /// </summary>
    public static class HPSSConstants
    {
        public const string ICSXmlSPAccess = PowerConstants.IntelligentSchedulerCommand;
        public const string PCXmlSPAccess = PowerConstants.Peakshiftcommand;
        public const string IHSXmlSPAccess = PowerConstants.HPPMIHSCommand;
    }

    /// <summary>
    /// Keys of local settings shared with the background task.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// "true" while a charging schedule is on.
        /// </summary>
        public const string isPeakShiftEnabled = PowerConstants.Ispeakenbaled;
    }

    /// <summary>
    /// BIOS families, each with its own charge control texts.
    /// </summary>
    public enum BIOSTypes
    {
        BillbyCui = 1,
        BusinessClass = 2,
        Q600 = 3
    }

    /// <summary>
    /// State of the data collection of the intelligent charging scheduler.
    /// </summary>
    public enum DataCollectionDoneSettingsValue
    {
        Requested,
        NotApplicable
    }
}
