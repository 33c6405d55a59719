<%@ Control Language="C#" Inherits="VALDATRO.CustomFieldTypes.AdvancedComputedFieldEditor, VALDATRO.CustomFieldTypes" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<p>FieldRefs</p>
<SharePoint:InputFormTextBox ID="iftxtFieldRefs" runat="server" TextMode="MultiLine" Rows="6" Columns="80" />
<p>DisplayPattern</p>
<SharePoint:InputFormTextBox ID="iftxtDisplayPattern" runat="server" TextMode="MultiLine" Rows="10" Columns="80" />
