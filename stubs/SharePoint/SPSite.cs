// Stand-in for SharePoint 2010's site objects (Microsoft.SharePoint): SPSite, SPWeb, SPContext, SPSecurity.
// Sites, their property bags and the term stores live in one XML state file named by SP_STATE_FILE.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class SPState
    {
        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("SP_STATE_FILE") ?? "sharepoint-state.xml"; }
        }

        internal static XDocument Load()
        {
            return File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("state"));
        }

        // Writes one top-level element (a site or a term store) back, in place of the stored one with the same key.
        internal static void Save(XElement element, string key)
        {
            XDocument state = Load();
            state.Root.Elements(element.Name).Where(e => (string)e.Attribute(key) == (string)element.Attribute(key)).Remove();
            state.Root.Add(element);
            state.Save(FilePath);
        }
    }

    public class SPSite : IDisposable
    {
        public SPSite(string requestUrl)
        {
            this.Url = requestUrl.TrimEnd('/');
            this.RootWeb = new SPWeb(this.Url);
        }

        public string Url { get; private set; }

        public SPWeb RootWeb { get; private set; }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly string url;

        internal SPWeb(string url)
        {
            this.url = url;
            this.AllProperties = new Hashtable();
            foreach (XElement site in SPState.Load().Root.Elements("site").Where(s => (string)s.Attribute("url") == url))
            {
                foreach (XElement property in site.Elements("property"))
                {
                    this.AllProperties[(string)property.Attribute("key")] = property.Value;
                }
            }
        }

        public Hashtable AllProperties { get; private set; }

        public void Update()
        {
            XElement site = new XElement("site", new XAttribute("url", this.url));
            foreach (DictionaryEntry entry in this.AllProperties)
            {
                site.Add(new XElement("property", new XAttribute("key", entry.Key), entry.Value));
            }
            SPState.Save(site, "url");
        }

        public void Dispose()
        {
        }
    }

    public class SPContext
    {
        public static SPContext Current
        {
            get { return HttpContext.Current == null ? null : new SPContext(); }
        }

        // The site of the current request: its scheme, host and port.
        public SPSite Site
        {
            get { return new SPSite(HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority)); }
        }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }
}
