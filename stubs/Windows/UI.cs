// Stand-in for the Windows Runtime app host: the UI thread and its dispatcher, XAML value types, accessibility
// settings, toast notifications and the XML document they carry.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Windows.UI.Core
{
    /// <summary>
    /// Priority of dispatched work.
    /// </summary>
    public enum CoreDispatcherPriority
    {
        Low = -1,
        Normal = 0,
        High = 1
    }

    /// <summary>
    /// Work dispatched to the UI thread.
    /// </summary>
    public delegate void DispatchedHandler();

    /// <summary>
    /// The app's window.
    /// </summary>
    public sealed class CoreWindow
    {
        public CoreDispatcher Dispatcher => CoreDispatcher.Main;
    }

    /// <summary>
    /// The UI thread's queue of work, and its synchronization context. Work posted before the UI
    /// thread starts, or after it ends, is not run.
    /// </summary>
    public sealed class CoreDispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        internal static CoreDispatcher Main { get; set; } = new CoreDispatcher();

        public Task RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<bool>();
            Post(_ =>
            {
                agileCallback();
                done.SetResult(true);
            }, null);
            return done.Task;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!queue.IsAddingCompleted)
            {
                queue.Add(() => d(state));
            }
        }

        internal void Run()
        {
            SetSynchronizationContext(this);
            foreach (Action work in queue.GetConsumingEnumerable())
            {
                work();
            }
        }

        internal void Stop()
        {
            queue.CompleteAdding();
        }
    }
}

namespace Windows.UI.Xaml
{
    using Windows.UI.Core;

    /// <summary>
    /// Parameters handed to the start callback.
    /// </summary>
    public sealed class ApplicationInitializationCallbackParams
    {
    }

    /// <summary>
    /// Called on the UI thread once it runs.
    /// </summary>
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    /// <summary>
    /// The app: Start makes the calling thread the UI thread and runs its work until Exit.
    /// </summary>
    public class Application
    {
        private readonly CoreDispatcher dispatcher = new CoreDispatcher();

        public static Application Current { get; private set; }

        public static void Start(ApplicationInitializationCallback callback)
        {
            Current = new Application();
            CoreDispatcher.Main = Current.dispatcher;
            Current.dispatcher.Post(_ => callback(new ApplicationInitializationCallbackParams()), null);
            Current.dispatcher.Run();
        }

        public void Exit()
        {
            dispatcher.Stop();
        }
    }

    /// <summary>
    /// Frame thickness.
    /// </summary>
    public struct Thickness
    {
    }
}

namespace Windows.UI.Xaml.Media
{
    /// <summary>
    /// Paint of an area.
    /// </summary>
    public class Brush
    {
    }

    /// <summary>
    /// Points of a line.
    /// </summary>
    public sealed class PointCollection
    {
    }
}

namespace Windows.UI.ViewManagement
{
    /// <summary>
    /// The user's accessibility settings.
    /// </summary>
    public sealed class AccessibilitySettings
    {
    }
}

namespace Windows.Data.Xml.Dom
{
    /// <summary>
    /// An XML document.
    /// </summary>
    public sealed class XmlDocument : global::System.Xml.XmlDocument
    {
        public string GetXml()
        {
            return OuterXml;
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    /// <summary>
    /// Creates the app's toast notifier and keeps what it has shown and scheduled.
    /// </summary>
    public static class ToastNotificationManager
    {
        private static readonly ToastNotifier Notifier = new ToastNotifier();

        public static ToastNotifier CreateToastNotifier()
        {
            return Notifier;
        }
    }

    /// <summary>
    /// Shows toasts and keeps the scheduled ones.
    /// </summary>
    public sealed class ToastNotifier
    {
        private readonly List<ScheduledToastNotification> scheduled = new List<ScheduledToastNotification>();

        /// <summary>
        /// The toasts shown, oldest first.
        /// </summary>
        public List<ToastNotification> Shown { get; } = new List<ToastNotification>();

        public void Show(ToastNotification notification)
        {
            lock (Shown)
            {
                Shown.Add(notification);
            }
        }

        public void AddToSchedule(ScheduledToastNotification scheduledToast)
        {
            lock (scheduled)
            {
                scheduled.Add(scheduledToast);
            }
        }

        public void RemoveFromSchedule(ScheduledToastNotification scheduledToast)
        {
            lock (scheduled)
            {
                scheduled.Remove(scheduledToast);
            }
        }

        public IReadOnlyList<ScheduledToastNotification> GetScheduledToastNotifications()
        {
            lock (scheduled)
            {
                return scheduled.ToArray();
            }
        }
    }

    /// <summary>
    /// A toast.
    /// </summary>
    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }
    }

    /// <summary>
    /// A toast to be shown at a later time.
    /// </summary>
    public sealed class ScheduledToastNotification
    {
        public ScheduledToastNotification(XmlDocument content, DateTimeOffset deliveryTime)
        {
        }

        public string Id { get; set; }
    }
}
