// Stand-in for SharePoint Server 2010's user profile synchronization connection (Microsoft.Office.Server.UserProfiles).
// It is made from a DSML schema file; its DSML comes from the sync assembly loaded, as the callers load it, with
// Assembly.LoadFile of UPSYNC_ASSEMBLY_PATH, so that both see the same types.
using System;
using System.Collections;
using System.Reflection;

namespace Microsoft.Office.Server.UserProfiles
{
    public class Connection
    {
        private readonly object dsml;

        public Connection(string dsmlSchemaFile)
        {
            string path = Environment.GetEnvironmentVariable("UPSYNC_ASSEMBLY_PATH") ?? @"C:\Windows\assembly\GAC_MSIL\Microsoft.Office.Server.UserProfiles.Synchronization\14.0.0.0__71e9bce111e9429c\Microsoft.Office.Server.UserProfiles.Synchronization.dll";
            Type dsmlType = Assembly.LoadFile(path).GetType("Microsoft.Office.Server.UserProfiles.Synchronization.DSML");
            this.dsml = Activator.CreateInstance(dsmlType, System.IO.Path.GetFullPath(dsmlSchemaFile));
        }

        internal object DSML
        {
            get { return this.dsml; }
        }

        // The List<FilterSet> last given to SetExclusionFilters.
        public IList ExclusionFilters { get; private set; }

        internal void SetExclusionFilters(IList filterSets)
        {
            this.ExclusionFilters = filterSets;
        }
    }
}
