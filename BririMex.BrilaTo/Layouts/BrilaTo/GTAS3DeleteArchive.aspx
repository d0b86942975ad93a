<%@ Page Language="C#" AutoEventWireup="false" Inherits="BririMex.BrilaTo.GTAS3DeleteArchive, BririMex.BrilaTo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Delete Archived Document</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:MultiView ID="mvMainInfo" runat="server">
            <asp:View ID="vRerieveDoc" runat="server">
                <h2>Delete Archived Document</h2>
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
                <asp:Button ID="btnDelete" runat="server" Text="Delete the archive" OnClick="btnDelete_Click" />
            </asp:View>
            <asp:View ID="vErrors" runat="server">
                <asp:Label ID="lblErrorMsg" runat="server" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
