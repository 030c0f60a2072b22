namespace IXVEVO.PowerManagerClientLibrary
{
    /// <summary>
    /// Power Manager Error Enum.
    /// </summary>
    public enum PowerManagerErrors
    {
        /// <summary>
        /// There are no errors.
        /// </summary>
        NoError = 0,

        /// <summary>
        /// CASL is not responding.
        /// </summary>
        CASLNotAccess = 1,

        /// <summary>
        /// Does not belong to IXVEVO device.
        /// </summary>
        NotHPMachine = 2,

        /// <summary>
        /// Device is outside IXVEVO Power Manager.
        /// </summary>
        InValidLapModelNumber = 3,

        /// <summary>
        /// Not enabled in BIOS.
        /// </summary>
        BiosPowerControlNotEnabled = 4,

        /// <summary>
        /// Platform not supported.
        /// </summary>
        PowerControlNotSupported = 5,

        /// <summary>
        /// Mode In Key is enabled.
        /// </summary>
        MIKEnabled = 6,

        /// <summary>
        /// Execution request for already executed process.
        /// </summary>
        InvalidCommandParameter = 7,

        /// <summary>
        /// Message send from unauthorized process.
        /// </summary>
        ProcessNotSigned = 8,

        /// <summary>
        /// Caslcore communication request other than get, set, exec.
        /// </summary>
        InValidCommandType = 9,

        /// <summary>
        /// Communication error while serialization of data.
        /// </summary>
        XMLSerializationError = 10,

        /// <summary>
        /// Power manager background task is not accessible.
        /// </summary>
        AppServiceAccessError = 11,
        /// <summary>
        /// This value has no summary yet; it follows AppServiceAccessError and keeps the numbering
        /// contiguous, so callers comparing raw integers must not reorder these members.
        /// </summary>
        ThermalNotSupported = 12
    }
}
