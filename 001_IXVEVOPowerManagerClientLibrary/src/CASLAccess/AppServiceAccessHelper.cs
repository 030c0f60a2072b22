/*
 * Hands the device model-name lookup to AppServiceAccess.fusionPlatformInstance, passing the
 * caller's string by reference.
 */
namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    public class AppServiceAccessHelper : IAppServiceAccessHelper
    {
        public void GetModelName(ref string modelNameOfDevice)
        {
            AppServiceAccess.fusionPlatformInstance.GetModelName(ref modelNameOfDevice);
        }
    }
}
