<%@ Page Language="C#" AutoEventWireup="false" Inherits="BririMex.BrilaTo.GTAS3RetrieveDocument, BririMex.BrilaTo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Retrieve Archived Document</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:MultiView ID="mvMainInfo" runat="server">
            <asp:View ID="vRerieveDoc" runat="server">
                <h2>Retrieve Archived Document</h2>
                <table>
                    <tr><td>Title:</td><td><asp:Label ID="lblTitle" runat="server" /></td></tr>
                    <tr><td>Document name:</td><td><asp:Label ID="lblDocumentName" runat="server" /></td></tr>
                    <tr><td>Author:</td><td><asp:Label ID="lblDocAuthor" runat="server" /></td></tr>
                    <tr><td>Library:</td><td><asp:Label ID="lblLibrary" runat="server" /></td></tr>
                    <tr><td>Library URL:</td><td><asp:Label ID="lblDocumentUrl" runat="server" /></td></tr>
                    <tr><td>Version:</td><td><asp:Label ID="lblVersion" runat="server" /></td></tr>
                    <tr><td>Archived on:</td><td><asp:Label ID="lblArchivedOn" runat="server" /></td></tr>
                    <tr><td>Tags:</td><td><asp:Label ID="lblTags" runat="server" /></td></tr>
                </table>
                <p>Retrieve into library:
                    <asp:DropDownList ID="lstTargetLibrary" runat="server" OnSelectedIndexChanged="lstTargetLibrary_SelectedIndexChanged" /></p>
                <p>As document: <asp:TextBox ID="tbTgtDocName" runat="server" /></p>
                <asp:RadioButton ID="rbRet" runat="server" GroupName="RetrieveOption" Checked="true" Text="Retrieve and keep the archive" /><br />
                <asp:RadioButton ID="rbRetDel" runat="server" GroupName="RetrieveOption" Text="Retrieve and delete the archive" /><br />
                <asp:Button ID="btnRetreive" runat="server" Text="Retrieve" OnClick="btnRetreive_Click" />
            </asp:View>
            <asp:View ID="vErrors" runat="server">
                <asp:Label ID="lblErrorMsg" runat="server" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
