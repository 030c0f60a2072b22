using System;
using Windows.ApplicationModel;
using Windows.Storage;
using System.Diagnostics;

namespace IXVEVO.PowerManagerClientLibrary.Helpers
{
    public static class AppVersion
    {
        internal static string GetAppVersion()
        {
            return $@"{Package.Current.Id.Version.Major}.{Package.Current.Id.Version.Minor}.{Package.Current.Id.Version.Build}.{Package.Current.Id.Version.Revision}";
        }

        internal static string GetAppCopyright()
        {
            return FileVersionInfo.GetVersionInfo(Windows.ApplicationModel.Package.Current.EffectivePath + "\\AD2F1837.HPPowerManager.exe").LegalCopyright;
        }

        internal static string GetAppCompany()
        {
            return FileVersionInfo.GetVersionInfo(Windows.ApplicationModel.Package.Current.EffectivePath + "\\AD2F1837.HPPowerManager.exe").CompanyName;
        }
    }
}
