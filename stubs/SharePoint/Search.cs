// Stand-in for SharePoint Server 2010's refinement panel (Microsoft.Office.Server.Search.WebControls).
// The page hands the FilterPanel XML of its query to RefinementManager; the panel writes out what GetXPathNavigator returns.
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.XPath;

namespace Microsoft.Office.Server.Search.WebControls
{
    public class RefinementWebPart : WebPart
    {
        public int QueryNumber { get; set; }

        protected virtual XPathNavigator GetXPathNavigator(string viewPath)
        {
            XmlDocument empty = new XmlDocument();
            empty.LoadXml("<FilterPanel />");
            return empty.CreateNavigator();
        }

        /// <summary>
        /// The stub writes the XML HTML-encoded in a pre block, while SharePoint's web part
        /// transforms it with the part's XSL.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<pre>" + HttpUtility.HtmlEncode(this.GetXPathNavigator(string.Empty).OuterXml) + "</pre>");
        }
    }

    public class RefinementManager
    {
        public static RefinementManager GetInstance(Page page, int queryNumber)
        {
            string key = typeof(RefinementManager).FullName + queryNumber;
            if (page.Items[key] == null)
            {
                page.Items[key] = new RefinementManager();
            }
            return (RefinementManager)page.Items[key];
        }

        public XmlDocument RefinementXml { get; set; }

        public XmlDocument GetRefinementXml()
        {
            return this.RefinementXml;
        }
    }
}
