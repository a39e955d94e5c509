// Stand-in for the I/O configuration manager: configurations are files in a depot folder (a setting, or a test, names the folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.IOConfigurationFramework
{
    public static class IOConfigsConstants
    {
        private static string sImportDepotPath;

        // The folder of the importable configurations: the SEQEDIT_IOCONFIG_DEPOT environment variable, else a
        // folder in the user's local application data; a test may set it.
        public static string ImportDepotPath
        {
            get
            {
                if (sImportDepotPath == null)
                {
                    string fromSetting = Environment.GetEnvironmentVariable("SEQEDIT_IOCONFIG_DEPOT");
                    sImportDepotPath = !string.IsNullOrEmpty(fromSetting) ? fromSetting
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IOConfigurations");
                }
                return sImportDepotPath;
            }
            set { sImportDepotPath = value; }
        }
    }

    // A configuration file: <IOConfiguration IconPath="..."/>.
    public class IOConfiguration
    {
        private IOConfiguration(string iconPath)
        {
            IconPath = iconPath;
        }

        public string IconPath { get; private set; }

        internal static IOConfiguration Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            return new IOConfiguration(root == null ? string.Empty : root.GetAttribute("IconPath"));
        }
    }

    public class IOConfigurationManager
    {
        private static readonly Dictionary<Engine, IOConfigurationManager> sInstances = new Dictionary<Engine, IOConfigurationManager>();
        private readonly Dictionary<string, IOConfiguration> mLoaded = new Dictionary<string, IOConfiguration>(StringComparer.OrdinalIgnoreCase);

        private IOConfigurationManager()
        {
        }

        public static IOConfigurationManager GetInstance(Engine engine)
        {
            lock (sInstances)
            {
                IOConfigurationManager manager;
                if (!sInstances.TryGetValue(engine, out manager))
                    sInstances[engine] = manager = new IOConfigurationManager();
                return manager;
            }
        }

        public static void CleanupForShutdown()
        {
            lock (sInstances)
            {
                foreach (IOConfigurationManager manager in sInstances.Values)
                    manager.CallCleanupForPlugins();
                sInstances.Clear();
            }
        }

        // The configuration files of the depot, as paths relative to it.
        public IReadOnlyList<string> GetListOfConfiguration()
        {
            List<string> names = new List<string>();
            string depot = IOConfigsConstants.ImportDepotPath;
            if (Directory.Exists(depot))
            {
                foreach (string file in Directory.GetFiles(depot, "*", SearchOption.AllDirectories))
                    names.Add(file.Substring(depot.Length).TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
            }
            names.Sort(StringComparer.OrdinalIgnoreCase);
            return names;
        }

        public bool TryGetIOConfiguration(string path, out IOConfiguration configuration)
        {
            lock (mLoaded)
            {
                if (mLoaded.TryGetValue(path, out configuration))
                    return true;
                if (!File.Exists(path))
                    return false;
                try
                {
                    configuration = IOConfiguration.Load(path);
                }
                catch (XmlException)
                {
                    return false;
                }
                mLoaded[path] = configuration;
                return true;
            }
        }

        public void CallCleanupForPlugins()
        {
            lock (mLoaded)
                mLoaded.Clear();
        }
    }
}

namespace NationalInstruments.TestStand.IOConfigurationUI
{
    public static class IOConfigUIHelper
    {
        // The index of the configuration's icon in the shared icon list.
        public static int GetIconIndex(Engine engine, string iconPath, out string errorMessage)
        {
            if (string.IsNullOrEmpty(iconPath))
            {
                errorMessage = MiscUtil.RString(engine, "IO_CONFIGURATION", "NO_ICON");
                return -1;
            }
            errorMessage = string.Empty;
            return TSImages.ImageList.Images.IndexOfKey(iconPath);
        }
    }
}
