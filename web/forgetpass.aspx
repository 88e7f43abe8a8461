<%@ Page Language="C#" Inherits="Webdisk.forgetpass" AutoEventWireup="false" %>
<html>
<head><title>忘记密码</title></head>
<body>
<form id="Form1" method="post" runat="server">
<h3>忘记密码</h3>
<table>
<tr><td>用户名</td><td><input type="text" id="username" runat="server" /></td></tr>
</table>
<asp:Panel ID="Panel1" runat="server">
<asp:RadioButtonList ID="type" runat="server">
<asp:ListItem Value="1" Selected="True">回答提示问题</asp:ListItem>
<asp:ListItem Value="2">通过邮箱取回</asp:ListItem>
</asp:RadioButtonList>
<input type="submit" id="Submit1" runat="server" value="下一步" />
</asp:Panel>
<asp:Panel ID="Panel2" runat="server" Visible="false">
<table>
<tr><td>提示问题</td><td><asp:Label ID="Label1" runat="server" /></td></tr>
<tr><td>提示答案</td><td><input type="text" id="txtanswer" runat="server" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit2" runat="server" value="确定" /></td></tr>
</table>
</asp:Panel>
<asp:LinkButton ID="LinkButton2" runat="server" Visible="false" />
<a href="login.aspx">返回登录</a>
</form>
</body>
</html>
