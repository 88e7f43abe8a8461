<%@ Page Language="C#" Inherits="Webdisk.ly_input" AutoEventWireup="false" %>
<html>
<head><title>留言</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>姓名</td><td><input type="text" id="ly_user" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ly_user" ErrorMessage="请输入姓名" Display="None" /></td></tr>
<tr><td>内容</td><td><textarea id="ly_content" runat="server" rows="6" cols="40"></textarea><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ly_content" ErrorMessage="请输入留言内容" Display="None" /></td></tr>
<tr id="vcode" runat="server"><td>验证码</td><td><input type="text" id="ValidateCode" runat="server" size="6" /><asp:Image ID="Image1" runat="server" ImageUrl="ValidateCode.aspx" AlternateText="验证码" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="ValidateCode" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="ly_user" Enabled="false" Display="None" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit1" runat="server" value="提交" /> <asp:Label ID="Label1" runat="server" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" ShowMessageBox="true" ShowSummary="false" />
</form>
</body>
</html>
