// Stand-in for SharePoint 2010's features and web applications (Microsoft.SharePoint, Microsoft.SharePoint.Administration).
// A web application is its web.config file; applying the modifications edits that file.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public class SPFeature
    {
        public object Parent { get; set; }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public class SPWebApplication
    {
        public SPWebApplication(string webConfigPath)
        {
            this.WebConfigModifications = new Collection<SPWebConfigModification>();
            this.WebService = new SPWebService(this, webConfigPath);
        }

        public Collection<SPWebConfigModification> WebConfigModifications { get; private set; }

        public SPWebService WebService { get; private set; }

        /// <summary>
        /// Update does nothing in this stub; in SharePoint it saves the web application, with its
        /// modification list, to the configuration database.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPWebService
    {
        private readonly SPWebApplication application;
        private readonly string webConfigPath;
        private readonly List<SPWebConfigModification> applied = new List<SPWebConfigModification>();

        internal SPWebService(SPWebApplication application, string webConfigPath)
        {
            this.application = application;
            this.webConfigPath = webConfigPath;
        }

        public void ApplyWebConfigModifications()
        {
            XmlDocument config = new XmlDocument();
            config.Load(this.webConfigPath);
            // Removals rest on the list this object keeps in memory, so only modifications applied
            // earlier through the same object are taken out; SharePoint keeps that record with the
            // web application.
            foreach (SPWebConfigModification removed in this.applied.Except(this.application.WebConfigModifications))
            {
                foreach (XmlNode node in config.SelectNodes(removed.Path + "/" + removed.Name))
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            foreach (SPWebConfigModification modification in this.application.WebConfigModifications.OrderBy(m => m.Sequence))
            {
                XmlNode parent = config.SelectSingleNode(modification.Path);
                if (parent.SelectSingleNode(modification.Name) == null)
                {
                    XmlDocumentFragment fragment = config.CreateDocumentFragment();
                    fragment.InnerXml = modification.Value;
                    parent.AppendChild(fragment);
                }
            }
            config.Save(this.webConfigPath);
            this.applied.Clear();
            this.applied.AddRange(this.application.WebConfigModifications);
        }
    }

    public class SPWebConfigModification
    {
        public enum SPWebConfigModificationType
        {
            EnsureChildNode
        }

        public string Owner { get; set; }

        public string Path { get; set; }

        public string Name { get; set; }

        public uint Sequence { get; set; }

        public SPWebConfigModificationType Type { get; set; }

        public string Value { get; set; }

        // Modifications compare by value: a receiver removes fresh instances of what it added.
        public override bool Equals(object obj)
        {
            SPWebConfigModification other = obj as SPWebConfigModification;
            return other != null && this.ToString() == other.ToString();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public override string ToString()
        {
            return string.Join("|", this.Owner, this.Path, this.Name, this.Sequence, this.Type, this.Value);
        }
    }
}
