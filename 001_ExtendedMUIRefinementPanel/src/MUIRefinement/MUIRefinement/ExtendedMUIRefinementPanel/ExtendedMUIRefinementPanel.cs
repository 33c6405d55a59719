using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Office.Server.Search.WebControls;
using System.Web.UI;
using System.ComponentModel;
using Microsoft.SharePoint.Taxonomy;
using System.Globalization;

namespace MUIRefinement.ExtendedMUIRefinementPanel
{
    /// <summary>
    /// ExtendedMUIRefinement
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class ExtendedMUIRefinementPanel : RefinementWebPart
    {
        private RefinementManager _manager;

        /// <summary>
        /// GetXPathNavigator override with Managed MetaData logic
        /// </summary>
        /// <param name="viewPath"></param>
        /// <returns>XPathNavigator</returns>
        protected override XPathNavigator GetXPathNavigator(string viewPath)
        {
            XmlDocument xml = this._manager.GetRefinementXml();
            if (xml == null)
            {
                return base.GetXPathNavigator(viewPath);
            }

            xml = this.TransLateMetadata(xml);
            
            return xml.CreateNavigator();
        }

        /// <summary>
        /// Operates on the final FilterPanel XML manipulating Managed Metadata refiner to show Term names instead of Guids
        /// </summary>
        /// <param name="xmlDocument">Final FilterPanel XML</param>
        /// <returns>Modified FilterPanel XML</returns>
        private XmlDocument TransLateMetadata(XmlDocument xmlDocument)
        {
            // Convert to Linq to XML for easier manipulation in-memory
            XElement xElement = xmlDocument.ToXDocument().Element("FilterPanel");

            // Every refiner element needs an Id attribute. Only those whose Id starts with
            // "Metadata_" are translated.
            IEnumerable<XElement> xEnumerableRefiners = from r in xElement.Elements()
                                                        where (r.Attribute("Id").Value.StartsWith("Metadata_"))
                                                        select r;

            //Loop through each refiner
            foreach (XElement xElementRefiner in xEnumerableRefiners)
            {
                // Session per refiner
                TaxonomySession session = new TaxonomySession(Microsoft.SharePoint.SPContext.Current.Site, false);

                // Loop through each filter in the refiner (i.e. Top level options)
                foreach (XNode xNodeNear in xElementRefiner.Element("Filters").Nodes())
                {
                    // Every child node of Filters must be an element, or this cast throws.
                    XElement refinementNode = (XElement)xNodeNear;
                    SetXmlValue(session, refinementNode);
                }

                // Loop through each filter in the refiner (i.e. All lower level options)
                if (xElementRefiner.Element("MoreFilters") != null)
                {
                    foreach (XNode xNodeFar in xElementRefiner.Element("MoreFilters").Nodes())
                    {
                        XElement refinementNode = (XElement)xNodeFar;
                        SetXmlValue(session, refinementNode);    
                    }
                }
            }

            // Convert back to XML
            return xElement.Document.ToXmlDocument();
        }

        /// <summary>
        /// Manipulate the URL of the refinement node to display a name instead of a Guid
        /// </summary>
        /// <param name="sess">Taxonomy session</param>
        /// <param name="cNode">Refinement Node</param>
        private static void SetXmlValue(TaxonomySession sess, System.Xml.Linq.XElement cNode)
        {
            // The URL is stored escaped, so it is unescaped before searching for '#' and ':'.
            string uri = Uri.UnescapeDataString(cNode.Element("Url").Value);

            if (uri.Contains("#"))
            {
                // This takes the text after the last '#' and before the first ':'. For example,
                // "...#729ebafcd279438abfc75f64fdcd57e3:180" gives the 32 hex digits before
                // ":180".
                string extractedGuid = uri.Substring(uri.LastIndexOf("#") + 1).Split(':')[0];

                // *EDGE CASE ALERT* The terms URL is prefixed by -1 when the BindingScope is Site i.e. 
                // &ssgmin=0;uuid=-1fc6dbce96f241f9bbbaf3afc5d81016#729ebafcd279438abfc75f64fdcd57e3:180
                // Take I away to form a standard guid in this case!
                if (extractedGuid.Length == 37)
                {
                    // A 37-character value is one character longer than the 36-character
                    // hyphenated Guid form. Dropping the first character leaves text that new Guid
                    // can parse.
                    extractedGuid = extractedGuid.Substring(1);
                }
              
                // Grab the term for the guid
                Term t = sess.GetTerm(new Guid(extractedGuid));
                if (t == null)
                {
                    // If the term is unknown, this node's Value and Tooltip are left as they were.
                    return;
                }

                // I don't know why this happens but the default label is sometimes empty for labels that aren't custom!
                string defaultLabel = t.GetDefaultLabel(CultureInfo.CurrentUICulture.LCID);

                // A label longer than 14 characters is shown as its first 13 characters plus
                // "...", so a 20-character label becomes 16 characters. A label of exactly 14
                // characters is kept whole.
                if (defaultLabel.Length > 14)
                {
                    cNode.Element("Value").SetValue(defaultLabel.Substring(0, 13) + "...");
                }
                else
                {
                    // An empty default label falls back to the term name. The longer branch never
                    // needs this fallback because its label is non-empty.
                    cNode.Element("Value").SetValue(string.IsNullOrEmpty(defaultLabel) ? t.Name : defaultLabel);
                }

                if (cNode.Element("Tooltip") != null)
                {
                    // The tooltip always gets the full label, even when Value was shortened.
                    cNode.Element("Tooltip").SetValue(string.IsNullOrEmpty(defaultLabel) ? t.Name : defaultLabel);
                }
            }
        }

        /// <summary>
        /// OnInit overwrite to create RefinementManager
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // GetXPathNavigator uses this manager, so OnInit must have run before it.
            this._manager = RefinementManager.GetInstance(this.Page, base.QueryNumber);            
        }
        
    }

    /// <summary>
    /// Helper Extensions to convert XmlDocument to XElement
    /// </summary>
    public static class DocumentExtensions
    {
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // This moves the reader onto the root element, past any declaration or leading
                // whitespace, before loading.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }
    }
}
