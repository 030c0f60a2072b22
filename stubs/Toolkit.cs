// Stand-in for the UWP toolkit's pieces that the served package does not hold on this platform: the background-task
// helper, over the background-task stand-in, and the toast content's XML document.
using System.Linq;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.ApplicationModel.Background;
using Windows.Data.Xml.Dom;

namespace Microsoft.Toolkit.Uwp.Helpers
{
    /// <summary>
    /// Registers and unregisters background tasks by name.
    /// </summary>
    public static class BackgroundTaskHelper
    {
        /// <summary>
        /// Registers a task, or returns the one of that name; forceRegister replaces it.
        /// </summary>
        public static BackgroundTaskRegistration Register(string taskName, string taskEntryPoint, IBackgroundTrigger trigger, bool forceRegister = false, bool enforceConditions = true, params IBackgroundCondition[] conditions)
        {
            var existing = BackgroundTaskRegistration.AllTasks.Values.OfType<BackgroundTaskRegistration>().FirstOrDefault(task => task.Name == taskName);
            if (existing != null && !forceRegister)
            {
                return existing;
            }

            existing?.Unregister(true);
            return new BackgroundTaskRegistration(taskName, trigger);
        }

        /// <summary>
        /// Registers a task that needs the network, or returns the one of that name.
        /// </summary>
        public static BackgroundTaskRegistration Register(string taskName, string taskEntryPoint, IBackgroundTrigger trigger, bool isNetworkRequested, params IBackgroundCondition[] conditions)
        {
            return Register(taskName, taskEntryPoint, trigger, false, true, conditions);
        }

        public static void Unregister(BackgroundTaskRegistration backgroundTaskRegistration, bool forceExit = true)
        {
            backgroundTaskRegistration.Unregister(forceExit);
        }
    }
}

namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>
    /// The toast content as the XML document a toast notification takes.
    /// </summary>
    public static class ToastContentExtensions
    {
        public static XmlDocument GetXml(this ToastContent content)
        {
            var document = new XmlDocument();
            document.LoadXml(content.GetContent());
            return document;
        }
    }
}
