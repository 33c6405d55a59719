<%-- Stand-in for SharePoint's field-edit page: it loads the field type's editor, calls InitializeWithField on first
     load and OnSaveChange on save, updates the field and shows its schema. The list's fields live while the site runs. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<script runat="server">
    private static readonly SPFieldCollection fields = CreateFields();
    private VALDATRO.CustomFieldTypes.AdvancedComputedField field;
    private IFieldEditor editor;

    private static SPFieldCollection CreateFields()
    {
        SPFieldCollection collection = new SPFieldCollection();
        collection.AddFieldAsXml("<Field Type=\"AdvancedComputedField\" Name=\"FullName\" DisplayName=\"Full name\"><FieldRefs><FieldRef Name=\"FirstName\" /><FieldRef Name=\"LastName\" /></FieldRefs><DisplayPattern><Column Name=\"FirstName\" /><HTML> </HTML><Column Name=\"LastName\" /></DisplayPattern></Field>");
        return collection;
    }

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.field = new VALDATRO.CustomFieldTypes.AdvancedComputedField(fields, "FullName");
        this.editor = (IFieldEditor)this.LoadControl("~/_CONTROLTEMPLATES/AdvancedComputedFieldEditor.ascx");
        this.editorZone.Controls.Add((Control)this.editor);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.IsPostBack)
        {
            this.editor.InitializeWithField(this.field);
        }
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        this.editor.OnSaveChange(this.field, false);
        this.field.Update();
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        this.schema.Text = HttpUtility.HtmlEncode(this.field.SchemaXml);
    }
</script>
<html>
<head><title>Change column</title></head>
<body>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="editorZone" runat="server" />
        <asp:Button ID="save" runat="server" Text="OK" OnClick="Save_Click" />
        <pre id="schema"><asp:Literal ID="schema" runat="server" /></pre>
    </form>
</body>
</html>
