// Stand-in for the Windows Runtime app host: Windows.Storage. Settings live in memory for the life of the process.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Windows.ApplicationModel;

namespace Windows.Storage
{
    /// <summary>
    /// The app's data: local and roaming settings and the local folder.
    /// </summary>
    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();

        public ApplicationDataContainer RoamingSettings { get; } = new ApplicationDataContainer();

        public StorageFolder LocalFolder { get; } = new StorageFolder(Path.Combine(Path.GetTempPath(), Package.Current.Id.FamilyName, "LocalState"));
    }

    /// <summary>
    /// A settings container.
    /// </summary>
    public sealed class ApplicationDataContainer
    {
        public ApplicationDataContainerSettings Values { get; } = new ApplicationDataContainerSettings();
    }

    /// <summary>
    /// Settings values; a missing key reads as null.
    /// </summary>
    public sealed class ApplicationDataContainerSettings
    {
        private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        public object this[string key]
        {
            get { return values.TryGetValue(key, out object value) ? value : null; }
            set { values[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return values.TryRemove(key, out _);
        }

        public void Clear()
        {
            values.Clear();
        }
    }

    /// <summary>
    /// Several values stored under one setting; a missing key reads as null.
    /// </summary>
    public sealed class ApplicationDataCompositeValue
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return values.TryGetValue(key, out object value) ? value : null; }
            set { values[key] = value; }
        }
    }

    /// <summary>
    /// A folder of the app's data, created on first use.
    /// </summary>
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Directory.CreateDirectory(path);
            Path = path;
        }

        public string Path { get; }
    }
}
