<%@ Control Language="C#" AutoEventWireup="true" Inherits="VALDATRO.TaxonomyUploader.TaxonomyImporter.TaxonomyImporterUserControl, VALDATRO.TaxonomyUploader" %>
<asp:Label ID="lblStore" runat="server" Text="Term store" />
<asp:DropDownList ID="dwlTermStore" runat="server" AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="TermStore_SelectedIndexChanged">
    <asp:ListItem />
</asp:DropDownList>
<asp:Label ID="lblGroup" runat="server" Text="Group" />
<asp:DropDownList ID="dwlGroup" runat="server" AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="dwlGroup_SelectedIndexChanged">
    <asp:ListItem />
</asp:DropDownList>
<div id="tax" runat="server">
    <input type="file" id="File1" runat="server" />
    <asp:Button ID="cmdUpload" runat="server" Text="Upload" OnClick="cmdUpload_Click" />
</div>
<asp:Label ID="Status" runat="server" />
