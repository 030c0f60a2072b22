// Stand-in for the Windows Runtime app host: the battery report and the energy saver, read from the simulated laptop.
using System;
using Stubs;
using Windows.Foundation;

namespace Windows.Devices.Power
{
    /// <summary>
    /// All batteries of the laptop as one; ReportUpdated is raised when the laptop's battery changes.
    /// </summary>
    public sealed class Battery
    {
        public static Battery AggregateBattery { get; } = new Battery();

        public event TypedEventHandler<Battery, object> ReportUpdated;

        public BatteryReport GetReport()
        {
            return new BatteryReport
            {
                FullChargeCapacityInMilliwattHours = SimulatedLaptop.Current.FullChargeCapacityInMilliwattHours,
                RemainingCapacityInMilliwattHours = SimulatedLaptop.Current.RemainingCapacityInMilliwattHours
            };
        }

        internal void OnReportUpdated()
        {
            ReportUpdated?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Capacities of the battery; null when unknown.
    /// </summary>
    public sealed class BatteryReport
    {
        public int? FullChargeCapacityInMilliwattHours { get; internal set; }

        public int? RemainingCapacityInMilliwattHours { get; internal set; }
    }
}

namespace Windows.System.Power
{
    /// <summary>
    /// Power state of the laptop; EnergySaverStatusChanged is raised when its energy saver turns on or off.
    /// </summary>
    public static class PowerManager
    {
        public static event EventHandler<object> EnergySaverStatusChanged;

        internal static void OnEnergySaverStatusChanged()
        {
            EnergySaverStatusChanged?.Invoke(null, null);
        }
    }
}
