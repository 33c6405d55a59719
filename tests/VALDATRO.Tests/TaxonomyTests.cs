using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;

namespace VALDATRO.Tests
{
    public class TaxonomyTests
    {
        private static WebForm UploadForm()
        {
            // The group list appears only after a term store is chosen, and the upload button only
            // after a group is chosen.
            WebForm page = new WebForm("Default.aspx").Select("dwlTermStore", "Managed Metadata Service");
            Assert.Contains("<option value=\"Site Collection\">", page.Html);
            Assert.DoesNotContain("cmdUpload", page.Html);
            page.Select("dwlGroup", "Site Collection");
            Assert.Contains("cmdUpload", page.Html);
            return page;
        }

        private static WebForm Upload(string fileName, string content)
        {
            WebForm page = UploadForm();
            return page.Submit(new Dictionary<string, string> { { page.Name("cmdUpload"), "Upload" } }, fileName, content);
        }

        private static string Labels(XElement term)
        {
            return string.Join(";", term.Elements("label").Select(l => (string)l.Attribute("lcid") + ":" + l.Value));
        }

        [Fact]
        public void CsvUploadImportsTermSetsTermsAndLabels()
        {
            // state.xml persists between runs, so the stamp keeps these term set names unique.
            string stamp = Guid.NewGuid().ToString("N").Substring(0, 8);
            // A row with a name starts a term set, and its third column is its first term. A later
            // row adds the term in its third column, or matches an existing term with the same
            // labels. A fourth column adds a child term. Labels are lcid:text pairs.
            Upload("terms.csv", "Kleuren " + stamp + ",,1043:Rood;1033:Red\n,,1043:Rood;1033:Red,1043:Donkerrood;1033:Dark red\n,,1043:Blauw;1033:Blue,\nVormen " + stamp + ",,1043:Rond;1033:Round\n");

            XElement group = XDocument.Load(CreateEventSourceTests.Root + ".site/state.xml").Descendants("group").Single(g => (string)g.Attribute("name") == "Site Collection");
            XElement colours = group.Elements("termset").Single(s => (string)s.Attribute("name") == "Kleuren " + stamp);
            // Terms keep file order; the repeated Rood row does not add a second Rood.
            Assert.Equal(new[] { "Rood", "Blauw" }, colours.Elements("term").Select(t => (string)t.Attribute("name")));
            XElement red = colours.Elements("term").First();
            Assert.Equal("1043:Rood;1033:Red", Labels(red));
            Assert.Equal("1043:Donkerrood;1033:Dark red", Labels(red.Elements("term").Single()));
            XElement shapes = group.Elements("termset").Single(s => (string)s.Attribute("name") == "Vormen " + stamp);
            Assert.Equal("1043:Rond;1033:Round", Labels(shapes.Elements("term").Single()));
        }

        [Fact]
        public void UploadRefusesAMissingOrNonCsvFile()
        {
            // An empty file name is what a browser sends when no file is chosen.
            Assert.Contains("Enter a valid file", Upload(string.Empty, string.Empty).Html);
            Assert.Contains("Only csv files", Upload("terms.txt", "Kleuren,,1043:Rood;1033:Red\n").Html);
        }

        [Fact]
        public void RefinementPanelShowsTermLabelsForGuids()
        {
            // The panel's filter XML is HTML-encoded inside the page's first pre element.
            string panel = WebUtility.HtmlDecode(new WebForm("Default.aspx").Html.Split(new[] { "<pre>" }, StringSplitOptions.None)[1].Split(new[] { "</pre>" }, StringSplitOptions.None)[0]);
            XElement[] filters = XElement.Parse(panel).Descendants("Filter").ToArray();
            // Filters: a label, and a long site-scoped (-1) label cut to 13 characters; MoreFilters: the Name for an empty label,
            // and the guid of a term that is no longer in the store, as it came.
            Assert.Equal(new[] { "Amsterdam", "North Holland...", "Utrecht", "0d6f5e4c3b2a49188776655443322110", "Word" }, filters.Select(f => (string)f.Element("Value")));
            // Only the two filters shown with a resolved label also get a tooltip.
            Assert.Equal(new[] { "Amsterdam", null, "Utrecht", null, null }, filters.Select(f => (string)f.Element("Tooltip")));
        }
    }
}
