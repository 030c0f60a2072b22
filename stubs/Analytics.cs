// Stand-in for the analytics service (IXVEVO.Analytics): data classes are registered, events collected and sent in
// memory, with no network. Consent is not granted until a caller sets it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXVEVO.Analytics.Consent;
using IXVEVO.Analytics.DataClass;
using IXVEVO.Analytics.Emitters;

namespace IXVEVO.Analytics.DataClass
{
    /// <summary>
    /// Names a data class and its schema version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataClassInfoAttribute : Attribute
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// Describes a field of a data class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DataClassFieldInfoAttribute : Attribute
    {
        public DataClassFieldInfoAttribute(string order)
        {
        }

        public string Type { get; set; }

        public string Name { get; set; }

        public bool Nullable { get; set; }
    }

    /// <summary>
    /// Base of every data class.
    /// </summary>
    public class BaseDataClass
    {
        public DateTime DateTime { get; set; }
    }
}

namespace IXVEVO.Analytics.Emitters
{
    public enum AnalyticsResult
    {
        Success,
        InvalidDataClass,
        DataClassNotRegistered,
        RequiredFieldMissing
    }

    public enum DataEmitterType
    {
        HTTP_REST
    }
}

namespace IXVEVO.Analytics.Consent
{
    /// <summary>
    /// The user's consent.
    /// </summary>
    public sealed class ConsentObject
    {
        public ProcessingPermissions ProcessingPermissions { get; set; } = new ProcessingPermissions();
    }

    /// <summary>
    /// What the user allows the data to be used for.
    /// </summary>
    public sealed class ProcessingPermissions
    {
        public enum ProcessingPermissionValue
        {
            NotSet,
            Granted,
            Denied
        }

        public ProcessingPermissionValue Marketing { get; set; }

        public ProcessingPermissionValue ProductEnhancement { get; set; }

        public ProcessingPermissionValue Support { get; set; }
    }
}

namespace IXVEVO.Analytics.Session
{
    /// <summary>
    /// A session of one app: its registered data classes and collected events.
    /// </summary>
    public sealed class AnalyticsSession
    {
        private readonly HashSet<Type> registered = new HashSet<Type>();

        private readonly List<IDictionary<string, object>> collected = new List<IDictionary<string, object>>();

        public AnalyticsSession(string application, string version, DataEmitterType emitterType, string endpoint, string settings)
        {
        }

        /// <summary>
        /// The user's consent, shared by every session.
        /// </summary>
        public static ConsentObject Consent { get; set; } = new ConsentObject();

        /// <summary>
        /// The events handed over by SendEvents, copied as they were collected.
        /// </summary>
        public static List<IDictionary<string, object>> Sent { get; } = new List<IDictionary<string, object>>();

        public AnalyticsResult RegisterDataClass(Type dataClass)
        {
            if (dataClass.GetCustomAttribute<DataClassInfoAttribute>() == null)
            {
                return AnalyticsResult.InvalidDataClass;
            }

            registered.Add(dataClass);
            return AnalyticsResult.Success;
        }

        /// <summary>
        /// Collects a copy of the event's fields, the data class being registered and every required field set.
        /// </summary>
        public AnalyticsResult CollectEvent(BaseDataClass data)
        {
            if (!registered.Contains(data.GetType()))
            {
                return AnalyticsResult.DataClassNotRegistered;
            }

            var fields = data.GetType().GetProperties().Where(p => p.GetCustomAttribute<DataClassFieldInfoAttribute>() != null).ToList();
            if (fields.Any(p => !p.GetCustomAttribute<DataClassFieldInfoAttribute>().Nullable && p.GetValue(data) == null))
            {
                return AnalyticsResult.RequiredFieldMissing;
            }

            var copy = fields.ToDictionary(p => p.GetCustomAttribute<DataClassFieldInfoAttribute>().Name, p => p.GetValue(data));
            copy["datetime"] = data.DateTime;
            lock (Sent)
            {
                collected.Add(copy);
            }

            return AnalyticsResult.Success;
        }

        public AnalyticsResult SendEvents()
        {
            lock (Sent)
            {
                Sent.AddRange(collected);
                collected.Clear();
            }

            return AnalyticsResult.Success;
        }

        public void GetConsent(out ConsentObject consent)
        {
            consent = Consent;
        }
    }
}
