/*
 * Fires the application trigger held by CommonViewModel; as async void, callers cannot await the
 * request or see its result.
 */
using System;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using IXVEVO.PowerManagerClientLibrary.ViewModel;

namespace IXVEVO.PowerManagerClientLibrary.Helpers
{
    public static class BackgroundHelper
    {
        public static async void SignalBackgroundTask()
        {
            await CommonViewModel.BackgroundTastAppTrigger.RequestAsync();
        }
    }
}
