/*
 * Backs a battery schedule screen. It reads per-weekday peak shift windows and a battery charge
 * threshold through either a Fusion accessor or a CASL accessor, chosen by
 * CommonViewModel.IsFusionAccess. It shows them as a list of SelectedPeak entries sorted Sunday to
 * Saturday, plus a slider, and writes edits back. Loading goes through
 * GetCurrentPeakShiftAndThresholdValues, which fills peakdays and then reads the threshold and the
 * peak data. SetProperites and SetPeakList turn the reflected day-named properties of the Data
 * object into list entries, and SetProperites also keeps per-day records in local settings on the
 * CASL path. Applying copies the list into currentData, validates it, and starts the peak and
 * threshold writes without awaiting them.
 */
namespace IXVEVO.PowerManagerClientLibrary.ViewModel
{
    using Hp.Bridge.Client.SDKs.CaslSDK.Commands;
    using Microsoft.Toolkit.Uwp.Notifications;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using Windows.ApplicationModel.AppService;
    using Windows.Foundation.Collections;
    using Windows.Storage;

    using IXVEVO.Analytics.Emitters;
    using IXVEVO.PowerManagerClientLibrary.AnalyticsDataClasses;
    using IXVEVO.PowerManagerClientLibrary.CASLAccess;
    using IXVEVO.PowerManagerClientLibrary.Helpers;
    using IXVEVO.PowerManagerClientLibrary.Model;
    using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl;
    using PowerControl = IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl;

    /// <summary>
    /// SetBatteryscheduleViewModel is used to set powermanager properties and the threshold
    /// </summary>
    public class SetBatteryScheduleViewModel : PowerProperties
    {
        /// <summary>
        /// Day names are matched as plain strings against the property names of the Data object,
        /// against DayOfWeek.ToString() and against Peakday.Name, so each constant must spell a day
        /// exactly as those do.
        /// </summary>
        private const string _sunday = "Sunday";
        private const string _monday = "Monday";
        private const string _tuesday = "Tuesday";
        private const string _wednesday = "Wednesday";
        private const string _thursday = "Thursday";
        private const string _friday = "Friday";
        private const string _saturday = "Saturday";
        private const string fontweightThin = "Thin";
        private const string fontweightNormal = "Normal";
        /// <summary>
        /// Suffixes appended to the half-hour labels that AddTimesCollection builds, for example
        /// "1:30 PM".
        /// </summary>
        private static string amConstant = "AM";
        private static string pmConstant = "PM";
        private int valuecompleted;
        /// <summary>
        /// Becomes true in SetProperites only when some day has both a start and a stop and also
        /// matches an entry in peakdays. It feeds OnPeakStatusChanged and the AppState analytics
        /// event.
        /// </summary>
        private bool isPeakEnabled = false;
        /// <summary>
        /// Holds the colon-free start and end times (for example "17:00" kept as "1700") while
        /// SetAnalyticsData walks the days. They are used for the single AllDays event and are
        /// nulled inside the same Success block.
        /// </summary>
        private string allDaysStartTime;
        private string allDaysEndTime;

        /// <summary>
        /// Per-day record kept in local settings under the day's name, with the keys starttime,
        /// endtime, startnotified and endnotified. SetProperites reloads it for each day in turn,
        /// so its content always belongs to the day currently being processed.
        /// </summary>
        private ApplicationDataCompositeValue compositePeakValues;
        /// <summary>
        /// Current time of day, cut to whole minutes and on today's date. It is taken once per
        /// SetProperites call, so every day is compared against the same instant.
        /// </summary>
        private DateTime timeNow;

        /// <summary>
        /// event for valueSetCompleted
        /// </summary>
        private static event EventHandler ValueSetCompleted;

        /// <summary>
        /// event for PeakStatusChanged
        /// </summary>
        internal static event EventHandler<PeakStatusEventArgs> PeakStatusChanged;

        /// <summary>
        /// Gets or sets power control object
        /// </summary>
        private static Hp.Bridge.Client.SDKs.CaslSDK.Commands.PowerControl fusionPowerInstance { get; set; }
        /// <summary>
        /// Gets or sets Peak Shift and Charge Threshold Data
        /// </summary>
        internal virtual PowerControl.Data currentData { get; set; }

        /// <summary>
        /// Gets or sets Threshold accessor
        /// </summary>
        internal virtual ThresholdAccessor thresholdAccessor { get; set; }
        /// <summary>
        /// Holds both the Fusion and the CASL get results as well as the set request.
        /// SetPowerValuesObject picks one of the two get outputs according to
        /// CommonViewModel.IsFusionAccess.
        /// </summary>
        internal override PowerAccesser powerAccesser { get; set; }
        private ValidationAccesser validationAccesser { get; set; }
        /// <summary>
        /// Points at the same LocalSettings container as localSettings. It stores the per-day
        /// records and the ForcePeakEnd and ForceRemovePeakSchedule flags, and it supplies
        /// UniqueEventId for analytics events.
        /// </summary>
        private ApplicationDataContainer appSettings { get; set; }
        /// <summary>
        /// Gets or sets Analytics result values
        /// </summary>
        internal static AnalyticsResult IsAnalyticsResult { get; set; }

        /// <summary>
        /// Gets or sets  Selected Peak daty object
        /// </summary>
        private ObservableCollection<SelectedPeak> selectedPeakList;

        /// <summary>
        /// Gets or sets Selected Peak Day
        /// </summary>
        public virtual ObservableCollection<SelectedPeak> SelectedPeakList
        {
            get
            {
                return this.selectedPeakList;
            }

            set
            {
                this.selectedPeakList = value;
                // Assigning a new collection raises the change notification for the list property
                // itself. SetProperites, SetPeakList and the seven-day default builder all assign
                // a freshly built or sorted collection through this setter.
                this.OnPropertyChanged("SelectedPeakList");
            }
        }

        /// <summary>
        /// Gets or sets Threshold SliderValue
        /// </summary>
        public int ThresholdSliderValue
        {
            get
            {
                return this.thresholdSliderValue;
            }

            set
            {
                // Out-of-range input is clamped before any rounding, so 7 becomes 15 and 120
                // becomes 99. Values inside the range that are not multiples of 5 are rounded to
                // the nearest 5, but not above 99: 17 becomes 15, 18 becomes 20, 43 becomes 45,
                // 98 becomes 99.
                if (value < 15)
                {
                    this.thresholdSliderValue = 15;
                }
                else if (value > 99)
                {
                    this.thresholdSliderValue = 99;
                }
                else if (value % 5 != 0)
                {
                    this.thresholdSliderValue = Math.Min(this.GetMod5ThresholdValue(value), 99);
                }
                else
                {
                    this.thresholdSliderValue = value;
                }

                // The stored value is shown as a whole percentage in the current culture: 45
                // becomes 0.45, which formats as 45% or 45 % depending on the culture's percent
                // pattern.
                this.ThresholdTextValue = (Convert.ToInt32(this.thresholdSliderValue) / 100.0).ToString("P0", CultureInfo.CurrentCulture);
                this.OnPropertyChanged("ThresholdSliderValue");
            }
        }

        /// <summary>
        /// Same LocalSettings container as appSettings. Here it is read only for the
        /// "IsPeakenabled" entry that OnPeakStatusChanged compares against.
        /// </summary>
        private ApplicationDataContainer localSettings { get; set; } = ApplicationData.Current.LocalSettings;

        /// <summary>
        /// Gets or sets a value indicating whether Threshold is set or not
        /// </summary>
        private bool isThresholSet = true;
        /// <summary>
        /// Starts at the slider's floor of 15, so ThresholdSliderValue reads 15 before any device
        /// value has been loaded.
        /// </summary>
        private int thresholdSliderValue = 15;
        private string hrs = "hrs";
        /// <summary>
        /// Last threshold taken from or written to the device, after the slider's rounding.
        /// SetBatteryThreshold writes only when the slider differs from it. It starts at 0, so the
        /// first out-of-range reset in UpdateBatteryThreshold always produces a write.
        /// </summary>
        internal int caslThresholdValue;

        /// <summary>
        /// Gets or sets the peak days.
        /// </summary>
        /// <value>The peak days.</value>
        internal virtual List<Peakday> peakdays { get; set; } = new List<Peakday>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SetBatteryScheduleViewModel" /> class.
        /// </summary>
        public SetBatteryScheduleViewModel()
        {
            // Sets the default propeties for SelectedPeak Collections list.
            this.SetDefaultValuesForSelectedPeakList();

            // Sets the peak week day selctions is activated.
            SelectedPeak.InputSelected += new EventHandler<ValidationEventArgs>(this.SetApply);

            // Sets the Apply Cancel button status for un/enAbled
            IsApplyCancelEnabled = IsUnManagedVisibility;

            // Create a new instance of PowerAccesser object
            this.powerAccesser = new PowerAccesser();

            // Create a new instance of ThresholdAccessor object
            this.thresholdAccessor = new ThresholdAccessor();

            // Create a new instance of ValidationAccesser object
            this.validationAccesser = new ValidationAccesser();

            // Sets the start and end times based on schedule disabled state
            this.StartTime = TimeSpan.Parse("17:00");
            // Apply and Restore briefly set other values and then return StartTime and EndTime to
            // this same 17:00 to 20:00 pair.
            this.EndTime = TimeSpan.Parse("20:00");

            // Creates container for setting properties.
            appSettings = ApplicationData.Current.LocalSettings;
            // Create a new instance of Power Control object
            fusionPowerInstance = new Hp.Bridge.Client.SDKs.CaslSDK.Commands.PowerControl();
        }

        /// <summary>
        /// This method will allow to update apply button state,when peak day selection changed
        /// </summary>
        /// <param name="sender">The object which raises an event</param>
        /// <param name="val">the Validation status of Peak Shift data entry</param>
        private void SetApply(object sender, ValidationEventArgs val)
        {
            // Apply and Cancel stay enabled only while IsUnManagedVisibility holds and the most
            // recent input event was valid. The handler hangs off the static
            // SelectedPeak.InputSelected event, so it receives input from every SelectedPeak
            // instance, and each new view model adds one more subscriber.
            this.IsApplyCancelEnabled = IsUnManagedVisibility && val.IsValidInput;
        }

        /// <summary>
        /// SetAnalyticsData collects and sends the peak shift and charge threshold analytics events
        /// </summary>
        /// <param name="currentValue">The current collection of properties</param>
        private void SetAnalyticsData(PowerControl.Data currentValue)
        {
            // Collects analytics in a fixed order: peak-window events for the days, then AppState,
            // then ChargingThresh, then one SendEvents call. Collects inside the day loop, and the
            // block after it, start only while IsAnalyticsResult is Success. Apply calls
            // ConsentPermissionCheck first, and that call sets IsAnalyticsResult from registering
            // PeakShiftTempDataClasses.
            try
            {
                if (currentValue != null)
                {
                    // The Data object's properties are treated as days. Each property name is
                    // looked up in SelectedPeakList by PeakDay, so only names that match a day
                    // string produce events.
                    var properties = currentValue.GetType().GetProperties();
                    PeakShiftTempDataClasses peakShiftData = new PeakShiftTempDataClasses();
                    foreach (var pi in properties)
                    {
                        var value = this.SelectedPeakList.FirstOrDefault(i => i.PeakDay == pi.Name);
                        var Allvalue = pi.GetValue(currentValue, null);
                        // These two flags are true when every list entry shares the first entry's
                        // start string (respectively end string), with nulls counting as equal.
                        // Together they decide between per-day events and one AllDays event.
                        var TotalStartvalue = SelectedPeakList.All(x => x.PeakStartTime == this.SelectedPeakList.First().PeakStartTime);
                        var TotalEndvalue = SelectedPeakList.All(x => x.PeakEndTime == this.SelectedPeakList.First().PeakEndTime);
                        // Days without both times produce no PeakWindow event. IndexOf finds only
                        // the first colon, and Remove drops just that one character.
                        if (value != null && value.PeakStartTime != null && value.PeakEndTime != null)
                        {
                            int peakStartIndex = value.PeakStartTime.IndexOf(":");
                            int peakEndindex = value.PeakEndTime.IndexOf(":");
                            if (IsAnalyticsResult == AnalyticsResult.Success)
                            {
                                // Per-day events are collected unless the list has exactly seven
                                // entries that all share one start and one end. For example, seven
                                // days all at 17:00–20:00 take the else branch and later yield a
                                // single AllDays event with 1700 and 2000. If Monday ends at 21:00
                                // instead, TotalEndvalue is false and each day with times gets its
                                // own event.
                                if (
                                    (SelectedPeakList.Count == 7 && !TotalStartvalue) ||
                                    (!TotalEndvalue || SelectedPeakList.Count != 7))
                                {
                                    peakShiftData.DateTime = DateTime.Now;
                                    peakShiftData.EventId = appSettings.Values["UniqueEventId"].ToString();
                                    peakShiftData.EventCategory = "Status";
                                    peakShiftData.EventType = "Config";
                                    peakShiftData.EventName = "PeakWindow";
                                    peakShiftData.EventPar1 = value.PeakDay;
                                    // A start of "17:30" is sent as "1730".
                                    peakShiftData.EventPar2 = value.PeakStartTime.Remove(peakStartIndex, 1);
                                    peakShiftData.EventPar3 = value.PeakEndTime.Remove(peakEndindex, 1);
                                    IsAnalyticsResult = CommonViewModel.IsAnalyticSession.CollectEvent(peakShiftData);
                                    FileLogger.LogInfo("First IXVEVO Power Manager Client Library Collect CPUTEMP Event result: " + $"{IsAnalyticsResult}");
                                }
                                else
                                {
                                    // Every day with times lands here with the same values, so the
                                    // last assignment equals the first. The event itself is
                                    // collected only once, after the loop.
                                    this.allDaysStartTime = value.PeakStartTime.Remove(peakStartIndex, 1);
                                    this.allDaysEndTime = value.PeakEndTime.Remove(peakEndindex, 1);
                                }
                            }
                        }
                    }
                    if (IsAnalyticsResult == AnalyticsResult.Success)
                    {
                        // Non-null only if the all-days branch ran; both fields are nulled just
                        // below, within this same Success block.
                        if (this.allDaysStartTime != null && this.allDaysEndTime != null)
                        {
                            peakShiftData.DateTime = DateTime.Now;
                            peakShiftData.EventId = appSettings.Values["UniqueEventId"].ToString();
                            peakShiftData.EventCategory = "Status";
                            peakShiftData.EventType = "Config";
                            peakShiftData.EventName = "PeakWindow";
                            peakShiftData.EventPar1 = "AllDays";
                            peakShiftData.EventPar2 = this.allDaysStartTime;
                            peakShiftData.EventPar3 = this.allDaysEndTime;
                            IsAnalyticsResult = CommonViewModel.IsAnalyticSession.CollectEvent(peakShiftData);
                            FileLogger.LogInfo("First IXVEVO Power Manager Collect CPUTEMP Event result: " + $"{IsAnalyticsResult}");
                        }

                        this.allDaysStartTime = null;
                        this.allDaysEndTime = null;

                        // The AppState event reports isPeakEnabled as last set by SetProperites,
                        // not from the list just edited. EventPar2 and EventPar3 are nulled so
                        // values from the previous event on this reused object are not carried
                        // over.
                        peakShiftData.EventId = appSettings.Values["UniqueEventId"].ToString();
                        peakShiftData.DateTime = DateTime.Now;
                        peakShiftData.EventCategory = "Status";
                        peakShiftData.EventType = "Config";
                        peakShiftData.EventName = "AppState";
                        peakShiftData.EventPar1 = this.isPeakEnabled ? "Enabled" : "Disabled";
                        peakShiftData.EventPar2 = null;
                        peakShiftData.EventPar3 = null;
                        IsAnalyticsResult = CommonViewModel.IsAnalyticSession.CollectEvent(peakShiftData);
                        peakShiftData.EventId = appSettings.Values["UniqueEventId"].ToString();
                        peakShiftData.DateTime = DateTime.Now;
                        peakShiftData.EventCategory = "Status";
                        peakShiftData.EventType = "Config";
                        // EventPar1 is the fixed lower bound 15 and EventPar2 is the current
                        // slider value, for example "15" and "80".
                        peakShiftData.EventName = "ChargingThresh";
                        peakShiftData.EventPar1 = 15.ToString();
                        peakShiftData.EventPar2 = ThresholdSliderValue.ToString();
                        peakShiftData.EventPar3 = null;
                        IsAnalyticsResult = CommonViewModel.IsAnalyticSession.CollectEvent(peakShiftData);
                    }
                }

                // Runs even when currentValue was null. In that case nothing was collected in this
                // call, and the existing IsAnalyticsResult alone decides between sending and
                // logging a failure.
                if (IsAnalyticsResult == AnalyticsResult.Success)
                {
                    IsAnalyticsResult = CommonViewModel.IsAnalyticSession.SendEvents();
                    FileLogger.LogInfo($"IXVEVO Power Manager Analytics Data send success: {IsAnalyticsResult}");
                }
                else
                {
                    FileLogger.LogInfo($"IXVEVO Power Manager Analytics Data send failed : {IsAnalyticsResult}");
                }
            }

            catch (Exception ex)
            {
                // Any failure in collecting or sending is logged by its message only and is not
                // rethrown to the caller.
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// This method will Notify PeakStatus change's.
        /// </summary>
        /// <param name="isPeakEnabled">the Peak Status enabled or not</param>
        private void OnPeakStatusChanged(bool isPeakEnabled)
        {
            // Raises PeakStatusChanged only when a stored "IsPeakenabled" value exists and differs
            // from the new state. For example, a stored true and a new false raises the event with
            // IsEnabled false, while no stored entry means no event. This method never writes that
            // setting, and any exception, such as a stored value Convert.ToBoolean cannot read, is
            // swallowed.
            try
            {
                if (this.localSettings.Values.ContainsKey("IsPeakenabled"))
                {
                    if (Convert.ToBoolean(this.localSettings.Values["IsPeakenabled"]) != isPeakEnabled)
                    {
                        var e1 = new PeakStatusEventArgs();
                        e1.IsEnabled = isPeakEnabled;
                        // The event is static and raised with a null sender, so handlers cannot
                        // tell which view model raised it.
                        PeakStatusChanged?.Invoke(null, e1);
                    }
                }

                // Only the enabled case touches NoPeakSelected here; the disabled case keeps the
                // true that SetProperites set before its loop.
                if (isPeakEnabled)
                {
                    NoPeakSelected = false;
                }
            }
            catch (Exception)
            {
            }
        }

        // this method will convert the string into double for selection time
        private double ConvertToDoubleFormat(string timeInstring)
        {
            double value = 0.0;
            if (timeInstring != null)
            {
                timeInstring = timeInstring.Replace(":", ".");
                value = Convert.ToDouble(timeInstring, CultureInfo.InvariantCulture);

                return value;
            }

            return value;
        }

        /// <summary>
        /// Rounds to the nearest multiple of 5 by remainder: remainders 0 to 2 round down, and 3
        /// and 4 round up. For example, 22 gives 20, 24 gives 25 and 97 gives 95. The result can
        /// reach 100, which the ThresholdSliderValue setter caps at 99.
        /// </summary>
        private int GetMod5ThresholdValue(int c)
        {
            int mod5rem;
            int modValue = 0;
            if (c % 5 != 5)
            {
                mod5rem = c % 5;
                if (mod5rem < 3)
                {
                    modValue = c - mod5rem;
                }
                else if (mod5rem >= 3)
                {
                    modValue = c - mod5rem + 5;
                }
                else
                {
                    modValue = c;
                }
            }

            return modValue;
        }

        /// <summary>
        /// This method sets the default PeakshiftProperties
        /// </summary>
        internal virtual void SetDefaultValuesForSelectedPeakList()
        {
            // Replaces the list with seven blank entries, with Ids 1 to 7 from Sunday to Saturday,
            // the same numbering AddWeekDays uses. Each entry gets its own times collection, along
            // with the -1 selections and "--" interval that the single-day overload also uses.
            SelectedPeakList = new ObservableCollection<SelectedPeak>();
            SelectedPeakList.Add(new SelectedPeak
            {
                Id = 1,
                PeakDay = _sunday,
                AutomationStartName = "Sunday start time",
                AutomationEndName = "Sunday end time",
                PeakInterval = "--",
                HoursText = this.hrs,
                StartErrorVisibility = false,
                EndErrorVisibility = false,
                ValidationStartErrorMessage = string.Empty,
                ValidationEndErrorMessage = string.Empty,
                TimesCollection = this.AddTimesCollection(),
                SelectedStartTimeValue = -1,
                SelectedEndTimeValue = -1
            });

            SelectedPeakList.Add(new SelectedPeak
            {
                Id = 2,
                PeakDay = _monday,
                AutomationStartName = "Monday start time",
                AutomationEndName = "Monday end time",
                PeakInterval = "--",
                HoursText = this.hrs,
                StartErrorVisibility = false,
                ValidationStartErrorMessage = string.Empty,
                EndErrorVisibility = false,
                ValidationEndErrorMessage = string.Empty,
                TimesCollection = this.AddTimesCollection(),
                SelectedStartTimeValue = -1,
                SelectedEndTimeValue = -1
            });

            SelectedPeakList.Add(new SelectedPeak
            {
                Id = 3,
                PeakDay = _tuesday,
                AutomationStartName = "Tuesday start time",
                AutomationEndName = "Tuesday end time",
                PeakInterval = "--",
                HoursText = this.hrs,
                StartErrorVisibility = false,
                ValidationStartErrorMessage = string.Empty,
                EndErrorVisibility = false,
                ValidationEndErrorMessage = string.Empty,
                TimesCollection = this.AddTimesCollection(),
                SelectedStartTimeValue = -1,
                SelectedEndTimeValue = -1
            });

            SelectedPeakList.Add(new SelectedPeak
            {
                Id = 4,
                PeakDay = _wednesday,
                AutomationStartName = "Wednesday start time",
                AutomationEndName = "Wednesday end time",
                PeakInterval = "--",
                HoursText = this.hrs,
                StartErrorVisibility = false,
                ValidationStartErrorMessage = string.Empty,
                EndErrorVisibility = false,
                ValidationEndErrorMessage = string.Empty,
                TimesCollection = this.AddTimesCollection(),
                SelectedStartTimeValue = -1,
                SelectedEndTimeValue = -1
            });

            SelectedPeakList.Add(new SelectedPeak
            {
                Id = 5,
                PeakDay = _thursday,
                AutomationStartName = "Thursday start time",
                AutomationEndName = "Thursday end time",
                PeakInterval = "--",
                HoursText = this.hrs,
                StartErrorVisibility = false,
                ValidationStartErrorMessage = string.Empty,
                EndErrorVisibility = false,
                ValidationEndErrorMessage = string.Empty,
                TimesCollection = this.AddTimesCollection(),
                SelectedStartTimeValue = -1,
                SelectedEndTimeValue = -1
            });

            SelectedPeakList.Add(new SelectedPeak
            {
                Id = 6,
                PeakDay = _friday,
                AutomationStartName = "Friday start time",
                AutomationEndName = "Friday end time",
                PeakInterval = "--",
                HoursText = this.hrs,
                StartErrorVisibility = false,
                ValidationStartErrorMessage = string.Empty,
                EndErrorVisibility = false,
                ValidationEndErrorMessage = string.Empty,
                TimesCollection = this.AddTimesCollection(),
                SelectedStartTimeValue = -1,
                SelectedEndTimeValue = -1
            });

            SelectedPeakList.Add(new SelectedPeak
            {
                Id = 7,
                PeakDay = _saturday,
                AutomationStartName = "Saturday start time",
                AutomationEndName = "Saturday end time",
                PeakInterval = "--",
                HoursText = this.hrs,
                StartErrorVisibility = false,
                ValidationStartErrorMessage = string.Empty,
                EndErrorVisibility = false,
                ValidationEndErrorMessage = string.Empty,
                TimesCollection = this.AddTimesCollection(),
                SelectedStartTimeValue = -1,
                SelectedEndTimeValue = -1
            });
        }

        /// <summary>
        /// This method will get the peak shift values
        /// </summary>
        /// <returns> a task object retrun value</returns>
        internal virtual async Task GetPowerInput()
        {
            // Fetches the current peak data into powerAccesser, then builds the view from it. If
            // the fetch throws, SetPowerValuesObject is skipped, so ValueSetCompleted is not
            // raised on that path.
            try
            {
                // Get the current powermanager values.
                await this.powerAccesser.GetPowerValue();
                this.SetPowerValuesObject();
                FileLogger.LogVerbose("PeakShift Value Accessed");
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// This method will Set the values for Peak Shift Object
        /// </summary>
        internal virtual void SetPowerValuesObject()
        {
            // If access is allowed, then set the Peak values.
            if (CommonViewModel.IsValidationFailure == PowerManagerErrors.NoError || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
            {
                // MIKEnabled still loads and shows the schedule but marks the view as managed;
                // only NoError leaves IsManagedMode untouched here.
                if (CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    IsManagedMode = true;
                }

                try
                {
                    // The data comes from the Fusion get result or the CASL get result. Either
                    // way, SetProperites fills the list from it, and on the CASL path it also
                    // updates the per-day settings records.
                    if (CommonViewModel.IsFusionAccess)
                    {
                        this.currentData = this.powerAccesser.GetPeakValue.Output.Data;
                        this.SetProperites(this.currentData);
                    }
                    else if (!CommonViewModel.IsFusionAccess)
                    {
                        this.currentData = this.powerAccesser.GetPeakValueCasl.Output.Data;
                        this.SetProperites(this.currentData);
                    }

                    // Runs after SetProperites so that days with no window, which SetProperites
                    // did not add, get default entries, and every entry gets its times collection
                    // and numeric selections. It also runs when SetProperites caught an error
                    // internally.
                    this.SetPeakList();
                }
                catch (Exception ex)
                {
                    FileLogger.LogError(ex.Message);
                }
            }
            else
            {
                IsManagedMode = true;
            }

            // Raised on every path through this method, including managed mode and caught errors.
            ValueSetCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This method will set UI properties from Casl Data
        /// </summary>
        /// <param name="data">The data value of Peak shift</param>
        internal virtual void SetProperites(PowerControl.Data data)
        {
            try
            {
                // Starts from a blank state on each call: no peak enabled, NoPeakSelected true,
                // all day flags off and an empty list. Only days present in the data with both
                // times reappear.
                this.isPeakEnabled = false;
                NoPeakSelected = true;
                StringBuilder peakShiftData = new StringBuilder();
                this.ClearProperties();
                var properties = data.GetType().GetProperties();

                // fi/id the Culture is Igonre
                var culture = CultureInfo.CurrentCulture.Name;
                // timeNow is rebuilt from the current hour and minute through an "HH:mm" round
                // trip, which drops the seconds. For the fi and id cultures the parse uses the
                // current culture; for all others it uses the invariant culture.
                if (culture == "fi" || culture == "id")
                {
                    this.timeNow = DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.CurrentCulture);
                }
                else
                {
                    this.timeNow = DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture);
                }

                foreach (var pi in properties)
                {
                    // Each property value is accessed dynamically and must expose Timespan.Start
                    // and Timespan.Stop. A property without that shape throws and ends the whole
                    // call in the catch at the bottom.
                    dynamic currentTimeSpan = pi.GetValue(data, null);
                    // Loads the stored record for this day, or null when none is stored. It stays
                    // in compositePeakValues for the rest of this iteration.
                    this.compositePeakValues = (ApplicationDataCompositeValue)this.appSettings.Values[pi.Name];
                    if (currentTimeSpan.Timespan.Start != null && currentTimeSpan.Timespan.Stop != null)
                    {
                        SelectedPeak selectedPeak = new SelectedPeak
                        {
                            PeakDay = pi.Name
                        };

                        selectedPeak.PeakStartTime = currentTimeSpan.Timespan.Start;

                        selectedPeak.PeakEndTime = currentTimeSpan.Timespan.Stop;
                        // The matching peakdays entry supplies the Id. Because ClearProperties
                        // emptied the list, the lookup by Id misses unless that Id was already
                        // added in this call, so the new entry is appended. If peakdays is empty,
                        // nothing is added and isPeakEnabled stays false even though the data has
                        // a window.
                        foreach (var item in peakdays)
                        {
                            if (item.Name.Equals(pi.Name))
                            {
                                selectedPeak.Id = item.Id;
                                var objval = this.SelectedPeakList.FirstOrDefault(i => i.Id == selectedPeak.Id);
                                if (objval != null)
                                {
                                    objval.PeakStartTime = currentTimeSpan.Timespan.Start;
                                    objval.PeakEndTime = currentTimeSpan.Timespan.Stop;
                                }
                                else
                                {
                                    this.SelectedPeakList.Add(selectedPeak);
                                }

                                this.isPeakEnabled = true;
                            }
                        }

                        // On the Fusion path the day is only recorded for the log line; no per-day
                        // settings record is touched.
                        if (CommonViewModel.IsFusionAccess)
                        {
                            peakShiftData.Append(pi.Name).AppendFormat(",");
                        }
                        else if (!CommonViewModel.IsFusionAccess)
                        {
                            // Only today's record gets its notification flags reworked; other days
                            // just have their times refreshed below. The flags come from comparing
                            // the stored window (compositeStartTime and compositeEndTime) and the
                            // new window against timeNow.
                            if (DateTime.Now.DayOfWeek.ToString().Equals(pi.Name))
                            {
                                var peakStartTime = DateTime.ParseExact(currentTimeSpan.Timespan.Start, "HH:mm", CultureInfo.InvariantCulture);
                                var peakEndTime = DateTime.ParseExact(currentTimeSpan.Timespan.Stop, "HH:mm", CultureInfo.InvariantCulture);
                                if (this.compositePeakValues != null)
                                {
                                    DateTime compositeStartTime = DateTime.ParseExact((string)this.compositePeakValues["starttime"], "HH:mm", CultureInfo.InvariantCulture);
                                    DateTime compositeEndTime = DateTime.ParseExact((string)this.compositePeakValues["endtime"], "HH:mm", CultureInfo.InvariantCulture);
                                    // If the stored window contains now but the new one does not,
                                    // a running peak is forced to end and both flags are reset.
                                    // For example, a stored 17:00–20:00, a new 09:00–12:00 and a
                                    // current time of 18:00 set ForcePeakEnd.
                                    if ((compositeStartTime.CompareTo(this.timeNow) < 0 && compositeEndTime.CompareTo(this.timeNow) > 0) && !(peakStartTime.CompareTo(this.timeNow) < 0 && peakEndTime.CompareTo(this.timeNow) > 0))
                                    {
                                        this.appSettings.Values["ForcePeakEnd"] = true;
                                        this.compositePeakValues["startnotified"] = false;
                                        this.compositePeakValues["endnotified"] = false;
                                    }

                                    // A start that was already notified is reset when the new
                                    // window started before now while the stored one starts later
                                    // (for example, new 14:00 against stored 19:00 at 15:00), or
                                    // when both the new start and the stored end are already past.
                                    if (this.compositePeakValues["startnotified"] != null && (bool)this.compositePeakValues["startnotified"])
                                    {
                                        if (peakStartTime.CompareTo(this.timeNow) < 0 && compositeStartTime.CompareTo(this.timeNow) > 0)
                                        {
                                            this.compositePeakValues["startnotified"] = false;
                                            this.compositePeakValues["endnotified"] = false;
                                        }

                                        if (peakStartTime.CompareTo(this.timeNow) < 0 && compositeEndTime.CompareTo(this.timeNow) < 0)
                                        {
                                            this.compositePeakValues["startnotified"] = false;
                                            this.compositePeakValues["endnotified"] = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no stored record, a fresh one is created, and the flags
                                    // below are set from the new window alone.
                                    this.compositePeakValues = new ApplicationDataCompositeValue();
                                }

                                // The flags follow the new window relative to now. With a window
                                // of 17:00–20:00, a time of 21:00 marks both as notified, 18:00
                                // keeps any existing start flag and clears the end flag, and 10:00
                                // clears both. The comparisons are strict, so exactly 17:00 or
                                // 20:00 also clears both.
                                if (peakEndTime.CompareTo(this.timeNow) < 0)
                                {
                                    // The peak window of today is already over
                                    this.compositePeakValues["startnotified"] = true;
                                    this.compositePeakValues["endnotified"] = true;
                                }
                                else if (peakStartTime.CompareTo(this.timeNow) < 0 && peakEndTime.CompareTo(this.timeNow) > 0)
                                {
                                    // The peak window is running, so the end toast is still to come
                                    if (this.compositePeakValues["startnotified"] == null)
                                    {
                                        this.compositePeakValues["startnotified"] = false;
                                    }

                                    this.compositePeakValues["endnotified"] = false;
                                }
                                else
                                {
                                    this.compositePeakValues["startnotified"] = false;
                                    this.compositePeakValues["endnotified"] = false;
                                }
                            }

                            // Days other than today arrive here with the record loaded above, or
                            // with null. A null record is replaced by an empty one so the times
                            // can be stored.
                            if (this.compositePeakValues == null)
                            {
                                this.compositePeakValues = new ApplicationDataCompositeValue();
                            }

                            this.compositePeakValues["starttime"] = currentTimeSpan.Timespan.Start;
                            this.compositePeakValues["endtime"] = currentTimeSpan.Timespan.Stop;

                            // The record is written back under the day name only on the CASL path.
                            // It carries the new times plus any flags set above.
                            this.appSettings.Values[pi.Name] = this.compositePeakValues;
                            peakShiftData.Append(pi.Name).AppendFormat(",");
                        }
                    }
                    else if (!CommonViewModel.IsFusionAccess)
                    {
                        // This is to handle scenario where user directly turned off week day or turned off from other app when app is running and we did not get a change notification
                        // turning off peak day
                        if (DateTime.Now.DayOfWeek.ToString().Equals(pi.Name) && this.appSettings.Values[pi.Name] != null)
                        {
                            // Uses the record loaded for this day at the top of the iteration,
                            // which the guard just confirmed is stored. The start comparison here
                            // uses <=, unlike the strict < used for days with a window, so a 17:00
                            // start at exactly 17:00 counts as running.
                            string startString = (string)this.compositePeakValues["starttime"];
                            string endString = (string)this.compositePeakValues["endtime"];

                            DateTime startTime = DateTime.ParseExact(startString, "HH:mm", CultureInfo.InvariantCulture);
                            DateTime stopTime = DateTime.ParseExact(endString, "HH:mm", CultureInfo.InvariantCulture);

                            // Check if the toast is currently running or not
                            if (startTime.CompareTo(this.timeNow) <= 0 && stopTime.CompareTo(this.timeNow) > 0)
                            {
                                this.appSettings.Values["ForcePeakEnd"] = true;
                            }
                        }

                        // On the CASL path, a day without a window always loses its stored record,
                        // whether or not it is today.
                        this.appSettings.Values.Remove(pi.Name);
                    }

                    // Sorting runs after every property rather than once at the end, so the list
                    // is replaced and change-notified once per day in the data.
                    var sortedProperties = this.SelectedPeakList.OrderBy(i => i.Id);
                    this.SelectedPeakList = new ObservableCollection<SelectedPeak>(sortedProperties);
                }

                // Logs the comma-separated day names gathered above, for example "Monday,Friday,",
                // or a not-set line when no day had both times.
                if (peakShiftData.ToString().Equals(null) || peakShiftData.Length <= 0)
                {
                    FileLogger.LogInfo($"Peak shift is not set");
                }
                else
                {
                    FileLogger.LogInfo($"Peak shift set for {peakShiftData} ");
                }

                if (!CommonViewModel.IsFusionAccess)
                {
                    // Set on every CASL load regardless of which days have windows, before the
                    // background task is signalled.
                    this.appSettings.Values["ForceRemovePeakSchedule"] = true;
                }

                // Signaling background task to wake up
                BackgroundHelper.SignalBackgroundTask();

                // Peak status change
                this.OnPeakStatusChanged(this.isPeakEnabled);
            }
            catch (Exception ex)
            {
                // Errors here go to the console rather than the file log. An error raised before
                // the last lines also skips the background signal and OnPeakStatusChanged.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// This method is used to Initialize the analytics object and register
        /// </summary>
        /// <returns> a boolean value</returns>
        internal bool ConsentPermissionCheck()
        {
            // Registers the analytics data class and returns true only when consent exists and at
            // least one of the marketing, product-enhancement or support permissions is granted.
            // The registration result stays in IsAnalyticsResult, which then gates
            // SetAnalyticsData. A failed registration returns false without asking for consent.
            IsAnalyticsResult = CommonViewModel.IsAnalyticSession.RegisterDataClass(typeof(PeakShiftTempDataClasses));
            if (IsAnalyticsResult == AnalyticsResult.Success)
            {
                CommonViewModel.IsAnalyticSession.GetConsent(out Analytics.Consent.ConsentObject consentObj);
                if (consentObj != null)
                {
                    var marketingConsent = consentObj.ProcessingPermissions.Marketing;
                    var productEnhancementConsent = consentObj.ProcessingPermissions.ProductEnhancement;
                    var supportConsent = consentObj.ProcessingPermissions.Support;
                    if (marketingConsent == Analytics.Consent.ProcessingPermissions.ProcessingPermissionValue.Granted || productEnhancementConsent == Analytics.Consent.ProcessingPermissions.ProcessingPermissionValue.Granted || supportConsent == Analytics.Consent.ProcessingPermissions.ProcessingPermissionValue.Granted)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This method will clear the properties
        /// </summary>
        internal virtual void ClearProperties()
        {
            // Turns all seven day flags off and empties the current collection in place. The list
            // property is not reassigned, so bindings see a collection reset rather than a new
            // list.
            this.IsMonOn = this.IsTueOn = this.IsWedOn = this.IsThuOn = this.IsFriOn = this.IsSatOn = this.IsSunOn = false;
            this.SelectedPeakList.Clear();
        }

        /// <summary>
        /// This method will add week days and it has hardcoded week days id.
        /// </summary>
        internal virtual void AddWeekDays()
        {
            // Fills peakdays only when it is empty, so repeated loads do not add duplicates. The
            // Ids run from 1 for Sunday to 7 for Saturday, matching the default list, and
            // SetProperites and SetPeakList need this list filled before peak data is read.
            if (this.peakdays.Count == 0)
            {
                this.peakdays.Add(new Peakday { Id = 1, Name = _sunday, IsActive = false });
                this.peakdays.Add(new Peakday { Id = 2, Name = _monday, IsActive = false });
                this.peakdays.Add(new Peakday { Id = 3, Name = _tuesday, IsActive = false });
                this.peakdays.Add(new Peakday { Id = 4, Name = _wednesday, IsActive = false });
                this.peakdays.Add(new Peakday { Id = 5, Name = _thursday, IsActive = false });
                this.peakdays.Add(new Peakday { Id = 6, Name = _friday, IsActive = false });
                this.peakdays.Add(new Peakday { Id = 7, Name = _saturday, IsActive = false });
            }
        }

        /// <summary>
        /// Gives every peakdays day one usable entry. An entry already filled from device data gets
        /// its Id, hours label, times collection and numeric selections refreshed, and an absent
        /// day gets a default entry appended. The per-day branches differ only in the day constant
        /// they match.
        /// </summary>
        internal void SetPeakList()
        {
            // this is to deactivate peak days if user has already opend powermanager app before weekday is turned off
            foreach (var item in this.peakdays)
            {
                string peakDayName = item.Name;
                if (peakDayName == _monday)
                {
                    if (this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _monday) != null)
                    {
                        var peakDay = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _monday);
                        peakDay.Id = item.Id;
                        peakDay.HoursText = this.hrs;
                        peakDay.TimesCollection = this.AddTimesCollection();
                        // Selections come from the stored strings, so a 17:30 start gives 17.3 and
                        // a 09:00 start gives 9; a missing time gives 0 rather than the default
                        // -1.
                        peakDay.SelectedStartTimeValue = this.ConvertToDoubleFormat(peakDay.PeakStartTime);
                        peakDay.SelectedEndTimeValue = this.ConvertToDoubleFormat(peakDay.PeakEndTime);
                    }

                    else
                    {
                        // Appends to the collection in place, so the day sits at the end until the
                        // sort below.
                        this.SetDefaultValuesForSelectedPeakList(peakDayName, item.Id);
                    }
                }

                else if (peakDayName == _tuesday)
                {
                    if (this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _tuesday) != null)
                    {
                        var peakDay = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _tuesday);
                        peakDay.Id = item.Id;
                        peakDay.HoursText = this.hrs;
                        peakDay.TimesCollection = this.AddTimesCollection();
                        peakDay.SelectedStartTimeValue = this.ConvertToDoubleFormat(peakDay.PeakStartTime);
                        peakDay.SelectedEndTimeValue = this.ConvertToDoubleFormat(peakDay.PeakEndTime);
                    }

                    else
                    {
                        this.SetDefaultValuesForSelectedPeakList(peakDayName, item.Id);
                    }
                }

                else if (peakDayName == _wednesday)
                {
                    if (this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _wednesday) != null)
                    {
                        var peakDay = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _wednesday);
                        peakDay.Id = item.Id;
                        peakDay.HoursText = this.hrs;
                        peakDay.TimesCollection = this.AddTimesCollection();
                        peakDay.SelectedStartTimeValue = this.ConvertToDoubleFormat(peakDay.PeakStartTime);
                        peakDay.SelectedEndTimeValue = this.ConvertToDoubleFormat(peakDay.PeakEndTime);
                    }

                    else
                    {
                        this.SetDefaultValuesForSelectedPeakList(peakDayName, item.Id);
                    }
                }

                else if (peakDayName == _thursday)
                {
                    if (this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _thursday) != null)
                    {
                        var peakDay = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _thursday);
                        peakDay.Id = item.Id;
                        peakDay.HoursText = this.hrs;
                        peakDay.TimesCollection = this.AddTimesCollection();
                        peakDay.SelectedStartTimeValue = this.ConvertToDoubleFormat(peakDay.PeakStartTime);
                        peakDay.SelectedEndTimeValue = this.ConvertToDoubleFormat(peakDay.PeakEndTime);
                    }

                    else
                    {
                        this.SetDefaultValuesForSelectedPeakList(peakDayName, item.Id);
                    }
                }

                else if (peakDayName == _friday)
                {
                    if (this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _friday) != null)
                    {
                        var peakDay = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _friday);
                        peakDay.Id = item.Id;
                        peakDay.HoursText = this.hrs;
                        peakDay.TimesCollection = this.AddTimesCollection();
                        peakDay.SelectedStartTimeValue = this.ConvertToDoubleFormat(peakDay.PeakStartTime);
                        peakDay.SelectedEndTimeValue = this.ConvertToDoubleFormat(peakDay.PeakEndTime);
                    }

                    else
                    {
                        this.SetDefaultValuesForSelectedPeakList(peakDayName, item.Id);
                    }
                }

                else if (peakDayName == _saturday)
                {
                    if (this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _saturday) != null)
                    {
                        var peakDay = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _saturday);
                        peakDay.Id = item.Id;
                        peakDay.HoursText = this.hrs;
                        peakDay.TimesCollection = this.AddTimesCollection();
                        peakDay.SelectedStartTimeValue = this.ConvertToDoubleFormat(peakDay.PeakStartTime);
                        peakDay.SelectedEndTimeValue = this.ConvertToDoubleFormat(peakDay.PeakEndTime);
                    }

                    else
                    {
                        this.SetDefaultValuesForSelectedPeakList(peakDayName, item.Id);
                    }
                }

                else if (peakDayName == _sunday)
                {
                    if (this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _sunday) != null)
                    {
                        var peakDay = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == _sunday);
                        peakDay.Id = item.Id;
                        peakDay.HoursText = this.hrs;
                        peakDay.TimesCollection = this.AddTimesCollection();
                        peakDay.SelectedStartTimeValue = this.ConvertToDoubleFormat(peakDay.PeakStartTime);
                        peakDay.SelectedEndTimeValue = this.ConvertToDoubleFormat(peakDay.PeakEndTime);
                    }

                    else
                    {
                        this.SetDefaultValuesForSelectedPeakList(peakDayName, item.Id);
                    }
                }
            }

            // Re-sorted by Id so appended defaults fall into Sunday-to-Saturday order. For
            // example, an added Wednesday (Id 4) moves ahead of a Friday (Id 6) read from the
            // device.
            var tempList = this.SelectedPeakList.OrderBy(x => x.Id).ToList();
            this.SelectedPeakList = new ObservableCollection<SelectedPeak>(tempList);
        }

        /// <summary>
        /// Adds a peak day with default values.
        /// </summary>
        /// <param name="day">The peak day to add</param>
        /// <param name="id">week day id</param>
        internal virtual void SetDefaultValuesForSelectedPeakList(string day, int id)
        {
            // Appends one blank entry with the same -1 selections and "--" interval as the
            // seven-day builder. Duplicates are not checked, so SetPeakList calls it only for days
            // it found missing.
            SelectedPeak selectedPeak = new SelectedPeak();
            selectedPeak.Id = id;
            selectedPeak.PeakDay = day;
            selectedPeak.PeakStartTime = null;
            selectedPeak.PeakEndTime = null;
            selectedPeak.PeakInterval = "--";
            selectedPeak.HoursText = "hrs";
            selectedPeak.TimesCollection = this.AddTimesCollection();
            selectedPeak.SelectedStartTimeValue = -1;
            selectedPeak.SelectedEndTimeValue = -1;

            this.SelectedPeakList.Add(selectedPeak);
        }

        /// <summary>
        /// This method Adds the Time colletions for Selecting Time
        /// </summary>
        /// <returns>Observable coleection for TimesSelection.</returns>
        internal virtual ObservableCollection<string> AddTimesCollection()
        {
            // Builds 48 half-hour labels from "12:00 AM" through "11:30 PM": 24 from the AM loop,
            // two for the 12 PM hour, and 22 more from 1 PM to 11 PM. Hours are not zero-padded,
            // for example "9:30 AM", unlike the "HH:mm" strings stored for the schedule.
            var times = new ObservableCollection<string>();
            for (int i = 0; i < 12; i++)
            {
                // Start of a new day
                if (i == 0)
                {
                    times.Add("12:00 " + amConstant);
                    times.Add("12:30 " + amConstant);
                }
                else
                {
                    times.Add(i.ToString() + ":00 " + amConstant);
                    times.Add(i.ToString() + ":30 " + amConstant);
                }
            }

            // End of a day - 12:00 PM, since 12:00 AM was added
            // by the time the 12-hr iteration loop completed
            times.Add("12:00 " + pmConstant);
            times.Add("12:30 " + pmConstant);

            // Starts at 1 because the 12 PM hour was added just above.
            for (int i = 1; i <= 11; i++)
            {
                times.Add(i.ToString() + ":00 " + pmConstant);
                times.Add(i.ToString() + ":30 " + pmConstant);
            }

            return times;
        }

        /// <summary>
        /// This method will get threshold value from CASL
        /// </summary>
        /// <returns> a task object retrun value</returns>
        internal virtual async Task GetBatteryThreshold()
        {
            // Reads the threshold, after which UpdateBatteryThreshold applies it and raises
            // ValueSetCompleted. When the read throws, the event is raised from the catch instead,
            // so listeners hear of completion either way.
            try
            {
                // Get the current powermanager values.
                await this.thresholdAccessor.GetBatteryThreshold();
                this.UpdateBatteryThreshold();
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                ValueSetCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This method will Update Battery Threshold
        /// </summary>
        internal virtual void UpdateBatteryThreshold()
        {
            // The device threshold is applied only for NoError or MIKEnabled; any other validation
            // state marks the view managed and leaves the slider as it was.
            if (CommonViewModel.IsValidationFailure == PowerManagerErrors.NoError || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
            {
                this.isThresholSet = true;
                var value = this.thresholdAccessor.BatteryThresholdValue;

                // Out of range values are reset to the default and written back.
                if (value < 15 || value > 99)
                {
                    // SetBatteryThreshold is not awaited, and it writes only if 15 differs from
                    // caslThresholdValue. caslThresholdValue is not changed on this branch until
                    // that write's own update runs.
                    this.ThresholdSliderValue = 15;

                    this.SetBatteryThreshold();
                }
                else
                {
                    // The setter may round, so a device value of 43 shows as 45 and
                    // caslThresholdValue becomes 45. An Apply with the slider still at 45 then
                    // writes nothing, and the device keeps 43.
                    this.ThresholdSliderValue = (int)value;
                    this.caslThresholdValue = this.ThresholdSliderValue;
                }
            }
            else
            {
                IsManagedMode = true;
            }

            // Raised after every call, including managed mode, and raised again by the nested
            // update after a write in SetBatteryThreshold.
            ValueSetCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This method will set AC Threshlod value
        /// </summary>
        internal virtual async void SetBatteryThreshold()
        {
            // async void, so callers cannot await it and do not see its exceptions; failures are
            // logged here. isThresholSet ends false when there is nothing to write and true when a
            // write was attempted.
            try
            {
                this.isThresholSet = false;
                // Updating the values into the CASL file
                if (this.ThresholdSliderValue != this.caslThresholdValue)
                {
                    this.isThresholSet = true;
                    this.thresholdAccessor.BatteryThresholdValue = Convert.ToUInt32(this.ThresholdSliderValue);
                    await this.thresholdAccessor.SetBatteryThreshold();
                    // Re-applies the accessor's BatteryThresholdValue, bringing caslThresholdValue
                    // up to date. As long as that value is still the one just written, which lies
                    // in 15..99, the nested call takes the in-range branch and no further write
                    // follows.
                    this.UpdateBatteryThreshold();
                    FileLogger.LogInfo($"Ac Power Threshold set to {this.ThresholdSliderValue}");
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// This method will set powercontrol object.
        /// </summary>
        internal virtual async void SetPowerCasl()
        {
            // async void: it places currentData in the set request, runs SetPowerValue through
            // Task.Factory.StartNew and awaits that task, then rebuilds the view. The rebuild
            // reads the accessor's existing get outputs and does not fetch again itself.
            try
            {
                this.powerAccesser.SetPeakValue.Input = new PowerControl.Input();
                this.powerAccesser.SetPeakValue.Input.Data = new PowerControl.Data();
                this.powerAccesser.SetPeakValue.Input.Data = this.currentData;
                await Task.Factory.StartNew(() =>
                {
                    this.powerAccesser.SetPowerValue();
                });
                this.SetPowerValuesObject();
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Validates every day of currentData and returns false at the first day that fails,
        /// leaving later days unchecked. A null currentData makes GetType throw to the caller.
        /// </summary>
        internal bool SetCurrentModifications()
        {
            var properties = this.currentData.GetType().GetProperties();

            foreach (var pi in properties)
            {
                dynamic currenttimeSpan = pi.GetValue(this.currentData, null);

                if (!SetValidatedItems(currenttimeSpan.Timespan, pi.Name))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A day with no Timespan or no start passes without validation. Otherwise the day's start
        /// and stop go to the shared validator. On failure, Apply and Cancel are disabled and the
        /// validator's error becomes ErrorPowerSetting.
        /// </summary>
        internal virtual bool SetValidatedItems(Timespan currentTimeSpan, string dayName)
        {
            if (currentTimeSpan?.Start != null)
            {
                TimeInterval peakshiftCharge = new TimeInterval
                {
                    Start = currentTimeSpan.Start,
                    Stop = currentTimeSpan.Stop
                };
                peakshiftCharge.Day = dayName;
                bool validationPasses = PowerSettingsValidator.Instance.ValidatePeakshiftChargeSetting(peakshiftCharge);

                if (validationPasses)
                {
                    return true;
                }
                else
                {
                    IsApplyCancelEnabled = false;
                    ErrorPowerSetting = PowerSettingsValidator.Instance.PowerSettingsError;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the edited list back into currentData in place, matching days by name. A day with
        /// both times gets them, a day missing either time gets both cleared, and a day with no
        /// list entry keeps its old values. A null argument does nothing.
        /// </summary>
        internal virtual void SetCurrentObject(PowerControl.Data currentData)
        {
            if (currentData != null)
            {
                var properties = currentData.GetType().GetProperties();

                foreach (var pi in properties)
                {
                    SelectedPeak objval = this.SelectedPeakList.FirstOrDefault(i => i.PeakDay == pi.Name);
                    dynamic Allvalue = pi.GetValue(currentData, null);
                    if (objval != null)
                    {
                        if (objval.PeakStartTime != null && objval.PeakEndTime != null)
                        {
                            Allvalue.Timespan.Start = objval.PeakStartTime;
                            Allvalue.Timespan.Stop = objval.PeakEndTime;
                        }
                        else
                        {
                            Allvalue.Timespan.Start = null;
                            Allvalue.Timespan.Stop = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will get Peak Shift and Charge Threshold values from CASL file.
        /// </summary>
        /// <returns>Task result for get Peak Shift and Charge Threshold values.</returns>
        public async Task GetCurrentPeakShiftAndThresholdValues()
        {
            // Loading starts here. It clears managed mode, then either loads the values or sets
            // the warning text for the validation failure and marks the view managed.
            try
            {
                this.IsManagedMode = false;

                // If the validation fails, then don't access the CASL file
                if (CommonViewModel.IsValidationFailure == PowerManagerErrors.NoError || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    if (CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                    {
                        this.PeakWarning = "Warning: Please contact your administrator to enable this menu in BIOS.";
                        this.IsManagedMode = true;
                    }

                    // The order matters: peakdays must be filled before the peak data is read,
                    // because SetProperites and SetPeakList match days against it. The threshold
                    // is read first, and each read is awaited before the next begins.
                    this.AddWeekDays();
                    await this.GetBatteryThreshold();
                    await this.GetPowerInput();
                }
                else
                {
                    // A failure code not listed below still marks the view managed but leaves
                    // PeakWarning unchanged.
                    if (CommonViewModel.IsValidationFailure == PowerManagerErrors.CASLNotAccess)
                    {
                        if (!CommonViewModel.IsFusionAccess)
                        {
                            this.PeakWarning = "Please download";
                            this.IsPeakWarningCaslUrlVisibility = true;
                        }
                        else
                        {
                            this.PeakWarning = "Install IXVEVO Framework.";
                        }
                    }
                    else if (CommonViewModel.IsValidationFailure == PowerManagerErrors.NotHPMachine)
                    {
                        this.PeakWarning = "Not an IXVEVO Machine.";
                    }
                    else if (CommonViewModel.IsValidationFailure == PowerManagerErrors.PowerControlNotSupported)
                    {
                        this.PeakWarning = "Power Control is not supported in BIOS.";
                    }
                    else if (CommonViewModel.IsValidationFailure == PowerManagerErrors.BiosPowerControlNotEnabled)
                    {
                        this.PeakWarning = "Power Control is not enabled in BIOS.";
                    }

                    this.IsManagedMode = true;
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Sets Peak Shift data.
        /// </summary>
        /// <param name="peakDay">Selected peak shift day.</param>
        /// <param name="peakStartTime">Peak shift start time value.</param>
        /// <param name="peakEndTime">Peak shift end time value.</param>
        /// <returns>Returns the status as true / false.</returns>
        public bool SetPeakShiftInput(DayOfWeek peakDay, DateTime peakStartTime, DateTime peakEndTime)
        {
            // Updates one day of the list without touching the device; Apply sends it. Times must
            // fall on :00 or :30 and the start hour must be below the end hour, so 09:30–10:00 is
            // accepted but 09:00–09:30 is rejected because both share hour 9. Date parts are
            // ignored.
            bool result;
            try
            {
                if ((peakStartTime.Minute != 0 && peakStartTime.Minute != 30) || (peakEndTime.Minute != 0 && peakEndTime.Minute != 30))
                {
                    result = false;
                }
                else
                {
                    if (peakStartTime.Hour >= peakEndTime.Hour)
                    {
                        result = false;
                    }
                    else
                    {
                        // The hour and minute are padded to two digits, so a start of 9:30 is
                        // stored as "09:30", the "HH:mm" form the schedule is read back in.
                        var st = peakStartTime.Hour.ToString("00");
                        var sm = peakStartTime.Minute.ToString("00");
                        var startTime = st + ":" + sm;
                        var et = peakEndTime.Hour.ToString("00");
                        var em = peakEndTime.Minute.ToString("00");
                        var endTime = et + ":" + em;
                        // DayOfWeek names match the PeakDay strings. If the list has no entry for
                        // the day, the null dereference is caught below and false is returned.
                        SelectedPeak obj = this.SelectedPeakList.FirstOrDefault(x => x.PeakDay == peakDay.ToString());
                        obj.PeakStartTime = startTime;
                        obj.PeakEndTime = endTime;
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Applies the start  changes.
        /// </summary>
        public virtual void ApplyChargeSchedulerAndBatteryThresholdChanges()
        {
            // Pushes the edited list into currentData and validates it. Only when every day passes
            // does it start the peak write and the threshold write; both are async void and run
            // unawaited, so this method returns before either finishes. Analytics run on the
            // Fusion path with consent, whether or not validation passed.
            try
            {
                FileLogger.LogInfo("Peak Shift is apply user changes for all day initiated");
                // This is to fix the issue of not firing the event when user just changes the time without changing the date
                this.StartTime = TimeSpan.Parse("00:00");
                this.EndTime = TimeSpan.Parse("00:01");

                this.StartTime = TimeSpan.Parse("17:00");
                this.EndTime = TimeSpan.Parse("20:00");
                this.SetCurrentObject(this.currentData);
                if (this.SetCurrentModifications())
                {
                    this.SetPowerCasl();
                    this.SetBatteryThreshold();
                }

                if (CommonViewModel.IsFusionAccess)
                {
                    if (this.ConsentPermissionCheck())
                    {
                        this.SetAnalyticsData(this.currentData);
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Restores the default changes.
        /// </summary>
        public void RestoreDefaultsForChargeSchedulerAndBatteryThresholdChanges()
        {
            // Resets only the view, to seven blank days and a threshold of 15. Nothing is sent to
            // the device until Apply runs.
            FileLogger.LogInfo("Peak Shift is Restore for all day initiated");
            // This is to fix the issue of not firing the event when user just changes the time without changing the date
            this.StartTime = TimeSpan.Parse("00:00");
            this.EndTime = TimeSpan.Parse("00:01");

            this.StartTime = TimeSpan.Parse("17:00");
            this.EndTime = TimeSpan.Parse("20:00");
            this.SetDefaultValuesForSelectedPeakList();
            this.ThresholdSliderValue = 15;
        }
    }
}
