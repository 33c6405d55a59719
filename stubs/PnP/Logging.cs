// Stand-in for the patterns & practices logging (Microsoft.Practices.SharePoint.Common.Logging): diagnostics areas
// and categories saved through the config manager, their event sources, and a logger for operations and developers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Practices.SharePoint.Common.Configuration;
using Microsoft.Practices.SharePoint.Common.ServiceLocation;

namespace Microsoft.Practices.SharePoint.Common.Logging
{
    public class DiagnosticsCategory
    {
        public DiagnosticsCategory()
        {
        }

        public DiagnosticsCategory(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }
    }

    public class DiagnosticsCategoryCollection : Collection<DiagnosticsCategory>
    {
    }

    public class DiagnosticsArea
    {
        public DiagnosticsArea()
        {
            this.DiagnosticsCategories = new DiagnosticsCategoryCollection();
        }

        public DiagnosticsArea(string name) : this()
        {
            this.Name = name;
        }

        public string Name { get; set; }

        public DiagnosticsCategoryCollection DiagnosticsCategories { get; set; }
    }

    public class DiagnosticsAreaCollection : Collection<DiagnosticsArea>
    {
        private const string ConfigKey = "Microsoft.Practices.SharePoint.Common.DiagnosticsAreas";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<DiagnosticsArea>));
        private readonly ConfigManager configManager;

        public DiagnosticsAreaCollection(IConfigManager configManager)
        {
            // Only a ConfigManager is accepted here: any other IConfigManager throws
            // InvalidCastException, whereas the library's collection works through the interface.
            this.configManager = (ConfigManager)configManager;
            string saved = this.configManager[ConfigKey];
            if (saved != null)
            {
                foreach (DiagnosticsArea area in (List<DiagnosticsArea>)Serializer.Deserialize(new StringReader(saved)))
                {
                    this.Add(area);
                }
            }
        }

        public DiagnosticsArea this[string name]
        {
            get { return this.FirstOrDefault(a => string.Equals(a.Name, name, System.StringComparison.OrdinalIgnoreCase)); }
        }

        public void SaveConfiguration()
        {
            StringWriter writer = new StringWriter();
            Serializer.Serialize(writer, this.ToList());
            this.configManager[ConfigKey] = writer.ToString();
        }
    }

    public static class DiagnosticsAreaEventSource
    {
        public const string EventLogName = "Application";

        // Creates an event source for every configured area that has none.
        public static void EnsureConfiguredAreasRegistered()
        {
            IConfigManager configManager = SharePointServiceLocator.GetCurrent().GetInstance<IConfigManager>();
            foreach (DiagnosticsArea area in new DiagnosticsAreaCollection(configManager))
            {
                if (!EventLog.SourceExists(area.Name))
                {
                    EventLog.CreateEventSource(area.Name, EventLogName);
                }
            }
        }
    }

    public enum SandboxEventSeverity
    {
        ErrorServiceCorrupted
    }

    public interface ILogger
    {
        void LogToOperations(string message, int eventId, SandboxEventSeverity severity, string category);

        void TraceToDeveloper(string message, int eventId, string category);
    }

    // Operations entries go to the event log under the category's area (the part before '/'); developer traces go to
    // System.Diagnostics.Trace, whose listeners the host's configuration names.
    public class SharePointLogger : ILogger
    {
        public void LogToOperations(string message, int eventId, SandboxEventSeverity severity, string category)
        {
            // The severity argument is ignored and every entry is written as an Error to the
            // Windows event log, unlike the library's logger, which passes the given severity on.
            EventLog.WriteEntry(category.Split('/')[0], message, EventLogEntryType.Error, eventId);
        }

        public void TraceToDeveloper(string message, int eventId, string category)
        {
            Trace.WriteLine(string.Format("{0}; EventId: {1}; {2}", category, eventId, message));
            Trace.Flush();
        }
    }
}
