/*
 * Reads the battery charge control mode from firmware, maps it to a BatteryChargeControlMode for
 * the view, and writes new selections back, keeping the intelligent charge scheduler (ICS),
 * hibernate times (IHS) and peak-shift schedules consistent with that mode. Reads go through
 * powerAccesser and AppServiceAccess by either the Fusion route or the CASL route, and the results
 * land in shared state: the data property, biosType, the two schedule objects, and application
 * local settings that mostly hold lowercase "true"/"false" strings. Each selection writes the BIOS
 * value for biosType, clears the schedule it leaves behind by fetching, nulling and rewriting it,
 * and swaps background task registration between ICS and peak shift. Turning the scheduler on or
 * off also messages a local named-pipe service. GetCurrentBatteryModeSelection sets biosType, and
 * it or UpdateUIFusionandCASL sets data and the support flags, so the write methods depend on one
 * of them running first.
 */
using IXVEVO.PowerManagerBackgroundTask.Helpers;
using IXVEVO.PowerManagerClientLibrary.CASLAccess;
using IXVEVO.PowerManagerClientLibrary.Helpers;
using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl;
using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS;
using Microsoft.Toolkit.Uwp.Notifications; // Notifications library
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.UI.Notifications;
using Windows.UI.ViewManagement;
using static Windows.ApplicationModel.Package;
using PowerControl = IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl;
using PowerControlICS = IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS;

namespace IXVEVO.PowerManagerClientLibrary.ViewModel
{
    /// <summary>
    /// View model behind the battery charge page; it relies on CommonViewModel for
    /// CheckIfFusionAvailable, IsFusionAccess, IsValidationFailure and the static task registration
    /// helpers used in RegisterICS and RegisterPeakShift.
    /// </summary>
    public class BatteryChargeViewModel : CommonViewModel
    {
        #region Data

        /// <summary>
        /// Receives the same value that CheckIfBatteryHealthModeManagerSupported returns, so it is
        /// true when support is reported.
        /// </summary>
        bool _isBHMNotSupported;
        /// <summary>
        /// One object shared by the ICS and IHS paths: GetPowerValueForICS and GetPowerValueForIHS
        /// both overwrite it, so whichever fetch ran last decides what the check, nulling and write
        /// methods see.
        /// </summary>
        private PowerControlICS.Data currentData;
        /// <summary>
        /// Peak-shift schedule from the last successful GetPowerValue; holds one Start/Stop pair
        /// per weekday.
        /// </summary>
        private Helpers.PowerControl.Data currentDataForPeakShift;
        /// <summary>
        /// Firmware mode string as last read or written; the Verify methods replace it with the
        /// canonical value for biosType.
        /// </summary>
        string _currentBatteryMode;
        /// <summary>
        /// Selects which firmware string each write uses; in this class it is assigned only in the
        /// Fusion branch of GetCurrentBatteryModeSelection, and a value matching no BIOSTypes case
        /// leaves each switch on its default.
        /// </summary>
        public int biosType;
        /// <summary>
        /// Result of the latest scheduler on/off attempt, returned by
        /// SetIntelligentChargeScheulerON and set false by the off and selection paths.
        /// </summary>
        bool _intelligentChargeScheduler;

        #endregion

        #region Properties

        /// <summary>
        /// Deserialized ICS response; only its Output.Data is used, copied into currentData.
        /// </summary>
        PowerControlICS.GetIntelligentChargeSchedulerOutput GetICSValue { get; set; }
        /// <summary>
        /// Deserialized IHS response; its Output.Data goes into the same currentData as ICS.
        /// </summary>
        PowerControlICS.GetIntelligentHibernateTimesOutput GetIHSValue { get; set; }
        /// <summary>
        /// Peak-shift response in the Fusion schema; GetPowerValue uses it when IsFusionAccess is
        /// true.
        /// </summary>
        PowerControl.GetPeakShiftTimesOutput GetPeakValue { get; set; }

        /// <summary>
        /// Peak-shift response in the CASL schema; both schemas yield a PowerControl.Data for
        /// currentDataForPeakShift.
        /// </summary>
        PowerControl.GetPeakShiftTimesOutputCasl GetPeakValueCasl { get; set; }
        /// <summary>
        /// Value most recently sent to SetBatteryChargeControl by the selection methods; when
        /// biosType matches no case, it keeps the value from the previous call.
        /// </summary>
        string DataIn { get; set; }
        /// <summary>
        /// Set by CheckIfICSSupported from the ICSSupported setting; false after construction until
        /// that check runs.
        /// </summary>
        virtual internal bool isICSSupported { get; set; }
        /// <summary>
        /// Mode string read from powerAccesser during the last refresh; the mode mapping and both
        /// Verify methods compare against it. When the CASL branch is skipped because MIK is
        /// enabled, it keeps its earlier value.
        /// </summary>
        virtual internal string data { get; set; }

        /// <summary>
        /// Firmware access object; the constructor, SetYourBatterySchedulerSelection and
        /// GetBatteryChargeControlDetails each replace it with a new instance.
        /// </summary>
        internal override PowerAccesser powerAccesser { get; set; }

        virtual internal AccessibilitySettings accessibilitySettings { get; set; }
        /// <summary>
        /// Set by CheckIHSSupported; with isICSSupported it gates every scheduler on/off step.
        /// </summary>
        virtual internal bool isIHSSupported { get; set; }
        #endregion

        /// <summary>
        /// Constructor to initialize Power Manager.
        /// </summary>
        public BatteryChargeViewModel()
        {
            // Starts unsupported in both the field and the persisted ICSSupported setting, so a
            // stale "true" from an earlier run cannot pass before CheckIfICSSupported queries the
            // platform again.
            isICSSupported = false;
            SetSettings(ICSConstants.ICSSupported, false.ToString().ToLower());
            // The accesser is built before BiosBHMPossibleValues is called on it.
            powerAccesser = new PowerAccesser();
            powerAccesser.BiosBHMPossibleValues();

        }

        /// <summary>
        /// Get Current value of the Battery Charging Control Mode
        /// </summary>
        /// <returns>string: Returns the value BatteryChargeControlMode</returns>
        public virtual async Task<PowerConstants.BatteryChargeControlMode> GetCurrentBatteryModeSelection()
        {
            // Default result; if battery health management is not supported, none of the branches
            // below run and this value is returned.
            PowerConstants.BatteryChargeControlMode mode = PowerConstants.BatteryChargeControlMode.Let_HP_Manage_My_Battery;
            try
            {
                // Refreshes BatteryControlValue, BatteryControlValueCASL and biosType on the
                // accesser before any of them are read.
                await powerAccesser.GetBatteryChargeControlDetails();

                if (CheckIfBatteryHealthModeManagerSupported())
                {
                    // Fusion route: the mode and BIOS type come from powerAccesser, and the
                    // ICS/IHS support checks run only on this route.
                    if (CheckIfFusionAvailable())
                    {
                        data = powerAccesser.BatteryControlValue;
                        _currentBatteryMode = data;
                        // Only assignment of biosType in this class; the write methods later pick
                        // their firmware strings from it.
                        biosType = powerAccesser.biosType;

                        // Several firmware strings map to one mode, one per BIOS family; a string
                        // in none of the three groups leaves mode at its default here.
                        if (data == PowerConstants.LetHPManageMyBatteryCharging || data == PowerConstants.LetHPManageMyBatteryHealthQ600)
                        {
                            mode = PowerConstants.BatteryChargeControlMode.Let_HP_Manage_My_Battery;
                        }

                        else if (data == PowerConstants.MaximizeMyBattery || data == PowerConstants.MaximizeBatteryHealth || data == PowerConstants.MaximizeMyBatteryHealthQ600)
                        {
                            mode = PowerConstants.BatteryChargeControlMode.Maximize_My_Battery_Health;
                        }

                        else if (data == PowerConstants.MinimizeBatteryHealth || data == PowerConstants.MinimizeBatteryHealthManagement || data == PowerConstants.MinimizeBatteryHealthQ600)
                        {
                            mode = PowerConstants.BatteryChargeControlMode.Minimize_My_Battery_Health_Management;
                        }

                        // Both checks are awaited, so isICSSupported and isIHSSupported are set
                        // when the code below reads them.
                        await Task.Run(async () =>
                        {
                            await CheckIfICSSupported();
                            await CheckIHSSupported();
                        });
                    }
                    else // FusionAccess Unavailable Flow
                    {
                        // CASL route: when validation reports MIK enabled, data is not refreshed
                        // and keeps its previous value.
                        if (IsValidationFailure != PowerManagerErrors.MIKEnabled)
                        {
                            data = powerAccesser.BatteryControlValueCASL;
                            _currentBatteryMode = data;

                            if (data == PowerConstants.LetHPManageMyBatteryCharging || data == PowerConstants.LetHPManageMyBatteryHealthQ600)
                            {
                                mode = PowerConstants.BatteryChargeControlMode.Let_HP_Manage_My_Battery;
                            }

                            else if (data == PowerConstants.MaximizeMyBattery || data == PowerConstants.MaximizeBatteryHealth || data == PowerConstants.MaximizeMyBatteryHealthQ600)
                            {
                                mode = PowerConstants.BatteryChargeControlMode.Maximize_My_Battery_Health;
                            }

                            else if (data == PowerConstants.MinimizeBatteryHealth || data == PowerConstants.MinimizeBatteryHealthManagement || data == PowerConstants.MinimizeBatteryHealthQ600)
                            {
                                mode = PowerConstants.BatteryChargeControlMode.Minimize_My_Battery_Health_Management;
                            }
                        }
                    }


                    // Reconciliation with the schedules is skipped when data is null; the final
                    // mapping below still runs and yields Set_Your_Batter_Schedule or Unknown.
                    if (data != null)
                    {
                        // May flip isPeakShiftEnabled in either direction to match the schedule
                        // stored in firmware, so it runs before the flag is read on the next line.
                        await VerifyIfPeakShiftWasSet();

                        // GetSettings returns "false" for a missing key, so an unset flag takes
                        // this branch too.
                        var settingValueSetOrNot = GetSettings(Constants.isPeakShiftEnabled).ToLower();
                        var Setting = false;
                        if (settingValueSetOrNot == Setting.ToString().ToLower())
                        {

                            // Both Verify calls run in order on one pool thread; the second call
                            // writes _currentBatteryMode last.
                            await Task.Factory.StartNew(() =>
                            {
                                VerifyIfMaxHealthWasSet();
                                VerifyIfMinHealthWasSet();
                            });

                            if (data == PowerConstants.LetHPManageMyBatteryCharging || data == PowerConstants.LetHPManageMyBatteryHealthQ600)
                            {
                                _currentBatteryMode = data;
                                mode = PowerConstants.BatteryChargeControlMode.Let_HP_Manage_My_Battery;


                                // Scheduler setup and registration happen only on the Fusion
                                // route; CASL reads never enable ICS here.
                                if (CheckIfFusionAvailable())
                                {

                                    // ICSChangedSetting reads "false" until
                                    // SetIntelligentChargeScheulerON stores "true", so on first
                                    // detection of support the scheduler is switched on
                                    // automatically.
                                    if ((isICSSupported || isIHSSupported) && GetSettings(ICSConstants.ICSChangedSetting).ToLower() == Setting.ToString().ToLower())
                                    {
                                        // The returned task is awaited inside the lambda, so
                                        // this await finishes after
                                        // SetIntelligentChargeScheulerON does.
                                        await Task.Run(async () =>
                                        {
                                            await SetIntelligentChargeScheulerON();
                                        });
                                    }

                                    else if (isICSSupported || isIHSSupported)
                                    {
                                        // Later passes: registrations follow what is actually
                                        // stored in firmware. A schedule found there re-enables
                                        // ICS; otherwise the saved toggle decides.
                                        bool icsCheck = false;
                                        bool ihsCheck = false;

                                        // Each fetch overwrites the shared currentData, so the IHS
                                        // check runs on IHS data, not on the ICS result.
                                        if (isICSSupported)
                                            icsCheck = await CheckIfICSIsSet();
                                        if (isIHSSupported)
                                            ihsCheck = await CheckIfIHSIsSet();

                                        if (icsCheck == true || ihsCheck == true)
                                        {

                                            // A stored ICS or IHS schedule wins: the ICS task
                                            // replaces peak shift, the toggle is set on, data
                                            // collection is marked Requested and the peak-shift
                                            // flag cleared.
                                            RegisterICS();

                                            SetSettings(ICSConstants.ICSToggleStatus, true.ToString().ToLower());
                                            SetSettings(ICSConstants.dataCollectionDoneSettings, DataCollectionDoneSettingsValue.Requested.ToString());
                                            SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());

                                        }
                                        else
                                        {
                                            // No schedule in firmware: with the toggle on, ICS is
                                            // registered again only while data collection is
                                            // "false" (or unset) or NotApplicable; with it off,
                                            // peak shift is registered.
                                            var ICSValue = GetSettings(ICSConstants.ICSToggleStatus).ToLower();
                                            Setting = true;
                                            if (ICSValue == Setting.ToString().ToLower())
                                            {
                                                var dataCollectionSetting = GetSettings(ICSConstants.dataCollectionDoneSettings).ToLower();
                                                Setting = false;
                                                if ((dataCollectionSetting == Setting.ToString().ToLower()) || GetSettings(ICSConstants.dataCollectionDoneSettings) == DataCollectionDoneSettingsValue.NotApplicable.ToString())
                                                {
                                                    RegisterICS();
                                                }
                                            }

                                            else
                                            {
                                                RegisterPeakShift();
                                            }

                                            // Both sub-branches end with peak shift marked off,
                                            // since the firmware holds no peak-shift schedule at
                                            // this point.
                                            SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());
                                        }
                                    }

                                }

                            }
                        }
                    }


                    // Final mapping, evaluated in order: maximize and minimize strings come first,
                    // then the peak-shift flag, then the Let-HP strings, where the ICS toggle
                    // picks between Intelligent_Charging_Scheduler and Let_HP_Manage_My_Battery.
                    if (data == PowerConstants.MaximizeMyBattery || data == PowerConstants.MaximizeBatteryHealth || data == PowerConstants.MaximizeMyBatteryHealthQ600)
                    {
                        mode = PowerConstants.BatteryChargeControlMode.Maximize_My_Battery_Health;
                    }

                    else if (data == PowerConstants.MinimizeBatteryHealth || data == PowerConstants.MinimizeBatteryHealthManagement || data == PowerConstants.MinimizeBatteryHealthQ600)
                    {
                        mode = PowerConstants.BatteryChargeControlMode.Minimize_My_Battery_Health_Management;
                    }


                    else if (IsPeakShiftEnabled())
                    {
                        mode = PowerConstants.BatteryChargeControlMode.Set_Your_Batter_Schedule;
                    }


                    else if (data == PowerConstants.LetHPManageMyBatteryCharging || data == PowerConstants.LetHPManageMyBatteryHealthQ600)
                    {
                        // Example: data equal to LetHPManageMyBatteryCharging with ICSToggleStatus
                        // "true" yields Intelligent_Charging_Scheduler; with "false" or unset it
                        // yields Let_HP_Manage_My_Battery.
                        var ICSValue = GetSettings(ICSConstants.ICSToggleStatus).ToLower();
                        var Setting = true;
                        if (ICSValue == Setting.ToString().ToLower())
                        {
                            mode = PowerConstants.BatteryChargeControlMode.Intelligent_Charging_Scheduler;
                        }

                        else
                        {
                            mode = PowerConstants.BatteryChargeControlMode.Let_HP_Manage_My_Battery;
                        }
                    }

                    else
                    {
                        // Reached for a data string in no group while peak shift is off, including
                        // null data.
                        mode = PowerConstants.BatteryChargeControlMode.Unknown;
                    }
                }
            }


            catch (Exception e)
            {
                // Any failure during the refresh, reconciliation or scheduler setup is logged, and
                // the caller gets Unknown instead of an exception.
                FileLogger.LogError(e.Message);
                mode = PowerConstants.BatteryChargeControlMode.Unknown;
            }

            return mode;
        }

        /// <summary>
        /// checks if BHM is supported
        /// </summary>
        /// <returns>bool: Returns true if Supported false if not.</returns>
        public virtual bool CheckIfBatteryHealthModeManagerSupported()
        {
            // Support is what the last fetch of the charge control found; callers fetch it first.
            if (AppServiceAccess.Instance.IsBHMSupported)
            {
                // The stored field takes the same value that is returned.
                _isBHMNotSupported = true;
                return true;
            }

            else
            {
                _isBHMNotSupported = false;
                return false;
            }
        }

        //Check if PowerControl.IntelligentChargeScheduler is supported or not
        public virtual async Task<bool> CheckIfICSSupported()
        {
            // Blocks on the platform check with Wait until it completes, because the check is
            // expected to store its result in the ICSSupported setting that is read next.
            powerAccesser.GetICSPlatformCheck().Wait();

            // Compares against "true" from bool.ToString().ToLower(); a missing setting reads as
            // "false".
            if (GetSettings(ICSConstants.ICSSupported).ToLower() == true.ToString().ToLower())
            {
                isICSSupported = true;
                return isICSSupported;
            }

            else
            {
                isICSSupported = false;
                return isICSSupported;
            }

        }

        //Check if PowerControl.IntelligentHibernateTimes is set or not
        internal async Task<bool> CheckIfIHSIsSet()
        {
            // If the fetch fails, its exception is swallowed and currentData still holds whatever
            // an earlier fetch stored.
            await GetPowerValueForIHS();

            // True when any of the 28 IHS times (four per weekday, seven days) is non-null; a null
            // currentData means not set. Every day object must be non-null or this throws.
            if (currentData != null && (currentData.Monday.Timespan.Start1 != null || currentData.Monday.Timespan.Stop1 != null ||
            currentData.Monday.Timespan.Start2 != null || currentData.Monday.Timespan.Stop2 != null ||
            currentData.Tuesday.Timespan.Start1 != null || currentData.Tuesday.Timespan.Stop1 != null ||
            currentData.Tuesday.Timespan.Start2 != null || currentData.Tuesday.Timespan.Stop2 != null ||
            currentData.Wednesday.Timespan.Start1 != null || currentData.Wednesday.Timespan.Stop1 != null ||
            currentData.Wednesday.Timespan.Start2 != null || currentData.Wednesday.Timespan.Stop2 != null ||
            currentData.Thursday.Timespan.Start1 != null || currentData.Thursday.Timespan.Stop1 != null ||
            currentData.Thursday.Timespan.Start2 != null || currentData.Thursday.Timespan.Stop2 != null ||
            currentData.Friday.Timespan.Start1 != null || currentData.Friday.Timespan.Stop1 != null ||
            currentData.Friday.Timespan.Start2 != null || currentData.Friday.Timespan.Stop2 != null ||
            currentData.Saturday.Timespan.Start1 != null || currentData.Saturday.Timespan.Stop1 != null ||
            currentData.Saturday.Timespan.Start2 != null || currentData.Saturday.Timespan.Stop2 != null ||
            currentData.Sunday.Timespan.Start1 != null || currentData.Sunday.Timespan.Stop1 != null ||
            currentData.Sunday.Timespan.Start2 != null || currentData.Sunday.Timespan.Stop2 != null))
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        //Check if PowerControl.PeakShift is set or not
        internal async Task<bool> CheckIfPeakShiftIsSet()
        {
            // On failure GetPowerValue records XMLSerializationError, and currentDataForPeakShift
            // keeps its earlier value.
            await GetPowerValue();

            // Any of the 14 peak-shift times (a Start/Stop pair per weekday) being non-null counts
            // as a schedule being set.
            if (currentDataForPeakShift != null && (currentDataForPeakShift.Monday.Timespan.Start != null || currentDataForPeakShift.Monday.Timespan.Stop != null ||
            currentDataForPeakShift.Tuesday.Timespan.Start != null || currentDataForPeakShift.Tuesday.Timespan.Stop != null ||
            currentDataForPeakShift.Wednesday.Timespan.Start != null || currentDataForPeakShift.Wednesday.Timespan.Stop != null ||
            currentDataForPeakShift.Thursday.Timespan.Start != null || currentDataForPeakShift.Thursday.Timespan.Stop != null ||
            currentDataForPeakShift.Friday.Timespan.Start != null || currentDataForPeakShift.Friday.Timespan.Stop != null ||
            currentDataForPeakShift.Saturday.Timespan.Start != null || currentDataForPeakShift.Saturday.Timespan.Stop != null ||
            currentDataForPeakShift.Sunday.Timespan.Start != null || currentDataForPeakShift.Sunday.Timespan.Stop != null))
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the scheduler on: pings the ICS service, writes the Let-HP firmware value for
        /// biosType, confirms it by reading it back, then registers the ICS task and signals the
        /// background task. The result is false when the service is unreachable or the read-back
        /// differs.
        /// </summary>
        public virtual async Task<bool> SetIntelligentChargeScheulerON()
        {
            try
            {
                // Set true before the guard, so if a communication is already marked ongoing the
                // method skips every step and returns true.
                _intelligentChargeScheduler = true;
                // ICSChangedSetting "true" stops the refresh paths from switching the scheduler on
                // automatically again.
                SetSettings(ICSConstants.ICSChangedSetting, true.ToString().ToLower());
                SetSettings(ICSConstants.ICSToggleStatus, true.ToString().ToLower());

                var settingHPPMIChroutineDone = GetSettings(ICSConstants.IsCommunicationOngoing).ToLower();
                var isSetting = false;
                if (settingHPPMIChroutineDone == isSetting.ToString().ToLower())
                {
                    // Probes the named pipe first; on failure the probe has already logged and
                    // shown a toast, and nothing is written to firmware.
                    var status = IsICSServiceRunning();

                    if(status == false)
                    {
                        _intelligentChargeScheduler = false;
                        return _intelligentChargeScheduler;
                    }


                    // Marked as ongoing before the firmware write, so a concurrent call sees
                    // "true" at the guard above and skips its work.
                    SetSettings(ICSConstants.IsCommunicationOngoing, true.ToString().ToLower());

                    // Defaults to LetHPManageMyBatteryCharging when biosType matches no case, the
                    // same default SetHPinBIOS uses, so the read-back comparison uses the string
                    // that was written.
                    string data = PowerConstants.LetHPManageMyBatteryCharging;

                    switch (biosType)
                    {
                        case (int)BIOSTypes.BillbyCui:
                            data = PowerConstants.LetHPManageMyBatteryCharging;
                            break;
                        case (int)BIOSTypes.BusinessClass:
                            data = PowerConstants.LetHPManageMyBatteryHealth;
                            break;
                        case (int)BIOSTypes.Q600:
                            data = PowerConstants.LetHPManageMyBatteryHealthQ600;
                            break;
                    }

                    if (powerAccesser != null)
                    {
                        // The write is awaited, so the comparison below reads the value the
                        // firmware reports for it.
                        await SetHPinBIOS();

                        // Registration and the background signal happen only when the firmware
                        // reports back exactly the string for this BIOS type.
                        if (powerAccesser.SetBatteryControlValue == data)
                        {
                            RegisterICS();

                            CallBackgroundTask();

                            SetSettings(ICSConstants.ICSToggleStatus, true.ToString().ToLower());
                        }
                    }

                    else
                    {
                        // Without an accesser the scheduler is turned back off instead of being
                        // enabled.
                        await SetIntelligentChargeScheulerOff();
                    }

                    // Any mismatch after the write, including a failed write that SetHPinBIOS only
                    // logged, leaves the toggle "false" and the result false.
                    if (powerAccesser.SetBatteryControlValue != data)
                    {
                        SetSettings(ICSConstants.ICSToggleStatus, false.ToString().ToLower());
                        _intelligentChargeScheduler = false;
                    }

                    // Clears the local string, not the data property.
                    data = null;
                }

                // True only when every earlier step succeeded, or when the ongoing-communication
                // guard skipped them all.
                return _intelligentChargeScheduler;
            }
            catch (Exception e)
            {
                FileLogger.LogError("ICSToggledOn exception: " + e.Message);
                _intelligentChargeScheduler = false;
                return _intelligentChargeScheduler;
            }
        }

        /// <summary>
        /// Turns the scheduler off: erases the stored ICS and IHS schedules in firmware, moves task
        /// registration to peak shift, cancels the pending ICS toast and tells the service over the
        /// pipe.
        /// </summary>
        public virtual async Task<bool> SetIntelligentChargeScheulerOff()
        {
            // The toggle is cleared before the try, so it stays off even if a later step throws.
            _intelligentChargeScheduler = false;
            SetSettings(ICSConstants.ICSToggleStatus, false.ToString().ToLower());

            try
            {
                // Nothing is erased while a communication is marked ongoing; the method still
                // returns true in that case.
                if(GetSettings(ICSConstants.IsCommunicationOngoing).ToLower() == false.ToString().ToLower())
                {
                    if (GetSettings(ICSConstants.IsCommunicationOngoing).ToLower() == false.ToString().ToLower())
                    {
                        // Each clear fetches into the shared currentData, nulls it and writes it
                        // back, so ICS must be completed before IHS reuses the same object.
                        if (isICSSupported)
                        {
                            await ICSPowerValues();
                        }

                        if (isIHSSupported)
                        {
                            await IHSPowerValues();
                        }

                        RegisterPeakShift();

                        SetSettings(ICSConstants.ICSToggleStatus, false.ToString().ToLower());
                        // Stores the literal "false" string, which the refresh paths treat as data
                        // collection not done.
                        SetSettings(ICSConstants.dataCollectionDoneSettings, false.ToString().ToLower());

                        // Removes the scheduled reminder that would have fired before the
                        // scheduler's start time.
                        UnScheduledNotificationICS(ICSConstants.icsNotifBeforeStartTimeIdString);
                        await CreateNamedPipeClientOnDisablingICS();

                    }
                }

                // True both when the schedules were cleared and when the ongoing guard skipped
                // clearing.
                return true;

            }

            catch (Exception e)
            {
                FileLogger.LogError("ICSToggledOff exception: " + e.Message);
                // Marks the scheduler as still on after a failure; the method returns the
                // negation, so the caller gets false.
                _intelligentChargeScheduler = true;

                return !_intelligentChargeScheduler;
            }
        }

        /// <summary>
        /// Switches to the user battery schedule: writes the Let-HP firmware value for biosType,
        /// turns ICS off if it was on, and marks peak shift as registered and enabled.
        /// </summary>
        public async Task<bool> SetYourBatterySchedulerSelection()
        {
            try
            {

                // Replaces any existing accesser with a new one, so the null check that follows is
                // always true.
                this.powerAccesser = new PowerAccesser();
                if (this.powerAccesser != null)
                {
                    // When biosType matches no case, DataIn keeps the value from the previous
                    // selection and that value is written.
                    switch (biosType)
                    {
                        case (int)BIOSTypes.BillbyCui:
                            DataIn = PowerConstants.LetHPManageMyBatteryCharging;
                            break;
                        case (int)BIOSTypes.BusinessClass:
                            DataIn = PowerConstants.LetHPManageMyBatteryHealth;
                            break;
                        case (int)BIOSTypes.Q600:
                            DataIn = PowerConstants.LetHPManageMyBatteryHealthQ600;
                            break;

                    }
                    await powerAccesser.SetBatteryChargeControl(DataIn);
                }

                var setting = GetSettings(ICSConstants.ICSToggleStatus).ToLower();
                var isSetting = true;

                // The scheduler is turned off only when supported and its toggle is on; the off
                // path also registers peak shift, and the call below registers it again.
                if ((isICSSupported || isIHSSupported) && setting == isSetting.ToString().ToLower())
                {
                    await SetIntelligentChargeScheulerOff();
                }

                RegisterPeakShift();
                // This flag makes the next refresh report Set_Your_Batter_Schedule unless the
                // firmware holds a maximize or minimize string.
                SetSettings(Constants.isPeakShiftEnabled, true.ToString().ToLower());

                return true;
            }
            catch
            {
                // Any exception returns false without logging, and the steps already done are not
                // undone.
                return false;

            }
        }

        /// <summary>
        /// Selects firmware-managed charging: writes the Let-HP value, clears any peak-shift
        /// schedule, then turns the scheduler on when it is supported and the Fusion route is
        /// available.
        /// </summary>
        public virtual async Task<bool> SetLetHPManageMyBatterySelection()
        {
            try
            {
                // SetHPinBIOS catches its own errors, so a failed write does not stop the steps
                // below.
                await SetHPinBIOS();

                var settingPeakShift = GetSettings(Constants.isPeakShiftEnabled).ToLower();
                var ValueSetting = true;
                if (settingPeakShift == ValueSetting.ToString().ToLower())
                {
                    // Clears the schedule in firmware before the flag, so the next refresh does
                    // not find a stored schedule and set the flag again.
                    await DisablePeakShift();

                    SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());
                }

                if ((isICSSupported || isIHSSupported) && CheckIfFusionAvailable())
                {
                    // The result then depends on the scheduler starting, so a failed service probe
                    // makes the whole selection return false.
                    return await SetIntelligentChargeScheulerON();
                }
                else
                {
                    return true;
                }


            }
            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Clears any peak-shift schedule on a pool thread, blocking on DisablePeakShift there, and
        /// only then writes the maximize value.
        /// </summary>
        public async Task<bool> SetMaximizeBatteryHealthSelection()
        {
            // The await makes the peak-shift schedule cleared before MaximizeMyBatteryClicked
            // writes firmware.
            await Task.Factory.StartNew(() =>
            {
                var setting = GetSettings(Constants.isPeakShiftEnabled).ToLower();
                var isSetting = true;
                if (setting == isSetting.ToString().ToLower())
                {
                    DisablePeakShift().Wait();
                    SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());
                }
            });
            return await MaximizeMyBatteryClicked();
        }
        /// <summary>
        /// Same order as SetMaximizeBatteryHealthSelection: peak shift is cleared first, then the
        /// minimize value is written.
        /// </summary>
        public async Task<bool> SetMinimizeBatteryHealthSelection()
        {
            await Task.Factory.StartNew(() =>
            {
                var setting = GetSettings(Constants.isPeakShiftEnabled).ToLower();
                var isSetting = true;
                if (setting == isSetting.ToString().ToLower())
                {
                    DisablePeakShift().Wait();
                    SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());
                }
            });
            return await MinimizeMyBatteryClicked();
        }

        /// <summary>
        /// Unlike CheckIfICSSupported, the platform check here is awaited rather than blocked on.
        /// </summary>
        public virtual async Task<bool> CheckIHSSupported()
        {
            // Check if Intelligent Hibernate times are supported
            await powerAccesser.GetIHSPlatformCheck();
            // The setting is filled by the platform check just awaited; a missing value reads as
            // unsupported.
            if (GetSettings(ICSConstants.IHSSupported).ToLower() == true.ToString().ToLower())
            {
                isIHSSupported = true;
                // Loads the current hibernate times through the accesser once support is
                // confirmed.
                await powerAccesser.GetIHSValues();
                return isIHSSupported;
            }
            else
            {
                isIHSSupported = false;
                return isIHSSupported;
            }

        }

        /// <summary>
        /// Reads the ICS schedule over the service; on a deserialize failure the exception is only
        /// printed and currentData keeps its previous contents.
        /// </summary>
        internal virtual async Task GetPowerValueForICS()
        {
            try
            {
                string getResponse = await AppServiceAccess.Instance.ServiceGetCasl(HPSSConstants.ICSXmlSPAccess);
                GetICSValue = XmlHelper.DeserializeFromXmlString<GetIntelligentChargeSchedulerOutput>(getResponse);

                // Overwrites the currentData object that the IHS path also uses.
                currentData = GetICSValue.Output.Data;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in Get Power Vlaue For ICS " + e.ToString());
            }

        }

        /// <summary>
        /// Reads the peak-shift schedule, picking the Fusion or CASL schema by IsFusionAccess.
        /// </summary>
        internal virtual async Task GetPowerValue()
        {
            try
            {
                string getResponse = await AppServiceAccess.Instance.ServiceGetCasl(HPSSConstants.PCXmlSPAccess);

                // The response is parsed only when validation reports NoError or MIKEnabled; for
                // other states currentDataForPeakShift is left unchanged.
                if (IsValidationFailure == PowerManagerErrors.NoError || IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    if (IsFusionAccess)
                    {
                        GetPeakValue = XmlHelper.DeserializeFromXmlString<GetPeakShiftTimesOutput>(getResponse);
                        currentDataForPeakShift = GetPeakValue.Output.Data;
                    }

                    else
                    {
                        GetPeakValueCasl = XmlHelper.DeserializeFromXmlString<GetPeakShiftTimesOutputCasl>(getResponse);
                        currentDataForPeakShift = GetPeakValueCasl.Output.Data;
                    }
                }
            }
            catch(Exception e)
            {
                // A parse failure is recorded in IsValidationFailure so later reads of that state
                // see it.
                IsValidationFailure = PowerManagerErrors.XMLSerializationError;
                FileLogger.LogError(e.Message);
            }

        }

        /// <summary>
        /// Reads the hibernate schedule; on failure the exception is only printed and currentData
        /// is left as it was.
        /// </summary>
        internal virtual async Task GetPowerValueForIHS()
        {
            try
            {
                string getResponse = await AppServiceAccess.Instance.ServiceGetCasl(HPSSConstants.IHSXmlSPAccess);
                GetIHSValue = XmlHelper.DeserializeFromXmlString<GetIntelligentHibernateTimesOutput>(getResponse);

                // Writes the shared currentData, replacing any ICS data fetched earlier.
                currentData = GetIHSValue.Output.Data;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in Get Power Value For IHS " + e.ToString());
            }

        }

        /// <summary>
        /// Shows a toast reporting that the scheduler could not start; with protocol activation,
        /// clicking it launches the Launch target.
        /// </summary>
        internal void DisplayNotificationICSException()
        {
            ResourceLoader myResourceLoader = new ResourceLoader();

            ToastNotifier ToastNotifier = ToastNotificationManager.CreateToastNotifier();

            ToastContent toastContent = new ToastContent()
            {
                Launch = ICSConstants.HPSupportPageLink,
                ActivationType = ToastActivationType.Protocol,

                Visual = new ToastVisual
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                    {
                        new AdaptiveText()
                        {
                            // Both lines of text are loaded from the app's resources by key.
                            Text = myResourceLoader.GetString("txtHPPMFailedICS")
                        },

                        new AdaptiveText()
                        {
                            Text = myResourceLoader.GetString("txtClickHereDetails")
                        }
                    }
                    }
                }
            };

            ToastNotification toast = new ToastNotification(toastContent.GetXml());
            ToastNotifier.Show(toast);
        }

        /// <summary>
        /// Erases the stored ICS schedule by fetching it, setting every day's times to null and
        /// writing the result back.
        /// </summary>
        internal async Task ICSPowerValues()
        {
            // The fetch is awaited, so the nulling and the write below use its currentData.
            await GetPowerValueForICS();
            // A null currentData is skipped here, and SetPowerCaslForICS then skips the write too.
            SetCurrentObjectValuesToNull(currentData);
            SetPowerCaslForICS();
        }

        /// <summary>
        /// Same erase sequence as ICSPowerValues, applied to the hibernate schedule.
        /// </summary>
        internal async Task IHSPowerValues()
        {
            // The fetch is awaited, so the IHS write uses the IHS data it leaves in the shared
            // currentData.
            await GetPowerValueForIHS();
            // Nulls the same currentData object that the IHS write sends next.
            SetCurrentObjectValuesToNull(currentData);
            SetPowerCaslForIHS();
        }

        /// <summary>
        /// Probes the ICS service by connecting to the local pipe within ICSConnectTimer and
        /// sending ICSArgs; true when the bytes were written.
        /// </summary>
        internal virtual bool IsICSServiceRunning()
        {           
            // "." addresses the pipe on the local machine.
            NamedPipeClientStream ICServiceCommunicator = new NamedPipeClientStream(".", ICSConstants.ICSCommunicator, PipeDirection.InOut);

            //Write on Pipe Logic
            BinaryWriter writer = new BinaryWriter(ICServiceCommunicator);
            try
            {
                // Throws when no server accepts within the timeout; the catch turns that into
                // false plus a toast.
                ICServiceCommunicator.Connect(ICSConstants.ICSConnectTimer);
                string messageToSend = ICSConstants.ICSArgs;
                // ASCII encoding, and BinaryWriter.Write(byte[]) writes the raw bytes with no
                // length prefix, so the service reads the plain message.
                byte[] message = System.Text.Encoding.ASCII.GetBytes(messageToSend);
                Console.WriteLine("Message sent {0}", messageToSend);
                writer.Write(message);

                return true;

            }
            catch(Exception e)
            {
                FileLogger.LogError(e.Message);
                DisplayNotificationICSException();
                return false;
            }
            finally
            {
                // Close the pipe
                ICServiceCommunicator.Close();
                // Both closes run on success and failure; the writer is closed after the stream it
                // wraps.
                writer.Close();
                
            }

        }

        /// <summary>
        /// Its exceptions are caught only here.
        /// </summary>
        internal virtual async Task SetHPinBIOS()
        {
            // Writes the Let-HP firmware value matching biosType.
            try
            {
                // Default value, kept when biosType matches none of the cases below.
                string data = PowerConstants.LetHPManageMyBatteryCharging;
                switch (biosType)
                {
                    case (int)BIOSTypes.BillbyCui:
                        data = PowerConstants.LetHPManageMyBatteryCharging;
                        break;
                    case (int)BIOSTypes.BusinessClass:
                        data = PowerConstants.LetHPManageMyBatteryHealth;
                        break;
                    case (int)BIOSTypes.Q600:
                        data = PowerConstants.LetHPManageMyBatteryHealthQ600;
                        break;
                }
                // With a null accesser nothing is written and no error is reported.
                if (powerAccesser != null)
                    await powerAccesser.SetBatteryChargeControl(data);
            }
            catch(Exception e)
            {
                FileLogger.LogError("SetHPinBIOS exception: " + e.Message);
            }
        }

        /// <summary>
        /// Removes every scheduled toast whose Id equals notificationID; with no match nothing
        /// changes.
        /// </summary>
        internal virtual void UnScheduledNotificationICS(string notificationID)
        {
            ToastNotifier toastNotifier = ToastNotificationManager.CreateToastNotifier();
            var scheduled = toastNotifier.GetScheduledToastNotifications();

            for (int i = 0; i < scheduled.Count; i++)
            {
                if (scheduled[i].Id == notificationID)
                {
                    toastNotifier.RemoveFromSchedule(scheduled[i]);
                }
            }
        }

        /// <summary>
        /// Erases the peak-shift schedule in firmware by fetching, nulling each day's Start and
        /// Stop and writing it back.
        /// </summary>
        internal virtual async Task DisablePeakShift()
        {
            // The fetch is awaited, so the schedule cleared below is the current one. A null
            // schedule is skipped by the nulling step but is still written.
            await GetPowerValue();

            SetCurrentObjectValuesToNullForPeakShift(currentDataForPeakShift);
            SetPowerCasl();
        }

        /// <summary>
        /// Writes the maximize value for biosType, turning the scheduler off first if it is
        /// supported and toggled on.
        /// </summary>
        internal virtual async Task<bool> MaximizeMyBatteryClicked()
        {
            try
            {
                // Creates an accesser only when none exists; otherwise the current instance is
                // reused.
                if (this.powerAccesser == null) 
                    this.powerAccesser = new PowerAccesser();

                // When biosType matches no case, DataIn keeps the value from the previous
                // selection.
                switch(biosType)
                {
                   case (int)BIOSTypes.BillbyCui:
                        DataIn = PowerConstants.MaximizeMyBattery;
                        break;
                    case (int)BIOSTypes.BusinessClass:
                        DataIn = PowerConstants.MaximizeBatteryHealth;
                        break;
                    case (int)BIOSTypes.Q600:
                        DataIn = PowerConstants.MaximizeMyBatteryHealthQ600;
                        break;
                }

                var setting = GetSettings(ICSConstants.ICSToggleStatus).ToLower();
                var isSetting = true;

                // The scheduler is turned off before the firmware write, so its cleared schedules
                // and peak-shift registration are already in place when the mode changes.
                if ((isICSSupported || isIHSSupported) && setting == isSetting.ToString().ToLower())
                {
                    _intelligentChargeScheduler = false;
                    await SetIntelligentChargeScheulerOff();
                }

                if (powerAccesser != null)
                {
                    // Recorded before the write, so it holds the requested value even if the write
                    // then throws.
                    _currentBatteryMode = DataIn;
                    await powerAccesser.SetBatteryChargeControl(DataIn);
                }

                return true;


            }
            catch(Exception)
            {
                // Failures are returned as false without logging.
                return false;
            }
        }

        /// <summary>
        /// Same sequence as MaximizeMyBatteryClicked, with MinimizeBatteryHealthManagement as the
        /// value.
        /// </summary>
        internal virtual async Task<bool> MinimizeMyBatteryClicked()
        {
            try
            {
                if (this.powerAccesser == null)
                    this.powerAccesser = new PowerAccesser();

                // Each BIOS type gets the same value; an unmatched biosType keeps the previous
                // DataIn.
                switch (biosType)
                {
                    case (int)BIOSTypes.BillbyCui:
                        DataIn = PowerConstants.MinimizeBatteryHealthManagement;
                        break;
                    case (int)BIOSTypes.BusinessClass:
                        DataIn = PowerConstants.MinimizeBatteryHealthManagement;
                        break;
                    case (int)BIOSTypes.Q600:
                        DataIn = PowerConstants.MinimizeBatteryHealthManagement;
                        break;
                }

                var setting = GetSettings(ICSConstants.ICSToggleStatus).ToLower();
                var isSetting = true;

                if ((isICSSupported || isIHSSupported) && setting == isSetting.ToString().ToLower())
                {
                    _intelligentChargeScheduler = false;
                    await SetIntelligentChargeScheulerOff();
                }

                if (powerAccesser != null)
                {
                    _currentBatteryMode = DataIn;
                    await powerAccesser.SetBatteryChargeControl(DataIn);
                }

                return true;


            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Persists a string in application local settings; a null key is ignored.
        /// </summary>
        internal virtual void SetSettings(string key, string value)
        {
            if (key == null)
                return;
            ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
            localSettings.Values[key] = value;
        }

        /// <summary>
        /// Refreshes firmware details with a new accesser and then the derived UI state. It is
        /// async void, so callers cannot await it and its errors are only logged.
        /// </summary>
        internal virtual async void GetBatteryChargeControlDetails()
        {
            try
            {
                // A new accesser is created on each call, so the null check that follows always
                // passes.
                powerAccesser = new PowerAccesser();

                if (powerAccesser != null)
                {
                    await powerAccesser.GetBatteryChargeControlDetails();
                    // Runs after the fetch so it reads the freshly loaded values.
                    await UpdateUIFusionandCASL();
                }

            }

            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Fetches the ICS schedule into the shared currentData and reports whether anything is
        /// stored.
        /// </summary>
        internal async Task<bool> CheckIfICSIsSet()
        {
            await GetPowerValueForICS();

            // True when any of the 28 ICS times is non-null; a null currentData counts as not set,
            // and a null day object throws.
            if (currentData != null && (currentData.Monday.Timespan.Start1 != null || currentData.Monday.Timespan.Stop1 != null ||
                currentData.Monday.Timespan.Start2 != null || currentData.Monday.Timespan.Stop2 != null ||
                currentData.Tuesday.Timespan.Start1 != null || currentData.Tuesday.Timespan.Stop1 != null ||
                currentData.Tuesday.Timespan.Start2 != null || currentData.Tuesday.Timespan.Stop2 != null ||
                currentData.Wednesday.Timespan.Start1 != null || currentData.Wednesday.Timespan.Stop1 != null ||
                currentData.Wednesday.Timespan.Start2 != null || currentData.Wednesday.Timespan.Stop2 != null ||
                currentData.Thursday.Timespan.Start1 != null || currentData.Thursday.Timespan.Stop1 != null ||
                currentData.Thursday.Timespan.Start2 != null || currentData.Thursday.Timespan.Stop2 != null ||
                currentData.Friday.Timespan.Start1 != null || currentData.Friday.Timespan.Stop1 != null ||
                currentData.Friday.Timespan.Start2 != null || currentData.Friday.Timespan.Stop2 != null ||
                currentData.Saturday.Timespan.Start1 != null || currentData.Saturday.Timespan.Stop1 != null ||
                currentData.Saturday.Timespan.Start2 != null || currentData.Saturday.Timespan.Stop2 != null ||
                currentData.Sunday.Timespan.Start1 != null || currentData.Sunday.Timespan.Stop1 != null ||
                currentData.Sunday.Timespan.Start2 != null || currentData.Sunday.Timespan.Stop2 != null))
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites _currentBatteryMode with the maximize value for biosType when data holds any
        /// maximize string, and with the Let-HP value for biosType otherwise.
        /// </summary>
        internal virtual void VerifyIfMaxHealthWasSet()
        {
            // Example: data equal to MaximizeMyBatteryHealthQ600 with biosType Q600 gives
            // MaximizeMyBatteryHealthQ600; an unmatched biosType leaves the field unchanged.
            if (data == PowerConstants.MaximizeMyBattery || data == PowerConstants.MaximizeBatteryHealth || data == PowerConstants.MaximizeMyBatteryHealthQ600)
            {
                switch (biosType)
                {
                    case (int)BIOSTypes.BillbyCui:
                        _currentBatteryMode = PowerConstants.MaximizeMyBattery;
                        break;
                    case (int)BIOSTypes.BusinessClass:
                        _currentBatteryMode = PowerConstants.MaximizeBatteryHealth;
                        break;
                    case (int)BIOSTypes.Q600:
                        _currentBatteryMode = PowerConstants.MaximizeMyBatteryHealthQ600;
                        break;
                }
            }
            else
            {
                switch (biosType)
                {
                    case (int)BIOSTypes.BillbyCui:
                        _currentBatteryMode = PowerConstants.LetHPManageMyBatteryCharging;
                        break;
                    case (int)BIOSTypes.BusinessClass:
                        _currentBatteryMode = PowerConstants.LetHPManageMyBatteryHealth;
                        break;
                    case (int)BIOSTypes.Q600:
                        _currentBatteryMode = PowerConstants.LetHPManageMyBatteryHealthQ600;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs after VerifyIfMaxHealthWasSet in the same task, so when data is not a minimize
        /// string this method's else branch decides the last value of _currentBatteryMode.
        /// </summary>
        internal virtual void VerifyIfMinHealthWasSet()
        {
            // Every BIOS type maps a minimize string to MinimizeBatteryHealthManagement.
            if (data == PowerConstants.MinimizeBatteryHealth || data == PowerConstants.MinimizeBatteryHealthManagement || data == PowerConstants.MinimizeBatteryHealthQ600)
            {
                switch (biosType)
                {
                    case (int)BIOSTypes.BillbyCui:
                        _currentBatteryMode = PowerConstants.MinimizeBatteryHealthManagement;
                        break;
                    case (int)BIOSTypes.BusinessClass:
                        _currentBatteryMode = PowerConstants.MinimizeBatteryHealthManagement;
                        break;
                    case (int)BIOSTypes.Q600:
                        _currentBatteryMode = PowerConstants.MinimizeBatteryHealthManagement;
                        break;
                }
            }
            else
            {
                switch (biosType)
                {
                    case (int)BIOSTypes.BillbyCui:
                        _currentBatteryMode = PowerConstants.LetHPManageMyBatteryCharging;
                        break;
                    case (int)BIOSTypes.BusinessClass:
                        _currentBatteryMode = PowerConstants.LetHPManageMyBatteryHealth;
                        break;
                    case (int)BIOSTypes.Q600:
                        _currentBatteryMode = PowerConstants.LetHPManageMyBatteryHealthQ600;
                        break;
                }
            }
        }

        /// <summary>
        /// Makes the isPeakShiftEnabled setting agree with the schedule stored in firmware.
        /// </summary>
        internal virtual async Task VerifyIfPeakShiftWasSet()
        {
            var settingPeakShift = GetSettings(Constants.isPeakShiftEnabled).ToLower();
            var isSetting = true;
            // Flag "true": a stored schedule keeps peak shift registered, and no stored schedule
            // clears the flag.
            if (settingPeakShift == isSetting.ToString().ToLower())
            {
                if (await CheckIfPeakShiftIsSet())
                {
                    RegisterPeakShift();
                }
                else
                {
                    SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());
                }
            }
            else if (await CheckIfPeakShiftIsSet())
            {
                RegisterPeakShift();
                SetSettings(Constants.isPeakShiftEnabled, true.ToString().ToLower());
            }
        }

        /// <summary>
        /// True only when the stored flag reads "true"; a missing key reads as "false".
        /// </summary>
        internal virtual bool IsPeakShiftEnabled()
        {
            if (GetSettings(Constants.isPeakShiftEnabled).ToLower() == true.ToString().ToLower())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends currentData as the ICS input; the write is skipped when it is null.
        /// </summary>
        internal virtual void SetPowerCaslForICS()
        {
            powerAccesser.SetICSValue.Input = new IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS.Input();
            powerAccesser.SetICSValue.Input.Data = new IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS.Data();
            // Replaces the Data object built on the line above, so the shared currentData itself
            // is sent.
            powerAccesser.SetICSValue.Input.Data = currentData;

            if (currentData != null)
            {
                powerAccesser.SetIntelligentSchedulerValue();
            }
        }

        /// <summary>
        /// Sends currentDataForPeakShift as the peak-shift input; unlike the ICS and IHS writes, it
        /// writes even when that object is null.
        /// </summary>
        internal virtual void SetPowerCasl()
        {
            powerAccesser.SetPeakValue.Input = new IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.Input();
            powerAccesser.SetPeakValue.Input.Data = new IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.Data();
            powerAccesser.SetPeakValue.Input.Data = currentDataForPeakShift;

            powerAccesser.SetPowerValue();
        }

        /// <summary>
        /// Sends currentData as the IHS input; the write is skipped when it is null.
        /// </summary>
        internal virtual void SetPowerCaslForIHS()
        {
            powerAccesser.SetIHSValue.Input = new IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS.Input();
            powerAccesser.SetIHSValue.Input.Data = new IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS.Data();
            powerAccesser.SetIHSValue.Input.Data = currentData;

            if (currentData != null)
            {
                powerAccesser.SetIntelligentHibernateTimesValue();
            }
        }

        /// <summary>
        /// Sets every day's four times to null by reflecting over every public property of the Data
        /// object.
        /// </summary>
        internal virtual void SetCurrentObjectValuesToNull(PowerControlICS.Data currentData)
        {
            if (currentData != null)
            {
                PropertyInfo[] properties = currentData.GetType().GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    // Resolved at run time through dynamic: each property value must be a non-null
                    // object whose Timespan has the four settable time members, or the assignment
                    // throws.
                    dynamic propData = property.GetValue(currentData, null);
                    propData.Timespan.Start1 = null;
                    propData.Timespan.Stop1 = null;
                    propData.Timespan.Start2 = null;
                    propData.Timespan.Stop2 = null;
                }
            }
        }

        /// <summary>
        /// Peak-shift version of the nulling step, clearing each day's Start and Stop.
        /// </summary>
        internal virtual void SetCurrentObjectValuesToNullForPeakShift(Helpers.PowerControl.Data currentData)
        {
            if (currentData != null)
            {
                PropertyInfo[] properties = currentData.GetType().GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    // Each public property of the peak-shift Data must hold an object with a
                    // Timespan carrying Start and Stop, or the dynamic assignment throws.
                    dynamic propData = property.GetValue(currentData, null);
                    propData.Timespan.Start = null;
                    propData.Timespan.Stop = null;
                }
            }
        }

        /// <summary>
        /// Tells the ICS service that the scheduler is off by sending ICSArgsForDisable over the
        /// local pipe. It contains no await, so it completes before returning, and errors are only
        /// logged.
        /// </summary>
        internal virtual async Task CreateNamedPipeClientOnDisablingICS()
        {
            NamedPipeClientStream ICServiceCommunicator = new NamedPipeClientStream(".", ICSConstants.ICSCommunicator, PipeDirection.InOut);

            //Write on Pipe Logic
            BinaryWriter writer = new BinaryWriter(ICServiceCommunicator);
            try
            {
                // Waits at most ICSConnectTimer for the service; a timeout or connection error is
                // logged and nothing is retried.
                ICServiceCommunicator.Connect(ICSConstants.ICSConnectTimer);
                string messageToSend = ICSConstants.ICSArgsForDisable;
                byte[] message = System.Text.Encoding.ASCII.GetBytes(messageToSend);
                Console.WriteLine("Message sent {0}", messageToSend);
                writer.Write(message);
            }
            catch(Exception e)
            {
                FileLogger.LogError(e.Message);
            }
            finally
            {
                // Close the pipe
                writer.Close();
                ICServiceCommunicator.Close();
            }

        }

        /// <summary>
        /// Reads a setting as a string; a null or empty key, or a missing value, reads as "false",
        /// so absent flags act as off.
        /// </summary>
        internal virtual string GetSettings(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;

                if (localSettings.Values[key] == null)
                {
                    return false.ToString().ToLower();
                }

                // Stored values are returned as written; callers lower-case them before comparing
                // with "true" or "false".
                return localSettings.Values[key].ToString();
            }

            return false.ToString().ToLower();
        }

        /// <summary>
        /// Signals the background task through BackgroundHelper.
        /// </summary>
        internal virtual void CallBackgroundTask()
        {
            BackgroundHelper.SignalBackgroundTask();
        }


        /// <summary>
        /// Refreshes data, _currentBatteryMode, the support flags and the task registrations the
        /// same way GetCurrentBatteryModeSelection does, but computes no mode and does not update
        /// biosType.
        /// </summary>
        internal async Task UpdateUIFusionandCASL()
        {
            try
            {
                // Nothing is refreshed when battery health management is not reported as
                // supported.
                if(CheckIfBatteryHealthModeManagerSupported())
                {
                    if(CheckIfFusionAvailable())
                    {
                        data = powerAccesser.BatteryControlValue;
                        _currentBatteryMode = data;

                        // Both support checks are awaited, so the flags are set before the
                        // reconciliation below reads them.
                        await Task.Run(async () =>
                        {
                            await CheckIfICSSupported();
                            await CheckIHSSupported();
                        });
                    }

                    else
                    {
                        // With MIK enabled on the CASL route, data keeps its previous value.
                        if(IsValidationFailure != PowerManagerErrors.MIKEnabled)
                        {
                            data = powerAccesser.BatteryControlValueCASL;
                            _currentBatteryMode = data;
                        }
                    }


                    // Reconciliation is skipped when data is null.
                    if (data != null)
                    {
                        // Runs first so the flag read next matches the schedule stored in
                        // firmware.
                        await VerifyIfPeakShiftWasSet();

                        var settingValueSetOrNot = GetSettings(Constants.isPeakShiftEnabled).ToLower();
                        var Setting = false;
                        if (settingValueSetOrNot == Setting.ToString().ToLower())
                        {

                            await Task.Factory.StartNew(() =>
                            {
                                VerifyIfMaxHealthWasSet();
                                VerifyIfMinHealthWasSet();
                            });

                            if (data == PowerConstants.LetHPManageMyBatteryCharging || data == PowerConstants.LetHPManageMyBatteryHealthQ600)
                            {
                                _currentBatteryMode = data;

                                if (CheckIfFusionAvailable())
                                {
                                    // As in GetCurrentBatteryModeSelection, the scheduler is
                                    // switched on automatically while ICSChangedSetting still
                                    // reads "false".
                                    if ((isICSSupported || isIHSSupported) && GetSettings(ICSConstants.ICSChangedSetting).ToLower() == Setting.ToString().ToLower())
                                    {
                                        await Task.Run(async () =>
                                        {
                                            await SetIntelligentChargeScheulerON();
                                        });
                                    }

                                    else if (isICSSupported || isIHSSupported)
                                    {
                                        bool icsCheck = false;
                                        bool ihsCheck = false;

                                        // ICS is fetched before IHS; each fetch replaces the
                                        // shared currentData before its check.
                                        if (isICSSupported)
                                            icsCheck = await CheckIfICSIsSet();
                                        if (isIHSSupported)
                                            ihsCheck = await CheckIfIHSIsSet();

                                        if (icsCheck == true || ihsCheck == true)
                                        {

                                            // A stored ICS or IHS schedule moves registration to
                                            // ICS and marks the toggle on, data collection
                                            // Requested, and peak shift off.
                                            RegisterICS();

                                            SetSettings(ICSConstants.ICSToggleStatus, true.ToString().ToLower());
                                            SetSettings(ICSConstants.dataCollectionDoneSettings, DataCollectionDoneSettingsValue.Requested.ToString());
                                            SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());
                                        }
                                        else
                                        {
                                            // No stored schedule: with the toggle on, ICS is
                                            // registered again only while data collection reads
                                            // "false" or NotApplicable; otherwise peak shift is
                                            // registered.
                                            var ICSValue = GetSettings(ICSConstants.ICSToggleStatus).ToLower();
                                            Setting = true;
                                            if (ICSValue == Setting.ToString().ToLower())
                                            {
                                                var dataCollectionSetting = GetSettings(ICSConstants.dataCollectionDoneSettings).ToLower();
                                                Setting = false;
                                                if ((dataCollectionSetting == Setting.ToString().ToLower()) || GetSettings(ICSConstants.dataCollectionDoneSettings) == DataCollectionDoneSettingsValue.NotApplicable.ToString())
                                                {
                                                    RegisterICS();
                                                }
                                            }
                                            else
                                            {
                                                RegisterPeakShift();
                                            }

                                            SetSettings(Constants.isPeakShiftEnabled, false.ToString().ToLower());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from any step are logged and not rethrown.
                FileLogger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Unregisters the peak-shift task before registering the ICS task, so the two are not
        /// registered together by this path.
        /// </summary>
        internal virtual void RegisterICS()
        {
            CommonViewModel.UnRegisterBackgroundPeakShiftTask();
            CommonViewModel.RegisterICSTask();
        }

        /// <summary>
        /// Mirror of RegisterICS: the ICS task is removed before the peak-shift task is registered.
        /// </summary>
        internal virtual void RegisterPeakShift()
        {
            CommonViewModel.UnRegisterBackgroundICS();
            CommonViewModel.RegisterPeakShiftTask();
        }
    }

}
