namespace IXVEVO.PowerManagerClientLibrary.ViewModel
{
    /// <summary>
    /// <para>Enum for Device modes: Cool, Quiet, Performance and Battery saver.</para>
    /// </summary>
    public enum DeviceModes
    {
        /// <summary>
        /// Numbering starts at 2, and the values are probably shared with other components, so they
        /// must not be renumbered.
        /// </summary>
        Cool = 2,

        BatterySaver = 3,

        Performance = 4,

        Quiet = 5,
        SmartSense = 6,
    }
}
