<%@ Page Language="C#" Inherits="Webdisk.admin_main.admin_main" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>管理首页</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>管理首页</h3>
<table>
<tr><td>操作系统</td><td><asp:Label ID="system" runat="server" /></td></tr>
<tr><td>服务器IP</td><td><asp:Label ID="ip" runat="server" /></td></tr>
<tr><td>.NET 版本</td><td><asp:Label ID="dotnet" runat="server" /></td></tr>
<tr><td>占用内存</td><td><asp:Label ID="mem" runat="server" /></td></tr>
<tr><td>网站路径</td><td><asp:Label ID="path" runat="server" /></td></tr>
<tr><td>FSO 组件</td><td><asp:Label ID="fso" runat="server" /></td></tr>
</table>
</form>
</body>
</html>
