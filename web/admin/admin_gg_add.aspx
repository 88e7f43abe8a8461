<%@ Page Language="C#" Inherits="Webdisk.admin_gg_add" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>公告</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3><asp:Label ID="add" runat="server" Text="添加公告" /></h3>
<table>
<tr><td>标题</td><td><asp:TextBox ID="title" runat="server" Columns="50" /></td></tr>
<tr><td>内容</td><td><asp:TextBox ID="content" runat="server" TextMode="MultiLine" Rows="10" Columns="60" /></td></tr>
<tr><td>发给级别</td><td><asp:CheckBoxList ID="level" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr><td>发给用户组</td><td><asp:CheckBoxList ID="team" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr><td>游客</td><td><asp:CheckBox ID="guest" runat="server" Text="游客可见" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="添加公告" /> <a href="admin_gg.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
