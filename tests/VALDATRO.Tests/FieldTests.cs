using System.Collections.Generic;
using System.IO;
using System.Xml;
using Ixdezo.Shared.AnonymousOfficeFileOpener.Features.ANONOFFICEFILEOPENER;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using VALDATRO.CustomFieldTypes;
using Xunit;

namespace VALDATRO.Tests
{
    public class FieldTests
    {
        private static AdvancedComputedField Field()
        {
            SPFieldCollection fields = new SPFieldCollection();
            // The schema has FieldRefs but no DisplayPattern, so the tests cover both an existing
            // and a missing node.
            fields.AddFieldAsXml("<Field Type=\"AdvancedComputedField\" Name=\"FullName\"><FieldRefs><FieldRef Name=\"FirstName\" /></FieldRefs></Field>");
            return new AdvancedComputedField(fields, "FullName");
        }

        [Fact]
        public void InnerXmlOfNodesRoundTrips()
        {
            AdvancedComputedField field = Field();
            Assert.Equal("<FieldRef Name=\"FirstName\" />", field.GetInnerXmlForNode("FieldRefs"));
            // A node that is not in the schema gives null, not an empty string.
            Assert.Null(field.GetInnerXmlForNode("DisplayPattern"));

            field.SetInnerXmlForNode("FieldRefs", "<FieldRef Name=\"LastName\" />");
            // A missing node is created as the last child, so SchemaXml lists FieldRefs before
            // DisplayPattern.
            field.SetInnerXmlForNode("DisplayPattern", "<Column Name=\"LastName\" />");
            Assert.Equal("<FieldRef Name=\"LastName\" />", field.GetInnerXmlForNode("FieldRefs"));
            Assert.Equal("<Column Name=\"LastName\" />", field.GetInnerXmlForNode("DisplayPattern"));
            Assert.Contains("<FieldRefs><FieldRef Name=\"LastName\" /></FieldRefs><DisplayPattern>", field.SchemaXml);
        }

        [Fact]
        public void MalformedInnerXmlIsRefused()
        {
            AdvancedComputedField field = Field();
            // An unclosed element throws, and the node keeps its previous content.
            Assert.Throws<XmlException>(() => field.SetInnerXmlForNode("FieldRefs", "<FieldRef Name=\"LastName\">"));
            Assert.Equal("<FieldRef Name=\"FirstName\" />", field.GetInnerXmlForNode("FieldRefs"));
        }

        [Fact]
        public void EditorShowsAndSavesTheFieldsNodes()
        {
            WebForm page = new WebForm("FieldEdit.aspx");
            // The page shows the inner XML HTML-encoded in its text boxes.
            Assert.Contains("&lt;FieldRef Name=&quot;FirstName&quot; /&gt;", page.Html);
            page.Submit(new Dictionary<string, string>
            {
                { page.Name("iftxtFieldRefs"), "<FieldRef Name=\"Title\" />" },
                { page.Name("iftxtDisplayPattern"), "<Column Name=\"Title\" />" },
                { page.Name("save"), "OK" },
            });
            // After saving, the page shows the updated schema, again HTML-encoded.
            Assert.Contains("&lt;FieldRefs&gt;&lt;FieldRef Name=&quot;Title&quot; /&gt;&lt;/FieldRefs&gt;&lt;DisplayPattern&gt;&lt;Column Name=&quot;Title&quot; /&gt;&lt;/DisplayPattern&gt;", page.Html);
        }

        [Fact]
        public void FeatureAddsAndRemovesTheModuleInWebConfig()
        {
            string webConfig = Path.GetTempFileName();
            // The feature edits a copy, not the shared file; overwrite is needed because
            // GetTempFileName already created the file.
            File.Copy(CreateEventSourceTests.Root + "stubs/HostSite/web.config", webConfig, true);
            SPFeatureReceiverProperties properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = new SPWebApplication(webConfig) } };
            const string Module = "configuration/system.webServer/modules/add[@name='AnonymousOfficeFileOpenerModule']";
            ANONOFFICEFILEOPENEREventReceiver receiver = new ANONOFFICEFILEOPENEREventReceiver();

            receiver.FeatureActivated(properties);
            XmlDocument config = new XmlDocument();
            config.Load(webConfig);
            Assert.StartsWith("Ixdezo.Shared.AnonymousOfficeFileOpener.Modules.AnonymousOfficeFileOpenerModule, Ixdezo.Shared.AnonymousOfficeFileOpener,", config.SelectSingleNode(Module).Attributes["type"].Value);

            receiver.FeatureDeactivating(properties);
            config.Load(webConfig);
            Assert.Null(config.SelectSingleNode(Module));
            // Deactivating removes only the module entry; the httpModules section stays in place.
            Assert.NotNull(config.SelectSingleNode("configuration/system.web/httpModules"));
        }
    }
}
