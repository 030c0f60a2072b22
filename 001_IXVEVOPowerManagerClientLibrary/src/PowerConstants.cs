/*
 * Gathers the fixed strings, numbers and enums that the power-management client shares: dotted
 * command names, user-facing messages, background task names and entry points, display labels for
 * charge-control modes, and time-scale limits. Nearly everything is a compile-time const, so
 * assemblies that use it embed the value at build time. SystemControlSupported and the four mode
 * labels near the end are instead static members read at run time. The enums carry numeric codes,
 * and their member order or explicit values decide the integers seen by code that casts to or from
 * them. There are no methods, so no call order applies.
 */
using System;
using System.Resources;

namespace IXVEVO.PowerManagerClientLibrary
{
    /// <summary>
    /// Power Constants declared in this class
    /// </summary>
    public static class PowerConstants
    {
        //Generic parameters
        public const string Peakmode = "Peak";
        public const string Chargemode = "Charge";
        public const string Ispeakenbaled = "IsPeakenabled";
        public const string Loglevelset = "LogLevelset";
        /// <summary>
        /// With Defaultstop this makes a three-hour default window; on the 0 to 1440 minute scale
        /// of Minimum and Maximum, 17:00 is 1020 and 20:00 is 1200.
        /// </summary>
        public const string Defaultstart = "17:00";
        public const string Defaultstop = "20:00";
        /// <summary>
        /// Command names are dotted strings, and most start with "PowerControl."; Batterycommand
        /// and BatteryChargeControlCaslcommand use other prefixes.
        /// </summary>
        public const string Peakshiftcommand = "PowerControl.PeakShift";
        public const string IntelligentSchedulerCommand = "PowerControl.IntelligentChargeScheduler";        
        public const string Batterycommand = "Battery.Info";
        public const string BatteryChemistrycommand = "PowerControl.BatteryChemistry";
        public const string BatteryChargeControlcommand = "PowerControl.BatteryChargeControl";
        public const string BatteryChargeControlCaslcommand = "F10Setting.BatteryChargeControl";
        public const string DeviceModeCommand = "PowerControl.DeviceMode";

        /// <summary>
        /// Unlike its neighbours, this is a get-only static property rather than a const, so it
        /// cannot be used as a switch case label or an attribute argument.
        /// </summary>
        public static string SystemControlSupported { get; } = "SystemControl_Supported";

        public const string BatteryInfocommand = "PowerControl.BatteryInfo";
        /// <summary>
        /// Holds the same text as Batterycommand, so the two constants are interchangeable when the
        /// string is compared.
        /// </summary>
        public const string BatteryInfocommandCASL = "Battery.Info";
        public const string Batterychargecommand = "PowerControl.BatteryChargeInfo";
        public const string SystemControlFeatureByteCommand = "PowerControl.SystemControlFeatureByte";
        public const string SystemBoardIdCommand = "PowerControl.SystemBoardId";
        public const string Chargecommand = "PowerControl.Charging";
        public const string Batteryswitchthreshold = "PowerControl.BatterySwitchThreshold";
        //Error code
        public const string Validpeakerrorid = "Please select a valid Charging Scheduler time interval";
        /// <summary>
        /// These are plain English sentences, not keys, so the text appears exactly as written.
        /// </summary>
        public const string Validchargeerrorid = "Please select a valid Charging time interval";
        public const string Timeintervalnoneid = "Please select a atleast one time interval";

        //Day properties
        public const string Propertysunday = "Sunday";
        /// <summary>
        /// Each day label matches a DayOfTheWeek member name, so DayOfTheWeek.Monday.ToString()
        /// gives the same text as Propertymonday.
        /// </summary>
        public const string Propertymonday = "Monday";
        public const string Propertytuesday = "Tuesday";
        public const string Propertywednesday = "Wednesday";
        public const string Propertythursday = "Thursday";
        public const string Propertyfriday = "Friday";
        public const string Propertysaturday = "Saturday";

        //Enum For Battery Charge Control

        public enum BatteryChargeControlMode
        {
            /// <summary>
            /// Only the first value is explicit, and the rest count up in declaration order:
            /// Minimize_My_Battery_Health_Management is 1, Let_HP_Manage_My_Battery 2,
            /// Intelligent_Charging_Scheduler 3, Set_Your_Batter_Schedule 4 and Unknown 5.
            /// Reordering the members changes these integers.
            /// </summary>
            Maximize_My_Battery_Health = 0,
            Minimize_My_Battery_Health_Management,
            Let_HP_Manage_My_Battery,
            Intelligent_Charging_Scheduler,
            Set_Your_Batter_Schedule,
            Unknown
        };

        public enum BatteryHealthStatus : int
        {
            /// <summary>
            /// No values are given, so Normal is 0, Replace is 2 and No_Battery is 6.
            /// </summary>
            Normal, //No problems are detected.
            Calibrate,//The battery needs to be calibrated
            Replace,//The battery needs to be replaced
            Weak,//The battery is weak and may need replacement soon.
            Very_Weak,
            Unknown,
            No_Battery

        };

        public enum BatteryTestResults : int
        {
            /// <summary>
            /// Codes fall in bands: 0–4 OK, 32–36 calibrate, 48–52 weak, 64–73 specific faults, 96
            /// no battery, 112–116 very weak and 144–149 errors. In the OK, calibrate, weak and
            /// very-weak bands, the offset from the band start gives the same suffix: +1 NO_AC, +2
            /// MULTI_BATTERY, +3 TEMP, +4 DEEP_DISCHARGE. For example, 48 + 3 = 51 is
            /// BATT_TEST_WEAK_TEMP.
            /// </summary>
            BATT_TEST_OK = 0,
            BATT_TEST_OK_NO_AC = 1,
            BATT_TEST_OK_MULTI_BATTERY = 2,
            BATT_TEST_OK_TEMP = 3,
            BATT_TEST_OK_DEEP_DISCHARGE = 4,
            BATT_TEST_CALIBRATE = 32,
            BATT_TEST_CALIBRATE_NO_AC = 33,
            BATT_TEST_CALIBRATE_MULTI_BATTERY = 34,
            BATT_TEST_CALIBRATE_TEMP = 35,
            BATT_TEST_CALIBRATE_DEEP_DISCHARGE = 36,
            BATT_TEST_WEAK = 48,
            BATT_TEST_WEAK_NO_AC = 49,
            BATT_TEST_WEAK_MULTI_BATTERY = 50,
            BATT_TEST_WEAK_TEMP = 51,
            BATT_TEST_WEAK_DEEP_DISCHARGE = 52,
            BATT_TEST_BAD_CELL = 64,
            BATT_TEST_TEMPERATURE_ALARM = 65,
            BATT_TEST_BLOWN_FUSE = 66,
            BATT_TEST_OVER_CHARGE_ALARM = 67,
            BATT_TEST_BAD_DESIGN_VOLTAGE = 68,
            BATT_TEST_NOT_CHARGING = 69,
            BATT_TEST_VOLTAGE_OUT_OF_SPEC = 70,
            BATT_TEST_CORRUPT_CAPACITY = 71,
            BATT_TEST_TRICKLE_OVERCHARGE = 72,
            BATT_TEST_LOW_VOLTAGE_DISABLE = 73,
            BATT_TEST_NO_BATTERY = 96,
            BATT_TEST_VERY_WEAK = 112,
            BATT_TEST_VERY_WEAK_NO_AC = 113,
            BATT_TEST_VERY_WEAK_MULTI_BATTERY = 114,
            BATT_TEST_VERY_WEAK_TEMP = 115,
            BATT_TEST_VERY_WEAK_DEEP_DISCHARGE = 116,
            /// <summary>
            /// 148 has no member; casting such an int still yields a BatteryTestResults value,
            /// which prints as the bare number.
            /// </summary>
            BATT_TEST_BATTERY_INVALID_DATA_RETURNED = 144,
            BATT_TEST_BATTERY_COMM_FAILURE = 145,
            BATT_TEST_BATTERY_BUSY = 146,
            BATT_TEST_SOFTWARE_ERROR = 147,
            BATT_TEST_BIOS_CHARGE_ERROR = 149

        };

        public enum DayOfTheWeek
        {
            /// <summary>
            /// No values are given, so Sunday is 0 and Saturday 6, the same numbering as
            /// System.DayOfWeek; a cast between the two keeps the day.
            /// </summary>
            Sunday,
            Monday,
            Tuesday,
            Wednesday,
            Thursday,
            Friday,
            Saturday
        };

        //BIOS Error messages
        public const string Bioserror = "Power Control not enabled in BIOS.";
        /// <summary>
        /// These are English status and error sentences, kept as literal text like the validation
        /// messages above.
        /// </summary>
        public const string Caslaccesserror = "Cannot access CASL. Check if CASL is installed porperly.";
        public const string Caslsignerror = "The calling process is not signed by IXVEVO.";
        public const string Wmiaccesserror = "Cannot access Power Manager WMI provider.";
        public const string Hpmachinecheckerror = "Not an IXVEVO Machine.";
        public const string Biospowercontrolnotenabled = "Power Control is not enabled on the Target System.";
        public const string Powercontrolnotsupported = "Charging Scheduler feature is not supported in BIOS.";
        public const string Thermalnotsupported = "Thermal is not enabled on the Target System";
        public const string Wmigetmsg = "Get PeakPower using WMI provider.";
        public const string Wmisetmsg = "Set PeakPower using WMI provider."; 

        public const string Mikmodemsg = "Application is in MIK Managed mode";
        public const string Unmanagedmsg = "Application is in UnManaged mode";
        public const string Peakshiftdisabledmsg = "All Charging Scheduler settings are disabled.";

        public const string Thermalmode = "ThermalModeStatus";
        /// <summary>
        /// This is a .NET custom 12-hour format: 17:00 becomes "5:00 PM" under an English culture.
        /// Because h has no leading zero, 09:05 prints as "9:05 AM".
        /// </summary>
        public const string TwelveHourNonzero = "h:mm tt";
        /// <summary>
        /// This is the 24-hour counterpart: 17:00 stays "17:00", and 09:05 prints as "9:05" because
        /// H also drops the leading zero.
        /// </summary>
        public const string TwnetyfourHourNonzero = "H:mm";
        public const string Enabled = "Enabled";
        public const string Disabled = "Disabled";
        public const double Defaultrangemin = 5;
        public const double Defaultrangemax = 10;
        public const string Txtblockname = "txtBlock";
        public const string Hourstickname = "hoursTick";
        /// <summary>
        /// Minimum and Maximum bound the day in minutes: 1440 is 24 × 60, so 0 and 1440 are the two
        /// ends of one day.
        /// </summary>
        public const double Minimum = 0.0;  // 12:00 A.M
        public const double Maximum = 1440;  // 11:59 P.M
        public const int MinimumBatteryThreshold = 15;

        //Background task entry strings
        public const string BackgroundTaskEntryPoint = "IXVEVO.PowerManagerBackgroundTask.TilePushUpdateService";
        public const string DCBackgroundTaskEntryPoint = "IXVEVO.PowerManagerBackgroundTask.MonitorDataCollectionActivity";
        public const string SessionConnectedEntryPoint = "IXVEVO.PowerManagerBackgroundTask.SessionConnectedBackgroundTask";
        public const string MonitorICSTimeZoneChangeEntryPoint = "IXVEVO.PowerManagerBackgroundTask.MonitorICSTimeZoneChangeEntryPoint";
        public const string MonitorICSPowerStateChangeEntryPoint = "IXVEVO.PowerManagerBackgroundTask.MonitorICSPowerStateChange";
        /// <summary>
        /// These task names are plain identifiers with no namespace, unlike the entry points above.
        /// </summary>
        public const string BatteryTriggeredTaskName = "BatteryTriggeredPMNotificationService";
        public const string TimeTriggeredTaskName = "TimeTriggeredPMNotificationService";
        public const string DataCollectionMonitoringTaskName = "DataCollectionMonitoringTask";
        public const string ChargeTimeMonitoringTaskName = "ChargeTimeMonitoringTaskName";
        public const string ICSTimeZoneTaskName = "ICSTimeZoneTaskName";
        public const string ICSPowerStateChanged = "ICSPowerStateChanged";
        public const string DelayECStartupIfUserPresent = "DelayECStartupIfUserPresent";
        public const string StartECDelayProcessTaskName = "StartECDelayProcessTask";
        public const string UserLoginTriggeredTaskName = "UserLoginTriggeredPMNotificationService";
        public const string ApplicationTriggerICSTaskName = "ApplicationTriggeredICSService";
        public const string SessionConnectedTriggeredTaskName = "SessionConnectedTriggeredTaskName";
        public const string SystemControlCustomTriggerBackgroundTaskName = "SystemControlCustomTriggerBackgroundTask";
        public const int SystemControlEventId = 34;
        /// <summary>
        /// This is kept as text, whereas SystemControlEventId above is an int.
        /// </summary>
        public const string SystemControlEventDataError = "99";
        

        //System BIOS Event data
        public const string SystemBiosEventData = "SystemBiosEventData";
        /// <summary>
        /// This is the string "true", not a bool, so any check against it is a text comparison.
        /// </summary>
        public const string IsPrivacySetting = "true";

 
        //Analytics 
        public const string HpPowerManager = "IXVEVO PowerManager";
        public const string AnalyticsEventCategory = "Status";
        public const string AnalyticsEventType = "Config";
        public const string AnalyticsPeakWindow = "PeakWindow";
        public const string AnalyticsAppState = "AppState";
        public const string AnalyticsChargingThresh = "ChargingThresh";
        public const string AnalyticsAllDays = "AllDays";
        /// <summary>
        /// Equals the number of DayOfTheWeek members, seven.
        /// </summary>
        public const int WeekDays = 7;

        //Battery charge control 
        public const string LetHPManageMyBatteryCharging = "Let IXVEVO manage my battery charging";
        public const string LetHPManageMyBatteryHealth = "Let IXVEVO Manage My Battery Health";

        /// <summary>
        /// Holds the same text as LetHPManageMyBatteryHealth.
        /// </summary>
        public const string LetHPManageMyBatteryHealthQ600 = "Let IXVEVO Manage My Battery Health";
        //Manage health
        public const string MaximizeMyBattery = "Maximize my battery health";
        public const string MaximizeBatteryHealth = "Maximize Battery Health";

        public const string MaximizeMyBatteryHealthQ600 = "Maximize Battery Health Management";
        //setting management
        public const string MinimizeBatteryHealthManagement = "Minimize Battery Health Management";
        /// <summary>
        /// MinimizeBatteryHealthManagement, MinimizeBatteryHealth and MinimizeBatteryHealthQ600 all
        /// hold identical text.
        /// </summary>
        public const string MinimizeBatteryHealth = "Minimize Battery Health Management";
        public const string MinimizeBatteryHealthQ600 = "Minimize Battery Health Management";

        /// <summary>
        /// Holds the same text as setBatteryScheduleMode further down.
        /// </summary>
        public const string setYourBatterySchedule = "Set Your Battery Schedule";
        //Intelligent charging Scheduler
        public const string icsData = "Intelligent Charging Scheduler";
        /// <summary>
        /// Unlike the spaced display labels above, the ICS values from here on are single-word
        /// identifiers.
        /// </summary>
        public const string peakShiftEnabled = "PeakShift_Enabled";
        public const string icsToggleOn = "ICSToggleON";
        public const string icsToggleOff = "ICSToggleOFF";
        public const string icsToggleDisabled = "ICSToggleDisabled";
        public const string icsChanged = "ICSChanged";

        //HPPMIHS
        public const string HPPMIHSCommand = "PowerControl.IntelligentHibernateTimes";
        /// <summary>
        /// Like HPPMIHSCommand, this uses the "PowerControl." command prefix.
        /// </summary>
        public const string CheckHPPMIHSCommand = "PowerControl.HPPMIHSSupport";

        /// <summary>
        /// These four labels are static fields rather than const or readonly. Their values are read
        /// at run time, and an assignment anywhere in the process changes what every later reader
        /// sees.
        /// </summary>
        public static string setBatteryScheduleMode = "Set Your Battery Schedule";
        public static string letHPManageBatteryMode = "Let IXVEVO Manage My Battery";
        public static string maxBatteryHealthmode = "Maximize My Battery Health";
        public static string minBatteryHealthmode = "Minimize My Battery Health Management";

        //Device Mode CASL command
        public const string currentSelectedDeviceMode = "CurrentSelectedDeviceMode";

        /// <summary>
        /// Pairs a namespace-qualified entry point with its task name, following the pattern of the
        /// background task entries above.
        /// </summary>
        public const string OLEDBackgroundTaskEntryPoint = "IXVEVO.PowerManagerBackgroundTask.OLEDBackgroundTask";
        public const string OLEDTaskName = "OLEDBackgroundTask";
    }
}
