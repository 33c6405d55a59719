<%-- Stand-in for a SharePoint web part page. Mono's WebPart cannot draw its own frame, so each part is drawn
     here as a zone's chrome would: its child controls, or, for the refinement panel, its own render. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<%@ Import Namespace="Microsoft.Office.Server.Search.WebControls" %>
<script runat="server">
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.Host(new VALDATRO.Logging.SandboxedTestWebpart.SandboxedTestWebpart());
        this.Host(new VALDATRO.TaxonomyUploader.TaxonomyImporter.TaxonomyImporter());
        MUIRefinement.ExtendedMUIRefinementPanel.ExtendedMUIRefinementPanel panel = new MUIRefinement.ExtendedMUIRefinementPanel.ExtendedMUIRefinementPanel();
        this.Host(panel);
        XmlDocument filterPanel = new XmlDocument();
        filterPanel.Load(Server.MapPath("refinement.xml"));
        RefinementManager.GetInstance(this, panel.QueryNumber).RefinementXml = filterPanel;
    }

    private void Host(WebPart part)
    {
        PlaceHolder zone = new PlaceHolder();
        zone.Controls.Add(part);
        zone.SetRenderMethodDelegate(delegate(HtmlTextWriter writer, Control container)
        {
            writer.Write("<div class=\"webpart\" id=\"" + part.GetType().Name + "\">");
            if (part is RefinementWebPart)
            {
                part.RenderControl(writer);
            }
            else
            {
                // Mono's Part hides Control.Controls with a collection of its own: the children are in the control's.
                foreach (Control child in ((Control)part).Controls)
                {
                    child.RenderControl(writer);
                }
            }
            writer.Write("</div>");
        });
        this.zones.Controls.Add(zone);
    }
</script>
<html>
<head><title>VALDATRO host site</title></head>
<body>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="zones" runat="server" />
    </form>
</body>
</html>
