/*
 * Carries a set of battery readings as plain settable strings, so any numeric value stays unparsed
 * until a caller converts it.
 */
namespace IXVEVO.PowerManagerClientLibrary.Model
{
    public class BatteryDetails
    {
        public string DesignCapacity { get; set; }
        public string FullChargeCapacity { get; set; }
        public string Temperature { get; set; }
        public string SerialNumber { get; set; }
        public string CycleCount { get; set; }
    }
}
