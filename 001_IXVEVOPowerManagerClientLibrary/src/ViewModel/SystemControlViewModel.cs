/*
 * Exposes system power controls to a view: device mode, OLED screen handling and battery saver
 * notification. Device mode calls go through a PowerAccesser created in the constructor. Each
 * awaited call leaves its answer in a string property, which is then matched against DeviceModes
 * values. The OLED methods block on PowerManagerHelper calls run on the thread pool and turn any
 * failure into false. A successful OLED toggle also registers or removes the periodic OLED
 * background task, and the platform battery saver change is forwarded as
 * BatterySaverStatusChanged.
 */
using IXVEVO.PowerManagerClientLibrary.CASLAccess;
using Hp.Bridge.Client.SDKs.PowerManagerSDK;
using Microsoft.Toolkit.Uwp.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.System.Power;

namespace IXVEVO.PowerManagerClientLibrary.ViewModel
{
    public class SystemControlViewModel : CommonViewModel
    {
        /// <summary>
        /// Set once in the constructor; both device-mode methods read result strings back from this
        /// shared instance after awaiting it.
        /// </summary>
        internal override PowerAccesser powerAccesser { get; set; }
        public SystemControlViewModel()
        {
            powerAccesser = new PowerAccesser();
            PowerManager.EnergySaverStatusChanged += OnEnergySaverStatusChanged;
            // Starts a device mode query without awaiting it; the returned mode is discarded, so
            // construction does not wait for the call.
            _ = GetCurrentDeviceMode();
        }

        /// <summary>
        /// Gets called when Battery Saver Status gets changed
        /// </summary>
        public event EventHandler BatterySaverStatusChanged;

        /// <summary>
        /// Gets the current Device Mode in the System
        /// </summary>
        /// <returns>Current Device Mode</returns>
        public async Task<DeviceModes> GetCurrentDeviceMode()
        {
            // The query stores its answer in DeviceModeValue rather than returning it, so the
            // property is read only after the await.
            await powerAccesser.GetCurrentDeviceMode();
            string DevicemodeValue = powerAccesser.DeviceModeValue;
            // Each mode's integer value is formatted as a decimal string and compared with the
            // stored text.
            if (DevicemodeValue == ((int)DeviceModes.Cool).ToString())
            {
                return DeviceModes.Cool;
            }
            else if (DevicemodeValue == ((int)DeviceModes.Quiet).ToString())
            {
                return DeviceModes.Quiet;
            }
            else if (DevicemodeValue == ((int)DeviceModes.Performance).ToString())
            {
                return DeviceModes.Performance;
            }
            else
            {
                // A null or unrecognized value falls back to SmartSense, whereas SetDeviceMode
                // reports such a value as null.
                return DeviceModes.SmartSense;
            }
        }


        /// <summary>
        /// Sets the Device Mode to the System
        /// </summary>
        /// <param name="devicemode">Desired Device Mode</param>
        /// <returns>Successfully set Device Mode</returns>
        public async Task<DeviceModes?> SetDeviceMode(DeviceModes devicemode)
        {
            if (devicemode == DeviceModes.Cool)
            {
                await powerAccesser.SetDeviceMode(((int)DeviceModes.Cool).ToString());
            }
            else if (devicemode == DeviceModes.Quiet)
            {
                await powerAccesser.SetDeviceMode(((int)DeviceModes.Quiet).ToString());
            }
            else if (devicemode == DeviceModes.Performance)
            {
                await powerAccesser.SetDeviceMode(((int)DeviceModes.Performance).ToString());
            }
            else
            {
                // Any value other than Cool, Quiet or Performance, including an undefined cast
                // integer, is sent as SmartSense.
                await powerAccesser.SetDeviceMode(((int)DeviceModes.SmartSense).ToString());
            }
            // The mode actually applied is read back from SetDeviceModeValue; an empty, null or
            // unmatched string makes the method return null, so callers can tell the request was
            // not confirmed.
            if (!string.IsNullOrEmpty(powerAccesser.SetDeviceModeValue))
            {
                if (powerAccesser.SetDeviceModeValue == ((int)DeviceModes.SmartSense).ToString())
                {
                    return DeviceModes.SmartSense;
                }
                else if (powerAccesser.SetDeviceModeValue == ((int)DeviceModes.Cool).ToString())
                {
                    return DeviceModes.Cool;
                }
                else if (powerAccesser.SetDeviceModeValue == ((int)DeviceModes.Quiet).ToString())
                {
                    return DeviceModes.Quiet;
                }
                else if (powerAccesser.SetDeviceModeValue == ((int)DeviceModes.Performance).ToString())
                {
                    return DeviceModes.Performance;
                }
            }
            return null;
        }

        public bool IsOledSupported()
        {
            try
            {
                // Running the helper on the thread pool before blocking with Wait keeps its awaits
                // from needing the caller's context, so a synchronous call from the UI thread does
                // not wait on itself.
                var SystemSupportsOledValue = Task.Run(async () => { return await PowerManagerHelper.GetIfSystemSupportsOled(); });
                SystemSupportsOledValue.Wait();
                // The comparison ignores case: "True" or "TRUE" gives true, any other text gives
                // false, and a null result throws inside the try and also gives false.
                string value = SystemSupportsOledValue.Result.ToLower();
                if (value == true.ToString().ToLower())
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Wait wraps helper failures in an AggregateException, which is caught here like
                // any other exception.
                return false;
            }
        }
        public bool OledToggleOn()
        {
            try
            {
                var OledToggleValue = Task.Run(async () => { return await PowerManagerHelper.EnableEd(); });
                OledToggleValue.Wait();
                string value = OledToggleValue.Result.ToLower();
                // Only the text "false" in any casing counts as failure; any other string, for
                // example "ok", is treated as success and registers the task.
                if (value == false.ToString().ToLower())
                {
                    return false;
                }
                RegisterOLEDTask();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool OledToggleOff()
        {
            try
            {
                var OledToggleValue = Task.Run(async () => { return await PowerManagerHelper.DisableEd(); });
                OledToggleValue.Wait();
                string value = OledToggleValue.Result.ToLower();
                if (value == false.ToString().ToLower())
                {
                    return false;
                }
                // The background task is removed only after the disable call reports success.
                UnregisterOLEDTask();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool GetOledToggleStatus()
        {
            try
            {
                var OledToggleValue = Task.Run(async () => { return await PowerManagerHelper.GetOledFromRegistry(); });
                OledToggleValue.Wait();
                // Exact match on "1": "0", "true" or null all give false, and no lowercasing is
                // applied here.
                if (OledToggleValue.Result == "1")
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;    
            }
        }

        private void RegisterOLEDTask()
        {
            // Checking by name prevents a second registration when OledToggleOn succeeds
            // repeatedly. The trigger fires every 60 minutes and is not one-shot, so the task
            // keeps running until it is unregistered.
            if (!BackgroundTaskRegistration.AllTasks.Any(task => task.Value.Name == "OLEDBackgroundTask"))
            {
                //Register a background task
                BackgroundTaskHelper.Register(
                    taskName: "OLEDBackgroundTask",
                    taskEntryPoint: "IXVEVO.PowerManagerBackgroundTask.OLEDBackgroundTask",
                    new TimeTrigger(60, false),
                    isNetworkRequested: true);
            }
            else
            {
                var task = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "OLEDBackgroundTask").Value;
            }
        }
        private void UnregisterOLEDTask()
        {
            // When no task has that name, FirstOrDefault yields a default pair whose Value is
            // null, so the null check skips the unregister call.
            BackgroundTaskRegistration backgroundTaskRegistration = BackgroundTaskRegistration.AllTasks.FirstOrDefault(reg => reg.Value.Name == "OLEDBackgroundTask").Value as BackgroundTaskRegistration;
            if (backgroundTaskRegistration != null)
            {
                // Passing true also stops an instance of the task that is currently running.
                BackgroundTaskHelper.Unregister(backgroundTaskRegistration, true);
            }
        }
        internal void OnEnergySaverStatusChanged(object sender, object e)
        {
            // The platform sender is passed through, but the payload is replaced by
            // EventArgs.Empty; with no subscribers, nothing is raised.
            BatterySaverStatusChanged?.Invoke(sender, EventArgs.Empty);
        }
    }
}
