// Plays the app host for the tests: the UI thread, and the state that every test sets up afresh.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Analytics.Consent;
using IXVEVO.Analytics.Session;
using IXVEVO.PowerManagerClientLibrary;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Stubs;
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Background;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Notifications;
using Windows.UI.Xaml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.PowerManagerClientLibrary.Tests
{
    internal static class Host
    {
        /// <summary>
        /// A default laptop, no settings, tasks, toasts, analytics or connection, and a valid machine.
        /// </summary>
        internal static SimulatedLaptop Reset()
        {
            SimulatedLaptop.Reset();
            ApplicationData.Current.LocalSettings.Values.Clear();
            ApplicationData.Current.RoamingSettings.Values.Clear();
            foreach (var task in BackgroundTaskRegistration.AllTasks.Values.Cast<BackgroundTaskRegistration>())
            {
                task.Unregister(true);
            }

            var notifier = ToastNotificationManager.CreateToastNotifier();
            notifier.Shown.Clear();
            foreach (var toast in notifier.GetScheduledToastNotifications())
            {
                notifier.RemoveFromSchedule(toast);
            }

            AnalyticsSession.Consent = new ConsentObject();
            AnalyticsSession.Sent.Clear();
            CommonViewModel.SetAppServiceConnection(null);
            CommonViewModel.IsFusionAccess = true;
            CommonViewModel.IsValidationFailure = PowerManagerErrors.NoError;
            CommonViewModel.IsPeakShiftSupported = false;
            CommonViewModel.IsBatteryChargeSupported = false;
            return SimulatedLaptop.Current;
        }

        /// <summary>
        /// Opens the bridge's connection to the app, which the app takes as its own; the bridge answers each
        /// request from its own thread with the response given for it, and keeps the requests.
        /// </summary>
        internal static List<ValueSet> ConnectBridge(Func<ValueSet, string> response, string mik = "false")
        {
            var requests = new List<ValueSet>();
            AppServiceConnection.Listen("PowerManagerService", CommonViewModel.SetAppServiceConnection);
            var bridge = new AppServiceConnection { AppServiceName = "PowerManagerService" };
            bridge.RequestReceived += (sender, args) =>
            {
                requests.Add(args.Request.Message);
                Task.Run(() => args.Request.SendResponseAsync(new ValueSet { { "response", response(args.Request.Message) }, { "mik", mik } }));
            };
            Assert.Equal(AppServiceConnectionStatus.Success, bridge.OpenAsync().Result);
            return requests;
        }

        internal static bool HasTask(string name)
        {
            return BackgroundTaskRegistration.AllTasks.Values.Any(task => task.Name == name);
        }

        /// <summary>
        /// Runs the body on a UI thread, as the app's code runs, and waits for it.
        /// </summary>
        internal static void OnUiThread(Func<Task> body)
        {
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() => Application.Start(async p =>
            {
                try
                {
                    await body();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    Application.Current.Exit();
                }
            })) { IsBackground = true };
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the UI thread did not finish");
            error?.Throw();
        }
    }
}
