/*
 * Numeric codes for the CASL access layer: initialization type, SMBIOS index, data size, command
 * and command type. Each member has an explicit value, so the number, not the declaration order,
 * defines it.
 */
namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    public enum InitializationType
    {
        NotInitialized = 0,
        TwoDigitsYear = 1,
        FourDigitsYear = 2
    }
    internal enum SmbiosIndex
    {
        Manufacturer = 4,
        ModelName = 5
    }

    internal enum InputOutputDataBytes
    {
        /// <summary>
        /// Each Bytes name matches its value, from 0 to 128.
        /// </summary>
        Bytes0 = 0,
        Bytes1 = 1,
        Bytes4 = 4,
        Bytes6 = 6,
        Bytes8 = 8,
        Bytes128 = 128
    }

    internal enum Command
    {
        Read = 1,
        Write = 2,
        UsbTypeC = 131083,
    }

    internal enum CommandTypes
    {
        UsbTypeCConfig = 0,
        BatteryInfo = 7,
        SingleScanCode = 9,
        LastHotKey = 10,
        BiosFeatures = 13,
        DiagsWarranty = 16,
        PowerControlPeakShift = 54,
        PowerControlBatterySwitchThreshold = 56,
        PowerControlBatteryChargeInfo = 75,
        /// <summary>
        /// These values are not in ascending order, so check a new value against every member to
        /// avoid a duplicate.
        /// </summary>
        SmartAdapterStatus = 15,
        BatteryChargeControl = 31,
        BatteryChargeControlOverride = 43,
        PrivacyPanelState = 62
    }
}
