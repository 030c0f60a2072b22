/*
 * A view model that exposes battery readings for data binding: charge percentage, design and
 * full-charge capacity, temperature, serial number, cycle count, health status and charge-control
 * mode. The charge percentage comes from the Windows aggregate battery report. Each ReportUpdated
 * raises a static event, and the refresh then runs on the main view dispatcher. Detailed
 * information comes from PowerAccesser by one of two paths chosen by IsFusionAccess: a Fusion path
 * that reads typed BatteryProperties, or a CASL path that reads a dynamic payload and builds the
 * result on the dispatcher. The charge mode first checks for a peak-shift schedule from the app
 * service and then matches the stored control string.
 */
#pragma warning disable CS0114 // Member hides inherited member; missing override keyword
using IXVEVO.PowerManagerClientLibrary.CASLAccess;
using IXVEVO.PowerManagerClientLibrary.Helpers;
using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl;
using IXVEVO.PowerManagerClientLibrary.Model;
using System;
using Windows.ApplicationModel.Core;
using Windows.Devices.Power;
using Windows.Storage;
using Windows.UI.Core;

namespace IXVEVO.PowerManagerClientLibrary.ViewModel
{
    /// <summary>
    /// Every setter below stores the value and raises OnPropertyChanged with the property's name,
    /// even when the value is unchanged, so each assignment refreshes bound views.
    /// </summary>
    public class BatteryStatusViewModel : CommonViewModel
    {
        #region Private Properties
        private int remainingBatteryPercentage;
        private string temperature;
        private PowerConstants.BatteryChargeControlMode currentBatteryMode;
        private string designCapacity;
        private string fullChargeCapacity;
        private string serialNumber;
        private string cycleCount;
        private Windows.UI.ViewManagement.AccessibilitySettings
            _accessibilitySettings;
        /// <summary>
        /// Parsed Fusion reply to the peak-shift query; GetPowerValue fills it and copies its
        /// Output.Data into currentDataForPeakShift.
        /// </summary>
        private GetPeakShiftTimesOutput GetPeakValue { get; set; }
        /// <summary>
        /// Parsed CASL reply to the same query, used instead of GetPeakValue when IsFusionAccess is
        /// false.
        /// </summary>
        private GetPeakShiftTimesOutputCasl GetPeakValueCasl { get; set; }
        /// <summary>
        /// Raw health code, copied from PowerAccesser only by UpdateStatusWithFusion; -1 means no
        /// code has been read yet, which GetBatteryHealthStatusDetails reports as Unknown.
        /// </summary>
        internal int healthStatus = -1;
        #endregion

        #region Properties
        /// <summary>
        /// Schedule from the last successful GetPowerValue parse; while it is null,
        /// IsCurrentDataForPeakShiftSet returns false.
        /// </summary>
        internal virtual Data currentDataForPeakShift { get; set; }
        internal override PowerAccesser powerAccesser { get; set; }

        public virtual PowerConstants.BatteryChargeControlMode
            CurrentBatteryMode
        {
            get { return currentBatteryMode; }
            set
            {
                currentBatteryMode = value;
                OnPropertyChanged("CurrentBatteryMode");
            }
        }
        public virtual string DesignCapacity
        {
            get { return designCapacity; }
            set
            {
                designCapacity = value;
                OnPropertyChanged("DesignCapacity");
            }
        }
        public virtual string FullChargeCapacity
        {
            get { return fullChargeCapacity; }
            set
            {
                fullChargeCapacity = value;
                OnPropertyChanged("FullChargeCapacity");
            }
        }
        public virtual string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }
        public string CycleCount
        {
            get { return cycleCount; }
            set
            {
                cycleCount = value;
                OnPropertyChanged("CycleCount");
            }
        }
        public int RemainingBatteryPercentage
        {
            get { return remainingBatteryPercentage; }
            set
            {
                remainingBatteryPercentage = value;
                OnPropertyChanged("RemainingBatteryPercentage");
            }
        }
        public virtual string Temperature
        {
            get { return temperature; }
            set
            {
                temperature = value;
                OnPropertyChanged("Temperature");
            }
        }

        #endregion

        #region Constructor
        public BatteryStatusViewModel()
        {
            _accessibilitySettings =

                new Windows.UI.ViewManagement.AccessibilitySettings();
            powerAccesser = new PowerAccesser();
            // Setting -1 on the accessor as well as on the field means a Fusion read that leaves
            // the accessor's value untouched still maps to Unknown.
            powerAccesser.BatteryHealthStatus = -1;
            // Every aggregate report update raises the static BatteryPercentageChanged, and the
            // handler subscribed next sends a refresh to the dispatcher.
            Battery.AggregateBattery.ReportUpdated += OnBatteryPercentageChanged;
            BatteryPercentageChanged +=
                BatteryStatusViewModel_BatteryPercentageChanged;
            // Reads the current report at once, so RemainingBatteryPercentage has a value before
            // any update event arrives.
            RequestRemainingBatteryReport();
        }
        #endregion

        #region Get Battery Info
        /// <summary>
        /// Gets Battery Information
        /// </summary>
        public async System.Threading.Tasks.Task<BatteryDetails> GetBatteryInfo()
        {
            // Any exception from the read is logged and turned into null, so callers must handle a
            // null result.
            try
            {
                return IsFusionAccess ? await GetBatteryInformation() :
                                await GetBatteryInformation();
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                return null;
            }
        }
        #endregion

        #region Get Battery Charge Mode
        /// <summary>
        /// Get Battery Charge Mode
        /// </summary>
        public async System.Threading.Tasks.Task<PowerConstants.BatteryChargeControlMode> GetCurrentBatteryModeSelection()
        {
            // Must be awaited first, because it fills BatteryControlValue and
            // BatteryControlValueCASL; one of them is then matched to a mode.
            await powerAccesser.GetBatteryChargeControlDetails();
            return IsFusionAccess ?
                await UpdateCurrentBatteryMode(powerAccesser.BatteryControlValue) :
                await UpdateCurrentBatteryMode(powerAccesser.BatteryControlValueCASL);
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Get Remaining Battery Percentage
        /// </summary>
        public int GetRemainingBatteryPercentage()
        {
            // Takes a fresh report before storing, so the roaming setting and the return value
            // hold the latest reading; if the report lacks either capacity, the previous
            // percentage is stored again.
            RequestRemainingBatteryReport();
            ApplicationData.Current.RoamingSettings.Values["BatteryPercent"] =
                (remainingBatteryPercentage);
            return RemainingBatteryPercentage;
        }
        /// <summary>
        /// Gets health status details based on IXVEVO BIOS code
        /// </summary>
        /// <returns>Battery health status</returns>
        public PowerConstants.BatteryHealthStatus GetBatteryHealthStatusDetails()
        {
            // Starting at Unknown means any code not listed in the switch, including the initial
            // -1, yields Unknown.
            PowerConstants.BatteryHealthStatus batteryHealthStatus =
                PowerConstants.BatteryHealthStatus.Unknown;
            try
            {
                // Codes fall into groups: 0-4 Normal, 32-36 Calibrate, 48-52 Weak, 64-73 Replace,
                // 96 No_Battery and 112-116 Very_Weak. For example, a healthStatus of 50 gives
                // Weak.
                switch (healthStatus)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        batteryHealthStatus = PowerConstants.BatteryHealthStatus.Normal;
                        break;
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                        batteryHealthStatus =
                            PowerConstants.BatteryHealthStatus.Calibrate;
                        break;
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                        batteryHealthStatus =
                            PowerConstants.BatteryHealthStatus.Weak;
                        break;
                    case 64:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                        batteryHealthStatus =
                            PowerConstants.BatteryHealthStatus.Replace;
                        break;
                    case 96:
                        batteryHealthStatus =
                            PowerConstants.BatteryHealthStatus.No_Battery;
                        break;
                    case 112:
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                        batteryHealthStatus =
                            PowerConstants.BatteryHealthStatus.Very_Weak;
                        break;
                    // These codes map to Unknown explicitly, which gives the same result as a code
                    // that is not listed.
                    case 144:
                    case 145:
                    case 146:
                    case 147:
                    case 149:
                        batteryHealthStatus =
                            PowerConstants.BatteryHealthStatus.Unknown;
                        break;
                }
                return batteryHealthStatus;
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                return PowerConstants.BatteryHealthStatus.Unknown;
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Gets the details of the battery from bridge module
        /// </summary>
        /// <returns> details of the battery</returns>
        internal virtual async System.Threading.Tasks.Task<BatteryDetails>
            GetBatteryInformation()
        {
            // Stays null when the CASL payload has no Data, so callers get null both on failure
            // and on an empty reply.
            BatteryDetails res = null;
            if (IsFusionAccess)
            {
                res = await UpdateStatusWithFusion();
            }
            else
            {
                dynamic batteryDetails = null;
                try
                {
                    // This call fills GetBatteryInfoValueCasl. Output.Data is typed dynamic, so
                    // the member names below are resolved at run time, and a missing member throws
                    // inside the callback.
                    await powerAccesser.GetBatteryInfoValue();
                    batteryDetails =
                        powerAccesser.GetBatteryInfoValueCasl.Output.Data;
                    // The result is built on the main view dispatcher. res is assigned inside the
                    // callback and read after the await completes. An error inside the callback
                    // would not reach the catch below, so the callback catches it and gives null.
                    await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                     {
                         try
                         {
                         if (batteryDetails != null)
                         {
                             res = new BatteryDetails();
                             decimal designCapacityValue =
                                 Convert.ToDecimal(
                                     batteryDetails.DesignCapacity);
                             decimal designVoltage =
                                 Convert.ToDecimal(
                                     batteryDetails.DesignVoltage);
                             // Capacity times voltage, divided by one million and truncated: 4000
                             // and 11550 give 46,200,000 / 1,000,000 = 46.2, shown as "46 WHr".
                             res.DesignCapacity =
                             Convert.ToString(
                                 decimal.Truncate(
                                 designCapacityValue * designVoltage
                             / 1000000)) + " WHr";
                             decimal lastFullChargeCapacity =
                                 Convert.ToDecimal(
                                     batteryDetails.LastFullChargeCapacity);
                             // Last full charge as a rounded percentage of design capacity,
                             // clamped to 0-100: 3600 of 4000 gives "90%". Decimal Math.Round
                             // sends halves to the even neighbour, so 92.5 gives 92. A design
                             // capacity of 0 throws on decimal division, and the callback's catch
                             // sets res to null.
                             decimal fccapDecimalValue = Math.Round(
                                           lastFullChargeCapacity /
                                           designCapacityValue * 100);
                             if (fccapDecimalValue > 100)
                                 fccapDecimalValue = 100;
                             else if (fccapDecimalValue < 0)
                                 fccapDecimalValue = 0;
                             res.FullChargeCapacity = (fccapDecimalValue).ToString() + "%";
                             double temperature = Convert.ToDouble(batteryDetails.Temperature);
                             // The Celsius text appends ".0" to the number's own text, and
                             // Fahrenheit is value × 9 / 5 + 32: a reading of 30 gives "86°F
                             // (30.0°C)".
                             string temperatureInCelcius = "(" + temperature.ToString() + ".0" + "°C)";
                             double temperatureToFahren = ((temperature * 9 / 5) + 32);
                             string temperatureInFahen = (temperatureToFahren).ToString() + "°F";
                             res.Temperature =
                             temperatureInFahen + " " + temperatureInCelcius;
                             res.SerialNumber =
                             batteryDetails.SerialNumber;
                             // Copied from the payload as it is, whereas the Fusion path shows
                             // "count/design count".
                             res.CycleCount = batteryDetails.CycleCount;
                         }
                         }
                         catch (Exception ex)
                         {
                             FileLogger.LogError(ex.Message);
                             res = null;
                         }
                     });
                }
                catch (Exception ex)
                {
                    FileLogger.LogError(ex.Message);
                    return null;
                }
            }
            return res;
        }
        /// <summary>
        /// Updates IDL CASL data 
        /// </summary>
        internal virtual async System.Threading.Tasks.Task<BatteryDetails>
            UpdateStatusWithFusion()
        {
            try
            {
                // Must run before the copy: the test-result call sets BatteryHealthStatus, which
                // GetBatteryHealthStatusDetails later reads through healthStatus.
                await powerAccesser.GetBatteryTestResult();
                healthStatus = powerAccesser.BatteryHealthStatus;
                return FusionDataFill();
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Gets IDL CASL data 
        /// </summary>
        internal virtual BatteryDetails FusionDataFill()
        {
            var res = new BatteryDetails();
            try
            {
                // Both capacities are scaled by the design voltage and truncated to whole numbers
                // before the comparison, so the percentage below comes from whole values: 46 and
                // 41 give round(89.13) = 89.
                decimal designCapacity = decimal.Truncate((decimal)(powerAccesser.BatteryProperties.DesignCapacity *
                    powerAccesser.BatteryProperties.DesignVoltage / 1000000));
                decimal fccapDecimalValue = decimal.Truncate((decimal)(powerAccesser.BatteryProperties.FullChargeCapacity *
                    powerAccesser.BatteryProperties.DesignVoltage / 1000000));
                res.DesignCapacity = designCapacity + " WHr";
                res.FullChargeCapacity = fccapDecimalValue + " WHr";
                if (designCapacity < fccapDecimalValue)
                    res.FullChargeCapacity = res.DesignCapacity;
                // If the design capacity truncates to 0, this decimal division throws
                // DivideByZeroException and the catch returns null.
                var per = Math.Round((double)(fccapDecimalValue / designCapacity) * 100);
                if (per > 100)
                    per = 100;
                else if (per < 0)
                    per = 0;
                // This percentage replaces the WHr text assigned above, so FullChargeCapacity
                // reaches callers as a percentage, as it does on the CASL path.
                res.FullChargeCapacity = (per).ToString() + "%";
                double temperature = powerAccesser.BatteryProperties.Temperature;
                // Uses the same Celsius and Fahrenheit text format as the CASL path.
                string temperatureInCelcius = "(" + temperature.ToString() + ".0" + "°C)";
                double temperatureToFahren = ((temperature * 9 / 5) + 32);
                string temperatureInFahen = (temperatureToFahren).ToString() + "°F";
                res.Temperature = temperatureInFahen + " " + temperatureInCelcius;
                res.SerialNumber = powerAccesser.BatteryProperties.SerialNumber;
                // Current cycles over design cycles, for example "120/1000".
                res.CycleCount = powerAccesser.BatteryProperties.CycleCount.ToString() +
                    "/" + powerAccesser.BatteryVariables.DesignCycleCount.ToString();
                return res;
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                return null;
            }
        }
        #endregion

        #region Peak Shift Time
        internal virtual async System.Threading.Tasks.Task
            GetPowerValue()
        {
            try
            {
                // Gets the peak-shift schedule from the app service as an XML string.
                string _data =
                    await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.PeakShift");
                // Parsing happens only when IsValidationFailure is NoError or MIKEnabled;
                // otherwise currentDataForPeakShift keeps its previous value.
                if (IsValidationFailure == PowerManagerErrors.NoError ||
                    IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    // The two branches deserialize into different output types, but each provides
                    // the Output.Data that is stored in currentDataForPeakShift.
                    if (IsFusionAccess)
                    {
                        GetPeakValue =
                            XmlHelper.DeserializeFromXmlString
                            <GetPeakShiftTimesOutput>(_data);
                        currentDataForPeakShift = GetPeakValue.Output.Data;
                    }
                    else
                    {
                        GetPeakValueCasl =
                            XmlHelper.DeserializeFromXmlString
                            <GetPeakShiftTimesOutputCasl>(_data);
                        currentDataForPeakShift = GetPeakValueCasl.Output.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as an XML parse error or a null Output, is recorded as
                // XMLSerializationError and logged rather than thrown.
                IsValidationFailure = PowerManagerErrors.XMLSerializationError;
                FileLogger.LogError(ex.Message);
            }
        }
        internal virtual async
            System.Threading.Tasks.Task<bool> CheckIfPeakShiftIsSet()
        {
            // GetPowerValue catches its own exceptions, so the continuation always runs
            // IsCurrentDataForPeakShiftSet. It is scheduled on the caller's synchronization
            // context, and FromCurrentSynchronizationContext throws when the calling thread has
            // none.
            return await GetPowerValue().ContinueWith(
                task => IsCurrentDataForPeakShiftSet(),
                System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }
        internal virtual bool IsCurrentDataForPeakShiftSet()
        {
            // A schedule counts as set when any day has a non-null start or stop; no data, or all
            // fourteen values null, gives false.
            if (currentDataForPeakShift != null)
            {
                if (currentDataForPeakShift.Monday.Timespan.Start != null ||
                    currentDataForPeakShift.Monday.Timespan.Stop != null ||
                    currentDataForPeakShift.Tuesday.Timespan.Start != null ||
                    currentDataForPeakShift.Tuesday.Timespan.Stop != null ||
                    currentDataForPeakShift.Wednesday.Timespan.Start != null ||
                    currentDataForPeakShift.Wednesday.Timespan.Stop != null ||
                    currentDataForPeakShift.Thursday.Timespan.Start != null ||
                    currentDataForPeakShift.Thursday.Timespan.Stop != null ||
                    currentDataForPeakShift.Friday.Timespan.Start != null ||
                    currentDataForPeakShift.Friday.Timespan.Stop != null ||
                    currentDataForPeakShift.Saturday.Timespan.Start != null ||
                    currentDataForPeakShift.Saturday.Timespan.Stop != null ||
                    currentDataForPeakShift.Sunday.Timespan.Start != null ||
                    currentDataForPeakShift.Sunday.Timespan.Stop != null)
                    return true;
            }
            return false;
        }
        #endregion

        #region IDL Post Launch 3.0
        internal virtual async System.Threading.Tasks.Task<PowerConstants.BatteryChargeControlMode> UpdateCurrentBatteryMode(string data)
        {
            PowerConstants.BatteryChargeControlMode mode =
                PowerConstants.BatteryChargeControlMode.Unknown;
            // An existing peak-shift schedule takes precedence, so data is ignored whenever any
            // schedule time exists.
            if (await CheckIfPeakShiftIsSet())
                mode =
                    PowerConstants.BatteryChargeControlMode.Set_Your_Batter_Schedule;
            else
            {
                // Matching is exact and case-sensitive; a value that matches none of these strings
                // leaves the mode Unknown.
                if (data == "Let IXVEVO manage my battery charging" ||
                    data == "Let IXVEVO Manage My Battery Health" ||
                     data == "Let IXVEVO Manage My Battery Health")
                    mode =
                    PowerConstants.BatteryChargeControlMode.Let_HP_Manage_My_Battery;
                if (data == "Maximize my battery health" ||
                    data == "Maximize Battery Health" ||
                    data == "Maximize Battery Health Management")
                    mode =
                    PowerConstants.BatteryChargeControlMode.Maximize_My_Battery_Health;
                if (data == "Minimize Battery Health Management" ||
                    data == "Minimize Battery Health Management" ||
                    data == "Minimize Battery Health Management")
                    mode =
                    PowerConstants.BatteryChargeControlMode.Minimize_My_Battery_Health_Management;

            }
            return mode;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs the refresh on the main view dispatcher, because it sets
        /// RemainingBatteryPercentage, which notifies bound UI. Being async void, it cannot be
        /// awaited by its caller.
        /// </summary>
        private async void RemainingBattery_ReportUpdated(
            Battery sender, object args)
        {
            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, ()
                        =>
            {
                RequestRemainingBatteryReport();
            });
        }
        private void RequestRemainingBatteryReport()
        {
            BatteryReport aggregatereport =
                Battery.AggregateBattery.GetReport();
            UpdateBatteryStatusUI(aggregatereport);
        }
        /// <summary>
        /// Percentage is remaining capacity over full-charge capacity, rounded and clamped to
        /// 0-100: 30,000 of 50,000 mWh gives 60. If either capacity has no value, the property is
        /// left unchanged.
        /// </summary>
        private void UpdateBatteryStatusUI(BatteryReport report)
        {
            if (report.FullChargeCapacityInMilliwattHours.HasValue)
            {
                if (report.RemainingCapacityInMilliwattHours.HasValue)
                {
                    // Despite its name, this holds the full-charge capacity from the report, not
                    // the design capacity.
                    double designedCapacity =
                        Convert.ToDouble(
                            report.FullChargeCapacityInMilliwattHours);
                    double percentage = Math.Round(
                        Convert.ToDouble(
                            report.RemainingCapacityInMilliwattHours)
                        / designedCapacity * 100);
                    if (percentage > 100)
                        percentage = 100;
                    else if (percentage < 0)
                        percentage = 0;
                    RemainingBatteryPercentage =
                        Convert.ToInt32(percentage);
                }
            }
        }
        #endregion

        #region Battery Percentage
        /// <summary>
        /// Static, so one raise runs the handler of every instance that subscribed in its
        /// constructor, and each of those refreshes its own percentage.
        /// </summary>
        public static event EventHandler BatteryPercentageChanged;

        private void OnBatteryPercentageChanged(Battery sender, object args)
        {
            // Raised with this instance as the sender; the subscribed handler does not use it.
            BatteryPercentageChanged?.Invoke(this, EventArgs.Empty);
        }
        private void BatteryStatusViewModel_BatteryPercentageChanged(
            object sender, EventArgs e)
        {
            // Passes null as the Battery sender; the refresh reads the aggregate battery itself
            // and ignores both arguments.
            RemainingBattery_ReportUpdated(null, e);
        }

        #endregion
    }
}
