// Stand-in for the Windows Runtime app host: the package of the running program, the main view and the strings resource.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Core;

namespace Windows.ApplicationModel
{
    /// <summary>
    /// The package of the running program: its name, version and folder.
    /// </summary>
    public sealed class Package
    {
        private static readonly AssemblyName Entry = (Assembly.GetEntryAssembly() ?? typeof(Package).Assembly).GetName();

        public static Package Current { get; } = new Package();

        public PackageId Id { get; } = new PackageId
        {
            FamilyName = Entry.Name,
            Version = new PackageVersion
            {
                Major = (ushort)Entry.Version.Major,
                Minor = (ushort)Entry.Version.Minor,
                Build = (ushort)Entry.Version.Build,
                Revision = (ushort)Entry.Version.Revision
            }
        };

        public string EffectivePath { get; } = AppContext.BaseDirectory;
    }

    /// <summary>
    /// Identity of a package.
    /// </summary>
    public sealed class PackageId
    {
        public string FamilyName { get; internal set; }

        public PackageVersion Version { get; internal set; }
    }

    /// <summary>
    /// Version of a package.
    /// </summary>
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }
}

namespace Windows.ApplicationModel.Core
{
    /// <summary>
    /// The app's main view, whose window dispatches to the UI thread.
    /// </summary>
    public static class CoreApplication
    {
        public static CoreApplicationView MainView { get; } = new CoreApplicationView();
    }

    /// <summary>
    /// A view of the app.
    /// </summary>
    public sealed class CoreApplicationView
    {
        public CoreWindow CoreWindow { get; } = new CoreWindow();
    }
}

namespace Windows.ApplicationModel.Resources
{
    /// <summary>
    /// Reads the strings of Strings/&lt;language&gt;/Resources.resw beside the program, en-US when the
    /// user's language has none.
    /// </summary>
    public sealed class ResourceLoader
    {
        private readonly XDocument strings;

        public ResourceLoader()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Strings");
            string file = Path.Combine(folder, global::System.Globalization.CultureInfo.CurrentUICulture.Name, "Resources.resw");
            strings = XDocument.Load(File.Exists(file) ? file : Path.Combine(folder, "en-US", "Resources.resw"));
        }

        public string GetString(string resource)
        {
            return strings.Root.Elements("data").Where(d => (string)d.Attribute("name") == resource).Select(d => (string)d.Element("value")).FirstOrDefault() ?? string.Empty;
        }
    }
}
