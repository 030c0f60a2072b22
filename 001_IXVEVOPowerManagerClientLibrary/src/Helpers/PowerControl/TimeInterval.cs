/*
 * Holds one day's schedule entry. PowerSettingsValidator reads only Start and Stop, parsing them
 * as time text.
 */
using System.Net.Http;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    public class TimeInterval
    {
        public bool PowerSet { get; set; }
        public string Day { get; set; }
        public string Start { get; set; }
        public string Stop { get; set; }
    }
}
