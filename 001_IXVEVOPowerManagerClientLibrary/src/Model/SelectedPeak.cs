/*
 * Models one peak period chosen from time lists, where hours are held as a double and -1 is
 * treated as a missing time. Selecting a start or end value converts it to an "HH:mm" string and
 * reruns validation. DisplayErrorValidations sets the two error messages and visibility flags.
 * Each message setter raises the static InputSelected event, with IsValidInput true only when both
 * messages are empty, and then recomputes PeakInterval as a length in hours. Peakday and
 * ValidationEventArgs are small carriers used alongside it.
 */
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using System;
using System.Collections.ObjectModel;
using Windows.ApplicationModel.Core;
using IXVEVO.PowerManagerClientLibrary.Helpers;

namespace IXVEVO.PowerManagerClientLibrary.Model
{
    /// <summary>
    /// Model class for selected peak properties.
    /// </summary>
    public class SelectedPeak : CommonViewModel
    {
        #region Event
        /// <summary>
        /// Static, so one list of handlers hears from every SelectedPeak; the sender is the peak
        /// whose messages changed, and IsValidInput carries the verdict.
        /// </summary>
        public static event EventHandler<ValidationEventArgs> InputSelected;
        #endregion

        #region OnEventInvoked
        private void OnInputSelected(ValidationEventArgs e)
        {
            InputSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Turns the two error messages into a verdict and broadcasts it through InputSelected; an
        /// exception thrown by a handler is caught here and passed to FileLogger.LogInfo instead of
        /// escaping the message setter.
        /// </summary>
        private void SetApplyButtonIsEnabled()
        {
            var eventArgs = new ValidationEventArgs();
            try
            {
                // Compared with "" rather than checked for null, so a message that was never
                // assigned counts as an error until DisplayErrorValidations sets both.
                if ((this.ValidationStartErrorMessage == "") && (this.ValidationEndErrorMessage == ""))
                {
                    eventArgs.IsValidInput = true;
                }
                else
                {
                    // The message setter runs SetPeakInterval right after this, which puts a real
                    // interval back if both time strings still parse with the start before the
                    // end.
                    this.PeakInterval = "--";
                    eventArgs.IsValidInput = false;
                }
                this.OnInputSelected(eventArgs);
            }
            catch (Exception ex)
            {
                FileLogger.LogInfo(ex.ToString());
            }

        }

        /// <summary>
        /// Leaves PeakInterval untouched unless both strings contain a digit and the start parses
        /// earlier than the end; a digit-bearing string that is not a time makes Convert.ToDateTime
        /// throw FormatException.
        /// </summary>
        private void SetPeakInterval()
        {
            if (this.IsAnyDigit(this.PeakStartTime) && this.IsAnyDigit(this.PeakEndTime) &&
                Convert.ToDateTime(this.PeakStartTime) < Convert.ToDateTime(this.PeakEndTime))
            {
                var interval = DateTime.Parse(this.PeakEndTime) - DateTime.Parse(this.PeakStartTime);
                // Interval is in hours and may be fractional, e.g. "08:00" to "17:30" gives "9.5".
                this.PeakInterval = interval.TotalHours.ToString();
            }
        }

        /// <summary>
        /// Reads a list value as hours plus two minute digits. Example: 17.3 gives 17 hours and 30
        /// minutes; 9.75 gives 75 minutes, which TimeSpan carries into "10:15"; 24.0 wraps to
        /// "00:00" because only the Hours component is printed.
        /// </summary>
        private string ConvertDoubleTimeToString(double timeInDoubleFormat)
        {
            // The fraction goes through decimal so it stays exact: 8.29 yields 29 minutes, whereas
            // a double remainder of 0.2899... would truncate to 28.
            var minutesValue = (int)(((decimal)timeInDoubleFormat % 1m) * 100m);
            var hoursValue = (int)timeInDoubleFormat;
            var timeInTimeSpan = new TimeSpan(hoursValue, minutesValue, 0);
            // Hours and minutes are zero-padded, so 9.05 becomes "09:05" and 8.0 becomes "08:00".
            return timeInTimeSpan.Hours.ToString("00") + ":" + timeInTimeSpan.Minutes.ToString("00");
        }

        #endregion

        #region Private variables
        private string _peakDay;
        private string _peakStartTime;
        private string _peakEndTime;
        private string _peakInterval;
        private int _id;
        private string _validationStartErrorMessage;
        private string _validationEndErrorMessage;
        private string _automationStartName;
        private string _automationEndName;
        private string _tbHrsText;
        private ObservableCollection<string> _timesCollection;
        /// <summary>
        /// Hours as chosen in the lists, with -1 treated as no selection; both fields start at 0,
        /// not -1.
        /// </summary>
        private double _selectedStartTimeValue;
        private double _selectedEndTimeValue;
        private bool _startErrorVisibility;
        private bool _endErrorVisibility;
        #endregion

        #region Properties
        public double SelectedStartTimeValue
        {
            get => this._selectedStartTimeValue;
            set
            {
                this._selectedStartTimeValue = value;
                OnPropertyChanged(nameof(SelectedStartTimeValue));
                // At -1 the previous PeakStartTime string is kept, so SetPeakInterval can still
                // see the old start.
                if (SelectedStartTimeValue != -1d)
                {
                    this.PeakStartTime = ConvertDoubleTimeToString(this.SelectedStartTimeValue);
                }
                // Validation runs after the conversion, so the messages, and the InputSelected
                // events they trigger, see the new PeakStartTime.
                this.DisplayErrorValidations();
            }
        }
        public double SelectedEndTimeValue
        {
            get => this._selectedEndTimeValue;
            set
            {
                this._selectedEndTimeValue = value;
                OnPropertyChanged(nameof(SelectedEndTimeValue));
                if (SelectedEndTimeValue != -1d)
                {
                    this.PeakEndTime = ConvertDoubleTimeToString(this.SelectedEndTimeValue);
                }
                this.DisplayErrorValidations();
            }
        }
        public string ValidationStartErrorMessage
        {
            get { return this._validationStartErrorMessage; }
            set
            {
                this._validationStartErrorMessage = value;
                OnPropertyChanged(nameof(ValidationStartErrorMessage));
                // Each assignment broadcasts a verdict, even when the text is unchanged.
                this.SetApplyButtonIsEnabled();
                this.SetPeakInterval();
            }
        }
        public bool StartErrorVisibility
        {
            get => this._startErrorVisibility;
            set
            {
                this._startErrorVisibility = value;
                OnPropertyChanged(nameof(StartErrorVisibility));
            }
        }
        public bool EndErrorVisibility
        {
            get => this._endErrorVisibility;
            set
            {
                this._endErrorVisibility = value;
                OnPropertyChanged(nameof(EndErrorVisibility));
            }
        }
        public string ValidationEndErrorMessage
        {
            get { return this._validationEndErrorMessage; }
            set
            {
                this._validationEndErrorMessage = value;
                OnPropertyChanged(nameof(ValidationEndErrorMessage));
                this.SetApplyButtonIsEnabled();
                this.SetPeakInterval();
            }
        }

        public string PeakDay
        {
            get => this._peakDay;
            set
            {
                this._peakDay = value;
                OnPropertyChanged(nameof(PeakDay));
            }
        }

        //Timelist
        public ObservableCollection<string> TimesCollection
        {
            get => this._timesCollection;
            set
            {
                this._timesCollection = value;
                OnPropertyChanged(nameof(TimesCollection));
            }
        }

        public string PeakStartTime
        {
            get { return this._peakStartTime; }
            set
            {
                this._peakStartTime = value;
                OnPropertyChanged(nameof(PeakStartTime));
                // Any change to either time string recomputes the interval; PeakEndTime does the
                // same.
                this.SetPeakInterval();
            }
        }

        public string PeakEndTime
        {
            get { return this._peakEndTime; }
            set
            {
                this._peakEndTime = value;
                OnPropertyChanged(nameof(PeakEndTime));
                this.SetPeakInterval();
            }
        }

        public string PeakInterval
        {
            get => this._peakInterval;
            set
            {
                this._peakInterval = value;
                OnPropertyChanged(nameof(PeakInterval));
            }
        }

        public string AutomationStartName
        {
            get => this._automationStartName;
            set
            {
                this._automationStartName = value;
                OnPropertyChanged(nameof(AutomationStartName));
            }
        }

        public string AutomationEndName
        {
            get => this._automationEndName;
            set
            {
                this._automationEndName = value;
                OnPropertyChanged(nameof(AutomationEndName));
            }
        }

        public string HoursText
        {
            get => this._tbHrsText;
            set
            {
                this._tbHrsText = value;
                OnPropertyChanged(nameof(HoursText));
            }
        }

        public int Id
        {
            get => this._id;
            set
            {
                this._id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        #endregion

        /// <summary>
        /// Fields keep their defaults, so both selected values are 0 and the messages are null.
        /// Example: setting only SelectedStartTimeValue to 9 leaves the end at 0, so validation
        /// reports "End time must be after start time".
        /// </summary>
        public SelectedPeak()
        {
        }

        /// <summary>
        /// Method to validate start and end time of peak selected.
        /// </summary>
        private void DisplayErrorValidations()
        {
            // Every branch assigns both messages, so InputSelected fires twice per run and only
            // the second event sees both new messages; for example, leaving an "End time missing"
            // state first reports invalid, then valid.
            if (SelectedStartTimeValue == -1d && SelectedEndTimeValue != -1d)
            {
                this.ValidationStartErrorMessage = "Start time missing";
                this.ValidationEndErrorMessage = string.Empty;
                this.StartErrorVisibility = true;
                this.EndErrorVisibility = false;
            }
            else if (SelectedStartTimeValue != -1d && SelectedEndTimeValue == -1d)
            {
                this.ValidationEndErrorMessage = "End time missing";
                this.ValidationStartErrorMessage = string.Empty;
                this.StartErrorVisibility = false;
                this.EndErrorVisibility = true;
            }
            else if (SelectedStartTimeValue > -1 && SelectedEndTimeValue > -1 && SelectedStartTimeValue >= SelectedEndTimeValue)
            {
                this.ValidationEndErrorMessage = "End time must be after start time";
                this.ValidationStartErrorMessage = string.Empty;
                this.StartErrorVisibility = false;
                this.EndErrorVisibility = true;
            }
            else if (SelectedStartTimeValue < SelectedEndTimeValue)
            {
                this.ValidationStartErrorMessage = string.Empty;
                this.ValidationEndErrorMessage = string.Empty;
                this.StartErrorVisibility = false;
                this.EndErrorVisibility = false;
                this.SetPeakInterval();
            }
            else
            {
                // Both values at -1 land here: nothing is chosen, so no error is shown.
                this.ValidationStartErrorMessage = string.Empty;
                this.ValidationEndErrorMessage = string.Empty;
                this.StartErrorVisibility = false;
                this.EndErrorVisibility = false;
            }
        }

        /// <summary>
        /// True as soon as one character is a digit; null or empty gives false. The format is not
        /// checked, so "9x" passes.
        /// </summary>
        private bool IsAnyDigit(string time)
        {
            if (string.IsNullOrEmpty(time))
                return false;

            for (var i = 0; i < time.Length; i++)
            {
                if (char.IsDigit(time[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Plain data with public fields and no change notification, unlike the view-model classes
    /// above.
    /// </summary>
    public class Peakday
    {
        public int Id;
        public string Name;
        public bool IsActive;
    }

    /// <summary>
    /// Carries the verdict built in SetApplyButtonIsEnabled to InputSelected handlers.
    /// </summary>
    public class ValidationEventArgs : EventArgs
    {
        public bool IsValidInput { get; set; }
    }
}
