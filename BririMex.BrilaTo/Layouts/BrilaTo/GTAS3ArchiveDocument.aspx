<%@ Page Language="C#" AutoEventWireup="false" Inherits="BririMex.BrilaTo.GTAS3ArchiveDocument, BririMex.BrilaTo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Archive Document</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:MultiView ID="mvMainInfo" runat="server">
            <asp:View ID="vArchiveDoc" runat="server">
                <h2>Archive Document</h2>
                <table>
                    <tr><td>Document ID:</td><td><asp:Label ID="lblDocumentID" runat="server" /></td></tr>
                    <tr><td>Name:</td><td><asp:Label ID="lblDocumentName" runat="server" /></td></tr>
                    <tr><td>URL:</td><td><asp:Label ID="lblDocumentUrl" runat="server" /></td></tr>
                    <tr><td>Author:</td><td><asp:Label ID="lblFileAuthor" runat="server" /></td></tr>
                    <tr><td>Size:</td><td><asp:Label ID="lblFileSize" runat="server" /></td></tr>
                    <tr><td>Last modified:</td><td><asp:Label ID="lblFileLastModified" runat="server" /></td></tr>
                    <tr><td>Check-out status:</td><td><asp:Label ID="lblFileCheckOutStatus" runat="server" /></td></tr>
                    <tr><td>Tags:</td><td><asp:TextBox ID="tbTags" runat="server" /></td></tr>
                </table>
                <asp:RadioButton ID="rbArchiveDocCur" runat="server" GroupName="ArchiveOption" Checked="true" Text="Archive the current version" /><br />
                <asp:RadioButton ID="rbArchiveDocCurVerDelold" runat="server" GroupName="ArchiveOption" Text="Archive the current version and delete older versions" /><br />
                <asp:RadioButton ID="rbArchiveDocCurVerDel" runat="server" GroupName="ArchiveOption" Text="Archive the current version and delete the document" /><br />
                <asp:RadioButton ID="rbArchiveDocOldrVer" runat="server" GroupName="ArchiveOption" Text="Archive older versions" Visible="false" />
                <asp:RadioButton ID="rbArchiveDocDel" runat="server" GroupName="ArchiveOption" Text="Archive and delete all versions" Visible="false" />
                <asp:Button ID="btnArchive" runat="server" Text="Archive" OnClick="btnArchive_Click" />
            </asp:View>
            <asp:View ID="vErrors" runat="server">
                <asp:Label ID="lblErrorMsg" runat="server" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
