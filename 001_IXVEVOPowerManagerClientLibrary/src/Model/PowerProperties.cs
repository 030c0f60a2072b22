/*
 * Holds the bindable state of a power-scheduling screen, raising the inherited OnPropertyChanged
 * after each stored value. Several setters cascade. Switching managed mode toggles the
 * unmanaged-visibility flag and raises the static MIKEnabled event. The AC-power switch mirrors
 * into the threshold-slider flag. Each weekday flag funnels into OnChanged, which keeps
 * ApplyForWeek and the add-button flag consistent with the seven days. Changing StartTime or
 * EndTime clears ErrorPowerSetting, so an earlier message does not outlive an edit.
 */
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using System;
using System.Collections.ObjectModel;
using Windows.ApplicationModel.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace IXVEVO.PowerManagerClientLibrary.Model
{
    /// <summary>
    /// Model class for PowerManager field properites.
    /// </summary>
    public class PowerProperties : CommonViewModel
    {
        /// <summary>
        /// Backing value for IsPowerManaged; it is copied into isThresholdEnabled whenever set
        /// through the property, so the two differ only if IsThresholdEnabled is written directly.
        /// </summary>
        private bool _isPowerManaged;
        private ObservableCollection<SelectedPeak> _selectedPeakList;
        /// <summary>
        /// One flag per weekday, written only through the matching Is...On property, so that
        /// OnChanged runs after each change.
        /// </summary>
        private bool isSunOn;
        private bool isMonOn;
        private bool isTueOn;
        private bool isWedOn;
        private bool isThuOn;
        private bool isFriOn;
        private bool isSatOn;
        /// <summary>
        /// Cleared by OnChanged as soon as any weekday flag is switched off; nothing in this class
        /// sets it to true.
        /// </summary>
        private bool applyForWeek;
        private bool isThresholdEnabled;
        /// <summary>
        /// Error text for the time settings; the StartTime and EndTime setters reset it to an empty
        /// string.
        /// </summary>
        private string errorPowerSetting;

        /// <summary>
        /// This variable holds the value of threshold percentage that need to be shown. 
        /// </summary>
        private string thresholdTextValue = "15 %"; private TimeSpan startTime;
        private TimeSpan endTime;
        /// <summary>
        /// Per-day peak labels; each setter only stores and notifies, with no link to the matching
        /// day flag.
        /// </summary>
        private string monPeakName;
        private string tuePeakName;
        private string wedPeakName;
        private string thuPeakName;
        private string friPeakName;
        private string satPeakName;
        private string sunPeakName;
        private bool isRestoreDefaultEnabled;
        private bool isApplyCancelEnabled;
        /// <summary>
        /// Recomputed by OnChanged: turned on when a day is switched on, and turned off once all
        /// seven days are off.
        /// </summary>
        private bool isAddButtonEnabled;
        private bool noPeakSelected;
        /// <summary>
        /// Kept as the negation of isManagedMode whenever IsManagedMode is set.
        /// </summary>
        private bool isUnManagedVisibility;

        private Brush backGroundProperty;
        private string peakWarning;
        private bool isProgressActive;
        /// <summary>
        /// Point sets exposed through LineOneToTwoPoints and LineTwoToThreePoints; only replacing
        /// the whole collection goes through the setter and raises the notification.
        /// </summary>
        private PointCollection lineOneToTwoPoints;
        private PointCollection lineTwoToThreePoints;
        private Thickness percentageBorder;
        private bool isManagedMode;
        private bool isPeakWarningCaslUrlVisibility;

        #region EventHanding

        /// <summary>
        /// Static, so one subscription list is shared by every PowerProperties instance and
        /// handlers stay attached until removed; raised through OnMIKEnabled with the raising
        /// instance as sender.
        /// </summary>
        public static event EventHandler MIKEnabled;

        #endregion
        #region Properties

        /// <summary>
        ///Variable whether power manager mode ON or OFF
        /// </summary>
        public virtual bool IsManagedMode
        {
            get { return this.isManagedMode; }
            set
            {
                this.isManagedMode = value;
                // Updated before IsManagedMode's own notification, so bindings on the unmanaged
                // flag already hold the new value when the main one fires.
                this.IsUnManagedVisibility = !value;

                // Only turning managed mode on raises MIKEnabled, and it does so on every set to
                // true, even when the value was already true; switching it off raises nothing.
                if (value)
                {
                    this.OnMIKEnabled(null);
                }

                OnPropertyChanged(nameof(IsManagedMode));
            }
        }

        /// <summary>
        /// This variable Check whether "When on AC Power" is ON or OFF
        /// </summary>
        public bool IsPowerManaged
        {
            get => this._isPowerManaged;
            set
            {
                this._isPowerManaged = value;
                // Turning AC-power management on or off also enables or disables the threshold
                // slider, and that flag's notification is raised before IsPowerManaged's.
                this.IsThresholdEnabled = value;
                OnPropertyChanged(nameof(IsPowerManaged));
            }
        }

        internal bool IsSunOn
        {
            get => this.isSunOn;
            set
            {
                this.isSunOn = value;
                OnPropertyChanged(nameof(IsSunOn));
                // Passes the new value to OnChanged after the notification, so the day's binding
                // updates before the add-button and apply-for-week flags are recalculated; the
                // other six day setters follow the same order.
                this.OnChanged(this.IsSunOn);
            }
        }

        internal bool IsMonOn
        {
            get => this.isMonOn;
            set
            {
                this.isMonOn = value;
                OnPropertyChanged(nameof(IsMonOn));
                this.OnChanged(this.IsMonOn);
            }
        }

        internal bool IsTueOn
        {
            get => this.isTueOn;
            set
            {
                this.isTueOn = value;
                OnPropertyChanged(nameof(IsTueOn));
                this.OnChanged(this.IsTueOn);
            }
        }

        internal bool IsWedOn
        {
            get => this.isWedOn;
            set
            {
                this.isWedOn = value;
                OnPropertyChanged(nameof(IsWedOn));
                this.OnChanged(this.IsWedOn);
            }
        }

        internal bool IsThuOn
        {
            get => this.isThuOn;
            set
            {
                this.isThuOn = value;
                OnPropertyChanged(nameof(IsThuOn));
                this.OnChanged(this.IsThuOn);
            }
        }

        internal bool IsFriOn
        {
            get => this.isFriOn;
            set
            {
                this.isFriOn = value;
                OnPropertyChanged(nameof(IsFriOn));
                this.OnChanged(this.IsFriOn);
            }
        }
        internal bool IsSatOn
        {
            get => this.isSatOn;
            set
            {
                this.isSatOn = value;
                OnPropertyChanged(nameof(IsSatOn));
                this.OnChanged(this.IsSatOn);
            }
        }
        //For enabling Threshold Slider.
        internal bool IsThresholdEnabled
        {
            get => this.isThresholdEnabled;
            set
            {
                this.isThresholdEnabled = value;
                OnPropertyChanged(nameof(IsThresholdEnabled));
            }
        }
        internal string ErrorPowerSetting
        {
            get => this.errorPowerSetting;
            set
            {
                this.errorPowerSetting = value;
                OnPropertyChanged(nameof(ErrorPowerSetting));
            }
        }
        internal bool ApplyForWeek
        {
            get => this.applyForWeek;
            set
            {
                this.applyForWeek = value;
                OnPropertyChanged(nameof(ApplyForWeek));
            }
        }
        public TimeSpan StartTime
        {
            get { return this.startTime; }
            set
            {
                this.startTime = value;
                OnPropertyChanged(nameof(StartTime));
                // Editing the start time wipes any shown setting error, after the StartTime
                // notification has been raised.
                this.ErrorPowerSetting = "";
            }
        }
        public TimeSpan EndTime
        {
            get { return this.endTime; }
            set
            {
                this.endTime = value;
                OnPropertyChanged(nameof(EndTime));
                // As with StartTime, an edit to the end clears ErrorPowerSetting.
                this.ErrorPowerSetting = "";
            }
        }
        /// <summary>
        /// Stored as display text such as the default "15 %", so it carries no numeric value for
        /// this class to check.
        /// </summary>
        internal string ThresholdTextValue
        {
            get { return this.thresholdTextValue; }
            set
            {
                this.thresholdTextValue = value;
                OnPropertyChanged(nameof(ThresholdTextValue));
            }
        }

        /// <summary>
        /// Variable for enabling or disbaling restore deafult button.
        /// </summary>
        public bool IsRestoreDefaultEnabled
        {
            get => this.isRestoreDefaultEnabled;
            set
            {
                this.isRestoreDefaultEnabled = value;
                OnPropertyChanged(nameof(IsRestoreDefaultEnabled));
            }
        }

        /// <summary>
        /// Variable for enabling or disbaling Apply or Cancel button
        /// </summary>
        public bool IsApplyCancelEnabled
        {
            get => this.isApplyCancelEnabled;
            set
            {
                this.isApplyCancelEnabled = value;
                OnPropertyChanged(nameof(IsApplyCancelEnabled));
            }
        }

        internal bool IsAddButtonEnabled
        {
            get => this.isAddButtonEnabled;
            set
            {
                this.isAddButtonEnabled = value;
                OnPropertyChanged(nameof(IsAddButtonEnabled));
            }
        }

        internal bool NoPeakSelected
        {
            get => this.noPeakSelected;
            set
            {
                this.noPeakSelected = value;
                OnPropertyChanged(nameof(NoPeakSelected));
            }
        }

        public bool IsUnManagedVisibility
        {
            get => this.isUnManagedVisibility;
            set
            {
                this.isUnManagedVisibility = value;
                OnPropertyChanged(nameof(IsUnManagedVisibility));
            }
        }

        public bool IsPeakWarningCaslUrlVisibility
        {
            get => this.isPeakWarningCaslUrlVisibility;
            set
            {
                this.isPeakWarningCaslUrlVisibility = value;
                OnPropertyChanged(nameof(IsPeakWarningCaslUrlVisibility));
            }
        }

        internal Brush BackGroundProperty
        {
            get => this.backGroundProperty;
            set
            {
                this.backGroundProperty = value;
                OnPropertyChanged(nameof(BackGroundProperty));
            }
        }
        public string PeakWarning
        {
            get { return this.peakWarning; }
            set
            {
                this.peakWarning = value;
                OnPropertyChanged(nameof(PeakWarning));
            }
        }
        internal string MonPeakName
        {
            get => this.monPeakName;
            set
            {
                this.monPeakName = value;
                OnPropertyChanged(nameof(MonPeakName));
            }
        }
        internal string TuePeakName
        {
            get => this.tuePeakName;
            set
            {
                this.tuePeakName = value;
                OnPropertyChanged(nameof(TuePeakName));
            }
        }
        internal string WedPeakName
        {
            get => this.wedPeakName;
            set
            {
                this.wedPeakName = value;
                OnPropertyChanged(nameof(WedPeakName));
            }
        }
        internal string ThuPeakName
        {
            get => this.thuPeakName;
            set
            {
                this.thuPeakName = value;
                OnPropertyChanged(nameof(ThuPeakName));
            }
        }
        internal string FriPeakName
        {
            get => this.friPeakName;
            set
            {
                this.friPeakName = value;
                OnPropertyChanged(nameof(FriPeakName));
            }
        }
        internal string SatPeakName
        {
            get => this.satPeakName;
            set
            {
                this.satPeakName = value;
                OnPropertyChanged(nameof(SatPeakName));
            }
        }
        internal string SunPeakName
        {
            get => this.sunPeakName;
            set
            {
                this.sunPeakName = value;
                OnPropertyChanged(nameof(SunPeakName));
            }
        }
        internal PointCollection LineOneToTwoPoints
        {
            get => this.lineOneToTwoPoints;
            set
            {
                this.lineOneToTwoPoints = value;
                OnPropertyChanged(nameof(LineOneToTwoPoints));
            }
        }

        internal PointCollection LineTwoToThreePoints
        {
            get => this.lineTwoToThreePoints;
            set
            {
                this.lineTwoToThreePoints = value;
                OnPropertyChanged(nameof(LineTwoToThreePoints));
            }
        }

        internal Thickness PercentageBorder
        {
            get => this.percentageBorder;
            set
            {
                this.percentageBorder = value;
                OnPropertyChanged(nameof(PercentageBorder));
            }
        }
        #endregion

        #region EventHandler

        /// <summary>
        /// Raises the static MIKEnabled with this instance as sender and the given arguments;
        /// IsManagedMode passes null, so handlers receive null for e from that path.
        /// </summary>
        internal void OnMIKEnabled(EventArgs e)
        {
            MIKEnabled?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// Keeps ApplyForWeek and IsAddButtonEnabled in step with the seven day flags; isProp is
        /// the value just set on one day. Example: with only Monday on and ApplyForWeek true,
        /// setting Monday off clears ApplyForWeek in the first check, skips the second, and the
        /// all-off check then disables the add button.
        /// </summary>
        private void OnChanged(bool isProp)
        {
            // Switching any single day off drops ApplyForWeek; switching a day on never sets it
            // back.
            if (!isProp && this.ApplyForWeek)
            {
                this.ApplyForWeek = false;
            }
            // A day switched on enables adding; this check alone never disables it.
            if (this.IsAddButtonEnabled == false && isProp == true)
            {
                this.IsAddButtonEnabled = true;
            }
            // Runs after the two checks above, so the all-days-off case wins; it reads the
            // properties, so the day just set is already included.
            if (this.IsMonOn == false && this.IsTueOn == false && this.IsWedOn == false && this.IsThuOn == false && this.IsFriOn == false && this.IsSatOn == false && this.IsSunOn == false)
            {
                this.IsAddButtonEnabled = false;
            }
        }
    }
}
