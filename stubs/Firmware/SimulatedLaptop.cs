// Stand-in for the device behind the firmware SDK: one simulated laptop whose state tests and the example set. Every
// SDK instance, the WMI helper, the battery report and the energy saver read and write this one laptop.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Stubs
{
    /// <summary>
    /// The simulated laptop; its defaults describe a supported machine.
    /// </summary>
    public sealed class SimulatedLaptop
    {
        private static readonly string[] Days = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

        private int? remainingCapacity = 24948;

        private bool energySaverOn;

        public static SimulatedLaptop Current { get; private set; } = new SimulatedLaptop();

        /// <summary>
        /// Replaces the laptop with one in its default state.
        /// </summary>
        public static void Reset()
        {
            Current = new SimulatedLaptop();
        }

        public bool CustomCapabilityAvailable { get; set; } = true;

        public string Manufacturer { get; set; } = "IXVEVO";

        public string ModelName { get; set; } = "IXVEVO Laptop 14 G9";

        public bool PowerControl2Supported { get; set; } = true;

        public bool PowerControlEnabled { get; set; } = true;

        public string SystemBoardId { get; set; } = "8A05";

        public bool SystemControlFeatureSupported { get; set; } = true;

        /// <summary>
        /// The thermal device mode as its number; null when it cannot be read.
        /// </summary>
        public string DeviceMode { get; set; } = "6";

        public int BatterySwitchThreshold { get; set; } = 80;

        /// <summary>
        /// The lowest threshold the firmware accepts; it refuses anything below, or above 99.
        /// </summary>
        public int MinimumAcceptedThreshold { get; set; } = 15;

        /// <summary>
        /// The BIOS setting "Battery Health Manager": its possible values (those of BIOS type 1 by default) and its
        /// current value, which is the charge control; a null charge control is a laptop without the setting.
        /// </summary>
        public string[] ChargeControlValues { get; set; } = { "Let IXVEVO manage my battery charging", "Maximize my battery health", "Minimize Battery Health Management" };

        public string BatteryChargeControl { get; set; } = "Let IXVEVO manage my battery charging";

        public string BatteryChargeInfo { get; set; } = "Charging";

        public ulong BatteryChargeControlOverride { get; set; }

        public bool FastCharge { get; set; }

        public bool PasswordEnabled { get; set; }

        public bool IntelligentChargeSchedulerSupported { get; set; } = true;

        public bool IntelligentHibernateSupported { get; set; }

        /// <summary>
        /// Schedules by day name, each day's times by element name (Start, Stop; Start1, Stop1, Start2, Stop2).
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> PeakShift { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, Dictionary<string, string>> IntelligentChargeScheduler { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, Dictionary<string, string>> IntelligentHibernateTimes { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        public bool OledSupported { get; set; } = true;

        public bool OledOn { get; set; }

        public string Chemistry { get; set; } = "LION";

        /// <summary>
        /// The battery as its test reads it: capacities in mAh, voltage in mV, temperature in °C.
        /// </summary>
        public int DesignCapacity { get; set; } = 4000;

        public int DesignVoltage { get; set; } = 11550;

        public int FullChargeCapacity { get; set; } = 3600;

        public int Temperature { get; set; } = 30;

        public string SerialNumber { get; set; } = "41167 2026/03/14";

        public int CycleCount { get; set; } = 120;

        public int DesignCycleCount { get; set; } = 1000;

        public uint BatteryTestResult { get; set; }

        public int? FullChargeCapacityInMilliwattHours { get; set; } = 41580;

        /// <summary>
        /// Setting it updates the battery report.
        /// </summary>
        public int? RemainingCapacityInMilliwattHours
        {
            get { return remainingCapacity; }
            set
            {
                remainingCapacity = value;
                Windows.Devices.Power.Battery.AggregateBattery.OnReportUpdated();
            }
        }

        /// <summary>
        /// Setting it raises the energy saver's status change.
        /// </summary>
        public bool EnergySaverOn
        {
            get { return energySaverOn; }
            set
            {
                energySaverOn = value;
                Windows.System.Power.PowerManager.OnEnergySaverStatusChanged();
            }
        }

        /// <summary>
        /// Reads the days of a schedule from the Data of a set request, by element name.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, string>> ReadSchedule(string xml)
        {
            return XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "Data").Elements()
                .ToDictionary(day => day.Name.LocalName, day => day.Elements().Where(e => e.Name.LocalName == "Timespan").Elements()
                    .ToDictionary(time => time.Name.LocalName, time => time.Value));
        }

        /// <summary>
        /// Writes a schedule with all seven days, an empty Timespan for a day without times.
        /// </summary>
        internal static string WriteSchedule(string root, Dictionary<string, Dictionary<string, string>> schedule)
        {
            XNamespace casl = "schemas-hp-com.casl";
            return new XElement(casl + root, new XElement("Output", new XElement("Data", Days.Select(day => new XElement(day, new XElement("Timespan",
                schedule.TryGetValue(day, out Dictionary<string, string> times) ? times.Where(t => t.Value != null).Select(t => new XElement(t.Key, t.Value)) : null)))))).ToString();
        }

        /// <summary>
        /// The battery information of the "Battery.Info" command.
        /// </summary>
        internal string WriteBatteryInfo()
        {
            XNamespace casl = "schemas-hp-com.casl";
            return new XElement(casl + "GetBatteryInfoOutput", new XElement(casl + "Output", new XElement(casl + "Data",
                new XElement(casl + "DesignCapacity", DesignCapacity),
                new XElement(casl + "LastFullChargeCapacity", FullChargeCapacity),
                new XElement(casl + "CycleCount", CycleCount),
                new XElement(casl + "Temperature", Temperature),
                new XElement(casl + "DesignVoltage", DesignVoltage),
                new XElement(casl + "SerialNumber", SerialNumber)))).ToString();
        }
    }
}
