// Stand-in for the Windows Runtime app host: background-task registrations and their triggers. The tasks themselves
// are not in this repository: an application trigger that is requested reports each task registered with it as
// completed, and a test reports a task's progress in its place.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Windows.ApplicationModel.Background
{
    /// <summary>
    /// What starts a background task.
    /// </summary>
    public interface IBackgroundTrigger
    {
    }

    /// <summary>
    /// What must hold for a background task to run.
    /// </summary>
    public interface IBackgroundCondition
    {
    }

    /// <summary>
    /// A registered background task.
    /// </summary>
    public interface IBackgroundTaskRegistration
    {
        string Name { get; }

        event BackgroundTaskProgressEventHandler Progress;

        event BackgroundTaskCompletedEventHandler Completed;
    }

    public delegate void BackgroundTaskProgressEventHandler(BackgroundTaskRegistration sender, BackgroundTaskProgressEventArgs args);

    public delegate void BackgroundTaskCompletedEventHandler(BackgroundTaskRegistration sender, BackgroundTaskCompletedEventArgs args);

    /// <summary>
    /// Progress reported by a running task.
    /// </summary>
    public sealed class BackgroundTaskProgressEventArgs
    {
        public uint Progress { get; internal set; }
    }

    /// <summary>
    /// Completion of a task.
    /// </summary>
    public sealed class BackgroundTaskCompletedEventArgs
    {
    }

    /// <summary>
    /// A registration kept in AllTasks until it is unregistered.
    /// </summary>
    public sealed class BackgroundTaskRegistration : IBackgroundTaskRegistration
    {
        private static readonly ConcurrentDictionary<Guid, IBackgroundTaskRegistration> Tasks = new ConcurrentDictionary<Guid, IBackgroundTaskRegistration>();

        internal BackgroundTaskRegistration(string name, IBackgroundTrigger trigger)
        {
            Name = name;
            Trigger = trigger;
            Tasks[TaskId] = this;
        }

        public static IReadOnlyDictionary<Guid, IBackgroundTaskRegistration> AllTasks => Tasks;

        public Guid TaskId { get; } = Guid.NewGuid();

        public string Name { get; }

        public IBackgroundTrigger Trigger { get; }

        public event BackgroundTaskProgressEventHandler Progress;

        public event BackgroundTaskCompletedEventHandler Completed;

        public void Unregister(bool cancelTask)
        {
            Tasks.TryRemove(TaskId, out _);
        }

        internal void Complete()
        {
            Completed?.Invoke(this, new BackgroundTaskCompletedEventArgs());
        }

        /// <summary>
        /// The running task's report of its progress, which reaches the app on a background thread.
        /// </summary>
        public Task ReportProgress(uint progress)
        {
            return Task.Run(() => Progress?.Invoke(this, new BackgroundTaskProgressEventArgs { Progress = progress }));
        }
    }

    /// <summary>
    /// Result of requesting an application trigger.
    /// </summary>
    public enum ApplicationTriggerResult
    {
        Allowed,
        CurrentlyRunning,
        DisabledByPolicy,
        UnknownError
    }

    /// <summary>
    /// A trigger the app fires itself.
    /// </summary>
    public sealed class ApplicationTrigger : IBackgroundTrigger
    {
        public Task<ApplicationTriggerResult> RequestAsync()
        {
            var registrations = BackgroundTaskRegistration.AllTasks.Values.OfType<BackgroundTaskRegistration>().Where(task => task.Trigger == this).ToList();
            registrations.ForEach(task => task.Complete());
            return Task.FromResult(registrations.Count > 0 ? ApplicationTriggerResult.Allowed : ApplicationTriggerResult.UnknownError);
        }
    }

    public enum SystemTriggerType
    {
        UserPresent,
        SessionConnected,
        TimeZoneChange,
        PowerStateChange
    }

    /// <summary>
    /// A trigger fired by a system event.
    /// </summary>
    public sealed class SystemTrigger : IBackgroundTrigger
    {
        public SystemTrigger(SystemTriggerType triggerType, bool oneShot)
        {
        }
    }

    /// <summary>
    /// A trigger fired every so many minutes.
    /// </summary>
    public sealed class TimeTrigger : IBackgroundTrigger
    {
        public TimeTrigger(uint freshnessTime, bool oneShot)
        {
        }
    }

    public enum SystemConditionType
    {
        UserPresent
    }

    /// <summary>
    /// A system state that must hold.
    /// </summary>
    public sealed class SystemCondition : IBackgroundCondition
    {
        public SystemCondition(SystemConditionType conditionType)
        {
        }
    }
}
