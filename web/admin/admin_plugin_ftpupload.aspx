<%@ Page Language="C#" Inherits="Webdisk.admin_plugin_ftpupload" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>FTP上传插件设置</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>FTP上传插件设置 <%= Request["id"] == null ? "（默认）" : "（团队：" + Server.HtmlEncode(Request["id"]) + "）" %></h3>
<table>
<tr><td>FTP地址</td><td><asp:TextBox ID="ip" runat="server" /></td></tr>
<tr><td>端口</td><td><asp:TextBox ID="port" runat="server" /></td></tr>
<tr><td>用户名</td><td><asp:TextBox ID="username" runat="server" /></td></tr>
<tr><td>密码</td><td><asp:TextBox ID="password" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="保存" OnClick="Submit1_Click1" /></td></tr>
</table>
<div><a href="admin_plugin_ftpupload.aspx">默认设置</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:HyperLinkColumn HeaderText="团队FTP设置" DataTextField="Team" DataNavigateUrlField="Team" DataNavigateUrlFormatString="admin_plugin_ftpupload.aspx?id={0}" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
