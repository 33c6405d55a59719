/*
 * Web part that shows the taxonomy importer by loading its user control from the control templates
 * path in CreateChildControls and adding it to its controls; the attribute keeps it out of the
 * toolbox.
 */
namespace VALDATRO.TaxonomyUploader.TaxonomyImporter
{
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls.WebParts;

    [ToolboxItemAttribute(false)]
    public class TaxonomyImporter : WebPart
    {
        //------------------------------------------------------------------
        // Location of the User Control
        const string _ascxPath = @"~/_CONTROLTEMPLATES/VALDATRO.TaxonomyUploader/TaxonomyImporter/TaxonomyImporterUserControl.ascx";

        //------------------------------------------------------------------
        // CreateChildControls - load the user control that builds this web part
        //------------------------------------------------------------------
        protected override void CreateChildControls()
        {
            Control ctrl = Page.LoadControl(_ascxPath);
            Controls.Add(ctrl);
        }
    }
}
