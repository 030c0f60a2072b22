////************************************************************************** 
//* Class/File Name: LoggingScenarioEventType
//* Description    : Logging Scenario Event Type.
//**************************************************************************

using System;

namespace IXVEVO.PowerManagerClientLibrary.Helpers
{
    /// <summary>
    /// <para>Defines the scenario when the event is logged.</para>
    /// <para>Bit-0: BusyStatusChanged.</para>
    /// <para>Bit-1: LogFileGenerated.</para>
    /// <para>Bit-2: LogFileGeneratedAtDisable.</para>
    /// <para>Bit-3: LogFileGeneratedAtSuspend.</para>
    /// <para>Bit-4: LoggingEnabledDisabled.</para>
    /// </summary>
    internal enum LoggingScenarioEventType
    {
        /// <summary>
        /// Members are bit positions, not masks; test with 1 shifted left by the value, so
        /// LogFileGeneratedAtSuspend is 1 shifted left by 3, which is 8.
        /// </summary>
        BusyStatusChanged = 0,
        LogFileGenerated = 1,
        LogFileGeneratedAtDisable = 2,
        LogFileGeneratedAtSuspend = 3,
        LoggingEnabledDisabled = 4
    }
}
