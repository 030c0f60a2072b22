/*
 * Checks that a schedule interval's start and stop text both parse as DateTime values in the
 * current culture, with stop strictly later than start. When a check fails, it records the reason
 * in PowerSettingsError. Callers use the one lazily created Instance and read the error after a
 * false result. Each call clears the error first, so it only describes the latest check. The two
 * methods apply the same rules, one to a TimeInterval and one to two bare strings.
 */
using System;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    class PowerSettingsValidator
    {
        private static PowerSettingsValidator instance;
        public static PowerSettingsValidator Instance
        {
            get
            {

                return instance ?? (instance = new PowerSettingsValidator());

            }
        }
        public string PowerSettingsError { get; private set; }

        public bool ValidatePeakshiftChargeSetting(TimeInterval currentInterval)
        {
            PowerSettingsError = null;
            // currentInterval itself must not be null, because reading its Start would throw. Only
            // a null Start or Stop leads to the "at least one interval" message.
            if (null == currentInterval.Start || null == currentInterval.Stop)
            {
                PowerSettingsError = "Please select a atleast one time interval";
                return false; 
            }
            // Times are read in the current culture. Text it cannot read, such as an empty string,
            // fails as an invalid interval.
            if (!DateTime.TryParse(currentInterval.Start, out DateTime startTime) || !DateTime.TryParse(currentInterval.Stop, out DateTime stopTime))
            {
                PowerSettingsError = "Please select a valid Charging Scheduler time interval";
                return false;
            }
            // Stop must be strictly later than Start, so equal times fail. Time-only text parses
            // onto the same date, so "08:00" to "17:00" passes, but "22:00" to "06:00" fails.
            if (stopTime.CompareTo(startTime) > 0)
            {
                return true;
            }
            else
            {
                PowerSettingsError = "Please select a valid Charging Scheduler time interval";
                return false; 
            }
        }

        /// <summary>
        /// Gives the same result as ValidatePeakshiftChargeSetting, for callers that have the two
        /// time strings but no TimeInterval.
        /// </summary>
        public bool ValidateTimeInterval(string startTime, string endTime)
        {
            PowerSettingsError = null;
            if (null == startTime || null == endTime)
            {
                PowerSettingsError = "Please select a atleast one time interval";
                return false; 
            }
            // Unparseable or empty text fails, in the same way as the interval overload.
            if (!DateTime.TryParse(startTime, out DateTime start) || !DateTime.TryParse(endTime, out DateTime stop))
            {
                PowerSettingsError = "Please select a valid Charging Scheduler time interval";
                return false;
            }
            // Equal start and end times fail here as well, leaving the interval error set.
            if (stop.CompareTo(start) > 0)
            {
                return true;
            }
            else
            {
                PowerSettingsError = "Please select a valid Charging Scheduler time interval";
                return false; 
            }
        }
    }
}
