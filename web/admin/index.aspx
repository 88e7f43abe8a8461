<%@ Page Language="C#" Inherits="Webdisk.Webdisk_index" %>
<html>
<head><title><%= Title %> 管理员登录</title></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><%= Title %> 管理员登录</h3>
<table>
<tr><td>用户名</td><td><input type="text" id="username" runat="server" /></td></tr>
<tr><td>密码</td><td><input type="password" id="Password" runat="server" /></td></tr>
<tr><td>验证码</td><td><input type="text" id="ValidateCode" runat="server" /> <img src="../ValidateCode.aspx" alt="验证码" /></td></tr>
<tr><td></td><td><asp:Button ID="Button" runat="server" Text="登录" /> <input type="reset" id="Button1" runat="server" value="重置" /></td></tr>
</table>
</form>
</body>
</html>
