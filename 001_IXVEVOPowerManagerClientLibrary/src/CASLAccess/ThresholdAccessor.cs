using System;
using System.Linq;
using System.Threading.Tasks;

namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    /// <summary>
    /// Reads and writes the battery switch threshold through the app service and mirrors it into
    /// roaming settings.
    /// </summary>
    class ThresholdAccessor
    {
        internal uint BatteryThresholdValue { get; set; }
        internal static int MinimumBatteryThreshold { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdAccessor"/> class.
        /// </summary>
        internal ThresholdAccessor()
        {
            // Resets the shared static floor on every construction, so any increase made by an
            // earlier retry loop is discarded.
            MinimumBatteryThreshold = 15;
        }

        /// <summary>
        /// Get Battery Threshold value from caslcore.
        /// </summary>
        /// <returns>NA.</returns>
        internal virtual async Task GetBatteryThreshold()
        {
            //get battery threshold from caslcore.
            string getApStatus = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.BatterySwitchThreshold");
            // Convert.ToUInt32 throws on non-numeric or negative text, and returns zero for null.
            BatteryThresholdValue = Convert.ToUInt32(getApStatus);

            //Update the threshold value in the roaming setting., 
            Windows.Storage.ApplicationData.Current.RoamingSettings.Values["ThresholdValue"] = BatteryThresholdValue;
        }

        /// <summary>
        /// Set Battery threshold value to caslcore and validate its set status.
        /// </summary>
        /// <returns>NA</returns>
        internal virtual async Task SetBatteryThreshold()
        {
            // The pending value is saved before the service call so roaming settings hold the
            // request even if the loop never succeeds.
            string sendValue = BatteryThresholdValue.ToString();

            //Update battery threshold value in roaming settins before calling setcasl.
            Windows.Storage.ApplicationData.Current.RoamingSettings.Values["New_ThresholdValue"] = sendValue;

            //Set the minimum threshold value
            string getValue = MinimumBatteryThreshold.ToString();
            // Retries until the service echoes back exactly what was sent, validation reports the
            // service as unreachable, or the floor has passed 99, the highest threshold allowed.
            do
            {
                getValue = await AppServiceAccess.Instance.ServiceSetCasl("PowerControl.BatterySwitchThreshold", sendValue);

                if (!sendValue.Equals(getValue))
                {
                    // If even the floor was refused, raise it by one; with a floor of 15, a
                    // refused "15" makes the next attempt "16".
                    if (sendValue.Equals(MinimumBatteryThreshold.ToString()))
                    {
                        MinimumBatteryThreshold += 1;
                    }

                    // After any mismatch the request falls back to the floor, not the user's
                    // value.
                    sendValue = MinimumBatteryThreshold.ToString();
                }

            // SetCasl retry continously until success and exit when casl is not accessible.
            // Images are set according to the "BatterySwitchThreshold" value passed back from the DLL and we need the correct value to be set in registry.
            // Here sendValue is the value called by user and GetValue is a value returned by HPMcasl(which dll should update to image settings)
            // If incorrect value is set in caslcore then image will not be set accordingly.
            } while (ViewModel.CommonViewModel.IsValidationFailure != PowerManagerErrors.CASLNotAccess &&  !sendValue.Equals(getValue) && MinimumBatteryThreshold <= 99);

            // Update the battery threshold value after set operation is succedded.
            BatteryThresholdValue = Convert.ToUInt32(getValue);
        }
    }
}
