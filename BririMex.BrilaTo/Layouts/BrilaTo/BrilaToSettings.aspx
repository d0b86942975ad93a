<%@ Page Language="C#" AutoEventWireup="false" Inherits="BririMex.BrilaTo.BrilaToSettings, BririMex.BrilaTo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>BrilaTo Settings</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:MultiView ID="mvMainInfo" runat="server">
            <asp:View ID="vSettings" runat="server">
                <h2>BrilaTo Settings</h2>
                <p><asp:Label ID="lblSettingStatus" runat="server" /></p>
                <asp:ValidationSummary ID="validationSummary" runat="server" />
                <table>
                    <tr>
                        <td>Amazon S3 Access Key:</td>
                        <td><asp:TextBox ID="tbAccessKey" runat="server" />
                            <asp:RequiredFieldValidator ID="rfvAccessKey" runat="server" ControlToValidate="tbAccessKey" ErrorMessage="The access key is required.">*</asp:RequiredFieldValidator></td>
                    </tr>
                    <tr>
                        <td>Amazon S3 Secret Key:</td>
                        <td><asp:TextBox ID="tbSecretKey" runat="server" TextMode="Password" />
                            <asp:RequiredFieldValidator ID="rfvSecretKey" runat="server" ControlToValidate="tbSecretKey" ErrorMessage="The secret key is required.">*</asp:RequiredFieldValidator></td>
                    </tr>
                    <tr>
                        <td>Bucket:</td>
                        <td><asp:TextBox ID="tbBucket" runat="server" />
                            <asp:RequiredFieldValidator ID="rfvtbBucket" runat="server" ControlToValidate="tbBucket" ErrorMessage="The bucket is required.">*</asp:RequiredFieldValidator></td>
                    </tr>
                    <tr>
                        <td>Storage location:</td>
                        <td><asp:DropDownList ID="dplLocation" runat="server">
                                <asp:ListItem Value="US">US</asp:ListItem>
                                <asp:ListItem Value="EU">EU</asp:ListItem>
                            </asp:DropDownList></td>
                    </tr>
                    <tr>
                        <td>Extensions to archive:</td>
                        <td><asp:TextBox ID="tbExtensions" runat="server" /></td>
                    </tr>
                    <tr>
                        <td colspan="2"><asp:CheckBox ID="cbArchiveNewVersions" runat="server" Text="Archive new versions" /></td>
                    </tr>
                    <tr>
                        <td><asp:CheckBox ID="cbArchiveAndDelete" runat="server" Text="Archive and delete documents older than (days):" /></td>
                        <td><asp:TextBox ID="tbArchiveDays" runat="server" />
                            <asp:RequiredFieldValidator ID="rfvArchiveDays" runat="server" ControlToValidate="tbArchiveDays" ErrorMessage="The number of days to archive after is required.">*</asp:RequiredFieldValidator>
                            <asp:RegularExpressionValidator ID="revArchiveDays" runat="server" ControlToValidate="tbArchiveDays" ValidationExpression="\d+" ErrorMessage="The number of days to archive after must be a whole number.">*</asp:RegularExpressionValidator></td>
                    </tr>
                    <tr>
                        <td><asp:CheckBox ID="cbRemoveOldArhived" runat="server" Text="Remove archives older than (days):" /></td>
                        <td><asp:TextBox ID="tbRetireDays" runat="server" />
                            <asp:RequiredFieldValidator ID="rfvRetireDays" runat="server" ControlToValidate="tbRetireDays" ErrorMessage="The number of days to keep archives is required.">*</asp:RequiredFieldValidator>
                            <asp:RegularExpressionValidator ID="revtbRetireDays" runat="server" ControlToValidate="tbRetireDays" ValidationExpression="\d+" ErrorMessage="The number of days to keep archives must be a whole number.">*</asp:RegularExpressionValidator></td>
                    </tr>
                </table>
                <asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
            </asp:View>
            <asp:View ID="vErrors" runat="server">
                <asp:Label ID="lblErrorMsg" runat="server" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
