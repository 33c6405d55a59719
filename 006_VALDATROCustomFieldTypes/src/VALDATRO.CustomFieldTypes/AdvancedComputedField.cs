/*
 * Adds XML-level editing to a SharePoint computed field and supplies a settings control that uses
 * it. The field reaches non-public field methods by reflection, reading a named node's children as
 * indented text and writing text back into that node. The editor fills its two text boxes from the
 * FieldRefs and DisplayPattern nodes and writes them back on save.
 */
using System.Reflection;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace VALDATRO.CustomFieldTypes
{
    public class AdvancedComputedField : SPFieldComputed
    {
        public AdvancedComputedField(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {

        }
        public AdvancedComputedField(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {

        }

        public void SetInnerXmlForNode(string nodeName, string innerXml)
        {
            var type = base.GetType();
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            // Wrapping the text in an element named nodeName makes XmlDocument validate it, so
            // malformed markup throws before the field changes; "" yields
            // "<FieldRefs></FieldRefs>", whose inner XML is empty.
            doc.LoadXml(string.Format("<{0}>{1}</{0}>", nodeName, innerXml));
            // Non-public flags only, so this cannot match the public method here and loop back
            // into itself.
            var method = type.GetMethod("SetInnerXmlForNode",
                BindingFlags.NonPublic | BindingFlags.Instance);
            // The parsed, re-serialized children are stored, not the raw text box string.
            method.Invoke(this, new object[] { nodeName, doc.DocumentElement.InnerXml });
        }

        public string GetInnerXmlForNode(string nodeName)
        {
            string result = null;
            var type = base.GetType();
            var method = type.GetMethod("GetNodeFromXmlDom",
                BindingFlags.NonPublic | BindingFlags.Instance);
            XmlNode node = method.Invoke(this, new object[] { nodeName }) as XmlNode;
            // A missing node returns null, which leaves the editor's text box empty.
            if (null != node)
            {
                var sb = new System.Text.StringBuilder();
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                // Fragment conformance allows several sibling children, such as multiple FieldRef
                // elements, with no single root.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                using (var xw = XmlWriter.Create(sb, settings))
                {
                    node.WriteContentTo(xw);
                }
                result = sb.ToString();
            }
            return result;
        }
    }

    public class AdvancedComputedFieldEditor : System.Web.UI.UserControl, IFieldEditor
    {
        protected InputFormTextBox iftxtFieldRefs;
        protected InputFormTextBox iftxtDisplayPattern;

        public bool DisplayAsNewSection
        {
            get { return false; }
        }

        public void InitializeWithField(SPField field)
        {
            // Filled only on first load so a postback keeps the user's edits.
            if (!IsPostBack)
            {
                AdvancedComputedField f = field as AdvancedComputedField;
                if (null != f)
                {
                    iftxtFieldRefs.Text = f.GetInnerXmlForNode("FieldRefs");
                    iftxtDisplayPattern.Text = f.GetInnerXmlForNode("DisplayPattern");
                }
            }
        }

        public void OnSaveChange(SPField field, bool isNewField)
        {
            AdvancedComputedField f = field as AdvancedComputedField;
            if (null != f)
            {
                f.SetInnerXmlForNode("FieldRefs", iftxtFieldRefs.Text);
                f.SetInnerXmlForNode("DisplayPattern", iftxtDisplayPattern.Text);
            }
        }
    }
}
