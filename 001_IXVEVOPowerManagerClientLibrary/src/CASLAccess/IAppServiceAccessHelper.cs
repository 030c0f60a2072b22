/*
 * Declares one operation that returns a device's model name to the caller through a ref string.
 */
using IXVEVO.PowerManagerClientLibrary.CASLAccess;

namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    using System.Security.Cryptography.X509Certificates;

    internal interface IAppServiceAccessHelper
    {
        void GetModelName(ref string modelNameOfDevice);
    }
}
