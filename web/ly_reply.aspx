<%@ Page Language="C#" Inherits="Webdisk.ly_reply" AutoEventWireup="false" %>
<html>
<head><title>回复留言</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>回复</td><td><textarea id="ly_content" runat="server" rows="6" cols="40"></textarea><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ly_content" ErrorMessage="请输入回复内容" Display="None" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit1" runat="server" value="回复" /> <asp:Label ID="Label1" runat="server" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" ShowMessageBox="true" ShowSummary="false" />
<div style="display:none">
<input type="text" id="ly_user" runat="server" />
<input type="text" id="ValidateCode" runat="server" />
<asp:Image ID="Image1" runat="server" AlternateText="" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ly_user" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="ValidateCode" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="ly_user" Enabled="false" Display="None" />
<asp:ValidationSummary ID="ValidationSummary2" runat="server" ShowSummary="false" />
</div>
</form>
</body>
</html>
