<%@ Page Language="C#" Inherits="Webdisk.admin_editpass" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>修改管理员密码</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>修改管理员密码</h3>
<table>
<tr><td>新密码</td><td><asp:TextBox ID="adminpass1" runat="server" TextMode="Password" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="adminpass1" ErrorMessage="请输入新密码" Display="Dynamic" /></td></tr>
<tr><td>确认新密码</td><td><asp:TextBox ID="adminpass2" runat="server" TextMode="Password" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="adminpass2" ErrorMessage="请再次输入新密码" Display="Dynamic" />
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="adminpass2" ControlToCompare="adminpass1" ErrorMessage="两次输入的密码不一致" Display="Dynamic" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="修改" /></td></tr>
</table>
</form>
</body>
</html>
