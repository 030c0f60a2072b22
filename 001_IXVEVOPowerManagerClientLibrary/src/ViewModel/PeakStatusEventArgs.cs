using System;

namespace IXVEVO.PowerManagerClientLibrary.ViewModel
{
    /// <summary>
    /// Event data for a peak status change; IsEnabled is internal, so only this assembly can read
    /// or set it.
    /// </summary>
    class PeakStatusEventArgs : EventArgs
    {
        //
        // Summary:
        //     Gets the information about peak status. True means enabled, false means disabled
        internal bool IsEnabled { get; set; }
    }
}
