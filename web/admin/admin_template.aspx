<%@ Page Language="C#" Inherits="Webdisk.admin_template" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>模板管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>模板管理</h3>
<table>
<tr><td>模板</td><td>大小</td><td>修改时间</td><td></td></tr>
<tr><td>首页 index.ascx</td><td><asp:Label ID="a1" runat="server" /></td><td><asp:Label ID="b1" runat="server" /></td><td><a href="admin_template_edit.aspx?path=index.ascx">编辑</a></td></tr>
<tr><td>登录 login.ascx</td><td><asp:Label ID="a2" runat="server" /></td><td><asp:Label ID="b2" runat="server" /></td><td><a href="admin_template_edit.aspx?path=login.ascx">编辑</a></td></tr>
</table>
<div style="display:none"><asp:Label ID="tcount" runat="server" /><asp:DropDownList ID="dir" runat="server" Visible="false" /><asp:Button ID="Button1" runat="server" Visible="false" /><asp:Button ID="Button2" runat="server" Visible="false" /></div>
</form>
</body>
</html>
