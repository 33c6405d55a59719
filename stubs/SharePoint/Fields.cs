// Stand-in for SharePoint 2010's field types and field editor contract (Microsoft.SharePoint, Microsoft.SharePoint.WebControls).
// A field is its schema XML: <Field Type Name DisplayName>...</Field>.
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPFieldCollection
    {
        internal readonly Dictionary<string, string> Schemas = new Dictionary<string, string>();

        public string AddFieldAsXml(string schemaXml)
        {
            string name = (string)XElement.Parse(schemaXml).Attribute("Name");
            this.Schemas[name] = schemaXml;
            return name;
        }
    }

    public class SPField
    {
        private readonly SPFieldCollection fields;
        private readonly XmlDocument schema = new XmlDocument();

        public SPField(SPFieldCollection fields, string fieldName)
        {
            this.fields = fields;
            this.schema.LoadXml(fields.Schemas[fieldName]);
        }

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            this.fields = fields;
            this.schema.LoadXml(new XElement("Field", new XAttribute("Type", typeName), new XAttribute("Name", displayName), new XAttribute("DisplayName", displayName)).ToString());
        }

        public string SchemaXml
        {
            get { return this.schema.OuterXml; }
        }

        public void Update()
        {
            this.fields.Schemas[this.schema.DocumentElement.GetAttribute("Name")] = this.SchemaXml;
        }

        internal void SetInnerXmlForNode(string nodeName, string innerXml)
        {
            XmlNode node = this.GetNodeFromXmlDom(nodeName) ?? this.schema.DocumentElement.AppendChild(this.schema.CreateElement(nodeName));
            node.InnerXml = innerXml;
        }

        internal XmlNode GetNodeFromXmlDom(string nodeName)
        {
            return this.schema.DocumentElement[nodeName];
        }
    }

    public class SPFieldComputed : SPField
    {
        public SPFieldComputed(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {
        }

        public SPFieldComputed(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public interface IFieldEditor
    {
        bool DisplayAsNewSection { get; }

        void InitializeWithField(SPField field);

        void OnSaveChange(SPField field, bool isNewField);
    }

    /// <summary>
    /// Only a plain TextBox in this stub; SharePoint's own InputFormTextBox adds rich-text options
    /// such as RichText.
    /// </summary>
    public class InputFormTextBox : TextBox
    {
    }
}
