#region Using Directives

using IXVEVO.PowerManagerClientLibrary.Helpers;
using System;
using System.Threading.Tasks;
using Windows.Data.Xml.Dom;

// CASL access is done thorugh background task.

#endregion


#region PowerManagerClientLibrary.CASLAccess
namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    /// <summary>
    /// Runs the device checks through the app service and turns any failure into an error code for
    /// the UI.
    /// </summary>
    internal class ValidationAccesser
    {
        /// <summary>
        ///  Created a new Async task to check the Power Manager validations. In validation
        ///  Model Id, BIOS setting of Power Control and CASL Accessibility is checking.
        /// </summary>
        /// <returns>Return the error enum(type of failure) to UI apllication.</returns>
        internal async Task<PowerManagerErrors> CheckPowerValidation()
        {
            // Any exception here, including one from the app service call, is reported as
            // AppServiceAccessError instead of propagating.
            try
            {
                FileLogger.LogInfo("Async Task start for validation");

                PowerManagerErrors returnObject = await AppServiceAccess.Instance.ValidatePowerManager();
                FileLogger.LogInfo("Async Task ended for validation");
                return returnObject;
            }
            catch (Exception exception)
            {
                // The shared status is updated as well, because other code, such as the threshold
                // retry loop, checks it.
                ViewModel.CommonViewModel.IsValidationFailure = PowerManagerErrors.AppServiceAccessError;
                FileLogger.LogError(exception.Message);
                return ViewModel.CommonViewModel.IsValidationFailure;
            }
        }
    }
}
#endregion
